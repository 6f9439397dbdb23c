/*
 * Shows a conversation one dialogue at a time. The current dialogue's text is word-wrapped and
 * typed out over several frames, while every visible speaker portrait is drawn along the top; the
 * speaking one is enlarged and pulses. The constructors copy the dialogues into a working list
 * whose head is always the dialogue on screen. Pressing A calls SkipDialogue, which pops that
 * head, adds the next speaker's face if it is new and hides the faces the finished dialogue lists.
 * After the last dialogue, or on Y at any time, the screen closes through OnCancel. LoadContent
 * and Update choose popup mode from how many gamers share the network session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FunGame;
using SharedContent;
using static FunGame.XInputHelper;

namespace FunGame
{
    class ConversationScreen : GameScreen
    {
        /// <summary>
        /// Alpha passed to FadeBackBufferToBlack on every Draw; callers may change it, as the pilot
        /// profile screen does by setting 230.
        /// </summary>
        public int FadeMultiplier = 171;

        Conversation conversation;

        /// <summary>
        /// Portrait textures keyed by the integer value of CommunicationFace. Draw looks faces up
        /// with (int)face, so a face value with no entry here makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<int, Texture2D> communicationFaceTextures = new Dictionary<int, Texture2D>();
        Vector2 messageStartPos = new Vector2(128, 72);
        /// <summary>
        /// Pixels added to every portrait's x position on top of the even spacing.
        /// </summary>
        const int faceBuffer = 128;
        /// <summary>
        /// Milliseconds per typed character. At 10, a 300-character wrapped text takes 3 seconds;
        /// at 0 the whole text appears on the first Draw.
        /// </summary>
        int delayInMilliseconds = 10;    // increase this to decrease text speed

        /// <summary>
        /// Dialogue is a value type, because it is used as Nullable, so this holds a copy of
        /// dialogList[0] taken in the constructors and after every advance.
        /// </summary>
        Dialogue? currentDialogue = null;
        List<Dialogue> dialogList = new List<Dialogue>();

        /// <summary>
        /// Stops the typing work in Draw once the whole text is shown; SkipDialogue resets it.
        /// </summary>
        bool isDoneDrawing = false;
        string typedText;
        /// <summary>
        /// Characters revealed so far, kept as a double so fractional progress from short frames
        /// carries over between frames instead of being lost.
        /// </summary>
        double typedTextLength = 0;

        SpriteFont font;
        Texture2D boxTexture;
        /// <summary>
        /// One scale per visible face, in conversation.Faces order. Draw indexes it with a counter
        /// that skips hidden faces, so its length must match the visible count.
        /// </summary>
        List<float> scales = new List<float>();
        /// <summary>
        /// Faces hidden by earlier dialogues. They stay in conversation.Faces but are skipped both
        /// when drawing and when spacing the portraits.
        /// </summary>
        List<CommunicationFace> removeFaces = new List<CommunicationFace>();

        NetworkSession networkSession;

        #region Initialization

        /// <summary>
        /// Reads dialogList[0], so the conversation needs at least one dialogue. Each face starts
        /// at .5, the smallest scale Draw allows.
        /// </summary>
        public ConversationScreen(Conversation conversation)
        {
            this.conversation = conversation;

            foreach (Dialogue dialogue in conversation.dialogues)
            {
                dialogList.Add(dialogue);
            }
            foreach (CommunicationFace face in conversation.Faces)
            {
                scales.Add(.5f);
            }
            currentDialogue = dialogList[0];
        }

        /// <summary>
        /// Same setup as the other constructor, but it also keeps the session that LoadContent and
        /// Update use to choose popup mode.
        /// </summary>
        public ConversationScreen(Conversation conversation, NetworkSession networkSession)
        {
            this.conversation = conversation;
            this.networkSession = networkSession;
            foreach (Dialogue dialogue in conversation.dialogues)
            {
                dialogList.Add(dialogue);
            }
            foreach (CommunicationFace face in conversation.Faces)
            {
                scales.Add(.5f);
            }
            currentDialogue = dialogList[0];
        }

        #endregion

        public override void LoadContent()
        {
            // Offline or alone, the screen is a full screen and background noise is shut off. With
            // two or more gamers it is a popup, so the screens beneath it do not transition off.
            if (networkSession == null ||
                (networkSession != null && networkSession.AllGamers.Count == 1))
            {
                ScreenManager.ShutOffNoise();
                IsPopup = false;
            }
            else IsPopup = true;

            ContentManager content = ScreenManager.Game.Content;

            communicationFaceTextures.Add(0, content.Load<Texture2D>("Images/FaceHero"));
            communicationFaceTextures.Add(1, content.Load<Texture2D>("Images/FaceFather"));
            communicationFaceTextures.Add(6, content.Load<Texture2D>("Images/FaceCommander"));
            communicationFaceTextures.Add(2, content.Load<Texture2D>("Images/FaceAlienMale"));
            communicationFaceTextures.Add(3, content.Load<Texture2D>("Images/FaceAlienFemale"));
            communicationFaceTextures.Add(4, content.Load<Texture2D>("Images/FaceAlienThird"));
            communicationFaceTextures.Add(5, content.Load<Texture2D>("Images/FaceMale"));
            communicationFaceTextures.Add(7, content.Load<Texture2D>("Images/FaceEngineer"));
            communicationFaceTextures.Add(8, content.Load<Texture2D>("Images/FaceCommunicationsOfficer"));
            communicationFaceTextures.Add(9, content.Load<Texture2D>("Images/FaceCouncil"));
            boxTexture = content.Load<Texture2D>("Images/guiBox");

            font = content.Load<SpriteFont>("lucida2");
        }

        

        /// <summary>
        /// Greedy word wrap to 760 pixels of font width. Each word is appended with a trailing
        /// space until adding the next word would pass the limit; the line so far is then closed
        /// with '\n'. Draw calls this every frame while typing, and the typed length counts the
        /// inserted newlines.
        /// </summary>
        private string parseText(string text)
        {
            string result = string.Empty;
            string finished = string.Empty;
            string[] splitText = text.Split(' ');

            foreach (string s in splitText)
            {
                if (font.MeasureString(result + s).Length() > 760)
                {
                    finished = finished + result + '\n';
                    result = string.Empty;
                }
                result = result + s + ' ';
            }
            return finished + result;
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
            PlayerIndex playerIndex;
            // Y ends the whole conversation at once; A advances by one dialogue.
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
                GC.Collect();
            }
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                SkipDialogue(playerIndex);
                GC.Collect();
            }
        }

       

        /// <summary>
        /// Advances to the next dialogue, or closes the conversation after the last one.
        /// </summary>
        public void SkipDialogue(PlayerIndex playerIndex)
        {
            // The head of dialogList is the dialogue on screen, so two or more entries mean there
            // is a next one to show.
            if (dialogList.Count > 1)
            {
                bool hasCommuFace = false;

                foreach (CommunicationFace face in conversation.Faces)
                {
                    if (face == dialogList[1].Face) hasCommuFace = true;
                }
                // A speaker not yet shown is appended to conversation.Faces, which changes the
                // Conversation object passed in. It gets a new scale of .5 so it grows in from the
                // smallest size.
                if (!hasCommuFace) 
                {
                    conversation.Faces.Add(dialogList[1].Face);
                    scales.Add(.5f);
                }

                // Remove old faces
                if (dialogList[0].RemoveFaces != null)
                {
                    // Each removed face drops the first scale entry, which keeps the number of
                    // scales equal to the number of visible faces.
                    foreach (CommunicationFace face in dialogList[0].RemoveFaces)
                    {
                        removeFaces.Add(face);
                        scales.RemoveAt(0);
                    }
                }
                // Dropping the head makes the next dialogue current. The typewriter state restarts
                // so its text types from the beginning.
                dialogList.RemoveAt(0);
                currentDialogue = dialogList[0];
                typedTextLength = 0;
                isDoneDrawing = false;
                return;
            }
            OnCancel(playerIndex);
        }

        #region Handle Input

        protected void OnCancel(PlayerIndex playerIndex)
        {
            // Both the Y path and the end of the last dialogue fire the LastConvoEnd trigger and
            // call XGamePad.RegainInput before the screen exits.
            ScreenManager.TriggerSystem.AttemptTrigger("LastConvoEnd", null, "", "");
            XGamePad.RegainInput();
            ExitScreen();
        }

        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            // Re-evaluated every frame because gamers can join or leave the session. Noise is shut
            // off only on the frame the screen turns into a popup, not on every frame it stays
            // one.
            bool oldIsPopup = IsPopup;
            if (networkSession != null && networkSession.AllGamers.Count > 1)
            {
                if (oldIsPopup == false)
                    ScreenManager.ShutOffNoise();
                IsPopup = true;
            }
            else
            {
                IsPopup = false;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.FadeBackBufferToBlack(FadeMultiplier);
            if (!isDoneDrawing && currentDialogue.HasValue)
            {
                string s = parseText(currentDialogue.Value.Text);
                if (delayInMilliseconds == 0)
                {
                    typedText = s;
                    isDoneDrawing = true;
                }
                else if (typedTextLength < s.Length)
                {
                    // At about 16.7 ms per frame and 10 ms per character, about 1.67 characters
                    // are added per frame; truncating to int then shows 1, 3 and 5 characters on
                    // the first three frames.
                    typedTextLength += gameTime.ElapsedGameTime.TotalMilliseconds / delayInMilliseconds;
                    if (typedTextLength >= s.Length)
                    {
                        // Clamped so Substring never reads past the end of the wrapped text.
                        typedTextLength = s.Length;
                        isDoneDrawing = true;
                    }
                    typedText = s.Substring(0, (int)typedTextLength);
                }
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            if (currentDialogue.HasValue)
            {
                Vector2 textPosition = new Vector2(265, 250);
                Color textColor = new Color(256, 256, 256, 256);
                spriteBatch.DrawString(font, typedText, textPosition, textColor, 0, new Vector2(0, 5), 1.0f, SpriteEffects.None, 1);
            }
            int j = 0;
            foreach (CommunicationFace face in conversation.Faces)
            {
                if (!removeFaces.Contains(face))
                {
                    // The speaker grows by .05 per frame and the others shrink by .05, so a change
                    // of speaker animates over a few frames. The clamp caps growth at a maximum
                    // that pulses between .7 and .75 about once a second, and keeps silent faces
                    // at .5.
                    if (face == currentDialogue.Value.Face)
                    {
                        scales[j] += .05f;
                    }
                    else
                    {
                        scales[j] -= .05f;
                    }
                    // Pulsate the speaking face
                    float max = .725f + .025f * (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6);
                    scales[j] = MathHelper.Clamp(scales[j], .5f, max);

                    Texture2D faceTexture = communicationFaceTextures[(int)face];
                    // Visible faces share 1024 pixels evenly. With two visible faces the step is
                    // 1024 / 3 = 341 by integer division, giving x = 469 and 810, both at y = 128
                    // and centered on the texture.
                    Vector2 facePosition = new Vector2(faceBuffer + 1024 / (conversation.Faces.Count - removeFaces.Count + 1) * (j + 1), 128);
                    spriteBatch.Draw(faceTexture, facePosition, null, Color.White, 0, new Vector2(faceTexture.Width, faceTexture.Height) / 2, scales[j], SpriteEffects.None, 1);

                    j++;
                }
            }

            // The button prompts are rebuilt every frame. Each icon sits five pixels right of its
            // label's width and 16 pixels higher.
            TabMenuLabel tabMenuLabel = new TabMenuLabel(Color.Black, "Skip Entire Conversation:", 0, this);
            tabMenuLabel.Position = new Vector2(710, 620);
            tabMenuLabel.Draw(gameTime);
            TabMenuPicture tabMenuPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
            tabMenuPicture.Texture = AbaddonContent.Y;
            tabMenuPicture.Position = tabMenuLabel.Position + new Vector2(tabMenuLabel.GetWidth(this) + 5, -16);
            tabMenuPicture.Draw(gameTime);

            string text = "Next:";
            // The last dialogue shows Exit because A then closes the conversation through
            // OnCancel.
            if (dialogList.Count == 1)
            {
                text = "Exit:";
            }
            tabMenuLabel = new TabMenuLabel(Color.Black, text, 0, this);
            tabMenuLabel.Position = new Vector2(250, 620);
            tabMenuLabel.Draw(gameTime);
            tabMenuPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
            tabMenuPicture.Texture = AbaddonContent.A;
            tabMenuPicture.Position = tabMenuLabel.Position + new Vector2(tabMenuLabel.GetWidth(this) + 5, -16);
            tabMenuPicture.Draw(gameTime);

            spriteBatch.End();

            base.Draw(gameTime);
        }

    }




}
