/*
 * Builds the options list, draws it with its button prompts, and keeps it in step with the local
 * player's saved settings. LoadContent fills each item from LocalPlayerData and fixes the list
 * order. MenuUp and MenuDown move currentSelection over that order. Select and MenuLeft/MenuRight
 * change the selected item. Update then copies every value back into LocalPlayerData and pushes
 * the volumes to the audio manager on each frame. LoadContent must run before any other member,
 * since the item fields and list are empty until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// Menu titled "Options" whose rows are OptionMenuItem objects held in one ordered list.
    /// </summary>
    public class OptionMenu : AbaddonMenu
    {
        #region Members

        /// <summary>
        /// Offset added to menuStartPosition on each Draw, so the whole list can be shifted without
        /// changing its layout.
        /// </summary>
        public Vector2 DeltaPosition { get; set; }

        /// <summary>
        /// Step applied to a slider per MenuLeft or MenuRight call. A slider needs 100 steps to go
        /// from 0 to 1.
        /// </summary>
        const float sliderIncreaseValue = 0.01f;
        /// <summary>
        /// True when opened from the main menu. Only then is the storage-device prompt drawn and
        /// Select2 allowed to act.
        /// </summary>
        bool fromMain = true;

        /// <summary>
        /// Row order for drawing and navigation; currentSelection indexes into it.
        /// </summary>
        List<OptionMenuItem> items = new List<OptionMenuItem>();

        OptionMenuItem controllerOption;
        OptionMenuItem communicationOption;
        OptionMenuItem abaddonWarningsOption;
        OptionMenuItem controllerRumbleOption;
        OptionMenuItem battleModeConversations;
        OptionMenuItem soundVolume;
        OptionMenuItem musicVolume;

        OptionMenuItem pointAndThrust;
        OptionMenuItem independentRotation;
        OptionMenuItem singleAxis;

        /// <summary>
        /// Screen passed to the constructor, used to reach ScreenManager.LocalPlayerData while
        /// loading and as the draw target for items.
        /// </summary>
        GameScreen parentScreen;
        Vector2 menuStartPosition;
        /// <summary>
        /// Index into items. It starts at 0, which after LoadContent is the music volume slider.
        /// </summary>
        int currentSelection;

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores arguments and computes the list origin; items are built later in
        /// LoadContent.
        /// </summary>
        public OptionMenu(int index, GameScreen screen, bool fromMain)
            : base(index, screen, "Options")
        {
            parentScreen = screen;
            this.fromMain = fromMain;

            // The first row sits 160 pixels above the screen centre.
            menuStartPosition = ScreenManager.centerOfScreen - new Vector2(0, 160);
            changedSoundName = "MenuChange";
        }

        #endregion

        #region Loading

        public override void LoadContent()
        {
            // All rows use the same OptionMenuItem constructor; OptionType decides whether a row
            // is a checkbox, a slider or a non-selectable label.
            abaddonWarningsOption = new OptionMenuItem("Abaddon Repair Warnings:", OptionType.Checkbox, 0, screen);
            controllerOption = new OptionMenuItem("Controller Notifications:", OptionType.Checkbox, 0, screen);
            communicationOption = new OptionMenuItem("Communications:", OptionType.Checkbox, 0, screen);
            soundVolume = new OptionMenuItem("Sound Effect Volume:", OptionType.Slider, 0, screen);
            musicVolume = new OptionMenuItem("Music Volume:", OptionType.Slider, 0, screen);

            pointAndThrust = new OptionMenuItem("Point and Thrust:", OptionType.Checkbox, 0, screen);
            independentRotation = new OptionMenuItem("Point Only:", OptionType.Checkbox, 0, screen);
            singleAxis = new OptionMenuItem("Rotation:", OptionType.Checkbox, 0, screen);

            controllerRumbleOption = new OptionMenuItem("Vibrations:", OptionType.Checkbox, 0, screen);
            battleModeConversations = new OptionMenuItem("Battle Mode Conversations:", OptionType.Checkbox, 0, screen);

            // Label row with OptionType.Nothing; MenuUp and MenuDown step over it.
            OptionMenuItem movementHeader = new OptionMenuItem("Movement Options:", OptionType.Nothing, 0, screen);

            controllerOption.IsChecked = parentScreen.ScreenManager.LocalPlayerData.ControllerInfo;
            communicationOption.IsChecked = parentScreen.ScreenManager.LocalPlayerData.Communications;
            abaddonWarningsOption.IsChecked = parentScreen.ScreenManager.LocalPlayerData.AbaddonRepairWarnings;
            controllerRumbleOption.IsChecked = parentScreen.ScreenManager.LocalPlayerData.ControllerRumble;
            battleModeConversations.IsChecked = parentScreen.ScreenManager.LocalPlayerData.BattleModeConversations;

            soundVolume.SliderValue = parentScreen.ScreenManager.LocalPlayerData.CurrentSoundVolume;
            musicVolume.SliderValue = parentScreen.ScreenManager.LocalPlayerData.CurrentMusicVolume;

            // MoveType holds one value, so at most one of the three movement checkboxes starts
            // checked.
            if (parentScreen.ScreenManager.LocalPlayerData.MoveType == MovementType.Independent)
            {
                independentRotation.IsChecked = true;
            }
            if (parentScreen.ScreenManager.LocalPlayerData.MoveType == MovementType.PointAndThrust)
            {
                pointAndThrust.IsChecked = true;
            }
            if (parentScreen.ScreenManager.LocalPlayerData.MoveType == MovementType.SingleAxisRotation)
            {
                singleAxis.IsChecked = true;
            }

            // Font is set only on the three movement rows.
            pointAndThrust.Font = true;
            independentRotation.Font = true;
            singleAxis.Font = true;

            // This order is the on-screen and navigation order. The header at index 6 is neither
            // first nor last, which the skip logic in MenuUp and MenuDown depends on.
            items.Add(musicVolume);
            items.Add(soundVolume);
            items.Add(controllerOption);
            items.Add(abaddonWarningsOption);
            items.Add(controllerRumbleOption);
            items.Add(battleModeConversations);
            items.Add(movementHeader);
            items.Add(pointAndThrust);
            items.Add(independentRotation);
            items.Add(singleAxis);

            // Each item loads its own content before the base menu does.
            foreach (OptionMenuItem item in items)
            {
                item.LoadContent();
            }
            base.LoadContent();
        }

        #endregion

        #region Drawing and updating

        public override void Draw(GameTime gameTime)
        {
            // Rows are drawn 40 pixels apart, starting 32 pixels right of the origin. With 10 rows
            // the last one sits 360 pixels below the first.
            Vector2 pos = menuStartPosition + DeltaPosition;
            pos.X += 32.0f;
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Draw(parentScreen, pos, i == currentSelection, gameTime);
                pos.Y += 40.0f;
            }

            Color color = Color.Black;
            // Alpha follows the screen transition so the prompts fade with the screen.
            color.A = screen.TransitionAlpha;

            //draw the enter select button
            TabMenuLabel label = new TabMenuLabel(color, "Select:", 0, screen);
            // Prompt positions are given in 32-pixel units, so 32 * 29.125 puts this label at x =
            // 932 and y = 620.
            label.Position = new Vector2(32 * 29.125f, 32 * 19.375f);
            label.Color = new Color(screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha);
            label.Draw(gameTime);

            TabMenuPicture pa = new TabMenuPicture(new Vector2(32.0f, 32.0f), 0, screen);
            pa.Texture = AbaddonContent.A;
            // Each button icon sits 5 pixels right of its label's measured width and is raised 16
            // pixels.
            pa.Position = label.Position + new Vector2(label.GetWidth(screen) + 5.0f, -16.0f);
            pa.Color = new Color(screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha);
            pa.Draw(gameTime);

            //draw the back button
            label = new TabMenuLabel(color, "Back:", 0, screen);
            label.Position = new Vector2(32 * 32.8125f, 32 * 19.375f);
            label.Color = new Color(screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha);
            label.Draw(gameTime);

            pa = new TabMenuPicture(new Vector2(32.0f, 32.0f), 0, screen);
            pa.Texture = AbaddonContent.B;
            pa.Position = label.Position + new Vector2(label.GetWidth(screen) + 5.0f, -16.0f);
            pa.Color = new Color(screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha);
            pa.Draw(gameTime);

            // Storage-device prompt (X button) is shown only for the main-menu entry path, which
            // matches the check in Select2.
            if (fromMain)
            {
                label = new TabMenuLabel(color, "Select Storage Device:", 0, screen);
                label.Position = new Vector2(32 * 20.3125f, 32 * 19.375f);
                label.Color = new Color(screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha);
                label.Draw(gameTime);

                pa = new TabMenuPicture(new Vector2(32.0f, 32.0f), 0, screen);
                pa.Texture = AbaddonContent.X;
                pa.Position = label.Position + new Vector2(label.GetWidth(screen) + 5.0f, -16.0f);
                pa.Color = new Color(screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha, screen.TransitionAlpha);
                pa.Draw(gameTime);
            }

            base.Draw(gameTime);
        }

        public override void DrawGlow(GameTime gameTime)
        {
            base.DrawGlow(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            // When ScreenManager raises SetOptions, the items are refreshed from LocalPlayerData
            // and the flag is cleared. Movement type is not refreshed here. This must come before
            // the write-back below, or the old item values would overwrite the newly loaded data.
            if (screen.ScreenManager.SetOptions == true)
            {
                soundVolume.SliderValue = screen.ScreenManager.LocalPlayerData.CurrentSoundVolume;
                musicVolume.SliderValue = screen.ScreenManager.LocalPlayerData.CurrentMusicVolume;
                communicationOption.IsChecked = screen.ScreenManager.LocalPlayerData.Communications;
                controllerOption.IsChecked = screen.ScreenManager.LocalPlayerData.ControllerInfo;
                abaddonWarningsOption.IsChecked = screen.ScreenManager.LocalPlayerData.AbaddonRepairWarnings;
                controllerRumbleOption.IsChecked = screen.ScreenManager.LocalPlayerData.ControllerRumble;
                battleModeConversations.IsChecked = screen.ScreenManager.LocalPlayerData.BattleModeConversations;

                screen.ScreenManager.SetOptions = false;
            }

            // Runs every frame, so slider changes are heard at once and LocalPlayerData always
            // mirrors the items.
            screen.ScreenManager.AudioManager.SoundVolume = soundVolume.SliderValue;
            screen.ScreenManager.AudioManager.MusicVolume = musicVolume.SliderValue;

            screen.ScreenManager.LocalPlayerData.CurrentSoundVolume = soundVolume.SliderValue;
            screen.ScreenManager.LocalPlayerData.CurrentMusicVolume = musicVolume.SliderValue;
            screen.ScreenManager.LocalPlayerData.Communications = communicationOption.IsChecked;
            screen.ScreenManager.LocalPlayerData.ControllerInfo = controllerOption.IsChecked;
            screen.ScreenManager.LocalPlayerData.AbaddonRepairWarnings = abaddonWarningsOption.IsChecked;
            screen.ScreenManager.LocalPlayerData.ControllerRumble = controllerRumbleOption.IsChecked;
            screen.ScreenManager.LocalPlayerData.BattleModeConversations = battleModeConversations.IsChecked;

            base.Update(gameTime);
        }

        #endregion

        #region Input

        /// <summary>
        /// Advances with wrap-around and then skips one Nothing row. Example: from 5 it goes to 6,
        /// the header, then to 7. This assumes a Nothing row is never last and never next to
        /// another, or the index would land past the end or on a label.
        /// </summary>
        public override void MenuDown(bool playSound)
        {
            currentSelection++;
            if (currentSelection >= items.Count)
                currentSelection = 0;

            if (items[currentSelection].oType == OptionType.Nothing)
                currentSelection++;
            base.MenuDown(playSound);
        }

        /// <summary>
        /// Mirror of MenuDown. From 7 it goes to 6 and then to 5, and from 0 it wraps to
        /// items.Count - 1. It relies on a Nothing row never being first.
        /// </summary>
        public override void MenuUp(bool playSound)
        {
            currentSelection--;
            if (currentSelection < 0)
                currentSelection = items.Count - 1;

            if (items[currentSelection].oType == OptionType.Nothing)
                currentSelection--;

            base.MenuUp(playSound);
        }

        /// <summary>
        /// Asks ScreenManager for a storage device change, but only when the menu was opened from
        /// the main menu; otherwise the input is ignored, base call included.
        /// </summary>
        public override void Select2(PlayerIndex playerIndex)
        {
            if (fromMain == true)
            {
                screen.ScreenManager.RequestDeviceChange = true;
                base.Select2(playerIndex);
            }
        }

        /// <summary>
        /// The base handler runs first. The three movement rows act as one radio group: choosing
        /// one sets MoveType in both LocalPlayerData and the gamepad status, and unchecks the other
        /// two. Any other checkbox simply toggles.
        /// </summary>
        public override void Select(PlayerIndex playerIndex)
        {
            base.Select(playerIndex);
            if (items[currentSelection].oType == OptionType.Checkbox)
            {
                if (pointAndThrust == items[currentSelection])
                {
                    screen.ScreenManager.LocalPlayerData.MoveType = MovementType.PointAndThrust;
                    XInputHelper.XGamePad.CurrentStatus.CurrentMovementType = MovementType.PointAndThrust;

                    independentRotation.IsChecked = false;
                    singleAxis.IsChecked = false;
                    pointAndThrust.IsChecked = true;
                }
                else if (independentRotation == items[currentSelection])
                {
                    screen.ScreenManager.LocalPlayerData.MoveType = MovementType.Independent;
                    XInputHelper.XGamePad.CurrentStatus.CurrentMovementType = MovementType.Independent;

                    pointAndThrust.IsChecked = false;
                    singleAxis.IsChecked = false;
                    independentRotation.IsChecked = true;
                }
                else if (singleAxis == items[currentSelection])
                {
                    screen.ScreenManager.LocalPlayerData.MoveType = MovementType.SingleAxisRotation;
                    XInputHelper.XGamePad.CurrentStatus.CurrentMovementType = MovementType.SingleAxisRotation;

                    independentRotation.IsChecked = false;
                    pointAndThrust.IsChecked = false;
                    singleAxis.IsChecked = true;
                }
                else
                {
                    items[currentSelection].IsChecked = !items[currentSelection].IsChecked;
                }
            }
            else
            {
                // Rows that are not checkboxes reach here; for sliders this toggles
                // SliderSelected.
                items[currentSelection].SliderSelected = !items[currentSelection].SliderSelected;
            }
        }

        /// <summary>
        /// Only slider rows change. The value is clamped to 0..1 after the step, so 0.005 - 0.01
        /// becomes 0.
        /// </summary>
        public override void MenuLeft(bool playSound)
        {
            if (items[currentSelection].oType == OptionType.Slider)
            {
                items[currentSelection].SliderValue -= sliderIncreaseValue;
                items[currentSelection].SliderValue = MathHelper.Clamp(items[currentSelection].SliderValue, 0, 1);
            }
            base.MenuLeft(playSound);
        }

        /// <summary>
        /// Same as MenuLeft with the step added. For example, 0.995 + 0.01 = 1.005 is clamped to 1.
        /// </summary>
        public override void MenuRight(bool playSound)
        {
            if (items[currentSelection].oType == OptionType.Slider)
            {
                items[currentSelection].SliderValue += sliderIncreaseValue;
                items[currentSelection].SliderValue = MathHelper.Clamp(items[currentSelection].SliderValue, 0, 1);
            }
            base.MenuLeft(playSound);
        }

        #endregion
    }
}
