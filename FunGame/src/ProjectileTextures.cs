/*
 * Keeps static caches of projectile textures and projectile attributes, keyed by asset name.
 * Content must be set before either Load method is called. Dictionary.Add throws on a name that is
 * already loaded, and the getters throw KeyNotFoundException for names that were never loaded.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace FunGame
{
    public class ProjectileTextures
    {
        public static ContentManager Content { get; set; }

        static Dictionary<string, Texture2D> projectileTextures = new Dictionary<string, Texture2D>();

        static Dictionary<string, SharedContent.ProjectileAttributes> projectileAttributes = new Dictionary<string, SharedContent.ProjectileAttributes>();

        public static void LoadTextures(params string[] list)
        {
            for (int i = 0; i < list.Length; i++)
            {
                // The asset name serves both as the dictionary key and as the path given to
                // Content.Load.
                projectileTextures.Add(list[i], Content.Load<Texture2D>(list[i]));
            }
        }

        public static void LoadAttributes(params string[] list)
        {
            for (int i = 0; i < list.Length; i++)
            {
                projectileAttributes.Add(list[i], Content.Load<SharedContent.ProjectileAttributes>(list[i]));
            }
        }

        public static Texture2D GetTexture(string str)
        {
            return projectileTextures[str];
        }

        public static SharedContent.ProjectileAttributes GetAttributes(string str)
        {
            return projectileAttributes[str];
        }
    }
}
