using System.Collections.Generic;

namespace FunGame
{
    /// <summary>
    /// The ability catalogue, indexed by AbilityType: names, prices, energy use, descriptions and
    /// the story level each becomes buyable at. Energy use is in EP, except for Recall, Speed
    /// Burst and Invulnerability, whose use is a share of max energy (Player.UpdateAbility).
    /// </summary>
    public static class Abilities
    {
        static readonly string[] names = { "None", "Recall", "Repel", "Afterburner", "Self Destruct", "Sensor Amplifier", "Speed Burst", "Holy Cross", "Invulnerability", "Gravity Well", "E.M.P. Augmentation" };
        static readonly int[] costs = { 0, 2000, 3000, 1500, 2500, 1500, 2000, 5000, 8000, 6000, 7000 };
        static readonly float[] energyUse = { 0, 50, 40, 0, 10, 0, 25, 60, 50, 80, 0.5f };
        static readonly int[] storyLevels = { 0, 4, 4, 0, 5, 6, 4, 6, 7, 5, 7 };
        static readonly string[] descriptions =
        {
            "No ability.",
            "Warps your ship back to Abaddon.  Uses half of your max energy.",
            "Pushes away nearby ships and projectiles.",
            "Boosts your engines.",
            "Destroys your ship in a shockwave whose strength grows with your armor and energy.",
            "Extends the range of your sensors.",
            "A burst of speed along your heading.  Uses a quarter of your max energy.",
            "Places an energy wall in a cross around your ship.",
            "Your ship takes no damage for 5 seconds.  Uses half of your max energy.",
            "Places a gravity well that pulls in and crushes enemy ships.",
            "Your weapons disable enemy systems.  Drains energy while active.",
        };

        /// <summary>
        /// In story mode the abilities unlocked by the level; in the other modes all of them.
        /// </summary>
        public static IEnumerable<AbilityType> GetAbilityBuyList(int level, GameMode mode)
        {
            for (int i = 0; i < names.Length; i++)
                if (mode != GameMode.Story || storyLevels[i] <= level)
                    yield return (AbilityType)i;
        }

        public static string GetAbilityName(AbilityType type)
        {
            return names[(int)type];
        }

        public static AbilityType GetAbilityType(string name)
        {
            return (AbilityType)System.Array.IndexOf(names, name);
        }

        public static int GetAbilityCost(AbilityType type)
        {
            return costs[(int)type];
        }

        public static float GetAbilityEnergyUse(AbilityType type)
        {
            return energyUse[(int)type];
        }

        public static string GetAbilityDescription(AbilityType type)
        {
            return descriptions[(int)type];
        }

        /// <summary>
        /// Cost and energy use of the selected ability, each with its difference in percent from
        /// the equipped one.
        /// </summary>
        public static void GetSpecifications(AbilityType selected, AbilityType equipped, List<string> specNames, List<float> specValues, List<int> specDiffs, List<string> specUnits)
        {
            AddSpec("Cost: ", costs[(int)selected], costs[(int)equipped], " ", specNames, specValues, specDiffs, specUnits);
            AddSpec("Energy Use: ", energyUse[(int)selected], energyUse[(int)equipped],
                selected == AbilityType.Recall || selected == AbilityType.SpeedBurst || selected == AbilityType.Invulnerability ? "% of max EP " : " EP ",
                specNames, specValues, specDiffs, specUnits);
        }

        static void AddSpec(string name, float value, float equippedValue, string unit, List<string> specNames, List<float> specValues, List<int> specDiffs, List<string> specUnits)
        {
            specNames.Add(name);
            specValues.Add(value);
            // As in the ship and weapon specs, a zero equipped value compares as 100% (or 0%).
            specDiffs.Add(equippedValue == 0 ? (value != 0 ? 100 : 0) : (int)((value - equippedValue) / equippedValue * 100));
            specUnits.Add(unit);
        }
    }
}
