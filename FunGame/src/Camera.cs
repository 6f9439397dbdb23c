/*
 * Moves a 2D view toward a target position and zoom using damped springs, advanced once per frame
 * by Update. The setters only change targets. Update then pulls zoom and K.position toward those
 * targets, scaling each step by elapsed time relative to a 60 fps frame. SetView takes
 * PlayerHasControl away and gives it back once the camera has stayed near its target for the
 * requested time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    public class Camera
    {
        /// <summary>
        /// Presets for CycleZoom. Because zoomIndex starts at 0, the first call selects 0.15, then
        /// 0.05, then wraps back to 0.25.
        /// </summary>
        float[] zoomSteps = new float[] { 0.25f, 0.15f, 0.05f };
        public Kinematics K;
        public float zoom;
        float zoomSpeed;
        float targetZoom;
        Vector2 targetPosition;

        float maxSpeed = 200;

        public bool PlayerHasControl = true;

        int zoomIndex;
        Vector2 targetViewPos = Vector2.Zero;
        float targetViewScale = 0.2f;

        double currentViewTime;

        float stiffness = 1800f;
        public float Stiffness
        {
            get { return stiffness; }
            set { stiffness = value; }
        }
        float damping = 12000f;
        public float Damping
        {
            get { return damping; }
            set { damping = value; }
        }
        float mass = 50000f;
        public float Mass
        {
            get { return mass; }
            set { mass = value; }
        }

        public Camera()
        {
            K = new Kinematics();
            targetPosition = new Vector2();
            zoom = 0.15f;
            targetZoom = 0.15f;
            zoomSpeed = 0;
        }

        /// <summary>
        /// Fits half of a 720-pixel height across the distance and caps the result at 0.005. For
        /// example, distance 100000 gives 0.0036, while 50000 gives 0.0072 and is capped. A zero
        /// distance gives float infinity, which the cap also catches. Update later raises any
        /// target below 0.001.
        /// </summary>
        public void SetTargetZoomFromDistance(float distance)
        {
            float heightPixels = 720f;
            heightPixels /= 2;
            targetZoom = heightPixels / distance;
            if (targetZoom > 0.005f)
                targetZoom = 0.005f;
        }

        public void SetTargetZoom(float zoom)
        {
            targetZoom = zoom * ScreenManager.scaleTo720p.Y;
        }

        public void SetTargetPosition(Vector2 pos, float maxSpeed)
        {
            targetPosition = pos;
            this.maxSpeed = maxSpeed;
        }

        /// <summary>
        /// Arrival means within 100 units, and Update only counts down a SetView hold while this is
        /// true.
        /// </summary>
        public bool HasArrived()
        {
            return Vector2.Distance(K.position, targetPosition) < 100;
        }

        public void SetView(Vector2 position, float scale, double time, float speed)
        {
            PlayerHasControl = false;
            targetPosition = position;
            targetZoom = scale;
            currentViewTime = time;
            maxSpeed = speed;
        }

        public void CycleZoom()
        {
            zoomIndex++;
            zoomIndex %= zoomSteps.Length;
            targetZoom = zoomSteps[zoomIndex];
        }

        public void Update(GameTime gameTime)
        {
            // The hold time only drains once the camera has arrived, so a slow pan does not use it
            // up. When it drops below zero, player control returns.
            if (PlayerHasControl == false)
            {
                if (currentViewTime >= 0)
                {
                    if (HasArrived())
                        currentViewTime -= gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                    PlayerHasControl = true;
            }

            if (targetZoom < 0.001f)
                targetZoom = 0.001f;
            // Damped spring on zoom. With zoom 0.25, target 0.15 and no speed, force is -180 and
            // accel is -0.0036 per 60 fps frame.
            float springDisplacement = zoom - targetZoom;
            float force = -stiffness * springDisplacement - damping * zoomSpeed;
            float accel = force / mass;
            zoomSpeed += accel * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 16.666666f;
            // Keeps the sign of zoomSpeed while capping its size at 0.005 per frame.
            if (Math.Abs(zoomSpeed) > 0.005)
                zoomSpeed = (Math.Abs(zoomSpeed) / zoomSpeed) * 0.005f;
            zoom += zoomSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 16.666666f;
            if (zoom < 0.00001f)
                zoom = 0.00001f;

            Vector2 springDisplacement2 = (K.position - targetPosition);
            Vector2 force2 = -stiffness * springDisplacement2 - damping * K.velocity;
            Vector2 accel2 = force2 / mass;
            // Unlike zoom, this acceleration is added without the frame-time factor. Only the
            // position step below scales by elapsed time.
            K.velocity += accel2;

            if (K.velocity.LengthSquared() > maxSpeed*maxSpeed)
            {
                K.velocity.Normalize();
                K.velocity *= maxSpeed;
            }

            K.position += K.velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 16.666666f;
        }
    }
}
