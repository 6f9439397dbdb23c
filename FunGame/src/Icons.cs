/*
 * Loads a set of icon textures once into static fields and hands them out by weapon name or by
 * ability type. LoadContent must run before either getter, because the fields stay null until it
 * does. A repeat call does nothing, thanks to the loaded flag. GetWeaponIconTexture matches
 * substrings in a fixed order and returns the first hit, while GetAbilityIconTexture compares enum
 * values. Both fall back to the blank texture when nothing matches.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    public static class Icons
    {
        static Texture2D beam;
        static Texture2D bomb;
        static Texture2D bomblets;
        static Texture2D laser;
        static Texture2D rocket;
        static Texture2D rail;
        static Texture2D seeker;
        static Texture2D flame;
        static Texture2D emp;
        static Texture2D invuln;
        static Texture2D repel;
        static Texture2D selfDestruct;
        static Texture2D sensor;
        static Texture2D speed;
        static Texture2D well;
        static Texture2D cross;
        static Texture2D blank;
        /// <summary>
        /// Nothing here resets this flag, so a later call with a different ContentManager keeps the
        /// textures from the first load.
        /// </summary>
        static bool loaded = false;

        public static void LoadContent(ContentManager content)
        {
            if (!loaded)
            {
                beam = content.Load<Texture2D>("images/IconBeamFinal");
                bomb = content.Load<Texture2D>("images/IconBombFinal");
                bomblets = content.Load<Texture2D>("images/IconBombletsFinal");
                laser = content.Load<Texture2D>("images/IconLaserFinal");
                rocket = content.Load<Texture2D>("images/IconRocketFinal");
                seeker = content.Load<Texture2D>("images/IconSeekerFinal");
                rail = content.Load<Texture2D>("images/IconRailgunFinal");
                flame = content.Load<Texture2D>("images/IconFlameFinal");
                emp = content.Load<Texture2D>("images/IconEmpFinal");
                invuln = content.Load<Texture2D>("images/IconInvulnerabilityFinal");
                repel = content.Load<Texture2D>("images/IconRepelFinal");
                selfDestruct = content.Load<Texture2D>("images/IconSelfDestructionFinal");
                sensor = content.Load<Texture2D>("images/IconSensorFinal");
                speed = content.Load<Texture2D>("images/IconSpeedFinal");
                well = content.Load<Texture2D>("images/IconWellFinal");
                cross = content.Load<Texture2D>("images/IconCrossFinal");
                blank = content.Load<Texture2D>("images/blankweapon");

                // Set only after every Load has returned; if one throws, the flag stays false and
                // the next call loads them all again.
                loaded = true;
            }
        }

        /// <summary>
        /// weaponString must not be null, since Contains is called on it directly. Matching is
        /// case-sensitive, so a lowercase name such as "beam" gets the blank icon.
        /// </summary>
        public static Texture2D GetWeaponIconTexture(string weaponString)
        {
            // The order of the checks settles names that match more than one word. For example,
            // "RocketBeam" returns the beam icon because Beam is tested first. "MiniBomb" returns
            // the bomb icon, not the bomblets one, because Bomb is tested before Mini.
            if (weaponString.Contains("Beam"))
                return beam;
            else if (weaponString.Contains("Rocket"))
                return rocket;
            else if (weaponString.Contains("Laser"))
                return laser;
            else if (weaponString.Contains("Flame"))
                return flame;
            else if (weaponString.Contains("Bomb"))
                return bomb;
            else if (weaponString.Contains("Mini"))
                return bomblets;
            else if (weaponString.Contains("Seeker"))
                return seeker;
            else if (weaponString.Contains("Rail"))
                return rail;
            else
                return blank;
        }

        public static Texture2D GetAbilityIconTexture(AbilityType ability)
        {
            // Recall reuses the sensor texture, since no recall texture is loaded. Afterburner has
            // no branch, so it gets blank along with None and any undefined value.
            if(ability == AbilityType.EmpAugmentation)
                return emp;
            else if(ability == AbilityType.Invulnerability)
                return invuln;
            else if (ability == AbilityType.Repel)
                return repel;
            else if (ability == AbilityType.SelfDestruct)
                return selfDestruct;
            else if (ability == AbilityType.SensorAmplifier)
                return sensor;
            else if (ability == AbilityType.Recall)
                return sensor;
            else if (ability == AbilityType.SpeedBurst)
                return speed;
            else if (ability == AbilityType.HolyCross)
                return cross;
            else if (ability == AbilityType.GravityWell)
                return well;
            else
                return blank;
        }
    }
}
