using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// Textures shared by many screens and entities: button glyphs, controller pictures, loading
    /// screen art, effect sprites, rank icons and the game mode pictures.
    /// </summary>
    public static class AbaddonContent
    {
        public static Texture2D A, B, X, Y, Start, Guide, LeftThumbStick, RightShoulder,
            controller, controller1, controller2, controller3, abaddon, Title, StarMap, RingSelector,
            BuyMenuBorder, Vivaldi1, Vivaldi2, Vivaldi3, beamDamage, beamDamageEnemy, explosion, shock1, shock2;
        public static Texture2D[] rankTextures = new Texture2D[10];
        static Dictionary<GameMode, Texture2D> modeTextures = new Dictionary<GameMode, Texture2D>();

        /// <summary>
        /// What the loading screens draw, loaded before any screen runs.
        /// </summary>
        public static void LoadPreContent(ContentManager content)
        {
            A = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonA");
            B = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonB");
            X = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonX");
            Y = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonY");
            Start = content.Load<Texture2D>("Images/ButtonImages/xboxControllerStart");
            Guide = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonGuide");
            LeftThumbStick = content.Load<Texture2D>("Images/ButtonImages/xboxControllerLeftThumbStickBig");
            RightShoulder = content.Load<Texture2D>("Images/ButtonImages/xboxControllerRightShoulder");
            controller = content.Load<Texture2D>("Images/ButtonImages/xboxController");
            controller1 = content.Load<Texture2D>("Images/ButtonImages/xboxControllerP");
            controller2 = content.Load<Texture2D>("Images/ButtonImages/xboxControllerI");
            controller3 = content.Load<Texture2D>("Images/ButtonImages/xboxControllerS");
            abaddon = content.Load<Texture2D>("Images/abaddonTitle");
            Title = content.Load<Texture2D>("titleScreen720p");
            StarMap = content.Load<Texture2D>("Images/StarMap");
            RingSelector = content.Load<Texture2D>("Images/RingSelector");
        }

        public static void LoadContent(ContentManager content)
        {
            BuyMenuBorder = content.Load<Texture2D>("Images/BuyMenuBorder");
            Vivaldi1 = content.Load<Texture2D>("Images/Vivaldi1");
            Vivaldi2 = content.Load<Texture2D>("Images/Vivaldi2");
            Vivaldi3 = content.Load<Texture2D>("Images/Vivaldi3");
            beamDamage = content.Load<Texture2D>("Images/beamDamage");
            beamDamageEnemy = content.Load<Texture2D>("Images/beamDamageEnemy");
            explosion = content.Load<Texture2D>("Images/explosion");
            shock1 = content.Load<Texture2D>("Images/shockcircle1");
            shock2 = content.Load<Texture2D>("Images/shockcircle2");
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
