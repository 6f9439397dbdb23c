using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// A formation and the content name it was loaded under, which the FormationPacket carries.
    /// </summary>
    public struct SpawnData
    {
        public FormationData Data;
        public string contentString;
    }

    /// <summary>
    /// Random spawns away from the gates. A formation comes due once the timer has passed the
    /// start time plus one second per point of its FormationValue, so costlier formations come later.
    /// </summary>
    public class EnemySpawner
    {
        const float innerRadius = 14000f;
        // One formation per LevelManager.PracticeShipStringArray entry; "All" picks from every one.
        static string[] formationStrings = { "Formations/RandomFighters", "Formations/RandomGunboats", "Formations/RandomFrigates", "Formations/RandomDestroyers", "Formations/RandomCarriers" };
        List<SpawnData> formations = new List<SpawnData>();
        int startTime;
        int timer;

        public EnemySpawner(int randomNonGateSpawnStartTime)
        {
            startTime = randomNonGateSpawnStartTime;
        }

        public void LoadContent(ContentManager content, GameMode gameMode)
        {
            // Practice spawns when the player asks, so its formations do not wait for the start time.
            if (gameMode == GameMode.Practice) { startTime = 0; }
            foreach (string formationString in formationStrings)
            {
                SpawnData spawn;
                spawn.Data = content.Load<FormationData>(formationString);
                spawn.contentString = formationString;
                formations.Add(spawn);
            }
        }

        public void Update(int time)
        {
            timer = time;
        }

        bool IsDue(SpawnData spawn)
        {
            return timer >= startTime + spawn.Data.FormationValue * 1000;
        }

        public SpawnData? GetRandomFormation(out float outputInnerRadius)
        {
            outputInnerRadius = innerRadius;
            List<SpawnData> due = formations.FindAll(IsDue);
            if (due.Count == 0) { return null; }
            return due[RandomMath.RandomIntBetween(0, due.Count - 1)];
        }

        public SpawnData? GetPracticeFormation(out float outputInnerRadius, int practiceShips)
        {
            if (practiceShips >= formations.Count) { return GetRandomFormation(out outputInnerRadius); }
            outputInnerRadius = innerRadius;
            if (!IsDue(formations[practiceShips])) { return null; }
            return formations[practiceShips];
        }
    }
}
