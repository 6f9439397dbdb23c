/*
 * A popup scoreboard for a network session, with a single Resume entry that cancels the screen.
 * Each Draw fades the back buffer and draws a box, a centered title and a column header. It then
 * calls DrawGamer once per session gamer, with rows 90 pixels apart. Each row's numbers come from
 * the local MultiplayerScores, looked up by gamer Id.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace FunGame
{
    class ScoresScreen : MenuScreen
    {
        NetworkSession networkSession;

        PacketWriter writer = new PacketWriter();
        
        protected Texture2D menuBox;
        MenuEntry titleLabal;
        MenuEntry columnLabels;

        const float timeBetweenRequests = 2.0f;
        float currentTimeTillRequest;

        public ScoresScreen(NetworkSession networkSession) : base("", false)
        {
            this.networkSession = networkSession;
            // The left edge for rows and the column header is 380 pixels left of screen center.
            menuStartPosition = ScreenManager.centerOfScreen - new Vector2(380, -265);

            this.IsPopup = true;
            this.UseMenuBox = false;
            
            MenuEntry resumeGameMenuEntry = new MenuEntry(Resources.ResumeGame);
            resumeGameMenuEntry.Selected += this.OnCancel;
            resumeGameMenuEntry.UseLargeFont = false;
            this.MenuEntries.Add(resumeGameMenuEntry);

            this.titleLabal = new MenuEntry("SCORES");

            // A negative alignment pads each heading on the right to its width, so "Player" is
            // followed by 18 spaces to reach 24 characters.
            this.columnLabels = new MenuEntry(String.Format("{0,-24}{1,-35}{2,-26}{3,-20}", "Player", "Kills(Value)", "Damage", "Deaths"));
            this.columnLabels.UseLargeFont = false;
        }

        public override void LoadContent()
        {
            ContentManager content = this.ScreenManager.Game.Content;
            this.menuBox = content.Load<Texture2D>("Images/guiBox");

            base.LoadContent();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }

        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.FadeBackBufferToBlack(((int)TransitionAlpha * 2) / 3);
            
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.MediumFont;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 position = ScreenManager.centerOfScreen - new Vector2(380, 195);

            // Squaring TransitionPosition eases the movement. Position shifts left by up to 256
            // pixels while the screen transitions on, and right by up to 512 otherwise.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            this.ScreenManager.FadeBackBufferToBlack(((int)TransitionAlpha * 5) / 6);
            spriteBatch.Begin();
            spriteBatch.Draw(menuBox, ScreenManager.centerOfScreen, null, Color.White, 0f, new Vector2(menuBox.Width / 2, menuBox.Height / 2), 1f, SpriteEffects.None, 0);

            // The title is centered on screen by subtracting half its measured width, and placed
            // 70 pixels above the first row.
            Vector2 titleOrigin = ScreenManager.Font.MeasureString(titleLabal.Text) / 2;

            titleLabal.Draw(this, new Vector2(ScreenManager.centerOfScreen.X - titleOrigin.X, position.Y - 70), true, gameTime, false);
            // The header's bottom edge sits at center Y - 194, just below where the first row
            // starts at center Y - 195.
            columnLabels.Draw(this, new Vector2(menuStartPosition.X, ScreenManager.centerOfScreen.Y - 194 - columnLabels.GetHeight(this)), true, gameTime, false);

            // Rows follow AllGamers order. With four gamers they land at -195, -105, -15 and 75
            // pixels relative to center Y.
            foreach (NetworkGamer gamer in this.networkSession.AllGamers)
            {
                DrawGamer(gamer, position, gameTime);

                position.Y += 90;
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        void DrawGamer(NetworkGamer gamer, Vector2 position, GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.SmallFont;

            // Local gamers are drawn in navy and remote gamers in black; the host also gets "(H)"
            // after the gamertag.
            Color color = (gamer.IsLocal) ? Color.Navy : Color.Black;

            string gamertag = gamer.Gamertag;

            if (gamer.IsHost)
            {
                gamertag += "(H)";
            }

            PlayerScore playerScore = this.ScreenManager.LocalGameData.MultiplayerScores.GetPlayerScore(gamer.Id);
            
            TabMenuLabel nameLabel = new TabMenuLabel(color, gamertag, 0, this);

            TabMenuLabel killsLabel;
            TabMenuLabel damageLabel;
            TabMenuLabel deathsLabel;

            // When no score exists yet for this gamer Id, every column shows "0".
            if (playerScore != null)
            {
                // Kills are shown as count followed by total value, so 5 kills worth 120 appears
                // as "5 (120)".
                killsLabel = new TabMenuLabel(color, playerScore.TotalKills + " (" + playerScore.TotalValueOfKills + ")", 0, this);
                damageLabel = new TabMenuLabel(color, playerScore.TotalDamage.ToString(), 0, this);
                deathsLabel = new TabMenuLabel(color, playerScore.TotalDeaths.ToString(), 0, this);
            }
            else
            {
                killsLabel = new TabMenuLabel(color, "0", 0, this);
                damageLabel = new TabMenuLabel(color, "0", 0, this);
                deathsLabel = new TabMenuLabel(color, "0", 0, this);
            }

            Vector2 rowOrigin = new Vector2(menuStartPosition.X, position.Y);

            nameLabel.Position = rowOrigin;
            // Fixed offsets of 192, 470 and 693 pixels from the row's left edge line the columns
            // up under the header.
            killsLabel.Position = rowOrigin + new Vector2(192, 0);
            damageLabel.Position = rowOrigin + new Vector2(470, 0);
            deathsLabel.Position = rowOrigin + new Vector2(693, 0);

            nameLabel.Draw(gameTime);
            killsLabel.Draw(gameTime);
            damageLabel.Draw(gameTime);
            deathsLabel.Draw(gameTime);
                
        }

        /// <summary>
        /// Helper draws the menu entry in the currently selected color.
        /// </summary>
        Color FadeAlphaDuringTransition(Color color)
        {
            // Keeps the RGB channels and replaces only the alpha with TransitionAlpha.
            return new Color(color.R, color.G, color.B, TransitionAlpha);
        }
    }
}
