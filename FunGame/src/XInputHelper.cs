/*
 * Exposes static mouse and gamepad helpers shared across the game. Update passes the game and
 * player index on to the gamepad helper.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
	public static class XInputHelper
	{
		private static MouseState mousePad = new MouseState();
		public static MouseState MousePad { get { return mousePad; } }
		private static XGamePadHelper xGamePad = new XGamePadHelper();
		public static XGamePadHelper XGamePad { get { return xGamePad; } }

		public static void Update(Game game, KeyboardState keyState, PlayerIndex playerIndex)
		{
			xGamePad.Update(game, playerIndex);
		}
	}
}
