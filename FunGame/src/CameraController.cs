/*
 * Applies a timed camera override: while active, Update subtracts elapsed seconds from a budget
 * each frame and, in Position mode, passes the stored position and 400f to the camera's
 * SetTargetPosition.
 */
using Microsoft.Xna.Framework;
using SharedContent;

namespace FunGame
{
    public class CameraController
    {
        private bool hasControl = false;
        private CameraViewEnum currentViewType;
        private Vector2 position;
        private double timeLeft;
        private Camera camera;

        public CameraController(Camera camera)
        {
            this.camera = camera;
        }

        public void Update(GameTime gameTime, Scene scene)
        {
            // The override lasts one frame past its budget, because the frame that clears the flag
            // still sets the camera target below.
            if (hasControl)
            {
                if (timeLeft > 0)
                {
                    timeLeft -= gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    hasControl = false;
                }

                if (currentViewType == CameraViewEnum.Position)
                {
                    camera.SetTargetPosition(position, 400f);
                }
            }
        }
    }
}
