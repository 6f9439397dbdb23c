using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FunGame;

namespace FunGame
{
	/// <summary>
	/// Helper class represents a single entry in a SpriteMenuScreen. By default this
	/// draws nothing, but it can be customized to display menu
	/// entries in different ways. This also provides an event that will be raised
	/// when the menu entry is selected.
	/// </summary>
	class SpriteMenuEntry
	{

		#region Fields

		Texture2D sprite;

		/// <summary>
		/// Ranges from 0 to 1 and records how far the entry has faded toward selected.
		/// </summary>
		float selectionFade;

		#endregion

		#region Properties


		/// <summary>
		/// Gets or sets the sprite of this menu entry.
		/// </summary>
		public Texture2D Sprite
		{
			get { return sprite; }
			set { sprite = value; }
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


		/// <summary>
		/// Constructs a new menu entry with the specified sprite.
		/// </summary>
		public SpriteMenuEntry(Texture2D sprite)
		{
			this.sprite = sprite;
		}

		#endregion

		/// <summary>
		/// Updates the menu entry.
		/// </summary>
		public virtual void Update(MenuScreen screen, bool isSelected,
																 GameTime gameTime)
		{
			// When the menu selection changes, entries gradually fade between
			// their selected and deselected appearance, rather than instantly
			// popping to the new state.
			float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

			if (isSelected)
			{
				// At 4 units per second a full fade takes a quarter second.
				selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
			}
			else
				selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
		}


		/// <summary>
		/// Draws the menu entry. This can be overridden to customize the appearance.
		/// </summary>
		public virtual void Draw(MenuScreen screen, Vector2 position,
														 bool isSelected, GameTime gameTime)
		{
			Color color = isSelected ? Color.Yellow : Color.White;

			double time = gameTime.TotalGameTime.TotalSeconds;

			// Shifting sine by 1 gives 0 to 2, so scale varies between 0.9 and 1.1 three times per
			// 2π seconds.
			float pulsate = (float)Math.Sin(time * 6) + 1;

			const float minScale = 0.9f;
			const float scaleRange = 0.2f;

			float scale = minScale + pulsate * scaleRange * 0.5f;

			// Modify the alpha to fade text out during transitions.
			color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

			ScreenManager screenManager = screen.ScreenManager;
			SpriteBatch spriteBatch = screenManager.SpriteBatch;
			SpriteFont font = screenManager.Font;

			Vector2 origin = new Vector2(0f, (float)(font.LineSpacing / 2));
		}


		/// <summary>
		/// Queries how much space this menu entry requires.
		/// </summary>
		public virtual int GetHeight(MenuScreen screen)
		{
			// Height comes from the sprite, so the sprite must not be null when layout runs.
			return sprite.Height;
		}
	}

}
