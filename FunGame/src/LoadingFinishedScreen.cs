/*
 * Shows a centred, outlined message over either the title background or the story star map. It
 * waits for a new press of A, B, X, Y or Start from any player, then raises Accepted with that
 * player's index. A non-initial screen also exits at that point and fades out. When not initial,
 * Draw adds a pulsing ring at the campaign level in story mode, plus ExtraString in dark orange.
 * Outside story mode it also draws the central artwork.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FunGame;

namespace FunGame
{
	/// <summary>
	/// Screen shown once loading has finished, waiting for the player
	/// to press a button before continuing.
	/// </summary>
	internal class LoadingFinishedScreen : GameScreen
	{
		#region Fields

		private string message;
		private Texture2D ringSelector;
		private Texture2D backgroundTexture;
		private Texture2D rapLogoTexture;
		/// <summary>
		/// Index into LoadingScreen.levelPositions; it is read only in story mode on a non-initial
		/// screen.
		/// </summary>
		public int CampaignLevel;

		#endregion

		#region Events

		public event EventHandler<PlayerIndexEventArgs> Accepted;

		#endregion

		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		public LoadingFinishedScreen(string message)
			: this(message, true)
		{
		}

		/// <summary>
		/// Stored as the inverse of notInitial, so the one-argument constructor, which passes true,
		/// produces a non-initial screen.
		/// </summary>
		private bool initialScreen = true;
		public LoadingFinishedScreen(string message, bool notInitial)
		{
			this.message = message;

			IsPopup = false;

			AllowsMultipleActive = false;

			initialScreen = !notInitial;

			TransitionOnTime = TimeSpan.FromSeconds(0.0);
			// The screen appears instantly and fades out over 1.5 seconds after ExitScreen.
			TransitionOffTime = TimeSpan.FromSeconds(1.5);
		}


		/// <summary>
		/// Load graphics content for the screen.
		/// </summary>
		public override void LoadContent()
		{
			ContentManager content = ScreenManager.Game.Content;

			// The star map is used only for a non-initial screen in story mode; every other case
			// loads the title background.
			if (initialScreen || ScreenManager.LocalGameData.GameMode != GameMode.Story)
			{
				backgroundTexture = content.Load<Texture2D>("titleScreen720p"); ;
			}
			else
			{
				backgroundTexture = AbaddonContent.StarMap;
			}
			if (initialScreen)
			{
				rapLogoTexture = ScreenManager.Game.Content.Load<Texture2D>("Images/rapscallionlogo");
			}
		}


		#endregion

		#region Handle Input


		/// <summary>
		/// Responds to user input, accepting the screen.
		/// </summary>
		public override void HandleInput(InputState input)
		{
			PlayerIndex playerIndex;

			// The || chain stops at the first button pressed, so playerIndex comes from that
			// button's check.
			if (input.IsNewButtonPress(Buttons.A, null, out playerIndex) ||
				input.IsNewButtonPress(Buttons.B, null, out playerIndex) ||
				input.IsNewButtonPress(Buttons.X, null, out playerIndex) ||
				input.IsNewButtonPress(Buttons.Y, null, out playerIndex) ||
				input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
			{
				XInputHelper.XGamePad.RegainInput();

				if (Accepted != null)
					Accepted(this, new PlayerIndexEventArgs(playerIndex));

				// An initial screen raises Accepted but stays active itself.
				if (!initialScreen)
				{
					ExitScreen();
				}
			}
		}


		#endregion

		#region Draw


		/// <summary>
		/// Draws the message box.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			SpriteFont font = ScreenManager.SmallFont;

			// Darken down any other screens that were drawn beneath the popup.
			ScreenManager.FadeBackBufferToBlack(TransitionAlpha);

			// Outline colour, faded with the screen's transition alpha.
			Color backgroundColor = new Color(0, 124, 156, (int)TransitionAlpha);

			// Calculate the size of the message box.
			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

			double time = gameTime.TotalGameTime.TotalSeconds;

			Vector2 textSize = font.MeasureString(message);
			Vector2 textPosition = (viewportSize - textSize) / 2;

			Vector2 centerPosition = new Vector2(AbaddonContent.controller.Width / 2, AbaddonContent.controller.Height / 2);
			Vector2 centerImageSize = new Vector2(AbaddonContent.abaddon.Width / 2,AbaddonContent.abaddon.Height / 2);
			Vector2 backgroundImagePosition = (viewportSize / 2 - centerImageSize);
			// Moves the artwork up to 10% of its centred height offset.
			backgroundImagePosition.Y = backgroundImagePosition.Y * 0.1f;

			// Pushes the message down: on a 720-pixel viewport with 20-pixel-high text, Y goes
			// from 350 to 630.
			textPosition.Y *= 1.8f;
			
			

			spriteBatch.Begin();

			// Draws the message at the eight surrounding one-pixel offsets to form an outline
			// behind the main text.
			for(int i = -1; i < 2; i++)
				for (int j = -1; j < 2; j++)
				{
					if (j != 0 || i != 0)
					{
						Vector2 this_pos = textPosition;
						this_pos.X += i;
						this_pos.Y += j;
						spriteBatch.DrawString(font, message, this_pos, backgroundColor);
					}
				}

			
			Color drawColor = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);

			// Eases the shared scale toward 2.5 by a fraction of elapsed time, for example 1.0 +
			// (1/60)*1.5 = 1.025, and wraps back to 0.5 once it passes 2.
			ScreenManager.RingSelectorScale += (float)gameTime.ElapsedGameTime.TotalSeconds * (2.5f - ScreenManager.RingSelectorScale);
			if (ScreenManager.RingSelectorScale > 2f)
			{
				ScreenManager.RingSelectorScale = 0.5f;
			}

			// Alpha runs from 2.0 down to 0.5 as the scale grows; the float Color constructor
			// clamps it, so the ring stays opaque until the scale passes 1.5.
			float alpha = 2.5f - ScreenManager.RingSelectorScale;
			ringSelector = AbaddonContent.RingSelector;
			Color my_color = new Color(1.0f, 1.0f, 1.0f, alpha);
			// Never brighter than the screen's transition fade.
			my_color.A = Math.Min(my_color.A, drawColor.A);

			Vector2 ring_center = new Vector2((float)ringSelector.Width, (float)ringSelector.Height) / 2.0f;

			spriteBatch.Draw(backgroundTexture, Vector2.Zero, drawColor);

			spriteBatch.DrawString(font, message, textPosition, drawColor);
			

			if (!initialScreen)
			{
				if (ScreenManager.LocalGameData.GameMode == GameMode.Story)
				{
					// The ring is centred on its texture and drawn at a tenth of the shared scale.
					spriteBatch.Draw(ringSelector, LoadingScreen.levelPositions[CampaignLevel], null, my_color, 0.0f, ring_center, ScreenManager.RingSelectorScale / 10.0f, SpriteEffects.None, 1f);
				}
				Vector2 extraPosition = new Vector2();
				// Story mode places ExtraString near the top, over the star map, instead of low on
				// the screen.
				int startHeight = 515;
				if (ScreenManager.LocalGameData.GameMode == GameMode.Story)
				{
					startHeight = 85;
				}
				extraPosition.Y = backgroundImagePosition.Y + startHeight;
				extraPosition.X = (viewportSize.X - font.MeasureString(ExtraString).X) / 2;
				Color col = new Color(Color.DarkOrange.R, Color.DarkOrange.G, Color.DarkOrange.B, drawColor.A);
				spriteBatch.DrawString(font, ExtraString, extraPosition, col);
			}

			if (ScreenManager.LocalGameData.GameMode != GameMode.Story)
			{
				spriteBatch.Draw(AbaddonContent.abaddon, backgroundImagePosition, drawColor);
			}

			spriteBatch.End();
		}

		#endregion


	}
}
