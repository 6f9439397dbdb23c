using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
	/// <summary>
	/// Helper class represents a single text entry in a MenuScreen or TabMenuScreen. The text is
	/// drawn with a one-pixel border unless NoBorder is set, and the entry raises Selected when it
	/// is chosen.
	/// </summary>
	class MenuEntry
	{
		#region Fields

		string text;

		/// <summary>
		/// Ranges from 0 to 1 and records how far the entry has faded toward selected.
		/// </summary>
		float selectionFade;

		public bool Disabled;
		public bool NoBorder;
		/// <summary>
		/// Draws with the door font of the docking tabs, which TabMenuScreen measures the text with.
		/// </summary>
		public bool SpecialFont;
		public bool UseLargeFont = true;
		public Color unSelectedColor = new Color(123, 175, 196);

		#endregion

		#region Properties

		public string Text
		{
			get { return text; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Event raised when the menu entry is selected.
		/// </summary>
		public event EventHandler<PlayerIndexEventArgs> Selected;

		/// <summary>
		/// Method for raising the Selected event.
		/// </summary>
		protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
		{
			if (Selected != null)
				Selected(this, new PlayerIndexEventArgs(playerIndex));
		}

		#endregion

		#region Initialization

		public MenuEntry(string text)
		{
			this.text = text;
		}

		#endregion

		/// <summary>
		/// Updates the menu entry, fading it between its selected and unselected colours.
		/// </summary>
		public virtual void Update(GameScreen screen, bool isSelected, GameTime gameTime)
		{
			float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

			if (isSelected)
				selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
			else
				selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
		}

		SpriteFont GetFont(GameScreen screen)
		{
			ScreenManager screenManager = screen.ScreenManager;

			if (SpecialFont)
				return screenManager.DoorFont;

			return UseLargeFont ? screenManager.Font : screenManager.MediumFont;
		}

		/// <summary>
		/// Draws the text with its vertical middle at position, and its horizontal middle there too
		/// when centered. The caller has begun the sprite batch.
		/// </summary>
		public virtual void Draw(GameScreen screen, Vector2 position, bool isSelected, GameTime gameTime, bool centered)
		{
			SpriteFont font = GetFont(screen);
			SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

			Color color = Disabled ? Color.Gray : Color.Lerp(unSelectedColor, new Color(203, 252, 254), selectionFade);
			Color borderColor = Color.Lerp(Color.Black, new Color(0, 124, 156), selectionFade);
			color.A = screen.TransitionAlpha;
			borderColor.A = screen.TransitionAlpha;

			Vector2 origin = new Vector2(centered ? font.MeasureString(text).X / 2 : 0, font.LineSpacing / 2);

			if (!NoBorder)
			{
				for (int x = -1; x < 2; x++)
				{
					for (int y = -1; y < 2; y++)
					{
						if (x != 0 || y != 0)
							spriteBatch.DrawString(font, text, position + new Vector2(x, y), borderColor, 0, origin, 1, SpriteEffects.None, 0);
					}
				}
			}

			spriteBatch.DrawString(font, text, position, color, 0, origin, 1, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Draws a pulsing white copy of the selected text for the glow pass.
		/// </summary>
		public virtual void DrawGlow(GameScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
		{
			if (!isSelected)
				return;

			SpriteFont font = GetFont(screen);
			float pulsate = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4) + 1;
			byte alpha = (byte)(100 + 125 * pulsate * 0.25f);

			screen.ScreenManager.SpriteBatch.DrawString(font, text, position, new Color(alpha, alpha, alpha, screen.TransitionAlpha),
				0, new Vector2(0, font.LineSpacing / 2), 1, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Queries how much space this menu entry requires.
		/// </summary>
		public virtual int GetHeight(GameScreen screen)
		{
			return GetFont(screen).LineSpacing;
		}
	}
}
