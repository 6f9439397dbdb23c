/*
 * Bundles a slot number, a load type and a storage device into one value that LoadingPopup passes
 * unchanged to its loading method.
 */
using FunGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace FunGame
{
    public struct LoadingArgs
    {
        public int Slot { get; set; }
        /// <summary>
        /// LoadingPopup reads this to choose its message: Writing shows SAVING, Reading shows
        /// READING PLAYER DATA, and any other value shows the generic loading text.
        /// </summary>
        public LoadType LoadType { get; set; }
        public StorageDevice Device { get; set; }
    }
}
