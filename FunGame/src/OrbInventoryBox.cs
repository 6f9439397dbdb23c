/*
 * Shows one power orb slot of an inventory grid: the base picture draw paints the slot frame, then
 * an optional merge highlight and the orb's own texture are layered on top, both tinted with the
 * orb's attribute color. Callers set ItemTexture and ItemAttributes and toggle SelectedForMerging
 * between draws.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace FunGame
{
    public class OrbInventoryBox:TabMenuPicture
    {
        Texture2D itemTexture;
        Texture2D mergeSelectionTexture;

        PowerOrb itemAttributes;

        /// <summary>
        /// When true, Draw paints the merge selection texture over the whole slot; ItemAttributes
        /// must be set then, since the tint is read from it.
        /// </summary>
        public bool SelectedForMerging { get; set; }
        public int InventoryIndex { get; set; }

        public OrbInventoryBox(Vector2 size, int index, GameScreen screen)
            : base(size, index, screen)
        {

        }

        public Texture2D ItemTexture
        {
            get
            {
                return itemTexture;
            }
            set
            {
                itemTexture = value;
            }
        }

        public Texture2D MergeSelectionTexture
        {
            get
            {
                return mergeSelectionTexture;
            }
            set
            {
                mergeSelectionTexture = value;
            }
        }

        public PowerOrb ItemAttributes
        {
            get
            {
                return itemAttributes;
            }
            set
            {
                itemAttributes = value;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            ScreenManager sm = screen.ScreenManager;
            Rectangle drawRect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);

            if (SelectedForMerging)
            {
                sm.SpriteBatch.Draw(mergeSelectionTexture, drawRect, itemAttributes.Attributes.Color);
            }
            
            // Insets the orb image by 4 pixels on each side: a 64x64 slot at (100,100) draws the
            // orb in (104,104,56,56), leaving the frame and highlight visible around it.
            drawRect = new Rectangle((int)position.X+4, (int)position.Y+4, (int)size.X - 8, (int)size.Y - 8);
            if (itemTexture != null)
                sm.SpriteBatch.Draw(itemTexture, drawRect, itemAttributes.Attributes.Color);
        }
    } //end class
}
