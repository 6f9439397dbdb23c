/*
 * Declares three enums: buy-list categories, controller info kinds and control-scheme rules. The
 * first two end with None. The values count up from zero in declaration order, so inserting a
 * member shifts every value after it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SharedContent;

namespace FunGame
{
    public enum BuyListType
    {
        Ship,
        FixedGun,
        Turret,
        Ability1,
        Ability2,
        PowerOrb,
        None
    }

    public enum ControllerInfoType
    {
        Docking,
        RepairTurret,
        RepairBase,
        AddGunner,
        NewGunner,
        None
    }

    public enum ControlSchemeRule
    {
        Overwrite,
        Swap,
        AllowMultiple
    }
}
