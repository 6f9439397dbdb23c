/*
 * Draws and drives a shop list inside a tab menu: a scrolling list of entries, a picture and typed
 * description, a block of stat rows with percentage differences, and the player's cash. Subclasses
 * fill the entries and spec lists through PopulateEntries and GetSpecs and carry out the purchase.
 * They are expected to call Purchase on success or PurchaseFail on refusal. Two millisecond
 * timers, both advanced in Update, drive feedback. The purchase timer animates the cash counting
 * down and the header flashing red to white. The attempted-purchase timer keeps a failure reason
 * on screen until it runs past one second.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FunGame
{
    internal abstract class BuyListMenu : AbaddonMenu
    {
        #region Fields

        /// <summary>
        /// A constant of one, so any value scaled by it stays the same.
        /// </summary>
        public const int BuyBackMultiplier = 1;
        protected List<BuyListEntry> menuEntries = new List<BuyListEntry>();
        protected string currentlyEquipped = "";
        /// <summary>
        /// Starting at 1001, above PurchaseEffectTime, keeps the purchase flash and cash animation
        /// off until Purchase resets this to zero.
        /// </summary>
        protected int timeSincePurchase = 1001;
        /// <summary>
        /// Also starts past PurchaseEffectTime, so Update clears any failure reason until
        /// AttemptPurchase resets this to zero.
        /// </summary>
        protected int timeSinceAttemptedPurchase = 1001;
        protected const int PurchaseEffectTime = 1000;
        protected const int GuardianDisplayTime = 4000;
        protected int selectedMenuEntry;
        protected TabMenuLabel desLabel;
        private TabMenuLabel tempLabel;
        private TabMenuPicture buyBorder;
        /// <summary>
        /// Set in Purchase to netCost / 60; Draw subtracts it once per 17 ms of the purchase timer
        /// to count the shown cash down.
        /// </summary>
        protected int paymentPerFrame;
        protected int netCost;
        /// <summary>
        /// Counted down in Update while non-negative; the help image is drawn only while it is
        /// above zero. UpdateMenuItems sets it to 0, which hides the image.
        /// </summary>
        protected int CurrentGuardianTime;
        protected FailReason currentFailReason;
        protected TabMenuPicture buyPicture;
        /// <summary>
        /// The initializers for this field and descriptionPosition are replaced in the constructor
        /// by offsets from the buy border.
        /// </summary>
        protected Vector2 specPosition = ScreenManager.centerOfScreen + new Vector2(90.0f, 0.0f);
        protected Vector2 descriptionPosition = ScreenManager.centerOfScreen + new Vector2(90.0f, -244.0f);
        protected Texture2D moneyOrbTexture;
        protected Texture2D guiSeperator;
        protected Texture2D guardianHelp;
        protected PurchaseFailure pf;
        protected bool PurchaseFailed;

        #endregion

        #region Properties

        public BuyListMenu(int index, GameScreen screen, string menuName)
            : base(index, screen, menuName)
        {
            // All other pieces are placed relative to the border, so moving the border moves the
            // picture, description and spec block with it.
            buyBorder = new TabMenuPicture(new Vector2(560f, 412f), 0, screen);
            buyBorder.Texture = AbaddonContent.BuyMenuBorder;
            buyBorder.Position = ScreenManager.centerOfScreen - new Vector2(0.0f, 260f);
            buyPicture = new TabMenuPicture(new Vector2(100f, 100f), 0, screen);
            buyPicture.Position = buyBorder.Position + new Vector2(26f, 20f);
            desLabel = new TabMenuLabel(Color.DarkGreen, "", 0, screen);
            desLabel.TypingText = true;
            descriptionPosition = buyBorder.Position + new Vector2(142f, 42f);
            specPosition = buyBorder.Position + new Vector2(119f, 166f);
        }

        private int CurrentMenuEntry
        {
            get { return selectedMenuEntry; }
            set { selectedMenuEntry = value; }
        }

        private int NumberOfEntries
        {
            get { return menuEntries.Count; }
        }

        /// <summary>
        /// Taken from the first entry only; an empty list reports BuyListType.None.
        /// </summary>
        public BuyListType BLT
        {
            get
            {
                if (menuEntries.Count > 0)
                    return menuEntries[0].BuyListType;

                return BuyListType.None;
            }
        }

        #endregion
        #region Methods

        public override void LoadContent()
        {
            moneyOrbTexture = screen.ScreenManager.Game.Content.Load<Texture2D>("images/orb");
            guiSeperator = screen.ScreenManager.Game.Content.Load<Texture2D>("images/guiseperator");
            guardianHelp = screen.ScreenManager.Game.Content.Load<Texture2D>("images/blankWeapon");

            tempLabel = new TabMenuLabel(Color.White, "", 0, screen);
            tempLabel.LineWidth = 450;
        }

        //Needs to be overriden for each type of buylist
        public virtual void AttemptPurchase(PlayerIndex playerIndex)
        {
            // When the trigger system refuses, only the PurchaseFailed flag is set. The attempt
            // timer is not reset, so any earlier failure reason is not held on screen again.
            if (!screen.ScreenManager.TriggerSystem.AllowPurchase(menuEntries[selectedMenuEntry].Name, menuName))
            {
                PurchaseFailed = true;
                return;
            }
            // Restarting this timer keeps the current failure reason visible for up to
            // PurchaseEffectTime ms; after that Update resets it to None.
            timeSinceAttemptedPurchase = 0;
        }

        public override void Select(PlayerIndex playerIndex)
        {
            base.Select(playerIndex);
            // Pressing select always goes through AttemptPurchase, so the trigger-system check
            // comes before any purchase logic in subclasses.
            AttemptPurchase(playerIndex);
        }

        public override void MenuUp(bool playSound)
        {
            base.MenuUp(playSound);
            // The cursor wraps: with three entries, moving up from 0 gives -1, which becomes 3 - 1
            // = 2. With an empty list it ends at -1.
            CurrentMenuEntry -= 1;
            // Restarting the typed description makes the newly selected entry's text type out from
            // the start.
            desLabel.ResetTypedText();

            if (CurrentMenuEntry < 0)
            {
                CurrentMenuEntry = NumberOfEntries - 1;
            }
        }

        public override void MenuDown(bool playSound)
        {
            base.MenuDown(playSound);
            desLabel.ResetTypedText();
            // The cursor wraps the other way: with three entries, moving down from 2 gives 3,
            // which is reset to 0.
            CurrentMenuEntry += 1;

            if (CurrentMenuEntry >= NumberOfEntries)
            {
                CurrentMenuEntry = 0;
            }
        }

        public virtual void Purchase(PlayerIndex playerIndex)
        {
            // Example: netCost 600 gives 10 per step. Draw takes 10 off for every 17 ms, so the
            // shown cash falls from cash + 600 toward cash over the one-second effect.
            paymentPerFrame = netCost / 60;
            // Selection goes back to the first entry because PopulateEntries rebuilds the list,
            // and the old index may no longer fit it.
            selectedMenuEntry = 0;
            // Starts the purchase flash in Draw and the cash count-down.
            timeSincePurchase = 0;
            PopulateEntries();
            GetSpecs();
            screen.ScreenManager.AudioManager.PlaySound("MenuAccept");
            currentFailReason = FailReason.None;
        }

        public virtual void PurchaseFail(PlayerIndex playerIndex, FailReason failReason)
        {
            // Clears the flag that AttemptPurchase sets, and records the reason. Draw turns the
            // header red for NoHardPoints and the cash border red for NotEnoughCash.
            PurchaseFailed = false;
            currentFailReason = failReason;
            screen.ScreenManager.AudioManager.PlaySound("MenuError");
        }

        public override void UpdateMenuItems()
        {
            base.UpdateMenuItems();
            PopulateEntries();
            GetSpecs();
            // Pushing the timer past the effect time cancels any purchase animation still running
            // when the list is refreshed.
            timeSincePurchase = 1001;
            CurrentGuardianTime = 0;
            pf = PurchaseFailure.None;
        }

        public virtual void PopulateEntries()
        {
            // Subclass overrides are expected to call this first, so old entries and failure
            // states are gone before new entries are added.
            currentFailReason = FailReason.None;
            pf = PurchaseFailure.None;
            menuEntries.Clear();
        }

        public override void UpdateCurrentItemInfo()
        {
            base.UpdateCurrentItemInfo();
            pf = PurchaseFailure.None;
            GetSpecs();
        }

        public virtual void GetSpecs()
        {
            // Subclass overrides call this first and then add rows. Names and units must cover
            // every int row and then every float row, because Draw indexes them with one running
            // counter.
            ClearSpecs();
        }

        protected virtual void ClearSpecs()
        {
            intSpecValues.Clear();
            floatSpecValues.Clear();
            specDiffs.Clear();
            specNames.Clear();
            specUnits.Clear();
        }

        public override void Update(GameTime gameTime)
        {
            // Outside trial mode every entry is unlocked again on each frame, whatever set the
            // Locked flag.
            if (!screen.ScreenManager.IsTrialMode)
            {
                for (int i = 0; i < menuEntries.Count; i++)
                {
                    menuEntries[i].Locked = false;
                }
            }

            if (CurrentGuardianTime >= 0)
            {
                CurrentGuardianTime -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // The timer stops just past PurchaseEffectTime, for example at 1016 after a 16 ms
            // frame, so it cannot overflow.
            if (timeSincePurchase <= PurchaseEffectTime)
            {
                timeSincePurchase += gameTime.ElapsedGameTime.Milliseconds;
            }

            if (timeSinceAttemptedPurchase <= PurchaseEffectTime)
            {
                timeSinceAttemptedPurchase += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                // Once the attempt timer has run past one second, the failure reason is cleared
                // every frame, so the red highlights fade out.
                currentFailReason = FailReason.None;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            Vector2 tempPos = position;

            //Currently Equipped/Purchased

            tempLabel.Color = Color.White;
            // The account-failure messages replace the equipped text, and such a message is drawn
            // at normal size 20 px lower instead of large.
            tempLabel.LabelString = currentlyEquipped;
            if (pf == PurchaseFailure.NotSignedIn)
                tempLabel.LabelString = "Sign in to XBox Live first!";
            else if (pf == PurchaseFailure.Privileges)
                tempLabel.LabelString = "Insufficient privileges!";
            if (timeSincePurchase < PurchaseEffectTime)
            {
                // The header fades from red to white over the effect. At 500 ms the factor is 0.5,
                // halfway between the two colors.
                tempLabel.Color = Color.Lerp(Color.Red, Color.White, ((float)timeSincePurchase / PurchaseEffectTime));
            }
            else if (currentFailReason == FailReason.NoHardPoints)
            {
                tempLabel.Color = Color.Red;
            }

            tempLabel.Position = position + new Vector2(0, -20);

            // LineSpacing + 20 + 44 gives the same LineSpacing + 64 offset that DrawGlow uses, so
            // the glow lines up over the selected entry.
            tempPos.Y += screen.ScreenManager.SmallFont.LineSpacing + 20;
            tempPos.Y += 44f; //Move them down a bit to compensate for the space taken by the header

            //Currently Equipped:
            if (pf == PurchaseFailure.None)
            {
                tempLabel.DrawBig(gameTime);
            }
            else
            {
                tempLabel.Position += new Vector2(0, 20);
                tempLabel.Draw(gameTime);
            }

            for (int i = 0; i < menuEntries.Count; ++i)
            {
                BuyListEntry menuEntry = menuEntries[i];

                bool isSelected = (i == selectedMenuEntry);

                //Draw the menu entry.
                menuEntry.Draw(screen, tempPos - new Vector2(0, 24), isSelected, gameTime);

                // Entries marked Maxed get no money orb beside them.
                if(!menuEntries[i].Maxed)
                    new TabMenuPicture(new Vector2(24, 24), 0, screen) { Texture = moneyOrbTexture, Position = tempPos - new Vector2(2, 8), Color = new Color(0f, 1f, 0f, 1f) }.Draw(gameTime);

                // Each entry reports its own height, so entries of different heights stack without
                // overlapping.
                tempPos.Y += menuEntry.GetHeight(screen);
            }

            int index = 0;

            tempPos = specPosition;
            // Int rows are drawn first and float rows continue with the same index. Each row draws
            // name, value, unit and an optional percent one after another, moving X by each
            // label's width.
            foreach (int value in intSpecValues)
            {
                Color c = new Color(164, 164, 164);
                if (index % 2 == 0) { c = new Color(164, 164, 164); }
                TabMenuLabel l = new TabMenuLabel(Color.Black, specNames[index], 0, screen);
                l.Position = tempPos;
                l.Color = c;
                tempPos.X += l.GetWidth(screen);
                l.Draw(gameTime);
                TabMenuLabel l2 = new TabMenuLabel(Color.Black, intSpecValues[index].ToString(), 0, screen);
                l2.Position = tempPos;
                l2.Color = Color.White;
                tempPos.X += l2.GetWidth(screen);
                l2.Draw(gameTime);
                TabMenuLabel l3 = new TabMenuLabel(Color.Black, specUnits[index].ToString(), 0, screen);
                l3.Position = tempPos;
                l3.Color = Color.White;
                tempPos.X += l3.GetWidth(screen);
                l3.Draw(gameTime);
                // A zero difference draws no percentage at all. Positive differences are drawn in
                // lime and negative ones in red.
                if (specDiffs[index] > 0)
                {
                    TabMenuLabel l4 = new TabMenuLabel(Color.Green, "(" + specDiffs[index].ToString() + "%)", 0, screen);
                    l4.Position = tempPos;
                    l4.Color = Color.Lime;
                    tempPos.X += l4.GetWidth(screen);
                    l4.Draw(gameTime);
                }
                if (specDiffs[index] < 0)
                {
                    TabMenuLabel l4 = new TabMenuLabel(Color.Red, "(" + specDiffs[index].ToString() + "%)", 0, screen);
                    l4.Color = Color.Red;
                    l4.Position = tempPos;
                    tempPos.X += l4.GetWidth(screen);
                    l4.Draw(gameTime);
                }
                tempPos.Y += l.GetHeight(screen);
                index++;
                // X is reset and Y is advanced by the name label's height, which starts the next
                // row under the first column.
                tempPos.X = specPosition.X;
            }

            foreach (float value in floatSpecValues)
            {
                float tempValue = value;
                Color c = new Color(164, 164, 164);
                if (index % 2 == 0) { c = new Color(164, 164, 164); }
                TabMenuLabel l = new TabMenuLabel(Color.Black, specNames[index], 0, screen);
                l.Position = tempPos;
                l.Color = c;
                tempPos.X += l.GetWidth(screen);
                l.Draw(gameTime);
                // The "0.##" format keeps at most two decimals and drops trailing zeros: 3.14159
                // shows as 3.14, and 2.0 shows as 2.
                TabMenuLabel l2 = new TabMenuLabel(Color.Black, string.Format("{0:0.##}", tempValue), 0, screen);
                l2.Position = tempPos;
                l2.Color = Color.White;
                tempPos.X += l2.GetWidth(screen);
                l2.Draw(gameTime);
                TabMenuLabel l3 = new TabMenuLabel(Color.Black, specUnits[index].ToString(), 0, screen);
                l3.Position = tempPos;
                l3.Color = Color.White;
                tempPos.X += l3.GetWidth(screen);
                l3.Draw(gameTime);

                // For rows whose name contains "Energy", the colors are reversed: an increase is
                // red and a decrease is lime.
                if (specNames[index].Contains("Energy"))
                {
                    if (specDiffs[index] > 0)
                    {
                        TabMenuLabel l4 = new TabMenuLabel(Color.Red, "(" + specDiffs[index].ToString() + "%)", 0, screen);
                        l4.Color = Color.Red;
                        l4.Position = tempPos;
                        tempPos.X += l4.GetWidth(screen);
                        l4.Draw(gameTime);
                    }
                    // Differences at or below -100000 draw no percentage for float rows.
                    if (specDiffs[index] < 0 && specDiffs[index] > -100000)
                    {
                        TabMenuLabel l4 = new TabMenuLabel(Color.Lime, "(" + specDiffs[index].ToString() + "%)", 0, screen);
                        l4.Color = Color.Lime;
                        l4.Position = tempPos;
                        tempPos.X += l4.GetWidth(screen);
                        l4.Draw(gameTime);
                    }
                }
                else
                {
                    if (specDiffs[index] > 0)
                    {
                        TabMenuLabel l4 = new TabMenuLabel(Color.Lime, "(" + specDiffs[index].ToString() + "%)", 0, screen);
                        l4.Color = Color.Lime;
                        l4.Position = tempPos;
                        tempPos.X += l4.GetWidth(screen);
                        l4.Draw(gameTime);
                    }
                    if (specDiffs[index] < 0 && specDiffs[index] > -100000)
                    {
                        TabMenuLabel l4 = new TabMenuLabel(Color.Red, "(" + specDiffs[index].ToString() + "%)", 0, screen);
                        l4.Color = Color.Red;
                        l4.Position = tempPos;
                        tempPos.X += l4.GetWidth(screen);
                        l4.Draw(gameTime);
                    }
                }
                tempPos.Y += l.GetHeight(screen);
                index++;
                tempPos.X = specPosition.X;
            }

            // The item picture is drawn only when there is an entry to show.
            if (menuEntries.Count > 0)
            {
                buyPicture.Draw(gameTime);
            }

            buyBorder.Draw(gameTime);

            // Example: after a purchase with netCost 600 and paymentPerFrame 10, at 510 ms the
            // value is CurrentCash + 600 - 10 * 510 / 17 = CurrentCash + 300. The integer division
            // happens before the conversion to float.
            float displayedCash = (timeSincePurchase < PurchaseEffectTime ? screen.ScreenManager.LocalPlayerData.CurrentCash + netCost - paymentPerFrame * timeSincePurchase / 17 : screen.ScreenManager.LocalPlayerData.CurrentCash);

            TabMenuLabel cash = new TabMenuLabel(Color.Green, ((int)displayedCash).ToString(), 0, screen);
            // A white border marks the purchase animation; a red border marks a cash failure,
            // which only shows when no animation is running.
            if (timeSincePurchase < PurchaseEffectTime)
            {
                cash.BorderColor = Color.White;
            }
            else
                if (currentFailReason == FailReason.NotEnoughCash)
                {
                    cash.BorderColor = Color.Red;
                }
            cash.Position = ScreenManager.centerOfScreen - new Vector2(352, 226);
            cash.Scale = 1.25f;
            cash.Draw(gameTime);
            new TabMenuPicture(new Vector2(24, 24), 0, screen) { Texture = moneyOrbTexture, Position = ScreenManager.centerOfScreen - new Vector2(378, 245), Color = new Color(0f, 1f, 0f, 1f) }.Draw(gameTime);

            TabMenuLabel monL = new TabMenuLabel(Color.Black, "Purchase:", 0, screen);
            monL.Position = new Vector2(485, 624);
            monL.Draw(gameTime);
            new TabMenuPicture(new Vector2(32, 32), 0, screen) { Texture = AbaddonContent.A, Position = monL.Position + new Vector2(monL.GetWidth(screen) + 5, -16) }.Draw(gameTime);

            if (CurrentGuardianTime > 0)
            {
                // The help image is drawn at screen center, with its origin at (476, 87) and
                // scaled to 0.66.
                screen.ScreenManager.SpriteBatch.Draw(guardianHelp, ScreenManager.centerOfScreen, null, Color.White, 0f, new Vector2(476, 87), .66f, SpriteEffects.None, 1);
            }
        }

        public override void DrawGlow(GameTime gameTime)
        {
            base.DrawGlow(gameTime);

            Vector2 tempPos = position;
            // This offset must stay equal to the one built in Draw, or the glow will not sit on
            // its entry.
            tempPos.Y += screen.ScreenManager.SmallFont.LineSpacing + 64;

            for (int i = 0; i < menuEntries.Count; ++i)
            {
                BuyListEntry menuEntry = menuEntries[i];

                bool isSelected = (i == selectedMenuEntry);

                //Draw the menu entry.
                if (isSelected)
                    menuEntry.DrawGlow(screen, tempPos - new Vector2(0, 24), isSelected, gameTime);

                tempPos.Y += menuEntry.GetHeight(screen);
            }
        }

        #endregion
    }
}
