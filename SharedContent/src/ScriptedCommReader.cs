/*
 * Reads one scripted communication entry from content data: a 32-bit time, a face enum stored as
 * an int, and a text string.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedContent
{
    public class ScriptedCommReader : ContentTypeReader<ScriptedCommunication>
    {
        protected override ScriptedCommunication Read(Microsoft.Xna.Framework.Content.ContentReader input, ScriptedCommunication existingInstance)
        {
            // Object initializer assignments run in the order they are written, so the stream is
            // read as Time, then Face, then Text.
            return new ScriptedCommunication
            {
                Time = input.ReadInt32(),
                Face = (CommunicationFace)input.ReadInt32(),
                Text = input.ReadString()
            };
        }
    }
}
