/*
 * Defines conversation data and the content-pipeline readers that rebuild it from compiled
 * content. ConversationReader reads the face list and then the dialogue list, and ReadObject hands
 * each Dialogue in that list to the reader registered for Dialogue, DialogueReader.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace SharedContent
{
    /// <summary>
    /// Struct housing a list of dialogues.
    /// </summary>
    public struct Conversation
    {
        public List<CommunicationFace> Faces;
        public List<Dialogue> dialogues;
    }

    /// <summary>
    /// A struct that defines the text and face shown during a particular step of dialogue.
    /// </summary>
    public struct Dialogue
    {
        public CommunicationFace Face;
        public string Text;
        public List<CommunicationFace> RemoveFaces;
        public bool Distortion;
    }

    public class ConversationReader : ContentTypeReader<Conversation>
    {
        protected override Conversation Read(ContentReader input, Conversation existingInstance)
        {
            Conversation conversation = new Conversation();
            // These reads must follow the order in which the data was written, since the stream
            // has no field names; swapping them would misread the data.
            conversation.Faces = input.ReadObject<List<CommunicationFace>>();
            conversation.dialogues = input.ReadObject<List<Dialogue>>();
            return conversation;
        }
    }

    public class DialogueReader : ContentTypeReader<Dialogue>
    {
        protected override Dialogue Read(ContentReader input, Dialogue existingInstance)
        {
            Dialogue dialogue = new Dialogue();
            // Reads the face, the text, the faces to remove and the distortion flag in stream
            // order; existingInstance is ignored and a new value is built each time.
            dialogue.Face = input.ReadObject<CommunicationFace>();
            dialogue.Text = input.ReadString();
            dialogue.RemoveFaces = input.ReadObject<List<CommunicationFace>>();
            dialogue.Distortion = input.ReadBoolean();
            return dialogue;
        }
    }
}
