using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics.PackedVector;



namespace FunGame
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        // Visual elements.
        int selectedEntry;
        string menuTitle;
        protected Texture2D guiBox;
        protected Texture2D guiBoxLong;
        protected Texture2D spinner;
        float orientation;

        protected bool displayTitle;
        List<MenuEntry> menuEntries = new List<MenuEntry>();

        /// <summary>
        /// This is the top-left of the first entry; the menu box is drawn relative to it.
        /// </summary>
        protected Vector2 menuStartPosition = new Vector2(920, 244);
        protected bool diaganol = true;
        public bool UseMenuBox = true;
        #endregion

        #region Properties


        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }
        public bool DisplayTitle
        {
            set { displayTitle = value; }
            get { return displayTitle; }
        }

        public int CurrentSelection { get { return selectedEntry; } }
        /// <summary>
        /// Copied from Update each frame; a covered menu draws neither box nor entries.
        /// </summary>
        bool covered = true;
        public bool Centered { get; set; }
        /// <summary>
        /// While true, the box slides in and entries stay hidden during transition on. Draw clears
        /// it once the screen is Active.
        /// </summary>
        public bool First { get; set; }
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle, bool diaganol)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);
            this.diaganol = diaganol;
        }

        public override void LoadContent()
        {
            guiBox = ScreenManager.Game.Content.Load<Texture2D>("Images/iguiBox");
            guiBoxLong = ScreenManager.Game.Content.Load<Texture2D>("images/guiboxlong");
            spinner = ScreenManager.Game.Content.Load<Texture2D>("images/spinner3");
            base.LoadContent();
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Moving up skips disabled entries. Past the top it wraps to the last entry and
                // skips upward again, without a second wrap.
                selectedEntry--;
                if (selectedEntry >= 0 && menuEntries[selectedEntry].Disabled)
                {
                    while (selectedEntry >= 0 && menuEntries[selectedEntry].Disabled)
                    {
                        selectedEntry--;
                    }
                }

                ScreenManager.AudioManager.PlaySound("MenuChange");

                if (selectedEntry < 0)
                {
                    selectedEntry = menuEntries.Count - 1;

                    if (selectedEntry >= 0 && menuEntries[selectedEntry].Disabled)
                    {
                        while (selectedEntry >= 0 && menuEntries[selectedEntry].Disabled)
                        {
                            selectedEntry--;
                        }
                    }
                }
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                // Moving down works the same way: skip disabled entries, wrap to 0, then skip
                // again.
                selectedEntry++;

                if (selectedEntry < menuEntries.Count && menuEntries[selectedEntry].Disabled)
                {
                    while (selectedEntry < menuEntries.Count && menuEntries[selectedEntry].Disabled)
                    {
                        selectedEntry++;
                    }
                }

                ScreenManager.AudioManager.PlaySound("MenuChange");
                if (selectedEntry >= menuEntries.Count)
                {
                    selectedEntry = 0;
                    if (selectedEntry < menuEntries.Count && menuEntries[selectedEntry].Disabled)
                    {
                        while (selectedEntry < menuEntries.Count && menuEntries[selectedEntry].Disabled)
                        {
                            selectedEntry++;
                        }
                    }
                }
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
                ScreenManager.AudioManager.PlaySound("MenuAccept");
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen, bool stillActive)
        {
            this.covered = coveredByOtherScreen;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only an active screen marks an entry as selected, so entries of a screen without
                // focus show no highlight.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }
        public override void  DrawGlow(GameTime gameTime)
        {
        }

        float offSetX = 0;
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 position = this.menuStartPosition;

            // Fading effect for TransitionPosition.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).

            Vector2 rectanglePosition = new Vector2();
            // The box sits 255 left of and 54 above the first entry, at (665, 190) with the
            // default start.
            rectanglePosition = menuStartPosition + new Vector2(-255, -54);
            Color iguiColor = Color.White;
            // Draw each menu entry in turn.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            if (!covered && UseMenuBox)
            {
                if (this.First && this.ScreenState == FunGame.ScreenState.TransitionOn)
                {
                    // transitionOffset is TransitionPosition squared, so at TransitionPosition 0.5
                    // the box is 100 px right of its place; the slide eases out as it nears 0.
                    rectanglePosition.X += transitionOffset * 400;
                }

                if( this.First && this.ScreenState == ScreenState.Active)
                {
                    this.First = false;
                }
                Color tempColor;
                tempColor = iguiColor;
                // Spinners are drawn at most half-transparent, with alpha capped at 126.
                tempColor.A = Math.Min(iguiColor.A, (byte)126);
                this.ScreenManager.SpriteBatch.Draw(spinner, new Vector2(rectanglePosition.X, rectanglePosition.Y) + new Vector2(428.5f, 300.44f), null, tempColor, orientation, new Vector2(spinner.Width + 1, spinner.Height + 1) / 2, .401f, SpriteEffects.None, 0f);
                // The second spinner turns twice as fast in the opposite direction, offset by a
                // quarter turn.
                this.ScreenManager.SpriteBatch.Draw(spinner, new Vector2(rectanglePosition.X, rectanglePosition.Y) + new Vector2(428.45f, 347.45f), null, tempColor, -orientation * 2f + MathHelper.PiOver2, new Vector2(spinner.Width + 1, spinner.Height + 1) / 2, .401f, SpriteEffects.None, 0f);
                this.ScreenManager.SpriteBatch.Draw(guiBox, new Vector2(rectanglePosition.X, rectanglePosition.Y), null, iguiColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                // Orientation advances per draw, not per second.
                orientation += .05f;
            }
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);
                if (!this.First || this.ScreenState != FunGame.ScreenState.TransitionOn)
                {
                    if (!covered)
                    {
                        menuEntry.Draw(this, position, isSelected, gameTime, Centered);
                    }
                }
                // Height is added even for hidden entries, so the layout does not jump when they
                // appear.
                position.Y += menuEntry.GetHeight(this);
                // In the diagonal layout each entry sits 50 px right of the one above.
                if (diaganol)
                    position.X += 50;
            }
            if (displayTitle)
            {
                // x is half of a 1066-wide screen; the title rises by up to 100 px as it
                // transitions.
                Vector2 titlePosition = new Vector2(1066 / 2, 80);
                Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
                // The title fades with TransitionAlpha.
                Color titleColor = new Color(192, 192, 192, (int)TransitionAlpha);
                float titleScale = 1.25f;
                titlePosition.Y -= transitionOffset * 100;
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                       titleOrigin, titleScale, SpriteEffects.None, 0);

            }
            spriteBatch.End();
        }


        #endregion
    }
}
