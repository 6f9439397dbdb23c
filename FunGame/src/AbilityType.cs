/*
 * Names the ability kinds that Icons.GetAbilityIconTexture turns into icon textures; None, like
 * any kind without a branch there, gets the blank icon.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    public enum AbilityType
    {
        None,
        Recall,
        Repel,
        Afterburner,
        SelfDestruct,
        SensorAmplifier,
        SpeedBurst,
        HolyCross,
        Invulnerability,
        GravityWell,
        EmpAugmentation
    };
}
