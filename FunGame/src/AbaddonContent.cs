using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// The rest of the shared textures (ControllerButtonTextures.cs holds the button glyphs,
    /// controller pictures and effect sprites): loading screen art, shop art, rank icons and the
    /// game mode pictures.
    /// </summary>
    public static partial class AbaddonContent
    {
        public static Texture2D Title, StarMap, RingSelector, BuyMenuBorder, Vivaldi1, Vivaldi2, Vivaldi3,
            beamDamage, beamDamageEnemy;
        public static Texture2D[] rankTextures = new Texture2D[10];
        static Dictionary<GameMode, Texture2D> modeTextures = new Dictionary<GameMode, Texture2D>();

        /// <summary>
        /// Loaded before any screen runs, as the loading screens draw the glyphs and the title art;
        /// the later LoadContent call finds them loaded.
        /// </summary>
        public static void LoadPreContent(ContentManager content)
        {
            LoadContent(content);
            Title = content.Load<Texture2D>("titleScreen720p");
            StarMap = content.Load<Texture2D>("Images/StarMap");
            RingSelector = content.Load<Texture2D>("Images/RingSelector");
            BuyMenuBorder = content.Load<Texture2D>("Images/BuyMenuBorder");
            Vivaldi1 = content.Load<Texture2D>("Images/Vivaldi1");
            Vivaldi2 = content.Load<Texture2D>("Images/Vivaldi2");
            Vivaldi3 = content.Load<Texture2D>("Images/Vivaldi3");
            beamDamage = content.Load<Texture2D>("Images/beamDamage");
            beamDamageEnemy = content.Load<Texture2D>("Images/beamDamageEnemy");
            // One icon per rank, as PlayerData.RankIndex counts them.
            for (int i = 0; i < rankTextures.Length; i++)
                rankTextures[i] = content.Load<Texture2D>("images/rank" + i);
        }

        public static void LoadModeTexture(GameMode mode, string asset, ContentManager content)
        {
            modeTextures[mode] = content.Load<Texture2D>(asset);
        }

        public static Texture2D GetModeTexture(GameMode mode)
        {
            return modeTextures[mode];
        }
    }
}
