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
        const float shipScale = .65f;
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
        int currentSelection;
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
        int paymentPerFrame;
        int netCost;
        int CurrentGuardianTime;
        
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
            if (gameScene.Player.RepairAbaddonHull())
            {
                paymentPerFrame = netCost / 60;
                timeSincePurchase = 0;
            }

            base.Select2(playerIndex);
        }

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
