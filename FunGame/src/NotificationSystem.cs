/*
 * Shows up to four text notices in a static first-in-first-out queue. Each notice ages by elapsed
 * game milliseconds and is dropped once it is older than 3500 ms. Added notices can also go into a
 * permanent log. When drawn, a Notification fades its colour's alpha linearly from opaque to clear
 * over the duration it is given. NotePool builds four blank notices up front.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public class Notification
    {
        public String Text = "";
        public Vector2 CorrespondingPosition;
        public int TimeSinceCreation = 0;
        public bool ShowPosition = false;
        public double TimeStamp = 0.0;
        public Color Color;

        public Notification(String text, Vector2 position, bool showPosition, Color color)
        {
            Text = text;
            CorrespondingPosition = position;
            ShowPosition = showPosition;
            TimeSinceCreation = 0;
            Color = color;
        }

        public void Draw(int notificationDuration, Vector2 topLeft, SpriteBatch spriteBatch, SpriteFont font)
        {
            // TimeSinceCreation is cast to float before dividing so the ratio keeps its fraction;
            // for example, 1750 of 3500 gives 0.5, and 255 times 0.5 truncates to an alpha of 127.
            float percentComplete = (float)TimeSinceCreation / notificationDuration;
            int alpha = (int)(255 * (1 - percentComplete));

            // This sets the alpha of the notice's own stored Color field in place. Because the
            // alpha is recomputed from elapsed time on every draw, earlier fades do not build up.
            Color.A = (Byte)alpha;

            spriteBatch.DrawString(font, Text, topLeft, Color);
        }
    }

    /// <summary>
    /// Allocates four blank white notices, sized by its own maxNotifications constant, which equals
    /// NotificationSystem's limit.
    /// </summary>
    public class NotePool
    {
        public const int maxNotifications = 4;
        private int availableIndex = 0;
        public Notification[] Notes;

        public NotePool()
        {
            Notes = new Notification[maxNotifications];
            for (int i = 0; i < maxNotifications; i++)
            {
                Notes[i] = new Notification("", Vector2.Zero, false, Color.White);
            }
        }
    }

    public static class NotificationSystem
    {
        /// <summary>
        /// Measured in milliseconds, the same units Update adds to TimeSinceCreation.
        /// </summary>
        private const int notificationDuration = 3500;
        private const int maxNotifications = 4;
        private const int lineHeight = 20;
        private static Queue<Notification> currentNotifications = new Queue<Notification>();
        private static List<Notification> notificationLog = new List<Notification>();
        private static NotePool notePool;

        private static float xScale;
        private static float yScale;

        public static Queue<Notification> CurrentNotifications
        {
            get
            {
                return currentNotifications;
            }
        }

        public static void Clear()
        {
            // Only the visible queue is emptied; notificationLog keeps its entries, and nothing
            // here removes from it.
            currentNotifications.Clear();
        }

        /// <summary>
        /// A notice whose text is already showing is not added again, and false is returned. The
        /// oldest notice gives way when four are showing.
        /// </summary>
        public static bool AddNotification(string text, Vector2 position, Color color, bool showPosition, bool addToLog, double timeStamp)
        {
            // The duplicate check compares exact text only, so the same text with a different
            // colour or position is still rejected.
            foreach (Notification note in currentNotifications)
            {
                if (note.Text == text)
                    return false;
            }
            if (currentNotifications.Count == maxNotifications)
                currentNotifications.Dequeue();
            Notification newNote = new Notification(text, position, showPosition, color);
            // TimeStamp is supplied by the caller and is separate from TimeSinceCreation, which
            // starts at 0 and drives both the fade and expiry.
            newNote.TimeStamp = timeStamp;
            currentNotifications.Enqueue(newNote);
            // The log holds the same object as the queue, so the aging done in Update also changes
            // the logged notice's TimeSinceCreation.
            if (addToLog)
                notificationLog.Add(newNote);
            return true;
        }

        public static void Update(GameTime gameTime)
        {
            foreach (Notification note in currentNotifications)
                note.TimeSinceCreation += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The queue is in order of age, so expired notices are always at the front.
            while (currentNotifications.Count > 0 && currentNotifications.Peek().TimeSinceCreation > notificationDuration)
                currentNotifications.Dequeue();
        }

    }
}
