/*
 * Draws one line of an options menu. The label is outlined by eight offset copies, and the item's
 * OptionType picks what sits beside it: a checkbox, with a mark if checked, or a partly drawn
 * slider bar. A separate glow pass redraws the label for selected items and can draw a slider
 * placed after the measured text. LoadContent must run before either draw, since both use its
 * textures.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SharedContent;
using FunGame.ParticleSystem;

namespace FunGame
{
	public class OptionMenuItem : ScreenMenuItem
	{
		/// <summary>
		/// Used both as the check mark's size in pixels and, in DrawGlow, as the number of space
		/// widths between the label and the slider.
		/// </summary>
		private const int SpaceBetween = 30;
		private string text;
		private Texture2D boxTexture;
		private Texture2D checkTexture;
		private Texture2D barTexture;
		public OptionType oType;
		public bool Font = true;
		public bool IsChecked = false;
		public bool SliderSelected = false;
		public float SliderValue = 1;
        public Color unSelectedColor = new Color(123, 175, 196);
        public Color unSelectedBorderColor = Color.Black;

		public OptionMenuItem(string text, OptionType oType, int index, GameScreen screen) : 
			base(index, screen)
		{
			this.text = text;
			this.oType = oType;
		}

		public override void LoadContent()
		{
            boxTexture = screen.ScreenManager.Game.Content.Load<Texture2D>("images/inventorySelectedMerge");
            checkTexture = screen.ScreenManager.Game.Content.Load<Texture2D>("images/powerOrb4");
            barTexture = screen.ScreenManager.Game.Content.Load<Texture2D>("images/optionbar");
			base.LoadContent();
		}

		public virtual void Draw(GameScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
		{
			// Selected items get lighter text, a colored outline instead of black, and a slightly
			// larger scale (0.96 versus 0.9).
			Color col = isSelected ? new Color(203, 252, 254) : unSelectedColor;
			Color bcol = isSelected ? new Color(0,124,156) : unSelectedBorderColor;
			double time = gameTime.TotalGameTime.TotalSeconds;
			float pulsate = (float)Math.Sin(time * 8);
			float scale = isSelected ? 0.96f : 0.9f;
			// While the screen exits, the outline alpha is a ninth of the text alpha: a transition
			// alpha of 180 gives an outline of 20.
			if (screen.IsExiting)
			{
				col.A = screen.TransitionAlpha;
				float c = ((float)screen.TransitionAlpha);
				c /= 9;
                bcol.A = (byte)c;
			}

			ScreenManager manager = screen.ScreenManager;
			SpriteBatch spriteBatch = manager.SpriteBatch;
			SpriteFont font = manager.MediumFont;
			// Items of type Nothing draw white text on black at full scale, and both colors fade
			// with the transition.
			if (oType != OptionType.Nothing)
				font = manager.MediumFont;
			else
            {
                bcol = Color.Black;
                col = Color.White;
                col.A = screen.TransitionAlpha;
                bcol.A = screen.TransitionAlpha;
                scale = 1;
            }
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            font.Spacing = 1;
			// Eight copies offset by one pixel in every direction except the centre form the
			// outline, and the fill is drawn after them.
			for (int x = -1; x < 2; x++)
			{
				for (int y = -1; y < 2; y++)
				{
					if (y == 0 && x == 0)
						continue;
					Vector2 pos = position;
					pos.X += x;
					pos.Y += y;
					spriteBatch.DrawString(font, text, pos, bcol, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
				}
			}
			spriteBatch.DrawString(font, text, position, col, 0.0f, origin, scale, SpriteEffects.None, 1f);

			// Controls sit 350 pixels right of the label whatever its length, unlike in DrawGlow,
			// which measures the text.
			Vector2 posBox = position + new Vector2(350, 0);
			if (oType == OptionType.Checkbox)
			{
				spriteBatch.Draw(boxTexture, new Rectangle((int)posBox.X, (int)posBox.Y, 32, 32), null, new Color(0,255,0,(int)screen.TransitionAlpha), 0,
					new Vector2(boxTexture.Width / 2, boxTexture.Height / 2), SpriteEffects.None, 0.5f);
				if (IsChecked)
					spriteBatch.Draw(checkTexture, new Rectangle((int)posBox.X, (int)posBox.Y, SpaceBetween, SpaceBetween), null, new Color(255,255,255,(int)screen.TransitionAlpha), 0,
						new Vector2(checkTexture.Width / 2, checkTexture.Height / 2), SpriteEffects.None, 0.5f);
			}
			else if (oType == OptionType.Slider)
			{
				// Source and destination widths both scale with SliderValue, so the bar is cropped
				// rather than stretched: 0.5 shows the left 100 of 200 pixels.
				spriteBatch.Draw(barTexture, new Rectangle((int)posBox.X + 4, (int)posBox.Y, (int)(200 * SliderValue), 28), new Rectangle(0, 0, (int)(200 * SliderValue), 28), new Color(255,255,255,(int)screen.TransitionAlpha), 0,
					new Vector2(barTexture.Width / 4, barTexture.Height / 2), SpriteEffects.None, 0.5f);
			}
		}

		public virtual void DrawGlow(GameScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
		{
            double time = gameTime.TotalGameTime.TotalSeconds;
            const float pulsateSpeed = 4.0f;
            float pulsate = (float)Math.Sin(time * pulsateSpeed) + 1;
            const float minAlpha = 100;
            const float maxAlpha = 225;
            // pulsate runs from 0 to 2, and the 0.25 factor halves the sweep, so alpha moves
            // between 100 and about 162.
            byte alpha = (byte)(minAlpha + (maxAlpha - minAlpha) * pulsate * 0.25f);

			Color col = isSelected ? new Color(alpha,alpha,alpha,screen.TransitionAlpha) : Color.TransparentBlack;
			Color bcol = isSelected ? new Color(0, 24, 255) : Color.TransparentBlack;
			float scale = isSelected ? 1 : 1;
            
            ScreenManager manager = screen.ScreenManager;
			SpriteBatch spriteBatch = manager.SpriteBatch;
			SpriteFont font = manager.MediumFont;
			if (Font)
			{
				if (oType != OptionType.Nothing)
					font = manager.SmallFont;
				// With Font set, which is the default, the pulsing gray gives way to plain white,
				// and unselected items become black at the transition alpha.
				col = isSelected ? Color.White : Color.TransparentBlack;
				col.A = screen.TransitionAlpha;
			}
			font.Spacing = 1;

			Vector2 origin = new Vector2(0, font.LineSpacing / 2);
			spriteBatch.DrawString(font, text, position, col, 0.0f, origin, scale, SpriteEffects.None, 1f);

			// The slider goes after the measured label plus thirty space widths, so its position
			// follows the text length.
			Vector2 posBox = position + new Vector2(font.MeasureString(text).X + ((font.MeasureString(" ").X)*SpaceBetween), 0);
			
			// The bar is 256 times SliderValue minus 8 pixels wide: 1.0 gives 248. Its
			// 32-pixel-tall source is squeezed into 28.
			if(SliderSelected)
				spriteBatch.Draw(barTexture, new Rectangle((int)posBox.X + 4, (int)posBox.Y, (int)(256 * SliderValue) - 8, 28), new Rectangle(0, 0, (int)(256 * SliderValue) - 8, 32), col, 0,
					new Vector2(barTexture.Width / 4, barTexture.Height / 2), SpriteEffects.None, 0.5f);
		}
	}
}
