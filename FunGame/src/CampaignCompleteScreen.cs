/*
 * Shows the end-of-campaign sequence as five views stepped through by menu input: a sliding
 * "Campaign: COMPLETED" title, a spending summary with a portrait, two wrapped story messages and
 * a credits image, after which it returns to the main menu. HandleInput calls OnSelect, which
 * advances displayIndex and resets CurrentTransitionTime. Update advances that fade timer and
 * activeTime, and Draw reads both to fade text in and to open a mirrored panel. LoadContent must
 * run before Draw, because it loads the textures and builds the wrapped spending message. In trial
 * mode the text changes, and Draw adds a purchase prompt that HandleInput answers on the X button.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace FunGame
{
    public class CampaignCompleteScreen : GameScreen
    {
        string completeString1 = "Campaign:";
        string completeString2 = "COMPLETED";
        /// <summary>
        /// Left empty until LoadContent fills it from the player's total cash injections.
        /// </summary>
        string congratString0 = "";
        string congratString = "The Aurin have now joined the Human Alliance.  Much animosity still exists between the two races, but they are united, at least temporarily, to defeat this newly discovered alien race.  While the two races rebuild, the Aurin have agreed to engage in practice sessions with Abaddon.";
        string congratString2 = "Pilot, you must hone your skills in these scenarios to increase your rank and prove that you are worthy for the upcoming war.  Play these scenarios with other pilots over XBox Live to gain rank at a faster rate. \n \n \nGood luck out there!";
        string congratString3 = "Good luck out there, pilot!";
        Vector2 position = ScreenManager.centerOfScreen;
        Vector2 completeOrigin1, completeOrigin2, congratOrigin1, congratOrigin2, congratOrigin3;
        ContentManager content;
        /// <summary>
        /// Fade timer for the current view. It starts at the full IndexTransitionTime, OnSelect
        /// resets it to 0, and Update counts it back up, so Draw's Color.Lerp goes from transparent
        /// to white over one second.
        /// </summary>
        double CurrentTransitionTime = IndexTransitionTime;

        const double IndexTransitionTime = 1.0;
        Texture2D backgroundTexture, creditTexture;
        const float transitionTime = 1f;
        string repairString, cashString;
        float oldVolume = 1f;
        bool soundPlayed;
        /// <summary>
        /// Which view Draw shows: 0 title, 1 spending summary, 2 and 3 story messages, 4 credits.
        /// OnSelect leaves the screen once it passes 4.
        /// </summary>
        int displayIndex;
        Vector2 curveDelta = Vector2.Zero;
        Curve bounceCurve = new Curve();
        CurveKey key0 = new CurveKey(0f, 0f);
        CurveKey key1 = new CurveKey(.125f, 50f);
        CurveKey key2 = new CurveKey(1f, -4000f);
        Texture2D backTexture;
        bool playSound;
        /// <summary>
        /// Seconds spent Active after the first advance. Update only adds to it once displayIndex
        /// is above 0, and it is never reset, so the panel animation and the one-second input gate
        /// run once for the whole screen.
        /// </summary>
        double activeTime = .01f;
        /// <summary>
        /// The first quarter second widens the panel to full width; the next quarter second opens
        /// it vertically, as computed in Draw.
        /// </summary>
        const double expandTime = .25;
        const double expand2Time = .25;
        
        public CampaignCompleteScreen(ScreenManager screenManager)
        {
            // Trial mode swaps the heading and both story messages before they are measured and
            // wrapped below, so the origins match the text actually shown.
            if (screenManager.IsTrialMode)
            {
                completeString1 = "Trial Mode:";
                congratString = "Abaddon has now begun it's journey back to Earth.  Purchase the full version to find out what happens next!";
                congratString2 = "Check out www.spacegame.example for news and updates!";
            }
            // Half the measured size is used as the draw origin, which centres each heading on the
            // point where it is drawn.
            completeOrigin1 = screenManager.Font.MeasureString(completeString1) / 2;
            completeOrigin2 = screenManager.Font.MeasureString(completeString2) / 2;
            TransitionOnTime = TimeSpan.FromSeconds(2);
            // The story messages are wrapped to the 800-pixel limit once here rather than on every
            // frame.
            congratString = parseText(congratString, screenManager.DoorFont);
            congratString2 = parseText(congratString2, screenManager.DoorFont);
            congratOrigin1 = screenManager.Font.MeasureString(congratString) / 2;
            // An X origin of 400, half the 800-pixel wrap limit, puts the left edge of the wrapped
            // text 400 pixels left of its draw point; all three message views share this origin.
            congratOrigin1.X = 400;
        }

        /// <summary>
        /// Greedy word wrap. Words split on single spaces are appended with a trailing space until
        /// adding the next word would make the measured size vector longer than 800; the current
        /// line is then flushed with a newline. The vector's length combines width and height, so
        /// line height counts toward the limit too. For example, if "A B" measures under 800 but "A
        /// B C" over, "A B " is flushed and C starts the next line.
        /// </summary>
        private string parseText(string text, SpriteFont font)
        {
            string ret = string.Empty;
            string currentString = string.Empty;
            string[] words = text.Split(' ');
            foreach (var s in words)
            {
                if (font.MeasureString(currentString + s).Length() > 800f)
                {
                    ret += currentString + '\n';
                    currentString = string.Empty;
                }
                currentString += s + ' ';
            }
            // The last line gets no newline after it and keeps its trailing space.
            return ret + currentString;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // On the title view, confirm always works. On later views it is ignored until
                // activeTime passes one second, giving the panel time to open. Since activeTime is
                // never reset, this gate only matters for that first second. Cancel below skips
                // the gate and plays no sound.
                if (activeTime > IndexTransitionTime || displayIndex == 0)
                {
                    OnSelect(playerIndex);
                    ScreenManager.AudioManager.PlaySound("MenuAccept");
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                OnSelect(playerIndex);
            // The X button opens the marketplace only in trial mode. If the player can't buy, only
            // the not-signed-in and privileges failures get a message box; any other failure
            // reason does nothing.
            if (ScreenManager.IsTrialMode && input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                var purchFailure = PurchaseFailure.None;
                if (playerIndex.CanPlayerBuyGame(ref purchFailure))
                    Guide.ShowMarketplace(playerIndex);
                else
                {
                    if (purchFailure == PurchaseFailure.NotSignedIn)
                        ScreenManager.AddScreen(new MessageBoxScreen("Please sign in first!"), playerIndex);
                    else if (purchFailure == PurchaseFailure.Privileges)
                        ScreenManager.AddScreen(new MessageBoxScreen("This controller has insufficient privileges to purchase game!"), playerIndex);

                }
            }
        }

        /// <summary>
        /// Advances one view per call, but only while the screen is fully Active, so input during a
        /// transition is dropped. Resetting CurrentTransitionTime restarts the fade for the new
        /// view. When the count reaches 5, it pushes a background screen and the main menu with no
        /// controlling player, then exits itself.
        /// </summary>
        protected virtual void OnSelect(PlayerIndex playerIndex)
        {
            if ((ScreenState == ScreenState.Active))
            {
                CurrentTransitionTime = 0;
                displayIndex++;
                if (displayIndex > 4)
                {
                    ScreenManager.AddScreen(new BackgroundScreen(), null);
                    MainMenuScreen mms = new MainMenuScreen();
                    ScreenManager.AddScreen(mms, null);
                    ExitScreen();
                }



            }
        }

        public override void LoadContent()
        {
            // The screen's own ContentManager is created once and reused if LoadContent runs
            // again; backTexture comes from the game's shared content manager instead.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            backTexture = ScreenManager.Game.Content.Load<Texture2D>("images\\pilotinfohalf");
            backgroundTexture = content.Load<Texture2D>("titleScreen720p");
            // The music volume is saved before the title song starts, so Update can ramp back up
            // to it and restore it.
            oldVolume = ScreenManager.AudioManager.MusicVolume;
            ScreenManager.AudioManager.PlaySong("AbaddonTitle");
            creditTexture = content.Load<Texture2D>("Images/credits");
            // The 150000 threshold matches the one Draw uses to pick the portrait, so message and
            // picture agree: 0 gives one text, up to 150000 inclusive another, and above it a
            // third.
            if (ScreenManager.LocalPlayerData.TotalCashInjections == 0)
            {
                congratString0 = "You completed the campaign without any help!  Cockroaches beware, Vivaldi is on the prowl!";
            }
            else
            {
                congratString0 = "The fleet spent " + ScreenManager.LocalPlayerData.TotalCashInjections.ToString() + " units of green matter to help you complete your missions.  ";
                if (ScreenManager.LocalPlayerData.TotalCashInjections <= 150000f)
                {
                    congratString0 += "Not bad, pilot, but Vivaldi could have used those resources for an upgrade!  Complete the campaign with out accepting any help.";
                }
                else
                {
                    congratString0 += "Vivaldi isn't happy with his puny Mk1 Laser.  Can you complete the campaign using less than 150,000 units of green matter?";
                }
            }
            // Wrapped with MediumFont, the same font Draw uses for this string.
            congratString0 = parseText(congratString0, ScreenManager.MediumFont);

        }
        

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
           
            // Passes coveredByOtherScreen as false and stillActive as true, so the base update is
            // never told this screen is covered, even while a message box sits on top of it.
            base.Update(gameTime, otherScreenHasFocus, false, true);
            if ((ScreenState == ScreenState.Active) && displayIndex > 0)
                activeTime += gameTime.ElapsedGameTime.TotalSeconds;
            // The panel sound fires once, when activeTime first passes expandTime. Since
            // activeTime starts at 0.01 and only grows after the first advance, this is about a
            // quarter second into the summary view.
            if (!playSound && activeTime > expandTime)
            {
                ScreenManager.AudioManager.PlaySound("ScreenOn");
                playSound = true;
            }
            if (ScreenState == ScreenState.TransitionOn)
            {
                // Fades the music in during TransitionOn: the volume is oldVolume times (1 -
                // TransitionPosition). For example, a position of 0.25 gives 75% of oldVolume.
                ScreenManager.AudioManager.MusicVolume = MathHelper.Lerp(0, oldVolume, 1-TransitionPosition); 
            }
            else
            {
                ScreenManager.AudioManager.MusicVolume = oldVolume;
            }
            // The slam sound plays once, on the first update in which the screen is Active, which
            // is also when Draw first shows COMPLETED.
            if ((ScreenState == ScreenState.Active) && (!soundPlayed))
            {
                ScreenManager.AudioManager.PlaySound("Slam");
                soundPlayed = true;
            }
            // The fade timer stops counting once it reaches one second.
            if (CurrentTransitionTime < IndexTransitionTime)
                CurrentTransitionTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0,
                                                 viewport.Width, viewport.Height);
            // Background brightness follows the transition alpha but is capped at 127, about half,
            // so text stays readable over it.
            byte fade = TransitionAlpha;
            if (fade > 127)
                fade = 127;
            // curveDelta shifts the trial purchase prompt horizontally, evaluated at 1 -
            // activeTime.
            curveDelta.X = bounceCurve.Evaluate((float)(1 - activeTime));
            // Panel width grows from 0 to 1280 over the first 0.25 s of activeTime, then height
            // shrinks from 235 to 0 over the next 0.25 s. For example, at activeTime 0.375,
            // leftTime is 1 and rightTime 0.5, giving width 1280 and height 117.
            float leftTime = MathHelper.Clamp((float)(activeTime / expandTime), 0, 1);
            float rightTime = 1 - MathHelper.Clamp((float)((activeTime - expandTime) / expand2Time), 0, 1);
            int width = (int)(1280 * leftTime);
            int height = (int)(235 * rightTime);


            
            spriteBatch.Begin();
            
            spriteBatch.Draw(backgroundTexture, fullscreen,
                new Color(fade, fade, fade));
            if (displayIndex > 0)
            {
                // The panel is mirrored around y = 360. The top copy spans from height down to
                // 360, and the vertically flipped copy from 360 to 720 - height; both are cropped
                // horizontally around x = 640. With height 235 the open strip is 250 pixels tall;
                // at 0 it covers all 720.
                ScreenManager.SpriteBatch.Draw(backTexture, 
                    new Rectangle(640 - width / 2, height, width, 360 - height),
                    new Rectangle(640 - width / 2, 0, width, 360 - height), Color.White);
                ScreenManager.SpriteBatch.Draw(backTexture,
                    new Rectangle(640 - width / 2, 360, width, 360 - height),
                    new Rectangle(640 - width / 2, 0, width, 360 - height), Color.White, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
            }
            // Squaring TransitionPosition eases the slide. At a position of 0.5 the text sits 0.25
            // × 1024 = 256 pixels left of centre while transitioning on, and 128 pixels while
            // transitioning off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            Vector2 textVector = new Vector2(ScreenManager.centerOfScreen.X, ScreenManager.centerOfScreen.Y);
            if (ScreenState == ScreenState.TransitionOn)
                textVector.X -= transitionOffset * 1024;
            else
                textVector.X -= transitionOffset * 512;

            if (displayIndex == 0)
            {
                spriteBatch.DrawString(ScreenManager.Font, completeString1, textVector-new Vector2(0,100),
                    Color.White, 0, completeOrigin1, 1.0f, SpriteEffects.None, 1);
                // COMPLETED is drawn only once the screen is Active, at the fixed centre rather
                // than the sliding position, so it appears together with the slam sound.
                if (ScreenState == ScreenState.Active)
                {
                    spriteBatch.DrawString(ScreenManager.Font, completeString2, ScreenManager.centerOfScreen,
                    Color.White, 0, completeOrigin2, 1.0f, SpriteEffects.None, 1);
                }
            }
            else if (displayIndex == 1)
            {
                // The summary waits until activeTime passes one second, after the panel has
                // finished opening at 0.5 s.
                if (activeTime > IndexTransitionTime)
                {
                    var col = Color.Lerp(Color.TransparentBlack, Color.White, (float)(CurrentTransitionTime / IndexTransitionTime));
                    
                    spriteBatch.DrawString(ScreenManager.MediumFont, congratString0, ScreenManager.centerOfScreen-new Vector2(0,100),
                        col, 0, congratOrigin1, 1.0f, SpriteEffects.None, 1);
                    // The portrait uses the same cash thresholds as LoadContent's message, and
                    // each portrait is drawn centred 90 pixels below screen centre.
                    if (ScreenManager.LocalPlayerData.TotalCashInjections == 0)
                    {
                        spriteBatch.Draw(AbaddonContent.Vivaldi3, ScreenManager.centerOfScreen + new Vector2(0, 90), null, Color.White, 0, new Vector2(AbaddonContent.Vivaldi3.Width, AbaddonContent.Vivaldi3.Height) / 2, 1, SpriteEffects.None, 1);
                    }
                    else if (ScreenManager.LocalPlayerData.TotalCashInjections <= 150000f)
                    {
                        spriteBatch.Draw(AbaddonContent.Vivaldi2, ScreenManager.centerOfScreen + new Vector2(0, 90), null, Color.White, 0, new Vector2(AbaddonContent.Vivaldi2.Width, AbaddonContent.Vivaldi2.Height) / 2, 1, SpriteEffects.None, 1);
                    }
                    else if (ScreenManager.LocalPlayerData.TotalCashInjections > 150000f)
                    {
                        spriteBatch.Draw(AbaddonContent.Vivaldi1, ScreenManager.centerOfScreen + new Vector2(0, 90), null, Color.White, 0, new Vector2(AbaddonContent.Vivaldi1.Width, AbaddonContent.Vivaldi1.Height) / 2, 1, SpriteEffects.None, 1);
                    }

                }
            }
            else if (displayIndex == 2)
            {

                var col = Color.Lerp(Color.TransparentBlack, Color.White, (float)(CurrentTransitionTime / IndexTransitionTime));
                spriteBatch.DrawString(ScreenManager.MediumFont, congratString, ScreenManager.centerOfScreen,
                    col, 0, congratOrigin1, 1.0f, SpriteEffects.None, 1);
                
               
            }
            else if (displayIndex == 3)
            {

                var col = Color.Lerp(Color.TransparentBlack, Color.White, (float)(CurrentTransitionTime / IndexTransitionTime));
                spriteBatch.DrawString(ScreenManager.MediumFont, congratString2, ScreenManager.centerOfScreen,
                    col, 0, congratOrigin1, 1.0f, SpriteEffects.None, 1);


            }
            else
            {
                // Index 4 shows the credits image fading in from the top-left corner; OnSelect
                // exits before any higher index is drawn.
                var col = Color.Lerp(Color.TransparentBlack, Color.White, (float)(CurrentTransitionTime / IndexTransitionTime));
                spriteBatch.Draw(creditTexture, Vector2.Zero, null, col);
                
            }
            // The trial purchase prompt is rebuilt every frame: a label at (128, 624) shifted by
            // curveDelta, then the X button icon placed 5 pixels right of the label and 16 pixels
            // higher.
            if (displayIndex > 0 && ScreenManager.IsTrialMode)
            {
                TabMenuLabel tml = new TabMenuLabel(Color.Black, "Purchase:", 0, this);
                tml.Position = new Vector2(128, 624) + curveDelta;
                tml.Draw(gameTime);
                TabMenuPicture tmp = new TabMenuPicture(new Vector2(32, 32), 0, this);
                tmp.Texture = AbaddonContent.X;
                tmp.Position = tml.Position + new Vector2(tml.GetWidth(this) + 5, -16);
                tmp.Draw(gameTime);
            }
            spriteBatch.End();

            // The base draw runs after this screen's sprite batch has ended.
            base.Draw(gameTime);
        }
    }
}
