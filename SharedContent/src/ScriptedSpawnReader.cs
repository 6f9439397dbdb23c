/*
 * Reads one scripted spawn entry from content data: a 32-bit time, a position, a formation file
 * name and a supply flag.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedContent
{
    public class ScriptedSpawnReader : ContentTypeReader<ScriptedSpawn>
    {
        protected override ScriptedSpawn Read(Microsoft.Xna.Framework.Content.ContentReader input, ScriptedSpawn existingInstance)
        {
            // Initializer assignments run top to bottom, so the reads happen in the stored order;
            // reordering these lines would misread the stream.
            return new ScriptedSpawn
            {
                Time = input.ReadInt32(),
                Position = input.ReadVector2(),
                FormationFileName = input.ReadString(),
                IsSupply = input.ReadBoolean()
            };
        }
    }
}
