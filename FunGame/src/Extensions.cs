/*
 * Static helpers shared across the game: a damage multiplier chosen by entity type and game mode,
 * Live sign-in and privilege checks for a player index, 2D rotation, a camera-radius visibility
 * test, a random dim color, a numeric suffix bump for attribute names, and reflection over enum
 * fields. Each helper stands alone and keeps no state of its own; only Onscreen reads the static
 * camera.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Graphics.PackedVector;

using System.Reflection;



namespace FunGame
{
    public static class Extensions
    {
        /// <summary>
        /// Enemies get 0.85 in every mode; other types get 1.5 in Deathmatch and 1 otherwise.
        /// </summary>
        public static float GetDamageMultiplier(EntityType type,GameMode mode)
        {
            if(type == EntityType.ENEMY_TYPE)
            {
                return .85f;
            }
            else 
            { 
                if(mode == GameMode.Deathmatch)
                    return 1.5f; 
                else
                    return 1;
            }
        }

        /// <summary>
        /// pf is written only on failure, so on success the caller's value is left unchanged. The
        /// final return is reached only when the purchase privilege is set.
        /// </summary>
        public static bool CanPlayerBuyGame(this PlayerIndex player, ref PurchaseFailure pf )
        {
            var gamer = Gamer.SignedInGamers[player];

            if (gamer == null || !gamer.IsSignedInToLive)
            {
                pf = PurchaseFailure.NotSignedIn;
                return false;
            }

            if (!gamer.Privileges.AllowPurchaseContent)
            {
                pf = PurchaseFailure.Privileges;
                return false;
            }

            return gamer.Privileges.AllowPurchaseContent;
        }
      
        /// <summary>
        /// Returns false when no gamer is signed in at that index or the gamer is not on Live;
        /// otherwise the result follows the content-purchase privilege.
        /// </summary>
        public static bool CanSaveData(this PlayerIndex player)
        {
            var gamer = Gamer.SignedInGamers[player];

            if (gamer == null || !gamer.IsSignedInToLive)
            {
                return false;
            }

            return gamer.Privileges.AllowPurchaseContent;
        }

        /// <summary>
        /// Rotates by angle radians, counterclockwise in a Y-up frame (clockwise on screen with Y
        /// down): (1, 0) by Pi/2 becomes (0, 1).
        /// </summary>
        public static Vector2 Rotate(this Vector2 s, float angle)
        {
            float sin = (float)Math.Sin(angle);
            float cos = (float)Math.Cos(angle);

            Vector2 v = new Vector2((s.X * cos) - (s.Y * sin), (s.Y * cos) + (s.X * sin));
            return v;
        }

        /// <summary>
        /// Circle test around the camera whose radius grows as zoom falls; zoom 0.5 gives 1332.
        /// Comparing squared distances avoids a square root.
        /// </summary>
        public static bool Onscreen(this Vector2 position)
        {
            float radius = 666 / Scene.camera.zoom;

            return Vector2.DistanceSquared(position, Scene.camera.K.position) < (radius * radius);
        }

        /// <summary>
        /// The receiver is ignored. Each channel is drawn from 0.1 to 0.3, giving a dark opaque
        /// color.
        /// </summary>
        public static Color RandomBackgroundColor(this Color c)
        {
            float r = RandomMath.RandomBetween(0.1f, .3f);
            float g = RandomMath.RandomBetween(0.1f, .3f);
            float b = RandomMath.RandomBetween(0.1f, .3f);
            Color c2 = new Color(r, b, g, 1f);
            return c2;
        }

        /// <summary>
        /// Treats the last character as a single digit, so "Speed2" becomes "Speed3" and "Speed9"
        /// becomes "Speed10". A non-digit last character has numeric value -1 and is replaced by 0,
        /// and an empty string throws.
        /// </summary>
        public static string IncreaseAttributeNameLevel(this string s)
        {
            char c = s[s.Length-1];
            string name = s.Substring(0, s.Length - 1);
            int currentLevel = (int)char.GetNumericValue(c);
            currentLevel++;
            name += currentLevel;
            return name;
        }

        /// <summary>
        /// Throws for any type whose base type is not Enum; otherwise returns the boxed value of
        /// each public static field, one per named member.
        /// </summary>
        public static Enum[] GetEnumValues(Type enumType)
        {
            if (enumType.BaseType == typeof(Enum))
            {
                FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
                Enum[] values = new Enum[fields.Length];

                for (int fieldIndex = 0; fieldIndex < values.Length; fieldIndex++)
                {
                    values[fieldIndex] = (Enum)fields[fieldIndex].GetValue(null);
                }

                return values;
            }
            else
            {
                throw new Exception("Given type is not an Enum type");
            }
        }

        /// <summary>
        /// Counts public static fields, so two names that share one value count as two.
        /// </summary>
        public static int GetEnumLength(Type enumType)
        {
            if (enumType.BaseType == typeof(Enum))
            {
                FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
                Enum[] values = new Enum[fields.Length];

                return values.Length;
            }
            else
            {
                throw new Exception("Given type is not an Enum type");
            }
        }

    }
}
