/*
 * Shows short on-screen button prompts, kept in a fixed pool of ten ControllerNotification objects
 * that are reused rather than allocated. AddNotification takes a free node unless the player has
 * prompts turned off or the pool is full. If an active note already has the same text, it
 * refreshes that note instead of adding a copy. Update ages every active note and returns any
 * older than notificationPhaseOut milliseconds to the pool. Draw lists at most three active notes,
 * stacked below a right-aligned anchor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
	public class ControllerInfoGUI
	{
		/// <summary>
		/// Lifetime in milliseconds. Update recycles notes past it, and Draw passes it on to each
		/// note.
		/// </summary>
		const int notificationPhaseOut = 700;
		const int lineHeight = 30;
		const int maxNotifications = 3;
		const int notificationAlphaIncreasePerFrame = 5;

		private Pool<ControllerNotification> notePool = new Pool<ControllerNotification>(10);
        public Pool<ControllerNotification> NotePool { get { return notePool; } }

        private PlayerData playerData;
        private float xScale = ScreenManager.scaleTo720p.X;
        private float yScale = ScreenManager.scaleTo720p.Y;

        public ControllerInfoGUI( PlayerData playerData )
        {
            this.playerData = playerData;
        }

        /// <summary>
        /// True only when a node with this ID is also active, so IDs left on returned nodes are
        /// ignored.
        /// </summary>
        public bool HasID(int id)
        {
            foreach (Pool<ControllerNotification>.Node item in notePool.NodeArray)
            {
                if (id == item.Item.ID)
                {
                    if (notePool.IsNodeActive(item))
                        return true;
                }
            }
            return false;
        }

        public void AddNotification(string text, ControllerInfoType controlType, Color color, double timeStamp)
        {
            if (playerData.ControllerInfo == false || notePool.AvailableCount == 0)
                return;

            foreach (Pool<ControllerNotification>.Node item in notePool.NodeArray)
            {
                ControllerNotification note = item.Item;
                // Resetting the age keeps a repeated prompt on screen instead of adding a
                // duplicate line.
                if (text == note.Text && notePool.IsNodeActive(item))
                {
                    note.TimeSinceCreation = 0;
                    return;
                }
            }

            ControllerNotification newNote = notePool.Get().Item;
            // This overload always stores ID -1.
            newNote.Initialize(text, controlType, color, -1);
            newNote.TimeStamp = timeStamp;
        }

		public void AddNotification(string text, ControllerInfoType controlType, Color color, int id, double timeStamp)
		{
			if (playerData.ControllerInfo == false || notePool.AvailableCount == 0)
                return;

            foreach (Pool<ControllerNotification>.Node item in notePool.NodeArray)
            {
                ControllerNotification note = item.Item;
                if (text == note.Text && notePool.IsNodeActive(item))
                {
                    note.TimeSinceCreation = 0;
                    return;
                }
            }

            // This overload also drops the request if any active note already shows the same
            // control type, even when its text differs.
            foreach (Pool<ControllerNotification>.Node item in notePool.NodeArray)
            {
                ControllerNotification note = item.Item;
                if (controlType == note.controlType && notePool.IsNodeActive(item))
                {
                    return;
                }
            }

			ControllerNotification newNote = notePool.Get().Item;
            newNote.Initialize(text, controlType, color, id);
            newNote.TimeStamp = timeStamp;
		}

		public void Update (GameTime gameTime)
		{
			// Truncated to whole milliseconds, so a 16.67 ms frame ages notes by 16.
			int msElapsed = (int)gameTime.ElapsedGameTime.TotalMilliseconds;


			if (notePool.ActiveCount == 0)
				return;

			foreach (Pool<ControllerNotification>.Node item in notePool.NodeArray)
			{
			    if (notePool.IsNodeActive(item))
			    {
			        item.Item.Update(msElapsed);
			    }
			}

            // Aging runs in its own pass before recycling, so a note pushed past 700 ms this frame
            // is returned in the same Update.
            foreach (Pool<ControllerNotification>.Node item in notePool.NodeArray)
            {
                if (notePool.IsNodeActive(item) && item.Item.TimeSinceCreation > notificationPhaseOut)
                {
                    notePool.Return(item);
                }
            }
	    }

        public void Draw(GameTime gameTime, SpriteFont font, SpriteBatch spriteBatch)
		{
			// Additive blending brightens the prompts over the scene.
			spriteBatch.Begin(SpriteBlendMode.Additive);

            int drawIndex = 0;
            foreach (Pool<ControllerNotification>.Node item in notePool.NodeArray)
            {
                // drawIndex counts only drawn notes, so inactive nodes leave no gaps and pool
                // order sets line order. Active notes beyond the third stay alive but are not
                // drawn.
                if (notePool.IsNodeActive(item) && drawIndex < maxNotifications)
                {
                    ControllerNotification note = item.Item;
                    // The anchor is scaled from 720p coordinates. Subtracting the text width below
                    // makes every line end at the same x.
                    Vector2 notePosition = new Vector2(1050 * xScale, 190 * yScale);

                    Texture2D controlImage = null;
                    if (note.controlType == ControllerInfoType.RepairTurret)
                    {
                        controlImage = AbaddonContent.Y;
                    }
                    else if (note.controlType == ControllerInfoType.RepairBase)
                    {
                        controlImage = AbaddonContent.X;
                    }
                    else if (note.controlType == ControllerInfoType.Docking)
                    {
                        controlImage = AbaddonContent.B;
                    }
                    else if (note.controlType == ControllerInfoType.AddGunner)
                    {
                        controlImage = AbaddonContent.Start;
                    }
                    else if (note.controlType == ControllerInfoType.NewGunner)
                    {
                        controlImage = AbaddonContent.LeftThumbStick;;
                    }

                    notePosition.X -= font.MeasureString(note.Text).X;

                    // Line spacing is a fixed 30 pixels and, unlike the anchor, is not scaled.
                    Vector2 position = notePosition + new Vector2(0, lineHeight) * drawIndex;
                    if (controlImage != null)
                    {
                        // The last argument is true only when the thumbstick image was chosen.
                        note.Draw(position, spriteBatch, font, controlImage, notificationPhaseOut, controlImage == AbaddonContent.LeftThumbStick);
                    }
                    else
                    {
                        // Notes of any other control type are drawn with no image.
                        note.Draw(position, spriteBatch, font, null, notificationPhaseOut, false);
                    }

                    drawIndex++;
                }
            }
            spriteBatch.End();
		}
	}
}
