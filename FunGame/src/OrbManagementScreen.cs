/*
 * A popup screen that dims whatever lies beneath it and hosts an orb inventory menu. It forwards
 * directional and face-button input to that menu and draws a centred help line under it. Loading
 * resets the player's power orb inventory before the menu fetches its items, and cancelling
 * replaces this screen with a new main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    internal class OrbManagementScreen : GameScreen
    {
        private OrbInventoryMenu menu;
        public OrbManagementScreen()
        {
            menu = new OrbInventoryMenu(false, 0, this);
            // Offsets the menu's top-left corner up and left of screen centre by 380 by 335
            // pixels.
            menu.Position = ScreenManager.centerOfScreen - new Vector2(380, 335);
            IsPopup = true;
        }

        #region Graphics

        public override void LoadContent()
        {
            // Runs before menu.UpdateMenuItems below, so the items the menu lists are read after
            // the reset.
            this.ScreenManager.LocalPlayerData.ResetPowerOrbIventory();
            menu.LoadContent();
            base.LoadContent();

            menu.UpdateMenuItems();
        }

        /// <summary>
        /// Hadles user input for this menu screen.  Exit when required
        /// </summary>
        /// <param name="input">User input state</param>
        public override void HandleInput(InputState input)
        {
            // Each direction is tested with its own if, so several moves can be applied in one
            // frame.
            if (input.IsMenuUp(ControllingPlayer))
            {
                menu.MenuUp(true);
            }
            if (input.IsMenuDown(ControllingPlayer))
            {
                menu.MenuDown(true);
            }
            if (input.IsMenuLeft(ControllingPlayer))
            {
                menu.MenuLeft(true);
            }
            if (input.IsMenuRight(ControllingPlayer))
            {
                menu.MenuRight(true);
            }
            PlayerIndex playerIndex;
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex))
            {
                menu.Select2(playerIndex);
            }
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                menu.Select3(playerIndex);
            }
            // The else if gives a tab selection priority over cancel when both arrive in the same
            // frame.
            if (input.IsTabMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Integer scaling of the transition alpha: at 255 the backdrop fades by 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            spriteBatch.Begin();
            menu.Draw(gameTime);

            TabMenuLabel helpLabel = new TabMenuLabel(new Color((byte)0, (byte)139, (byte)139, TransitionAlpha), "Combine 3 orbs of the same level and type to obtain a more powerful orb of the same type.", 0, this);
            helpLabel.Color = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);
            // Centres the label horizontally by shifting it left by half its width, at a fixed
            // height of 550.
            helpLabel.Position = new Vector2(ScreenManager.centerOfScreen.X, 550) - new Vector2((helpLabel.GetWidth(this) / 2) * 1, 0);
            helpLabel.Scale = 1;
            helpLabel.Draw(gameTime);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        #endregion

        #region Update and Handle Input

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen,
                                                       bool stillActive)
        {
            menu.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }

        #endregion

        #region Menu logic and Notifications

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            MainMenuScreen newMenu = new MainMenuScreen();

            // The main menu is added before ExitScreen is called, so a replacement screen is
            // queued before this one begins leaving.
            ScreenManager.AddScreen(newMenu, playerIndex);

            ExitScreen();
        }


        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
        }

        /// <summary>
        /// Empty here, so a tab selection has no effect unless a subclass overrides it.
        /// </summary>
        protected virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
        }

        #endregion

    }
}
