/*
 * Runs an abstract tabbed docking menu screen: a door image with up to eight tab buttons, plus GUI
 * items that each belong to one tab through TabIndex. HandleInput works in two modes switched by
 * IsMenuSelected: while browsing, up and down cycle selectedTabEntry and re-pick
 * currentBuyListMenu from that tab's items; once a tab is entered, the directional and face
 * buttons go to that buy list instead. Update ticks only the selected tab's items and sets the box
 * texture and the exit label. Draw and DrawGlow slide the door, buttons and text left during
 * screen transitions. Subclasses fill tabMenuEntries and guiItems, and LoadContent must run before
 * Update or Draw because it creates the labels and textures they use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;
using System.Collections.Generic;

namespace FunGame
{
    abstract class TabMenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Points at menuBox1 or menuBox2, chosen again on every Update: menuBox2 whenever a buy
        /// list is current.
        /// </summary>
        protected Texture2D menuBox;
        protected Texture2D menuBox1;
        protected Texture2D menuBox2;
            
        /// <summary>
        /// Holds the items for every tab together; each item is updated and drawn only while its
        /// TabIndex equals selectedTabEntry.
        /// </summary>
        protected List<ScreenMenuItem> guiItems = new List<ScreenMenuItem>();

        ContentManager content;

        protected List<MenuEntry> tabMenuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into tabMenuEntries; HandleInput wraps it at both ends and also uses it to match
        /// guiItems by TabIndex.
        /// </summary>
        protected int selectedTabEntry = 0;

        /// <summary>
        /// The buy-list item on the selected tab, or null. It is only reassigned when the tab
        /// changes, and if several buy-list items share a tab, the last one in guiItems wins.
        /// </summary>
        protected AbaddonMenu currentBuyListMenu;

        protected Vector2 menuStartPosition = new Vector2(640.0f, 360.0f);
        
        /// <summary>
        /// False while browsing tabs; true once the selected tab has been entered and input goes to
        /// its buy list.
        /// </summary>
        protected bool IsMenuSelected = false;

        /// <summary>
        /// Label text shown while browsing a menu that has more than one tab.
        /// </summary>
        protected string exitString = "Undock:";
        
        TabMenuLabel unDockLabel;
        TabMenuPicture unDockPicture;

        protected TabMenuLabel selectLabel;
        protected TabMenuPicture selectPicture;

        Vector2 doorPosition = new Vector2(0, 0);

        /// <summary>
        /// Fixed top-left screen positions of the eight tab buttons; index i pairs with the texture
        /// DockingButton(i+1) and with tabMenuEntries[i].
        /// </summary>
        protected Vector2[] buttonPositions = new Vector2[]
        {
            new Vector2(95, 185),
            new Vector2(88, 231),
            new Vector2(84, 276),
            new Vector2(79, 321),
            new Vector2(79, 366),
            new Vector2(79, 413),
            new Vector2(81, 457),
            new Vector2(86, 498),
        };

        /// <summary>
        /// Per-frame copy of buttonPositions that Draw shifts for transitions, so the offsets never
        /// build up in the fixed array.
        /// </summary>
        protected Vector2[] tempButtonPositions = new Vector2[8];

        protected Texture2D[] buttonTextures = new Texture2D[8];
        /// <summary>
        /// Half of each button texture's size, used to centre the entry text on the button.
        /// </summary>
        protected Vector2[] buttonOrigins = new Vector2[8];

        Texture2D dockingDoor;

        /// <summary>
        /// When true, the exit label reads "Continue:" and shows picture A instead of B.
        /// </summary>
        protected bool ExitBlocked = false;

        #endregion

        #region Properties

        public ContentManager Content
        {
            get { return content; }
            set { content = value; }
        }

        #endregion

        #region Initialization

        public override void LoadContent()
        {
            base.LoadContent();
            content = ScreenManager.Game.Content;

            menuBox1 = content.Load<Texture2D>("Images/guiBox");
            menuBox2 = content.Load<Texture2D>("Images/guiBox2");
            menuBox = menuBox1;
            // Places the box relative to the screen centre, using integer division on its size:
            // for a centre of (640,360) and a 400x300 box, Y = 360-(100+12) = 248 and X =
            // 640-(200+12) = 428.
            menuStartPosition = ScreenManager.centerOfScreen;
            menuStartPosition.Y -= (menuBox.Height / 3 + 12);
            menuStartPosition.X -= (menuBox.Width / 2 + 12);
            
            unDockLabel = new TabMenuLabel(Color.Black, exitString, 0, this);
            unDockLabel.Position = new Vector2(900, 624);

            unDockPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
            // Places the button picture 5 pixels right of the label text and 16 pixels up; Update
            // repeats this because the label text changes.
            unDockPicture.Position = unDockLabel.Position + new Vector2(unDockLabel.GetWidth(this) + 5, -16);
            unDockPicture.Texture = AbaddonContent.B;

            selectLabel = new TabMenuLabel(Color.SkyBlue, "Retry", 0, this);
            selectLabel.Position = new Vector2(300, 624);

            selectPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
            selectPicture.Position = selectLabel.Position + new Vector2(selectLabel.GetWidth(this) + 5, -16);
            selectPicture.Texture = AbaddonContent.A;

            dockingDoor = content.Load<Texture2D>("Images/DockingDoor");

            // Loads DockingButton1 through DockingButton8 to match the eight slots in
            // buttonPositions.
            for (int i = 0; i < 8; i++)
            {
                buttonTextures[i] = Content.Load<Texture2D>("Images/DockingButton"+(i + 1).ToString());
                buttonOrigins[i] = new Vector2(buttonTextures[i].Width, buttonTextures[i].Height) / 2;
            }            
        }

        #endregion

        #region GUI HandleInput

        public override void HandleInput(InputState input)
        {
            // Tab navigation happens only while browsing, so inside a tab the same up and down
            // presses reach only the buy list further down.
            if (!IsMenuSelected)
            {
                if (input.IsMenuUp(ControllingPlayer))
                {
                    selectedTabEntry--;
                    ScreenManager.AudioManager.PlaySound("MenuChange");

                    // Wraps to the last tab; with three tabs, moving up from 0 lands on 2.
                    if (selectedTabEntry < 0)
                        selectedTabEntry = tabMenuEntries.Count - 1;

                    // Cleared before the scan so that a tab with no buy-list item leaves it null.
                    currentBuyListMenu = null;

                    for (int i = 0; i < guiItems.Count; i++)
                    {
                        ScreenMenuItem item = guiItems[i];

                        if (item.TabIndex == selectedTabEntry)
                        {
                            if (item.IsBuyList)
                            {
                                currentBuyListMenu = (AbaddonMenu)item;
                            }
                        }
                    }
                }

                if (input.IsMenuDown(ControllingPlayer))
                {
                    ScreenManager.AudioManager.PlaySound("MenuChange");
                    selectedTabEntry++;

                    if (selectedTabEntry >= tabMenuEntries.Count)
                        selectedTabEntry = 0;

                    currentBuyListMenu = null;

                    for (int i = 0; i < guiItems.Count; i++)
                    {
                        ScreenMenuItem item = guiItems[i];

                        if (item.TabIndex == selectedTabEntry)
                        {
                            if (item.IsBuyList)
                            {
                                currentBuyListMenu = (AbaddonMenu)item;
                            }
                        }
                    }
                }
            }

            PlayerIndex playerIndex;

            // Y and X go to Select2 and Select3 only when a tab is entered and it has a buy list.
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex))
            {
                if ((IsMenuSelected == true) && (currentBuyListMenu != null))
                {
                    currentBuyListMenu.Select2(playerIndex);
                }
            }

            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                if ((IsMenuSelected == true) && (currentBuyListMenu != null))
                {
                    currentBuyListMenu.Select3(playerIndex);
                }
            }

            if (IsMenuSelected == true)
            {
                // Each directional move is followed by UpdateCurrentItemInfo so the buy list
                // refreshes the details of its newly highlighted item.
                if (input.IsMenuUp(ControllingPlayer))
                {
                    if (currentBuyListMenu != null)
                    {
                        currentBuyListMenu.MenuUp(true);
                        currentBuyListMenu.UpdateCurrentItemInfo();
                    }
                }

                if (input.IsMenuDown(ControllingPlayer))
                {
                    if (currentBuyListMenu != null)
                    {
                        currentBuyListMenu.MenuDown(true);
                        currentBuyListMenu.UpdateCurrentItemInfo();
                    }
                }

                if (input.IsMenuRight(ControllingPlayer))
                {
                    if (currentBuyListMenu != null)
                    {
                        currentBuyListMenu.MenuRight(true);
                        currentBuyListMenu.UpdateCurrentItemInfo();
                    }
                }

                if (input.IsMenuLeft(ControllingPlayer))
                {
                    if (currentBuyListMenu != null)
                    {
                        currentBuyListMenu.MenuLeft(true);
                        currentBuyListMenu.UpdateCurrentItemInfo();
                    }
                }
            }

            // Select has two meanings: while browsing, it tries to enter the tab; inside a tab, it
            // selects the buy list's current item.
            if (input.IsTabMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (IsMenuSelected == false)
                {
                    // The trigger system decides whether the tab may be entered; it is given the
                    // buy list's MenuName, or an empty string when the tab has none. A refusal
                    // plays an error sound instead.
                    if (ScreenManager.TriggerSystem.AllowMenuEntry((currentBuyListMenu != null) ? currentBuyListMenu.MenuName : ""))
                        OnSelectEntry(selectedTabEntry, playerIndex);
                    else
                        ScreenManager.AudioManager.PlaySound("MenuError");

                    // Runs whether or not entry was allowed.
                    if (currentBuyListMenu != null)
                        currentBuyListMenu.UpdateMenuItems();
                }
                else
                {
                    if (currentBuyListMenu != null)
                    {
                        currentBuyListMenu.Select(playerIndex);
                    }
                }
            }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);

            // Items on tabs other than the selected one are not updated.
            for (int i = 0; i < guiItems.Count; i++)
            {
                ScreenMenuItem item = guiItems[i];

                if (item.TabIndex == selectedTabEntry)
                {
                    item.Update(gameTime);
                }
            }

            if (currentBuyListMenu == null)
                menuBox = menuBox1;
            else
                menuBox = menuBox2;
            
            // Inside a tab, or when there is at most one tab, the label reads "Exit Menu:";
            // otherwise it shows exitString.
            if (IsMenuSelected || (tabMenuEntries.Count <= 1))
            {
                unDockLabel.LabelString = "Exit Menu:";
            }
            else
            {
                unDockLabel.LabelString = exitString;
            }

            // ExitBlocked overrides both texts set above.
            if (ExitBlocked == true)
            {
                unDockLabel.LabelString = "Continue:";
                unDockPicture.Texture = AbaddonContent.A;
            }
            else
            {
                unDockPicture.Texture = AbaddonContent.B;
            }

            // Repositioned every frame because the label width follows its current text.
            unDockPicture.Position = unDockLabel.Position + new Vector2(unDockLabel.GetWidth(this) + 5, -16);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darkens the screen behind the open tab to two thirds of TransitionAlpha.
            if (IsMenuSelected == true)
            {
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;            
            Vector2 cursor = menuStartPosition;
            Vector2 doorCursor = doorPosition;
            buttonPositions.CopyTo(tempButtonPositions, 0);
                        
            // Once the screen has been covered, the slide offsets are skipped and everything is
            // drawn at its resting place.
            if (hasBeenCovered == false)
            {
                // Squaring eases the slide: at TransitionPosition 0.5 the offset is 0.25, so items
                // shift 64 pixels left when turning on and 128 when turning off.
                float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

                if (ScreenState == ScreenState.TransitionOn)
                {
                    cursor.X -= transitionOffset * 256;

                    doorCursor.X -= transitionOffset * 256;

                    for (int i = 0; i < 8; i++)
                    {
                        tempButtonPositions[i].X -= transitionOffset * 256;
                    }
                }
                else
                {
                    if (ScreenState == ScreenState.TransitionOff)
                    {
                        cursor.X -= transitionOffset * 512;

                        doorCursor.X -= transitionOffset * 512;

                        for (int i = 0; i < 8; i++)
                        {
                            tempButtonPositions[i].X -= transitionOffset * 512;
                        }
                    }
                }
            }

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            spriteBatch.Draw(dockingDoor, doorCursor, null, Color.White);

            // Draws buttons only for existing entries, at most eight.
            for (int i = 0; i < 8; i++)
            {
                if (i < tabMenuEntries.Count)
                {
                    spriteBatch.Draw(buttonTextures[i], tempButtonPositions[i], Color.White);
                }
            }
                        
            // The selected tab's items are drawn only after the tab is entered and while the
            // screen has not been covered.
            if (IsMenuSelected == true)
            {
                if (hasBeenCovered == false)
                {
                    for (int i = 0; i < guiItems.Count; i++)
                    {
                        ScreenMenuItem item = guiItems[i];

                        if (item.TabIndex == selectedTabEntry)
                        {
                            item.Draw(gameTime);
                        }
                    }
                }
            }

            for (int i = 0; i < tabMenuEntries.Count; i++)
            {
                MenuEntry menuEntry = tabMenuEntries[i];

                bool isSelected = IsActive && (i == selectedTabEntry);

                Vector2 original = tempButtonPositions[i];
                // Centres the text on the button. For a button at (95,185) with a 100x40 texture
                // and text 60 wide, X = 95 - 30 + 50 = 115, so the text's centre sits at 145, the
                // button's centre. The extra 2 pixels move it down.
                original.X -= ScreenManager.DoorFont.MeasureString(tabMenuEntries[i].Text).X / 2;
                menuEntry.Draw(this, original + buttonOrigins[i] + new Vector2(0, 2), isSelected, gameTime, false);

                cursor.Y += menuEntry.GetHeight(this) + 20;
            }
            
            if (hasBeenCovered == false)
            {
                unDockLabel.Draw(gameTime);
                unDockPicture.Draw(gameTime);
            }

            spriteBatch.End();
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the glow layer in its own SpriteBatch pass. It reuses the tempButtonPositions left
        /// by the most recent Draw, so the glow follows the same slide.
        /// </summary>
        public override void DrawGlow(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 cursor = menuStartPosition;

            if (hasBeenCovered == false)
            {
                float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

                // Any state other than TransitionOn uses the 512 factor here.
                if (ScreenState == ScreenState.TransitionOn)
                {
                    cursor.X -= transitionOffset * 256;
                }
                else
                {
                    cursor.X -= transitionOffset * 512;
                }
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            if (IsMenuSelected == true)
            {
                for (int i = 0; i < guiItems.Count; i++)
                {
                    ScreenMenuItem item = guiItems[i];

                    if (item.TabIndex == selectedTabEntry)
                    {
                        item.DrawGlow(gameTime);
                    }
                }
            }

            for (int i = 0; i < tabMenuEntries.Count; i++)
            {
                MenuEntry menuEntry = tabMenuEntries[i];

                bool isSelected = IsActive && (i == selectedTabEntry);

                // Only the selected entry glows, and without the 2-pixel downward shift Draw
                // applies to its text.
                if (isSelected == true)
                {
                    Vector2 original = tempButtonPositions[i];
                    original.X -= ScreenManager.DoorFont.MeasureString(tabMenuEntries[i].Text).X / 2;
                    menuEntry.DrawGlow(this, original + buttonOrigins[i], isSelected, gameTime);
                }

                cursor.Y += menuEntry.GetHeight(this) + 20;
            }

            spriteBatch.End();
        }

        #endregion

        #region Handle Input
        
        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // The first cancel leaves the entered tab and returns to browsing; a cancel while
            // browsing closes the screen only if the trigger system allows undocking.
            if (IsMenuSelected == true)
            {
                IsMenuSelected = false;
            }
            else
            {
                if (ScreenManager.TriggerSystem.AllowUndock() == true)
                {
                    ExitScreen();
                }
            }
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Adapts the event signature to the PlayerIndex overload.
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry such as a purchase item
        /// </summary> 
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Docking Menu Active
            if (IsMenuSelected == true)
            {
                // While a tab is entered, runs the entry's own select handler and then selects the
                // buy list's current item. HandleInput calls this method only while browsing, so
                // this branch is reached only from other callers.
                tabMenuEntries[selectedTabEntry].OnSelectEntry(playerIndex);

                if (currentBuyListMenu != null)
                {
                    currentBuyListMenu.Select(playerIndex);
                }
            }
            else// Not active
            {
                // Entering a tab switches HandleInput from tab navigation to buy-list control.
                IsMenuSelected = true;
            }
        }

        #endregion
    }
}
