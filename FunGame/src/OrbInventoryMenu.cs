/*
 * Shows a player's power orbs as a grid of six-column slots, one slot per inventory index, and
 * refills the slots from the player data whenever that data changes. The grid methods move
 * currentSelection, and Update uses it to mark the selected box and place every box. Y marks up to
 * three matching orbs, and the third mark triggers Combine, which removes them and adds one orb of
 * the next level. X toggles whether the selected orb is installed, within the ship's slot count.
 * When Locked is set, both actions and the on-screen hints are disabled.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// The power orb inventory as a grid of OrbInventoryBox slots. Y marks orbs for combining:
    /// three of one type and level become one orb of the next level. X installs or removes the
    /// selected orb. A locked menu only shows another pilot's orbs.
    /// </summary>
    public class OrbInventoryMenu : AbaddonMenu
    {
        /// <summary>
        /// Six columns at 72 pixels put box i at column i % 6 and row i / 6.
        /// </summary>
        const int Columns = 6;
        const int BoxSpacing = 72;
        bool inDock;
        PlayerData playerData;
        /// <summary>
        /// Holds one box per inventory index, created once in the constructor. Only their contents
        /// change afterwards.
        /// </summary>
        List<OrbInventoryBox> boxes = new List<OrbInventoryBox>();
        /// <summary>
        /// Holds the boxes marked for combining, which all share one orb type and level. It never
        /// reaches three entries, because the third mark combines them at once.
        /// </summary>
        List<OrbInventoryBox> mergeSelection = new List<OrbInventoryBox>();
        /// <summary>
        /// An index into boxes. The menu methods keep it inside the grid.
        /// </summary>
        int currentSelection;
        /// <summary>
        /// Indexed by orb level minus one, so level 1 uses PowerOrb1.
        /// </summary>
        Texture2D[] orbTextures = new Texture2D[4];
        Texture2D backTexture;
        TabMenuLabel infoLabel;

        public bool Locked { get; set; }

        public OrbInventoryMenu(bool inDock, int tabIndex, GameScreen screen)
            : this(inDock, tabIndex, screen, null)
        {
        }

        public OrbInventoryMenu(bool inDock, int tabIndex, GameScreen screen, PlayerData playerData)
            : base(tabIndex, screen, "PowerOrbs")
        {
            this.inDock = inDock;
            this.playerData = playerData;
            for (int i = 0; i < PlayerData.InventorySize; i++)
                boxes.Add(new OrbInventoryBox(new Vector2(64, 64), tabIndex, screen) { InventoryIndex = i });
            infoLabel = new TabMenuLabel(Color.Black, "", tabIndex, screen);
        }

        // Without a PlayerData of its own (the main menu's orb screen) the menu shows the local one.
        PlayerData Data
        {
            get { return playerData ?? screen.ScreenManager.LocalPlayerData; }
        }

        public override void LoadContent()
        {
            ContentManager content = screen.ScreenManager.Game.Content;
            for (int i = 0; i < orbTextures.Length; i++)
                orbTextures[i] = content.Load<Texture2D>("Images/PowerOrb" + (i + 1));
            backTexture = content.Load<Texture2D>("Images/messagebox");
            foreach (OrbInventoryBox box in boxes)
            {
                box.Texture = content.Load<Texture2D>("Images/inventoryBox");
                box.TextureSelected = content.Load<Texture2D>("Images/inventoryBoxSelected");
                box.MergeSelectionTexture = content.Load<Texture2D>("Images/inventorySelectedMerge");
            }
            // Filling the slots needs orbTextures, so it runs only after the loads above.
            UpdateMenuItems();
        }

        /// <summary>
        /// Fills the slots from the inventory; installed orbs get a green frame.
        /// </summary>
        public override void UpdateMenuItems()
        {
            // Marks are dropped whenever the slots are refilled, because the inventory order may
            // have changed under them.
            mergeSelection.Clear();
            for (int i = 0; i < boxes.Count; i++)
            {
                // Slots beyond the end of the inventory become empty boxes.
                PowerOrb orb = i < Data.PowerOrbInventory.Count ? Data.PowerOrbInventory[i] : null;
                boxes[i].ItemAttributes = orb;
                boxes[i].ItemTexture = orb == null ? null : orbTextures[(int)orb.Attributes.Level - 1];
                boxes[i].SelectedForMerging = false;
                boxes[i].Color = orb != null && Data.InstalledPowerOrbs.Contains(orb) ? Color.LimeGreen : Color.White;
            }
        }

        public override void Select2(PlayerIndex playerIndex)
        {
            OrbInventoryBox box = boxes[currentSelection];
            // An empty slot or a locked menu ignores Y silently.
            if (Locked || box.ItemAttributes == null)
                return;
            // Pressing Y again on a marked orb unmarks it.
            if (box.SelectedForMerging)
            {
                box.SelectedForMerging = false;
                mergeSelection.Remove(box);
                return;
            }
            // Radiating orbs are refused with an error sound and are never marked.
            if (box.ItemAttributes.Attributes.Level == PowerOrbLevels.Radiating)
            {
                screen.ScreenManager.AudioManager.PlaySound("MenuError");
                return;
            }
            // An orb unlike those already marked starts a new selection.
            if (mergeSelection.Count > 0 && (mergeSelection[0].ItemAttributes.Attributes.Type != box.ItemAttributes.Attributes.Type ||
                mergeSelection[0].ItemAttributes.Attributes.Level != box.ItemAttributes.Attributes.Level))
            {
                foreach (OrbInventoryBox marked in mergeSelection)
                    marked.SelectedForMerging = false;
                mergeSelection.Clear();
            }
            box.SelectedForMerging = true;
            mergeSelection.Add(box);
            // The third matching mark combines at once. Earlier marks only play the changed sound.
            if (mergeSelection.Count == 3)
                Combine();
            else
                screen.ScreenManager.AudioManager.PlaySound(changedSoundName);
        }

        void Combine()
        {
            // The new orb is built from the first marked orb's attributes, and its level is then
            // raised by one.
            PowerOrb combined = new PowerOrb(mergeSelection[0].ItemAttributes.Attributes);
            combined.Attributes.Level++;
            bool installed = false;
            foreach (OrbInventoryBox box in mergeSelection)
            {
                // The result counts as installed if any of the three consumed orbs was installed,
                // and that flag is passed on with it.
                installed |= Data.InstalledPowerOrbs.Contains(box.ItemAttributes);
                Data.RemovePowerOrb(box.ItemAttributes);
            }
            Data.AddPowerOrbToInventory(combined, installed);
            Data.ResetPowerOrbIventory();
            // Moves the cursor to the new orb's slot after the inventory is reset.
            currentSelection = Data.PowerOrbInventory.IndexOf(combined);
            UpdateMenuItems();
            screen.ScreenManager.AudioManager.PlaySound("MenuAccept");
        }

        public override void Select3(PlayerIndex playerIndex)
        {
            PowerOrb orb = boxes[currentSelection].ItemAttributes;
            if (Locked || orb == null)
                return;
            // Installed orbs are removed. Others are installed only while a slot is free, and a
            // full ship gets an error sound with no change.
            if (Data.InstalledPowerOrbs.Contains(orb))
                Data.InstalledPowerOrbs.Remove(orb);
            else if (Data.InstalledPowerOrbs.Count < Data.CurrentShipAttributes.NumPowerOrbSlots)
                Data.InstallPowerOrb(orb);
            else
            {
                screen.ScreenManager.AudioManager.PlaySound("MenuError");
                return;
            }
            // Only a successful install or removal marks the data for saving.
            Data.NeedsToBeSaved = true;
            UpdateMenuItems();
            screen.ScreenManager.AudioManager.PlaySound("MenuAccept");
        }

        public override void MenuUp(bool playSound)
        {
            base.MenuUp(playSound);
            // Adding boxes.Count before subtracting keeps the value non-negative. For example,
            // with 24 slots, index 2 wraps to 20.
            currentSelection = (currentSelection + boxes.Count - Columns) % boxes.Count;
        }

        public override void MenuDown(bool playSound)
        {
            base.MenuDown(playSound);
            // With 24 slots, index 20 wraps to 2.
            currentSelection = (currentSelection + Columns) % boxes.Count;
        }

        public override void MenuLeft(bool playSound)
        {
            base.MenuLeft(playSound);
            // Moves left within the current row and wraps to its end. For example, index 12 goes
            // to 17 and index 14 goes to 13.
            currentSelection = currentSelection - currentSelection % Columns + (currentSelection + Columns - 1) % Columns;
        }

        public override void MenuRight(bool playSound)
        {
            base.MenuRight(playSound);
            // Moves right within the row and wraps to its start. For example, index 17 goes to 12.
            currentSelection = currentSelection - currentSelection % Columns + (currentSelection + 1) % Columns;
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < boxes.Count; i++)
            {
                boxes[i].Selected = i == currentSelection;
                // Lays the boxes out row by row from the menu position. For example, box 8 sits at
                // column 2, row 1, which is an offset of (144, 72).
                boxes[i].Position = position + new Vector2(i % Columns, i / Columns) * BoxSpacing;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Counts only full rows of six.
            int rows = boxes.Count / Columns;
            // Out of the dock the menu stands on its own, over a backdrop.
            if (!inDock)
                screen.ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle((int)position.X - 20, (int)position.Y - 20, 800, rows * BoxSpacing + 40), Color.White);
            // Boxes draw after the backdrop so they appear on top of it.
            foreach (OrbInventoryBox box in boxes)
                box.Draw(gameTime);

            PowerOrb orb = boxes[currentSelection].ItemAttributes;
            // A locked menu shows only the installed count, because the viewer is not the owner of
            // the slot total.
            infoLabel.LabelString = (orb == null ? "Empty slot." : orb.Attributes.Level + " " + orb.Attributes.Type + " Orb: " + orb.Attributes.GetDescription(true)) +
                " Installed: " + Data.InstalledPowerOrbs.Count + (Locked ? "" : " / " + Data.CurrentShipAttributes.NumPowerOrbSlots);
            infoLabel.LineWidth = 300;
            // The label sits 20 pixels to the right of the grid, at an x offset of 6 * 72 + 20 =
            // 452.
            infoLabel.Position = position + new Vector2(Columns * BoxSpacing + 20, 10);
            infoLabel.Draw(gameTime);
            if (!Locked)
            {
                Vector2 hint = position + new Vector2(0, rows * BoxSpacing + 10);
                screen.ScreenManager.SpriteBatch.Draw(AbaddonContent.Y, new Rectangle((int)hint.X, (int)hint.Y, 32, 32), Color.White);
                screen.ScreenManager.SpriteBatch.DrawString(screen.ScreenManager.SmallFont, "Combine", hint + new Vector2(36, 4), Color.White);
                screen.ScreenManager.SpriteBatch.Draw(AbaddonContent.X, new Rectangle((int)hint.X + 160, (int)hint.Y, 32, 32), Color.White);
                screen.ScreenManager.SpriteBatch.DrawString(screen.ScreenManager.SmallFont, "Install / Remove", hint + new Vector2(196, 4), Color.White);
            }
            base.Draw(gameTime);
        }
    }
}
