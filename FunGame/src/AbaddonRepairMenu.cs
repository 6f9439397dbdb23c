/*
 * Shows the mothership sprite with a numbered box over each turret, lets the player cycle through
 * the turrets, and buys either the selected turret's next upgrade level or a hull repair.
 * LoadContent fills per-level attribute and texture lists whose index is the repair level. Each
 * Draw rebuilds the spec lists through UpdateCurrentItemInfo before drawing them. Select and
 * Select3 start a short purchase effect by setting netCost, paymentPerFrame and timeSincePurchase;
 * Update advances the timer and Draw uses it to count the shown cash down. Turret levels are read
 * from LocalGameData on every use, so changes made elsewhere show on the next frame.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedContent;

namespace FunGame
{
    public class AbaddonRepairMenu : AbaddonMenu
    {
        const float boxScale = .32f;
        /// <summary>
        /// The ship sprite and the turret offsets are both scaled by shipScale, so the boxes, drawn
        /// at boxScale, sit over the drawn turrets.
        /// </summary>
        const float shipScale = .65f;
        /// <summary>
        /// Both times are in milliseconds, matching the ElapsedGameTime.Milliseconds steps that
        /// Update adds.
        /// </summary>
        const int PurchaseEffectTime = 1000;
        const int GuardianDisplayTime = 4000;
        Texture2D abaddonTexture;
        Texture2D boxTexture;
        Texture2D selectedBoxTexture;
        Texture2D moneyOrbTexture;
        Texture2D guardianHelp;
        List<Texture2D> turretTextures = new List<Texture2D>();
        List<WeaponAttributes> turretAttributes = new List<WeaponAttributes>();
        protected Vector2 specPosition;
        protected Vector2 descriptionPosition;

        ShipAttributes abaddonAttributes;
        List<Vector2> turretPositions = new List<Vector2>();
        /// <summary>
        /// Index of the highlighted turret. It indexes turretPositions and AbaddonTurretInfo
        /// together and wraps at turretPositions.Count.
        /// </summary>
        int currentSelection;
        /// <summary>
        /// Ship centre relative to the menu position. Draw also uses twice its Y to place the
        /// navigation hint.
        /// </summary>
        Vector2 posOffset;
        float alpha;
        Scene gameScene;
        float alpha2 = 0f;
        TabMenuPicture xPicture;
        TabMenuLabel navLabel;
        TabMenuPicture navPicture;
        TabMenuPicture buyBorder;
        TabMenuPicture buyPicture;
        
        int timeSincePurchase = 0;
        int timeSinceAttemptedPurchase = 0;
        /// <summary>
        /// Select or Select3 sets these together with timeSincePurchase, and Draw reads them only
        /// while the purchase effect runs.
        /// </summary>
        int paymentPerFrame;
        int netCost;
        /// <summary>
        /// Positive while the guardian help picture is shown. Select sets it when it refuses a
        /// tutorial purchase.
        /// </summary>
        int CurrentGuardianTime;

        /// <summary>
        /// Every purchase-panel element is placed relative to buyBorder, which sits 260 pixels
        /// above the screen centre, so moving the border moves the picture, description and specs
        /// with it.
        /// </summary>
        public AbaddonRepairMenu(int index, GameScreen screen, Scene gameScene)
            : base(index, screen, "AbaddonRepair")
        {
            this.gameScene = gameScene;
            buyBorder = new TabMenuPicture(new Vector2(560f, 412f), 0, screen);
            buyBorder.Position = ScreenManager.centerOfScreen - new Vector2(0.0f, 260f);
            buyPicture = new TabMenuPicture(new Vector2(100f, 100f), 0, screen);
            buyPicture.Position = buyBorder.Position + new Vector2(26f, 20f);
            descriptionPosition = buyBorder.Position + new Vector2(142f, 42f);
            specPosition = buyBorder.Position + new Vector2(119f, 166f);
            xPicture = new TabMenuPicture(new Vector2(32, 32), 0, screen);
            navPicture = new TabMenuPicture(new Vector2(32, 32), 0, screen);
            navLabel = new TabMenuLabel(Color.Black, "Select turret", 0, screen);
            posOffset = new Vector2(200, 260);
        }

        /// <summary>
        /// The Abaddon picture, with a box on each turret showing that turret's upgrade level.
        /// </summary>
        public override void LoadContent()
        {
            Microsoft.Xna.Framework.Content.ContentManager content = screen.ScreenManager.Game.Content;
            abaddonAttributes = content.Load<ShipAttributes>("PlayerCarrier");
            abaddonTexture = content.Load<Texture2D>(abaddonAttributes.FileName);
            boxTexture = content.Load<Texture2D>("Images/inventoryBox");
            selectedBoxTexture = content.Load<Texture2D>("Images/inventoryBoxSelected");
            moneyOrbTexture = content.Load<Texture2D>("images/orb");
            guardianHelp = content.Load<Texture2D>("images/blankWeapon");
            // The lists are appended in AbaddonTurretFileStrings order, so entry i of
            // turretAttributes and turretTextures belongs to repair level i. A second call would
            // append a second set.
            foreach (string file in GameData.AbaddonTurretFileStrings)
            {
                WeaponAttributes attributes = content.Load<WeaponAttributes>(file);
                turretAttributes.Add(attributes);
                turretTextures.Add(content.Load<Texture2D>(attributes.FileName));
            }
            // Offsets are scaled like the ship sprite. For example, an offset of (100, -40)
            // becomes (65, -26) at scale 0.65.
            turretPositions = abaddonAttributes.TurretOffsets.Select(offset => offset * shipScale).ToList();
            buyBorder.Texture = AbaddonContent.BuyMenuBorder;
            xPicture.Texture = AbaddonContent.X;
            navPicture.Texture = AbaddonContent.LeftThumbStick;
        }

        /// <summary>
        /// Vertical input cycles the same way as horizontal input: up steps back and down steps
        /// forward.
        /// </summary>
        public override void MenuUp(bool playSound)
        {
            MenuLeft(playSound);
        }

        public override void MenuDown(bool playSound)
        {
            MenuRight(playSound);
        }

        public override void MenuLeft(bool playSound)
        {
            base.MenuLeft(playSound);
            // Count is added before subtracting so the value stays non-negative and the selection
            // wraps backwards. With 10 turrets, 0 becomes (0 + 10 - 1) % 10 = 9.
            currentSelection = (currentSelection + turretPositions.Count - 1) % turretPositions.Count;
        }

        public override void MenuRight(bool playSound)
        {
            base.MenuRight(playSound);
            currentSelection = (currentSelection + 1) % turretPositions.Count;
        }

        /// <summary>
        /// Specs of the selected turret's next level against its current one.
        /// </summary>
        public override void UpdateCurrentItemInfo()
        {
            ClearSpecs();
            int level = screen.ScreenManager.LocalGameData.AbaddonTurretInfo[currentSelection].RepairLevel;
            // The next level's attributes are compared with the current level's to fill the
            // parallel spec lists. At the cap nothing is added, so Draw shows no spec lines.
            if (level < gameScene.LocalGameData.MaxTurretLevel())
                turretAttributes[level + 1].GetWeaponSpecifications(specNames, floatSpecValues, intSpecValues, specDiffs, specUnits, turretAttributes[level]);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            SpriteFont font = screen.ScreenManager.SmallFont;
            Vector2 shipCenter = position + posOffset;
            UpdateCurrentItemInfo();
            // Pulses between 0.2 and 1.0, about once a second (6 rad/s gives a period near 1.05
            // s). Only the selected box uses it.
            alpha = 0.6f + 0.4f * (float)System.Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6);
            spriteBatch.Draw(abaddonTexture, shipCenter, null, Color.White, 0, new Vector2(abaddonTexture.Width, abaddonTexture.Height) / 2, shipScale, SpriteEffects.None, 0.5f);
            for (int i = 0; i < turretPositions.Count; i++)
            {
                int turretLevel = screen.ScreenManager.LocalGameData.AbaddonTurretInfo[i].RepairLevel;
                Texture2D box = i == currentSelection ? selectedBoxTexture : boxTexture;
                Color boxColor = i == currentSelection ? Color.White * alpha : Color.White;
                spriteBatch.Draw(box, shipCenter + turretPositions[i], null, boxColor, 0, new Vector2(box.Width, box.Height) / 2, boxScale, SpriteEffects.None, 1);
                // Half the measured string size is subtracted so the level number is centred on
                // its box.
                spriteBatch.DrawString(font, turretLevel.ToString(), shipCenter + turretPositions[i] - font.MeasureString(turretLevel.ToString()) / 2, Color.White);
            }

            int level = screen.ScreenManager.LocalGameData.AbaddonTurretInfo[currentSelection].RepairLevel;
            // At the cap the panel shows the current level's picture. Below the cap it shows the
            // next level's picture and the price indexed by the current level. Level 5 still reads
            // turretAttributes[5], the last of the six entries.
            bool maxed = level >= gameScene.LocalGameData.MaxTurretLevel();
            buyPicture.Texture = turretTextures[maxed ? level : level + 1];
            buyPicture.Draw(gameTime);
            buyBorder.Draw(gameTime);
            string description = "Turret " + (currentSelection + 1) + ": " + turretAttributes[level].Name + (maxed ? "\nFully upgraded." : "\nUpgrade to " + turretAttributes[level + 1].Name + " for " + GameData.AbaddonTurretPrices[level] + ".");
            spriteBatch.DrawString(font, description, descriptionPosition, Color.White);
            for (int i = 0; i < specNames.Count; i++)
            {
                // Values print with at most two decimals, so 3.14159 shows as 3.14. A non-zero
                // diff is appended as a percentage.
                string spec = specNames[i] + string.Format("{0:0.##}", floatSpecValues[i]) + specUnits[i] + (specDiffs[i] != 0 ? "(" + specDiffs[i] + "%)" : "");
                // Negative diffs draw in red, positive ones in lime, and zero in white.
                spriteBatch.DrawString(font, spec, specPosition + new Vector2(0, i * font.LineSpacing), specDiffs[i] < 0 ? Color.Red : specDiffs[i] > 0 ? Color.Lime : Color.White);
            }

            // Hull repair, priced by the player's repair count.
            xPicture.Position = buyBorder.Position + new Vector2(26, 430);
            xPicture.Draw(gameTime);
            spriteBatch.DrawString(font, "Repair hull (" + gameScene.Player.SurvivalRepairCost + ")", xPicture.Position + new Vector2(40, 4), gameScene.Player.IsRepairable ? Color.White : Color.Gray);
            // The thumbstick hint sits at twice posOffset.Y, which is 520 pixels below the menu
            // position.
            navPicture.Position = position + new Vector2(0, posOffset.Y * 2);
            navPicture.Draw(gameTime);
            navLabel.Position = navPicture.Position + new Vector2(40, 16);
            navLabel.Draw(gameTime);

            // The cash counts down over the purchase effect as in the shop lists.
            float displayedCash = timeSincePurchase < PurchaseEffectTime ? screen.ScreenManager.LocalPlayerData.CurrentCash + netCost - paymentPerFrame * timeSincePurchase / 17 : screen.ScreenManager.LocalPlayerData.CurrentCash;
            spriteBatch.Draw(moneyOrbTexture, new Rectangle((int)(ScreenManager.centerOfScreen.X - 378), (int)(ScreenManager.centerOfScreen.Y - 245), 24, 24), Color.Lime);
            // Worked example: with netCost 2500 and paymentPerFrame 41, the counter starts at cash
            // + 2500. At 510 ms it shows cash + 2500 - 41 * 510 / 17 = cash + 1270, since each 17
            // ms counts as one step. From 1000 ms on it shows the real cash in white.
            spriteBatch.DrawString(font, ((int)displayedCash).ToString(), ScreenManager.centerOfScreen - new Vector2(352, 245), timeSincePurchase < PurchaseEffectTime ? Color.Red : Color.White);
            // The help picture stays up while the guardian timer is positive.
            if (CurrentGuardianTime > 0)
                spriteBatch.Draw(guardianHelp, ScreenManager.centerOfScreen, null, Color.White, 0f, new Vector2(476, 87), .66f, SpriteEffects.None, 1);
            base.Draw(gameTime);
        }
        
        public override void Update(GameTime gameTime)
        {
            // Each timer stops counting once it passes its limit, so large idle times never build
            // up. CurrentGuardianTime counts down from 4000 ms.
            if (timeSincePurchase <= PurchaseEffectTime)
            {
                timeSincePurchase += gameTime.ElapsedGameTime.Milliseconds;
            }
            if (CurrentGuardianTime >= 0)
            {
                CurrentGuardianTime -= gameTime.ElapsedGameTime.Milliseconds;
            }
            if (timeSinceAttemptedPurchase <= PurchaseEffectTime)
            {
                timeSinceAttemptedPurchase += gameTime.ElapsedGameTime.Milliseconds;
            }

            base.Update(gameTime);
        }

        public override void Select(PlayerIndex playerIndex)
        {
            // The level is read before the upgrade, so the price below matches the level that was
            // just paid for.
            int currentTurretLevel = screen.ScreenManager.LocalGameData.AbaddonTurretInfo[currentSelection].RepairLevel;

            // The trigger gate runs before the tutorial check, so a refused purchase never plays
            // the error sound.
            if(!screen.ScreenManager.TriggerSystem.AllowPurchase("Turret" + currentSelection.ToString(), menuName))
            {
                return;
            }
            // In Tutorial mode, turret upgrades are refused until FirstTutorialGuardianPurchased
            // is set. A refusal plays the error sound and shows the help picture for 4000 ms.
            if(screen.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial)
            {
                if(!screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased)
                {
                    screen.ScreenManager.AudioManager.PlaySound("MenuError");
                    CurrentGuardianTime = GuardianDisplayTime;
                    return;
                }
            }
            // Upgrading needs the level to be below the mode cap and the cash to cover the next
            // price. Otherwise nothing is bought, but base.Select still runs.
            if (currentTurretLevel < gameScene.LocalGameData.MaxTurretLevel() && screen.ScreenManager.LocalPlayerData.CurrentCash >= GameData.AbaddonTurretPrices[currentTurretLevel])
            {
                int price = GameData.AbaddonTurretPrices[currentTurretLevel];
                gameScene.UpgradeTurret(currentSelection, null, true);
                if (gameScene.NetworkSession != null)
                {
                    // Online sessions send the slot and price to the other players.
                    gameScene.WriteTurretRepairPacket(currentSelection, price);
                }
                // netCost equals price. Setting it together with paymentPerFrame and a zero
                // timeSincePurchase starts the cash countdown in Draw.
                netCost = GameData.AbaddonTurretPrices[currentTurretLevel];
                // The cost is spread over 60 steps. For example, 2500 gives 41 per step, and the
                // remainder is dropped by integer division.
                paymentPerFrame = netCost / 60;
                timeSincePurchase = 0;
            }
            base.Select(playerIndex);
        }

        public override void Select3(PlayerIndex playerIndex)
        {
            // The cost is read before the repair, which can change it.
            netCost = gameScene.Player.SurvivalRepairCost;
            // The effect starts only when RepairAbaddonHull returns true. base.Select2 runs either
            // way.
            if (gameScene.Player.RepairAbaddonHull())
            {
                paymentPerFrame = netCost / 60;
                timeSincePurchase = 0;
            }

            base.Select2(playerIndex);
        }

        /// <summary>
        /// The lists are emptied before each refill because UpdateCurrentItemInfo runs on every
        /// Draw. Without this, the spec lines would be appended again each frame. The lists are
        /// parallel and must be cleared together.
        /// </summary>
        protected virtual void ClearSpecs()
        {
            intSpecValues.Clear();
            floatSpecValues.Clear();
            specDiffs.Clear();
            specNames.Clear();
            specUnits.Clear();
        }
    }
}
