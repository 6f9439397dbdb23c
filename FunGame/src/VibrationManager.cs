/*
 * Keeps a left and right motor level for each of the four gamepad slots and sends them to
 * connected controllers on every game update. It then lowers each level by its degrade rate, so
 * rumble fades out on its own. Callers set levels through SetVibration and can stop everything at
 * once with ShutOffAllVibration.
 */
#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace FunGame
{
    public class VibrationManager : GameComponent
    {
        /// <summary>
        /// Indexed by the integer value of PlayerIndex, with one entry per slot.
        /// </summary>
        VibrateStatus[] gamepadVibrate = new VibrateStatus[4];
        
        public VibrationManager(Game Game)
            : base(Game)
        {
            for (int i = 0; i < 4; i++)
                gamepadVibrate[i] = new VibrateStatus();
        }

        /// <summary>
        /// Shut off all the controllers from vibrating.
        /// </summary>
        public void ShutOffAllVibration()
        {
            for (int i = 0; i < 4; i++)
            {
                gamepadVibrate[i].Left = 0f;
                gamepadVibrate[i].Right = 0f;
                if (GamePad.GetState((PlayerIndex)i).IsConnected)
                {
                    GamePad.SetVibration((PlayerIndex)i, 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Amount subtracted on each Update call; both default to zero, in which case a level stays
        /// until it is changed.
        /// </summary>
        public float LeftDegradeRate { get; set; }
        public float RightDegradeRate { get; set; }

        public void SetVibration(float left, float right, PlayerIndex playerIndex, bool controllerRumble)
        {
            // When controllerRumble is false, the request is ignored and the current levels stay.
            if (controllerRumble)
            {
                gamepadVibrate[(int)playerIndex].Left = left;
                gamepadVibrate[(int)playerIndex].Right = right;
            }
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                if (GamePad.GetState((PlayerIndex)i).IsConnected)
                {
                    // Levels are sent before they decay, so a newly set level reaches the
                    // controller once at full strength. With Left 1.0 and LeftDegradeRate 0.25,
                    // the pad gets 1.0, 0.75, 0.5, 0.25, then 0.
                    GamePad.SetVibration((PlayerIndex)i, gamepadVibrate[i].Left, gamepadVibrate[i].Right);
                }

                if (gamepadVibrate[i].Left > 0f)
                    gamepadVibrate[i].Left -= LeftDegradeRate;
                // Clamps at zero so an overshooting subtraction never sends a negative level.
                if (gamepadVibrate[i].Left <= 0f)
                    gamepadVibrate[i].Left = 0f;

                if (gamepadVibrate[i].Right > 0f)
                    gamepadVibrate[i].Right -= RightDegradeRate;
                if (gamepadVibrate[i].Right <= 0f)
                    gamepadVibrate[i].Right = 0f;
            }
            base.Update(gameTime);
        }

        public class VibrateStatus
        {
            public float Left;
            public float Right;
        }
    }
}
