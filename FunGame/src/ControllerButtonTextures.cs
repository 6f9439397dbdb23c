/*
 * Loads the shared title, controller-diagram, button-icon and effect textures into static fields
 * once, so any code can draw them through the class without holding its own ContentManager.
 * LoadContent must run before those fields are read; until then they are null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
	public static partial class AbaddonContent
	{
		/// <summary>
		/// Assigned only by LoadContent; the four controller entries hold the base diagram and
		/// three variants loaded from differently suffixed assets.
		/// </summary>
		public static Texture2D
			abaddon,
			controller,
			controller1,
			controller2,
			controller3,
			Back,
			Guide,
			A,
			B,
			X,
			Y,
			LeftShoulder,
			RightShoulder,
			LeftTrigger,
			LeftDPad,
			RightTrigger,
			LeftThumbStick,
			RightThumbStick,
			Start,
			shock1,
			shock2,
			explosion;

		/// <summary>
		/// Guards against reloading: after the first full pass, later calls return without touching
		/// the ContentManager, even if a different one is passed.
		/// </summary>
		static bool loaded = false;

		public static void LoadContent(ContentManager content)
		{
			if (!loaded)
			{
				abaddon = content.Load<Texture2D>("Images/abaddonTitle");
				controller = content.Load<Texture2D>("Images/ButtonImages/xboxController");
				controller1 = content.Load<Texture2D>("Images/ButtonImages/xboxControllerP");
				controller2 = content.Load<Texture2D>("Images/ButtonImages/xboxControllerI");
				controller3 = content.Load<Texture2D>("Images/ButtonImages/xboxControllerS");
				Back = content.Load<Texture2D>("Images/ButtonImages/xboxControllerBack");
				A = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonA");
				Guide = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonGuide");
				B = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonB");
				X = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonX");
				Y = content.Load<Texture2D>("Images/ButtonImages/xboxControllerButtonY");
				LeftShoulder = content.Load<Texture2D>("Images/ButtonImages/xboxControllerLeftShoulder");
				RightShoulder = content.Load<Texture2D>("Images/ButtonImages/xboxControllerRightShoulder");
				LeftTrigger = content.Load<Texture2D>("Images/ButtonImages/xboxControllerLeftTrigger");
				RightTrigger = content.Load<Texture2D>("Images/ButtonImages/xboxControllerRightTrigger");
				LeftThumbStick = content.Load<Texture2D>("Images/ButtonImages/xboxControllerLeftThumbStickBig");
				RightThumbStick = content.Load<Texture2D>("Images/ButtonImages/xboxControllerRightThumbStickBig");
				LeftDPad = content.Load<Texture2D>("Images/ButtonImages/xboxControllerDPadLeft");
				Start = content.Load<Texture2D>("Images/ButtonImages/xboxControllerStart");

				RightThumbStick = content.Load<Texture2D>("Images/ButtonImages/xboxControllerRightThumbStickBig");
				LeftDPad = content.Load<Texture2D>("Images/ButtonImages/xboxControllerDPadLeft");
				Start = content.Load<Texture2D>("Images/ButtonImages/xboxControllerStart");

				shock1 = content.Load<Texture2D>("Images/shockcircle1");
				shock2 = content.Load<Texture2D>("Images/shockcircle2");
				explosion = content.Load<Texture2D>("Images/explosion");
				// Set only after every load succeeds, so if a Load throws partway the flag stays
				// false and the next call retries from the start, reassigning the fields already
				// loaded.
				loaded = true;
			}
		}
	}
}
