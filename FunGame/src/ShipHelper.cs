/*
 * Keeps a two-way lookup between ship types and their name strings, using two static dictionaries
 * keyed by the type's integer value and by the name.
 */
using FunGame;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace FunGame
{
    public static class ShipHelper
    {
        #region Static Variables
        public static Dictionary<int, string> ShipMappings = new Dictionary<int, string>();

        public static Dictionary<string, int> ReverseShipMappings = new Dictionary<string, int>();
        #endregion

        #region Static Methods
        public static void AddMapping(SharedContent.ShipType st, string str)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so each type and each
            // name can be registered only once.
            ShipMappings.Add((int)st, str);
            ReverseShipMappings.Add(str, (int)st);
        }

        public static string GetShipString(SharedContent.ShipType shipType)
        {
            // An unmapped type throws KeyNotFoundException.
            return ShipMappings[(int)shipType];
        }
        public static SharedContent.ShipType GetShipType(string str)
        {
            // An unknown name gives ShipType.None instead of throwing.
            return (ReverseShipMappings.ContainsKey(str) ? (SharedContent.ShipType)ReverseShipMappings[str] : SharedContent.ShipType.None);
        }
        #endregion
    }
}
