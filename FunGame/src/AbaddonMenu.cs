/*
 * Base class for the tab menus: it marks itself as a buy list, stores the menu's name, and holds
 * the parallel spec lists that subclasses fill in and draw. Its select and refresh hooks do
 * nothing here, and each of its four navigation methods only plays the change sound when asked, so
 * subclasses call the base method for the sound and then add their own cursor movement.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FunGame
{
    public class AbaddonMenu : ScreenMenuItem
    {
        #region Fields

        /// <summary>
        /// Names the menu; BuyListMenu passes it with the entry name to the trigger system when
        /// checking whether a purchase is allowed.
        /// </summary>
        protected string menuName;
        /// <summary>
        /// The five spec lists are read by shared index, so an entry at position i in each list
        /// describes the same spec row.
        /// </summary>
        protected List<string> specNames = new List<string>();
        protected List<int> intSpecValues = new List<int>();
        protected List<float> floatSpecValues = new List<float>();
        protected List<int> specDiffs = new List<int>();
        protected List<string> specUnits = new List<string>();
        /// <summary>
        /// Sound played by each of the four navigation methods when their playSound argument is
        /// true.
        /// </summary>
        protected string changedSoundName = "TabMenuChange";

        #endregion

        #region Properties

        public AbaddonMenu(int index, GameScreen screen, string menuName) : base(index, screen)
        {
            isBuyList = true;
            this.menuName = menuName;
        }

        public string MenuName
        {
            get { return menuName; }
        }

        #endregion

        #region Methods

        public virtual void Select(PlayerIndex playerIndex)
        {
        }

        public virtual void Select2(PlayerIndex playerIndex)
        {
        }

        public virtual void Select3(PlayerIndex playerIndex)
        {
        }

        public virtual void UpdateMenuItems()
        {
        }

        public virtual void UpdateCurrentItemInfo()
        {
        }

        public virtual void MenuUp(bool playSound)
        {
            if (playSound) screen.ScreenManager.AudioManager.PlaySound(changedSoundName);
        }

        public virtual void MenuDown(bool playSound)
        {
            if (playSound) screen.ScreenManager.AudioManager.PlaySound(changedSoundName);
        }

        public virtual void MenuLeft(bool playSound)
        {
            if (playSound) screen.ScreenManager.AudioManager.PlaySound(changedSoundName);
        }

        public virtual void MenuRight(bool playSound)
        {
            if (playSound) screen.ScreenManager.AudioManager.PlaySound(changedSoundName);
        }

        #endregion
    }
}
