/*
 * Draws and animates the in-game heads-up display for the player's ship and its home base: health
 * and energy bars, off-screen direction arrows, a zoomed-out radar, cash and clock text, record
 * messages, multiplayer name lists and short centered banners. Update, called each frame, rebuilds
 * the notification list, counts down glow and cooldown timers, steps five slide-in/slide-out panel
 * state machines along one shared bounce curve, and drives a looping low-health alarm. Draw opens
 * its own SpriteBatch passes: help buttons in world space under a camera transform, then the
 * centered HUD, stopping early while the player is docked. LoadContent has to run before either,
 * because it loads every texture and font and fixes all screen positions from the safe-area
 * margins. Much of the state is a last-frame copy of a value, so text is rebuilt only when the
 * shown number changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedContent;

namespace FunGame
{
    public class AbaddonHud
    {
        /// <summary>
        /// Seconds a centered banner stays fully shown. Update counts currentImportantNoteStayTime
        /// up to this value and then starts the slide-out.
        /// </summary>
        const double importantNoteTime = 3.5;
        /// <summary>
        /// Countdown in seconds that DrawInvulnBars uses to tint the cooldown bar. Update lowers it
        /// each frame while it is not negative, so it settles just below zero rather than exactly
        /// at zero.
        /// </summary>
        public  double currentCoolDownTime = 0;

        //Animation information starts here
        const float ArrowMaxDistance = 20000;
        /// <summary>
        /// Radius in pixels of the circle around the screen center that direction arrows sit on.
        /// Each direction vector is normalized and then multiplied by this value.
        /// </summary>
        const float arrowRadius = 196;
        /// <summary>
        /// Duration passed to the timed SendCommunicationsOn overload. While it is above zero,
        /// Update counts currentCommOnTime down and slides the panel off when that runs out. Zero
        /// means the panel stays up until SendCommunicationsOff.
        /// </summary>
        float commTransitionTime = 0;
        /// <summary>
        /// Elapsed seconds within the current slide of each panel. Update feeds these into
        /// bounceCurve to get the panel offsets.
        /// </summary>
        float currentRadarTransitionTime = 0;
        float currentNotTransitionTime = 0;
        float currentCommTransitionTime = 0;
        /// <summary>
        /// Remaining on-screen seconds for a timed communications panel.
        /// </summary>
        float currentCommOnTime = 0;
        float currentGameInfoTransitionTime = 0;
        float currentImportantNoteTransitionTime = 0;
        /// <summary>
        /// Seconds the current banner has been fully On. It is reset to zero when the slide-out
        /// begins.
        /// </summary>
        float currentImportantNoteStayTime = 0;

        /// <summary>
        /// Length in seconds of every slide. A panel moves from TransitionOn to On, or from
        /// TransitionOff to Off, once its elapsed time reaches this value.
        /// </summary>
        const float transitionTime = 2;

        /// <summary>
        /// Each panel runs its own cycle Off, TransitionOn, On, TransitionOff, and Update advances
        /// it. The Send* methods and TurnAllOff only set the starting state and the elapsed time.
        /// </summary>
        HudTransitionState currentRadarState = HudTransitionState.Off;
        HudTransitionState currentNotState = HudTransitionState.Off;
        HudTransitionState currentCommState = HudTransitionState.Off;
        HudTransitionState currentGameInfoState = HudTransitionState.Off;
        HudTransitionState currentImportantNoteState = HudTransitionState.Off;

        /// <summary>
        /// Maps slide time to a pixel offset. Key 0 gives 0, the panel at rest. At 0.25 s it gives
        /// 50, a small overshoot past rest. At 2 s it gives -4000, far off screen. Slide-ins
        /// evaluate it from 2 down to 0, slide-outs from 0 up to 2, and each panel picks its
        /// direction by flipping the sign.
        /// </summary>
        Curve bounceCurve = new Curve();
        CurveKey key0 = new CurveKey(0, 0);
        CurveKey key1 = new CurveKey(0.25f, 50);
        CurveKey key2 = new CurveKey(transitionTime, -4000);

        //Animation information ends here
        const float maxNotifications = 4;
        /// <summary>
        /// Rebuilt from scratch on every Update by PopulateNotificationList and read by
        /// DrawNotificationList.
        /// </summary>
        List<GenericNotification> notificationList = new List<GenericNotification>();
        /// <summary>
        /// Set after the first DrawTimeDisplay call that shows the mode's goal banner, so that
        /// banner appears once per HUD instance.
        /// </summary>
        bool initialNoteSent = false;
        Scene scene;
        const float paddingPercentage = 0.94f;
        Vector2 radarPosition;
        Vector2 radarOrigin;
        /// <summary>
        /// Offset applied to the radar frame and bars. Its Y is the negated curve value, so while
        /// Off it holds +4000. The radar is drawn at radarPosition minus this offset, which puts it
        /// 4000 pixels above its rest place.
        /// </summary>
        Vector2 radarDelta = new Vector2();
        Vector2 importantNotePosition;
        Vector2 importantNoteOrigin;
        /// <summary>
        /// Vertical slide offset added to importantNotePosition when the banner is drawn.
        /// </summary>
        Vector2 importantNoteDelta;


        Texture2D invulnBar;
        Texture2D chatIcon;
        Texture2D frameTexture;
        Texture2D dropshadowTexture;
        Texture2D frameTexutureRed;
        Texture2D dropShadowRed;
        Texture2D communicationsTexture;
        Texture2D notificationsTexture;
        Texture2D gameInfoTexture;
        Texture2D energyTexture;
        Texture2D armorTexture;
        Texture2D shieldTexture;
        Texture2D dotTexture;
        Texture2D abaddonIcon;
        Texture2D abaddonTexture;
        Texture2D stationIcon2;
        Texture2D playerIcon;
        Texture2D stationIcon;
        Texture2D gateIcon;
        Texture2D enemyFormationIcon;
        Texture2D supplyFormationIcon;
        Texture2D warningRepair;
        Texture2D warningRepaired;
        Texture2D goalSurvival;
        Texture2D goalPractice;
        Texture2D goalIntercept;
        Texture2D goalAssault;
        Texture2D armorBar;
        Texture2D shieldBar;
        Texture2D redTexture;
        Texture2D goalVersus1;
        Texture2D goalVersus2;
        Texture2D goalVersus3;
        Texture2D goalVersus4;
        Texture2D goalVersus5;
        Texture2D stationInfo;
        Texture2D stationShieldBar;
        Texture2D stationArmorBar;
        Texture2D stationDropShadow;
        Texture2D currentImportantNoteTexture;

        Texture2D arrowSprite;
        Texture2D arrowOutline;
        Texture2D tick;
        Texture2D tick2;

        /// <summary>
        /// Caption drawn under the current banner. The repair warnings fill it with the repair
        /// cost; the goal banners pass an empty string.
        /// </summary>
        string currentImportantNoteString;
        /// <summary>
        /// Cost caption built by the repair warnings in DrawTimeDisplay.
        /// </summary>
        string currentCostString = "Current Cost";
        Color energyMaxColor = new Color(0, 255, 0);
        Color energyMinColor = Color.Red;
        Color armorMaxColor = Color.White;
        Color armorMinColor = Color.Red;
        Color shieldMaxColor = new Color(0, 181, 216);
        Color shieldMincolor = Color.Red;
        Color enemyArrowColor = Color.Red;
        Color transportArrowColor = Color.Green;
        Color abaddonArrowColor = Color.Gray;
        Color friendlyArrowColor = Color.Cyan;
        Color objectiveArrowColor = Color.Blue;
        Color glowColor = Color.White;
        Color darkColor = new Color(32, 32, 32, 255);
        /// <summary>
        /// Light blue at 175 of 255 alpha, used by most HUD text. DrawCashDisplay reuses its alpha
        /// for the cash colors.
        /// </summary>
        Color hudColor = new Color(173, 216, 230, 175);
        SpriteFont font;
        SpriteFont consoleFont;
        /// <summary>
        /// Latches true the first time InitiateUntilScoreDisplay finds the run at or past the
        /// stored best. After that, the distance-to-record messages stop updating.
        /// </summary>
        bool bestScore = false;

        /// <summary>
        /// One of three 7-second message timers counted down in DrawTimeDisplay. In the
        /// record-tracked modes, while any of them is still positive, the game-info line blinks
        /// record messages instead of the clock or score.
        /// </summary>
        double CurrentBestScoreTime = BestScoreTime;
        Vector2 notificationsPosition = new Vector2();
        Vector2 notificationsDelta = new Vector2();
        Vector2 notificationsOrigin = new Vector2();
        /// <summary>
        /// Latest distance-to-record message built by InitiateUntilScoreDisplay. It is reset to an
        /// empty string if it ever becomes null.
        /// </summary>
        string untilString = "";

        /// <summary>
        /// Width and height of the box that LoadContent uses to derive radarClampMin and
        /// radarClampMax.
        /// </summary>
        Vector2 radarClamp = new Vector2(172, 167);
        Vector2 radarClampMin;
        Vector2 radarClampMax;
        Vector2 gameInfoPosition = new Vector2();
        Vector2 gameInfoDelta = new Vector2();
        Vector2 gameInfoOrigin = new Vector2();
        /// <summary>
        /// Offsets from gameInfoPosition: the cash row sits at (32, 32) and the clock or score row
        /// at (26, 70).
        /// </summary>
        Vector2 cashOffset = new Vector2(32, 32);
        Vector2 stringOffset = new Vector2(26, 70);

        Vector2 communicationPosition = new Vector2();
        Vector2 communicationsDelta = new Vector2();
        Vector2 communicationOrigin = new Vector2();

        Vector2 warningPosition = new Vector2();
        Vector2 warningOrigin = new Vector2();

        Vector2 notificationTextPosition;
        Vector2 notificationBuffer = new Vector2(20, 20);
        Vector2 lineHeight;
        /// <summary>
        /// Vertical step between notification rows. LoadContent adds the font's line height, so
        /// each row sits that height minus 6 pixels below the previous one.
        /// </summary>
        float notificationLineBuffer = -6;

        /// <summary>
        /// Timer for the distance-to-record message. InitiateUntilScoreDisplay restarts it;
        /// DrawTimeDisplay counts it down.
        /// </summary>
        double CurrentUntilScoreTime = UntilScoreTime;
        const double BestScoreTime = 7;
        const double UntilScoreTime = 7;
        const double NewRecordTime = 7;
        /// <summary>
        /// Seconds the cash text stays enlarged after a gain.
        /// </summary>
        const double greenCollectTime = 0.5;
        /// <summary>
        /// Seconds the red spending tint and enlargement last after cash drops.
        /// </summary>
        const double greenSpentTime = 1.5;
        /// <summary>
        /// Seconds the armor and energy bars take to fade from white back to their base color after
        /// a drop.
        /// </summary>
        const double glowTime = 0.25;
        /// <summary>
        /// Length of each red phase in the low-base-armor flashing cycle that Update runs.
        /// </summary>
        const double redShowTime = 1;

        /// <summary>
        /// Cached display strings, rebuilt only when their values change so that no new string is
        /// built every frame.
        /// </summary>
        string recordString;
        string cashString;
        string timeString;
        string scoreString;
        string bestString;
       
        /// <summary>
        /// Timer for the record message; InitiateUntilScoreDisplay restarts it when bestScore first
        /// latches.
        /// </summary>
        double CurrentNewRecordTime = NewRecordTime;

        /// <summary>
        /// Countdowns for the cash gain and spend effects in DrawCashDisplay.
        /// </summary>
        double currentGreenTime = 0;
        double currentSpentTime = 0;

        /// <summary>
        /// Index of the next deathmatch spawn notice. Notice k fires once scene time passes 60 +
        /// 120k seconds.
        /// </summary>
        int versusSpawnDisplayIndex = 0;
        /// <summary>
        /// Current deathmatch docking window. Window k opens after 120k seconds and closes after
        /// 120k + 30 seconds.
        /// </summary>
        int versusDockingIndex = 0;
        /// <summary>
        /// One flag per notice or window edge, so each one fires exactly once.
        /// </summary>
        bool[] versusSpawnDisplay = new bool[5];
        bool[] versusDockingStart = new bool[5];
        bool[] versusDockingEnd = new bool[5];

        /// <summary>
        /// Glow countdown for the energy bar. Update sets it to glowTime when energy drops; Update
        /// and DrawCenterHUD read it.
        /// </summary>
        double energyChangeTime = 0;
        float previousEnergyLength = 0;
        /// <summary>
        /// Last-frame copies compared each frame so text is rebuilt only on a change.
        /// previousAmbushScore holds the intercept kill count in Intercept and the spawn selection
        /// index in Practice.
        /// </summary>
        int previousUntil = 0;
        int previousCash = 0;
        int previousSecond = 0;
        int previousAmbushScore = 0;
        int previousShield = 0;
        double shieldChangeTime = 0;
        float previousShieldLength = 0;
        /// <summary>
        /// Base armor fraction below which Update runs the red flashing cycle.
        /// </summary>
        float startRedPercentage = 0.2f;
        double armorChangeTime = 0;
        float previousArmorLength = 0;
        Vector2 energyStringOffset = new Vector2(100, 50);
        Vector2 armorStringOffset = new Vector2(-100, 50);
        Vector2 shieldStringOffset = new Vector2(0, 70);
        Vector2 energyStringOrigin;
        Vector2 armorStringOrigin;
        Vector2 shieldStringOrigin;
        string output;
        Color energyStringColor;
        Color armorStringColor;
        Color shieldStringColor;
        Vector2 abaddonBarOrigin;
        Vector2 abaddonBarPos;
        Vector2 shieldBarOrigin;
        Vector2 shieldBarPos;
        Vector2 armorBarOrigin;
        Vector2 armorBarPos;
        Vector2 energyBarOrigin;
        Vector2 energyBarPos;
        string armorString;
        string energyString;
        string shieldString;

        /// <summary>
        /// Scale applied to the radar frame and its bars. LoadContent also multiplies the bar
        /// offsets by it, so they line up with the scaled frame.
        /// </summary>
        float radarScale = 0.75f;

        /// <summary>
        /// Safe-area edges in pixels. 76.8 and 1203.2 are 6% and 94% of 1280; 43.2 and 676.8 are 6%
        /// and 94% of 720. The HUD therefore stays inside the middle 88% of a 1280 by 720 screen.
        /// </summary>
        float left = 76.8f;
        float right = 1203.2f;
        float top = 43.2f;
        float bottom = 676.8f;

        Vector2 stationInfoPosition = new Vector2();
        /// <summary>
        /// Offsets of the shield and armor strips from the top-left corner of the station info
        /// panel.
        /// </summary>
        Vector2 stationShieldOffset = new  Vector2(28, 29);
        Vector2 stationArmorOffset = new Vector2(28, 73);
        Vector2 stationOrigin;
        float playerDotScale;
        /// <summary>
        /// currentRedDelay is the pause between red phases, which Update computes from base armor.
        /// currentRedDelayTime and currentRedTime are the running countdowns for that pause and for
        /// the red phase.
        /// </summary>
        double currentRedDelay = 0;
        double currentRedDelayTime = 0;
        double currentRedTime = 0;
        public bool DockWithAbaddon = false;
        /// <summary>
        /// Absolute scene time at which the story countdown reaches zero; SetStoryModeTime sets it.
        /// </summary>
        double currentStoryModeTime = 0;
        public const double coolDownTime = 0.2;
        bool displayStoryModeTime = false;
        /// <summary>
        /// Last-frame values of the base's repair flags. DrawTimeDisplay fires a banner only on a
        /// change from false to true.
        /// </summary>
        bool previousRepaired = true;
        double currentRepairTime = repairDisplayTime;
        const double repairDisplayTime = 5;
        bool previousNeedsRepaired = false;
        double currentNeedsRepairTime = repairDisplayTime;
        /// <summary>
        /// Handle of the looping cockpit alarm returned by the audio manager, or -1 when no alarm
        /// is playing. Update starts, adjusts and stops the sound through it.
        /// </summary>
        int alarmSoundEffectIndex = -1;
        Vector2 networkInfoPos;
        /// <summary>
        /// Power orb textures indexed by orb level minus one.
        /// </summary>
        Texture2D[] powerOrbTextures = new Texture2D[5];
        /// <summary>
        /// Scale of the current banner, set by SendTextureToCenter.
        /// </summary>
        float importantNoteScale = 1;

        /// <summary>
        /// Builds the bounce curve from its three keys. Textures, fonts and layout stay unset until
        /// LoadContent runs.
        /// </summary>
        public AbaddonHud(Scene scene)
        {
            this.scene = scene;

            bounceCurve.Keys.Add(key0);
            bounceCurve.Keys.Add(key1);
            bounceCurve.Keys.Add(key2);

            networkInfoPos = new Vector2(right, bottom);
        }

        /// <summary>
        /// Replaces the local cash text. DrawCashDisplay rebuilds it from CurrentCash the next time
        /// the amount changes.
        /// </summary>
        public void SetCashString(string cstr)
        {
            cashString = cstr;
        }

        /// <summary>
        /// Lists every gamer with a score or cash figure at the right margin. In deathmatch it
        /// shows kill scores; in other modes, wallet cash. A chat icon appears next to anyone
        /// talking.
        /// </summary>
        public void DrawNetworkInfo(NetworkSession networkSession, SpriteBatch spriteBatch)
        {
            // While docked the list hangs from the top margin; otherwise it sits on the bottom
            // margin.
            if (!scene.PlayerDocked)
            {
                networkInfoPos = new Vector2(right, bottom);
            }
            else
            {
                networkInfoPos = new Vector2(right, top);
            }

            float baseHeight = networkInfoPos.Y;

            // Undocked, the list grows upward from the bottom edge. For example, 4 gamers with a
            // 30-pixel line spacing start 120 pixels above the bottom margin.
            if (!scene.PlayerDocked)
            {
                baseHeight -= networkSession.AllGamers.Count * font.LineSpacing;
            }

            if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
            {
                // Refreshes the kill list so VersusScores is current before it is read.
                scene.LocalGameData.MultiplayerScores.UpdateKillList();

                int i = 0;

                foreach (VersusScore vs in scene.LocalGameData.MultiplayerScores.VersusScores)
                {
                    // Scores whose player id matches no gamer in the session are skipped. The row
                    // counter only advances for drawn rows, so no gap is left.
                    NetworkGamer n = scene.NetworkSession.FindGamerById((byte)vs.PlayerId);
                    if (n != null)
                    {
                        string gamerName = n.Gamertag;
                        string output = vs.ScoreString;

                        float scoreWidth = font.MeasureString(output).X;
                        float nameWidth = font.MeasureString(gamerName).X;

                        Vector2 extraPos = new Vector2(networkInfoPos.X, baseHeight + i * font.LineSpacing);
                        // Each origin is set to the string's full width, so both strings are
                        // right-aligned: scores on the margin, names 56 pixels to its left.
                        Vector2 nextPos = new Vector2(networkInfoPos.X - 56, baseHeight + i * font.LineSpacing);

                        Vector2 scoreOrigin = new Vector2(scoreWidth, 0);
                        Vector2 nameOrigin = new Vector2(nameWidth, 0);

                        spriteBatch.DrawString(font, gamerName, nextPos, hudColor, 0, nameOrigin, 1, SpriteEffects.None, 1);
                        if (output != null)
                        {
                            spriteBatch.DrawString(font, output, extraPos, hudColor, 0, scoreOrigin, 1, SpriteEffects.None, 1);
                        }

                        i++;

                        if (n.IsTalking)
                        {
                            // The icon sits 32 pixels left of the name's left edge, vertically
                            // centered on a point 14 pixels below the row top.
                            Vector2 chatOrigin = new Vector2(0, chatIcon.Height) / 2;
                            Vector2 chatPos = nextPos + new Vector2(-32 - nameWidth, 14);
                            spriteBatch.Draw(chatIcon, chatPos, null, Color.Lime, 0f, chatOrigin, 1f, SpriteEffects.None, 1f);
                        }
                    }
                }
            }
            else
            {
                int i = 0;
                foreach (NetworkGamer n in networkSession.AllGamers)
                {
                    string gamerName = n.Gamertag;

                    // A wallet's text is rebuilt when it is missing or when its cash differs from
                    // the value recorded by SetPreviousCash.
                    if (scene.PlayerWallets.ContainsKey(n.Id))
                    {
                        PlayerWallet pw = scene.PlayerWallets[n.Id];
                        if (pw.CashString == null || pw.CashString == "" || pw.Cash != pw.PreviousCash)
                        {
                            pw.SetString(pw.Cash.ToString());
                        }
                    }
                    // Every row uses the local cash string's width as its score origin, and uses
                    // it again to place the green dot left of the score.
                    float scoreWidth = font.MeasureString(cashString).X;
                    float nameWidth = font.MeasureString(gamerName).X;

                    float offset = 128;
                    Vector2 scoreOrigin = new Vector2(scoreWidth, 0);
                    Vector2 nameOrigin = new Vector2(nameWidth, 0);

                    Vector2 extraPos = new Vector2(networkInfoPos.X, baseHeight + i * font.LineSpacing);

                    Vector2 nextPos = new Vector2(networkInfoPos.X - offset, baseHeight + i * font.LineSpacing);

                    // The local gamer's row shows cashString, kept by DrawCashDisplay, instead of
                    // the wallet text.
                    if (n.Id == networkSession.LocalGamers[0].Id)
                    {
                        spriteBatch.DrawString(font, cashString, extraPos, hudColor, 0, scoreOrigin, 1, SpriteEffects.None, 1);
                    }
                    else
                    {
                        if (scene.PlayerWallets.ContainsKey(n.Id))
                        {
                            if (scene.PlayerWallets[n.Id].CashString != null)
                            {
                                spriteBatch.DrawString(font, scene.PlayerWallets[n.Id].CashString, extraPos, hudColor, 0, scoreOrigin, 1, SpriteEffects.None, 1);
                            }
                            // Records the current cash as previous after drawing, so the next
                            // frame rebuilds the wallet text only if cash changes again.
                            scene.PlayerWallets[n.Id].SetPreviousCash();
                        }
                    }

                    spriteBatch.DrawString(font, gamerName, nextPos, hudColor, 0, nameOrigin, 1, SpriteEffects.None, 1);

                    // Green dot 12 pixels left of the score, drawn at one tenth of the orb
                    // texture's size.
                    spriteBatch.Draw(dotTexture, new Vector2(extraPos.X - scoreWidth - 12, extraPos.Y + 16), null, Color.Lime, 0, new Vector2(dotTexture.Width / 2, dotTexture.Height / 2), 0.1f, SpriteEffects.None, 1);

                    if (n.IsTalking)
                    {
                        Vector2 chatOrigin = new Vector2(0, chatIcon.Height) / 2;
                        Vector2 chatPos = nextPos + new Vector2(-32 - nameWidth, 14);
                        spriteBatch.Draw(chatIcon, chatPos, null, Color.Lime, 0f, chatOrigin, 1f, SpriteEffects.None, 1f);
                    }


                    i++;
                }
            }
        }

        /// <summary>
        /// Starts a story countdown. For example, a call with 90 at scene time 30 sets the deadline
        /// to 120, so at scene time 45 DrawTimeDisplay shows 01:15.
        /// </summary>
        public void SetStoryModeTime(double time)
        {
            currentStoryModeTime = scene.Time + time;
            displayStoryModeTime = true;
        }

        /// <summary>
        /// Rebuilds notificationList from the active controller hints and the global notifications,
        /// then sorts it. It runs every Update, so clearing first keeps entries from piling up
        /// across frames.
        /// </summary>
        public void PopulateNotificationList(ControllerInfoGUI cgui)
        {
            notificationList.Clear();

            Pool<ControllerNotification> n = cgui.NotePool;

             // Controller button hints are left out only on story level 1; global notifications
             // are added in every mode.
             if (scene.LocalGameData.GameMode != GameMode.Story || scene.LocalGameData.CurrentLevel != 1)
            {
                foreach (Pool<ControllerNotification>.Node no in n.NodeArray)
                {
                    // Pool nodes that are not active are skipped.
                    if (n.IsNodeActive(no))
                    {
                        GenericNotification gn = new GenericNotification();

                        gn.Text = no.Item.Text;
                        gn.NoteType = NotificationType.Controller;
                        gn.ContType = no.Item.controlType;
                        gn.TimeStamp = no.Item.TimeStamp;
                        gn.Color = Color.White;

                        notificationList.Add(gn);
                    }
                }
            }
                foreach (Notification nn in NotificationSystem.CurrentNotifications)
                {
                    GenericNotification gn = new GenericNotification();

                    gn.Text = nn.Text;
                    gn.ShowPosition = nn.ShowPosition;
                    gn.NoteType = NotificationType.Normal;
                    gn.Position = nn.CorrespondingPosition;
                    gn.Color = nn.Color;

                    notificationList.Add(gn);
                }
            

           

            // Ordering comes from GenericNotification's own comparison; DrawNotificationList then
            // shows the first four.
            notificationList.Sort();
        }

        /// <summary>
        /// Fades arrows with world distance: alpha fraction = 1 - distance/20000, clamped to
        /// 0.2..0.8. At 5000 units this gives 0.75 and a byte of 191. Anything within 4000 units
        /// gets 204, and anything beyond 16000 gets 51.
        /// </summary>
        public byte ReturnAlphaDistance(float distance, float minDistance)
        {
            float alphaFraction = MathHelper.Clamp(1-(distance/ArrowMaxDistance) , 0.2f, 0.8f);

            return (byte)(255 * alphaFraction);
        }

        /// <summary>
        /// Draws a vertical bar 130 pixels left of screen center. It shows the remaining
        /// invulnerability time, or the recharge progress after invulnerability ends.
        /// </summary>
        public void DrawInvulnBars(SpriteBatch spriteBatch)
        {
            Vector2 pos = ScreenManager.centerOfScreen - new Vector2(130, 0);
            Vector2 origin = new Vector2(0,invulnBar.Height/2);

            Color c = new Color(203, 252, 254);
            c.A = 210;

            // Active invulnerability: pale cyan bar scaled by remaining time.
            if (!scene.Player.Ship.Removable && scene.Player.Ship.IsInvulnerable && scene.Player.currentInvulnCDTime > 0)
            {
                // The bar fills from the bottom. If the texture were 100 pixels tall, a ratio of
                // 0.25 gives height 25, a source rectangle from row 75 down, and a draw position
                // 75 pixels lower, so its bottom edge stays fixed.
                float height = (scene.Player.currentInvulnTime / Player.invulnTime) * invulnBar.Height;
                spriteBatch.Draw(invulnBar, pos + new Vector2(0, invulnBar.Height - height), new Rectangle(0, invulnBar.Height - (int)height, invulnBar.Width, (int)height), c, 0, origin, 1, SpriteEffects.None, 1);
            }

            // Recharging: the bar tracks currentInvulnCDTime over invulnCDTime instead.
            if (!scene.Player.Ship.Removable && !scene.Player.Ship.IsInvulnerable && scene.Player.currentInvulnCDTime > 0)
            {
                 // The tint moves from white toward red as currentCoolDownTime falls from
                 // coolDownTime, 0.2 s, to zero.
                 c = Color.Lerp(Color.White, Color.Red, 1 - (float)currentCoolDownTime / (float)coolDownTime);
                float height = (scene.Player.currentInvulnCDTime / Player.invulnCDTime) * invulnBar.Height;
                spriteBatch.Draw(invulnBar, pos + new Vector2(0, invulnBar.Height - height), new Rectangle(0, invulnBar.Height - (int)height, invulnBar.Width, (int)height), c, 0, origin, 1, SpriteEffects.None, 1);
            }
            
            
        }

        /// <summary>
        /// Draws the center tick marks, then arrows on a 196-pixel ring pointing at enemy leaders
        /// and stations, friendly ships, the objective station and the deathmatch spawn point.
        /// Except for the spawn point, arrows appear only when the target is farther away than the
        /// screen reaches.
        /// </summary>
        public void DrawArrows(SpriteBatch spriteBatch)
        {
            Color tickColor = new Color(1, 1, 1, 0.5f);
            // While the trigger system asks for blinking, the highlighted tick texture shows
            // during alternate half seconds, since (int)(time * 2) is even for the first half of
            // each second.
            if (scene.TriggerSystem.BlinkTickMarks(scene) && (int)(scene.Time * 2) % 2 == 0)
            {
                spriteBatch.Draw(tick2, ScreenManager.centerOfScreen, null, Color.White, 0, new Vector2(tick2.Width, tick2.Height) / 2, 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(tick, ScreenManager.centerOfScreen, null, tickColor, 0, new Vector2(tick.Width, tick.Height) / 2, 1, SpriteEffects.None, 0);
            }
            float angle = 0;
            Vector2 directionVector = Vector2.Zero;
            foreach (Enemy e in scene.Enemies)
            {
                // Arrows go only to formation leaders and enemy stations, so a formation gets a
                // single arrow.
                if (e.IsLeader || e.Ship.IsEnemyStation)
                {
                    directionVector = e.Ship.K.position - Scene.camera.K.position;
                    directionVector.Normalize();
                    directionVector *= arrowRadius;
                    angle = (float)AngleHelper.GetAngle(directionVector);
                    Color outLineColor = Color.White;
                    Color arrowColor = enemyArrowColor;
                    // The 666 / zoom threshold converts a fixed screen distance into world units.
                    // At zoom 0.5 it is 1332 units, so closer targets get no arrow.
                    float requiredDistance = 666 / Scene.camera.zoom;
                    arrowColor.A = ReturnAlphaDistance(Vector2.Distance(e.Ship.K.position, Scene.camera.K.position), requiredDistance);
                    // Ships weighing at least 200000 get a green arrow. Assigning the whole color
                    // replaces the distance fade with full alpha.
                    if (e.Ship.Attributes.Weight >= 200000)
                    {
                        arrowColor = transportArrowColor;
                    }
                    // The outline copies the final alpha, so it fades together with the arrow.
                    outLineColor.A = arrowColor.A;
                    if (Vector2.DistanceSquared(e.Ship.K.position, Scene.camera.K.position) > requiredDistance * requiredDistance)
                    {

                        spriteBatch.Draw(arrowSprite, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, arrowColor, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.Draw(arrowOutline, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, outLineColor, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
                    }

                }
            }
            foreach (Ship s in scene.FriendlyShips)
            {
                if (s != null && !s.Removable)
                {
                    directionVector = s.K.position - Scene.camera.K.position;
                    directionVector.Normalize();
                    directionVector *= arrowRadius;
                    angle = (float)AngleHelper.GetAngle(directionVector);

                    float requiredDistance = 666 / Scene.camera.zoom;

                    Color arrowColor = friendlyArrowColor;
                    Color arrowOutLine = Color.White;
                    // Friendly arrows keep full alpha. The player's base ship is drawn white,
                    // every other friendly cyan.
                    arrowOutLine.A = arrowColor.A;

                    if (s == scene.PlayerBase.Ship)
                    {
                        arrowColor = Color.White;
                    }

                    if (Vector2.DistanceSquared(s.K.position, Scene.camera.K.position) > requiredDistance * requiredDistance)
                    {
                        spriteBatch.Draw(arrowSprite, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, arrowColor, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.Draw(arrowOutline, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, Color.White, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
                    }
                }
            }
            // Because && binds tighter than ||, the objective arrow appears in Assault mode
            // regardless of the other checks. In other modes it needs the spawner initialized, the
            // station center intact, and level 2 or 8.
            if (scene.Spawner.initialized && !scene.EnemyStation.CenterDestroyed && (scene.LocalGameData.CurrentLevel == 2 || scene.LocalGameData.CurrentLevel == 8) || scene.LocalGameData.GameMode == GameMode.Assault)
            {
                directionVector = scene.EnemyStation.Position - Scene.camera.K.position;
                directionVector.Normalize();
                directionVector *= arrowRadius;
                angle = (float)AngleHelper.GetAngle(directionVector);

                float requiredDistance = 666 / Scene.camera.zoom;

                if (Vector2.DistanceSquared(scene.EnemyStation.Position, Scene.camera.K.position) > requiredDistance * requiredDistance)
                {
                    spriteBatch.Draw(arrowSprite, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, objectiveArrowColor, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(arrowOutline, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, Color.White, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
                }
            }
            // The deathmatch spawn arrow skips the distance test and is drawn every frame.
            if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
            {
                directionVector = scene.Spawner.VersusSpawnPoint - Scene.camera.K.position;
                directionVector.Normalize();
                directionVector *= arrowRadius;
                angle = (float)AngleHelper.GetAngle(directionVector);

                spriteBatch.Draw(arrowSprite, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, Color.Lime, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
                spriteBatch.Draw(arrowOutline, new Vector2(ScreenManager.centerOfScreen.X + directionVector.X, ScreenManager.centerOfScreen.Y + directionVector.Y), null, Color.White, angle, new Vector2(arrowSprite.Width / 2, arrowSprite.Height / 2), 1, SpriteEffects.None, 0);
            }
        }
        
        /// <summary>
        /// Draws up to four notifications, right-aligned under the notifications panel, one row
        /// apart. Controller hints also get a button icon drawn left of their text.
        /// </summary>
        public void DrawNotificationList(SpriteBatch spriteBatch)
        {
            int index = 0;

            foreach (GenericNotification no in notificationList)
            {
                if (index >= maxNotifications)
                {
                    break;
                }
                Vector2 controllerBufferX = new Vector2();
                // Each controller hint type maps to one button texture. A type with no mapping
                // draws text only.
                if (no.NoteType == NotificationType.Controller)
                {
                    Texture2D controllerButton = null;
                    if (no.ContType == ControllerInfoType.RepairTurret)
                    {
                        controllerButton = AbaddonContent.Y;
                    }
                    else if (no.ContType == ControllerInfoType.RepairBase)
                    {
                        controllerButton = AbaddonContent.X;
                    }
                    else if (no.ContType == ControllerInfoType.Docking)
                    {
                        controllerButton = AbaddonContent.B;
                    }
                    else if (no.ContType == ControllerInfoType.AddGunner)
                    {
                        controllerButton = AbaddonContent.Start;
                    }
                    else if (no.ContType == ControllerInfoType.NewGunner)
                    {
                        controllerButton = AbaddonContent.LeftThumbStick;
                    }

                    Color controllerColor = Color.White;
                    // The icon takes the notification's alpha, so it fades together with its text.
                    controllerColor.A = no.Color.A;
                    Vector2 controllerOrigin = lineHeight;
                    if (controllerButton != null)
                    {
                        // The icon sits 12 pixels left of the text's left edge and 18 pixels
                        // lower, drawn at 32% size with the measured line height as its origin.
                        spriteBatch.Draw(controllerButton, notificationTextPosition + new Vector2(0, notificationLineBuffer) * index - new Vector2(font.MeasureString(no.Text).X + 12, -18), null, controllerColor,
                        0, controllerOrigin, 0.32f, SpriteEffects.None, 1);
                    }
                    controllerBufferX += new Vector2(24, 0);
                }
                // The origin is the text's full width, so every row ends at
                // notificationTextPosition.X.
                spriteBatch.DrawString(font, no.Text, notificationTextPosition + new Vector2(0, notificationLineBuffer) * index, hudColor, 0, new Vector2(font.MeasureString(no.Text).X, 0), 1, SpriteEffects.None, 1);
                

                index++;
            }
        }

        /// <summary>
        /// Loads every HUD texture and font, then computes fixed layout positions and the opening
        /// strings. It has to be called once before Draw or Update. A second call would add the
        /// line height to notificationLineBuffer again.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            dropshadowTexture = content.Load<Texture2D>("images/dropshadow");
            frameTexture = content.Load<Texture2D>("images/frame");
            notificationsTexture = content.Load<Texture2D>("Images/notifications");
            communicationsTexture = content.Load<Texture2D>("Images/BlankWeapon");
            armorTexture = content.Load<Texture2D>("Images/SideBarLeft");
            energyTexture = content.Load<Texture2D>("Images/SideBarRight");
            dotTexture = content.Load<Texture2D>("Images/orb");
            abaddonIcon = content.Load<Texture2D>("Images/iconabaddon");
            abaddonTexture = content.Load<Texture2D>("Images/Bar_Abaddon");
            font = content.Load<SpriteFont>("hudfont");
            gateIcon = content.Load<Texture2D>("Images/icongate");
            enemyFormationIcon = content.Load<Texture2D>("Images/iconformation");
            supplyFormationIcon = content.Load<Texture2D>("Images/iconformationsupply");
            stationIcon = content.Load<Texture2D>("Images/iconEnemyStation");
            stationIcon2 = content.Load<Texture2D>("Images/iconFriendlyStation");
            playerIcon = content.Load<Texture2D>("Images/iconPlayer");
            consoleFont = content.Load<SpriteFont>("hudfont");
            warningRepaired = content.Load<Texture2D>("Images/warningRepaired");
            warningRepair = content.Load<Texture2D>("Images/warningRepair");
            goalAssault = content.Load<Texture2D>("Images/goalAssault");
            goalVersus1 = content.Load<Texture2D>("Images/goalVersus1");
            goalPractice = content.Load<Texture2D>("Images/goalPractice");
            goalVersus2 = content.Load<Texture2D>("Images/goalVersus2");
            goalVersus3 = content.Load<Texture2D>("Images/goalVersus3");
            goalVersus4 = content.Load<Texture2D>("Images/goalVersus4");
            goalVersus5 = content.Load<Texture2D>("Images/goalVersus5");
            goalIntercept = content.Load<Texture2D>("Images/goalIntercept");
            goalSurvival = content.Load<Texture2D>("Images/goalSurvival");
            shieldBar = content.Load<Texture2D>("Images/BARshield");
            armorBar = content.Load<Texture2D>("Images/BARarmor");
            redTexture = content.Load<Texture2D>("Images/red");

            arrowSprite = content.Load<Texture2D>("Images/arrow");
            arrowOutline = content.Load<Texture2D>("Images/arrowOutline");
            tick = content.Load<Texture2D>("Images/tickmarks");
            tick2 = content.Load<Texture2D>("Images/tickmarks2");

            stationInfo = content.Load<Texture2D>("Images/stationInfo");
            stationShieldBar = content.Load<Texture2D>("Images/stationshieldbar");
            stationArmorBar = content.Load<Texture2D>("Images/stationarmorBar");
            stationDropShadow = content.Load<Texture2D>("Images/stationDropShadow");

            dropShadowRed = content.Load<Texture2D>("images/dropshadowRed");
            frameTexutureRed = content.Load<Texture2D>("images/frameRed");

            chatIcon = content.Load<Texture2D>("chat_talking");

            invulnBar = content.Load<Texture2D>("images/invulnBar");

            // Loads one texture per PowerOrbLevels value, named PowerOrb1, PowerOrb2 and so on,
            // into the matching array slot.
            for (int i = 0; i < Extensions.GetEnumLength(typeof(SharedContent.PowerOrbLevels)); i++)
            {
                powerOrbTextures[i] = content.Load<Texture2D>("images/PowerOrb" + (i + 1).ToString());
            }

            // The measured size of a sample string serves as the line height for notification rows
            // and as the controller icon origin.
            lineHeight = font.MeasureString("Test");

            notificationLineBuffer += lineHeight.Y;

            // The origin is the frame's top center, so the radar hangs down from 29 pixels above
            // the top margin at the screen's horizontal center.
            radarOrigin = new Vector2(frameTexture.Width / 2f, 0);
            radarPosition = new Vector2(ScreenManager.centerOfScreen.X, top - 29);
            // The clamp box is radarClamp wide, centered on the radar, with its top edge 200
            // pixels below the radar's top minus the box height.
            radarClampMin = new Vector2(radarPosition.X - radarClamp.X / 2, radarPosition.Y - radarClamp.Y) + new Vector2(0, 200);
            radarClampMax = radarClampMin + radarClamp;
            // Left edge of the scaled frame: the center X minus three quarters of half the texture
            // width. The bar positions below are measured from it.
            Vector2 adjustedPosition = new Vector2(radarPosition.X - radarOrigin.X * radarScale, radarPosition.Y);
            notificationsOrigin = new Vector2(notificationsTexture.Width, 0);
            notificationsPosition = new Vector2(right, top);
            notificationTextPosition = notificationsPosition + new Vector2(-16, 24);

            communicationOrigin = new Vector2(communicationsTexture.Width, communicationsTexture.Height / 2);
            communicationPosition = new Vector2(right, ScreenManager.centerOfScreen.Y);

            stationInfoPosition = new Vector2(ScreenManager.centerOfScreen.X, bottom + 16);
            stationOrigin = new Vector2(stationInfo.Width / 2f, stationInfo.Height);

            gameInfoOrigin = new Vector2(0, 0);
            gameInfoPosition = new Vector2(left, top);

            abaddonBarOrigin = Vector2.Zero;
            // Offset of the base health bar from the frame's top-left, scaled to (147, 33.75).
            abaddonBarPos = new Vector2(196, 45)*radarScale;

            energyStringOffset = new Vector2(100, 50);
            armorStringOffset = new Vector2(-100, 50);
            shieldStringOffset = new Vector2(0, 70);

            armorBarOrigin = Vector2.Zero;
            // The armor bar sits at (32.25, 50.25) from the frame's left edge and the energy bar
            // at (240, 50.25), both scaled by 0.75.
            armorBarPos = adjustedPosition + new Vector2( 43, 67)*radarScale;

            
            energyBarOrigin = Vector2.Zero;
            energyBarPos = adjustedPosition + new Vector2(320, 67)*radarScale;
            // Default banner position, 256 pixels below center. SendTextureToCenter overrides it
            // for each banner.
            importantNotePosition = ScreenManager.centerOfScreen + new Vector2(0, 256);
            cashString = ((int)scene.LocalPlayerData.CurrentCash).ToString();
            if ((int)scene.LocalPlayerData.CurrentCash == 0)
            {
                cashString = "0";
            }
            timeString = "00:00";
            scoreString = "Intercept Rating: " +0;
            // Practice mode shows the selected spawn ship instead of an intercept rating.
            if (scene.LocalGameData.GameMode == GameMode.Practice)
            {
                scoreString = "Currently Spawning: " + LevelManager.PracticeShipStringArray[scene.Spawner.PracticeShips];
            }
            // Seeding previousCash here keeps DrawCashDisplay from treating the opening amount as
            // a gain.
            previousCash = (int)scene.LocalPlayerData.CurrentCash;
            // The best-score line reads the single-player or multiplayer records depending on
            // whether a network session exists. Modes with no record leave bestString unset.
            if (scene.NetworkSession == null)
            {
                if (scene.LocalGameData.GameMode == GameMode.Assault)
                {
                    bestString = "Fastest Time: " + scene.LocalPlayerData.BestAssaultTimeString();

                }
                if (scene.LocalGameData.GameMode == GameMode.Survival)
                {
                    bestString = "Longest Survival: " + scene.LocalPlayerData.BestSurvivalTimeString();
                }

                if (scene.LocalGameData.GameMode == GameMode.Intercept)
                {
                    bestString = "Best Rating: " + scene.LocalPlayerData.BestAmbushScoreString();

                }
            }
            else
            {
                if (scene.LocalGameData.GameMode == GameMode.Assault)
                {
                    bestString = "Fastest Time: " + scene.LocalPlayerData.BestAssaultTimeStringMP();

                }
                if (scene.LocalGameData.GameMode == GameMode.Survival)
                {
                    bestString = "Longest Survival: " + scene.LocalPlayerData.BestSurvivalTimeStringMP();
                }

                if (scene.LocalGameData.GameMode == GameMode.Intercept)
                {
                    bestString = "Best Rating: " + scene.LocalPlayerData.BestAmbushScoreStringMP();
                }
            }
        }

        /// <summary>
        /// Draws one HUD frame. Help buttons are drawn in their own batch, then a second batch
        /// holds the center HUD, panels, notifications, cash and clock.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            DrawHelpButtons(spriteBatch, gameTime);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            // When DrawCenterHUD returns true the player is docked and it has already ended the
            // batch, so returning here keeps End from being called twice.
            if (DrawCenterHUD(spriteBatch, gameTime))
            {
                return;
            }
            
            spriteBatch.Draw(notificationsTexture, notificationsPosition + notificationsDelta, null, Color.White, 0, notificationsOrigin, 1, SpriteEffects.None, 0.50f);
            spriteBatch.Draw(communicationsTexture, communicationPosition + communicationsDelta, null, Color.White, 0, communicationOrigin, 1, SpriteEffects.None, 0.50f);

            // Notification text is drawn only once the panel has fully slid in, not while it
            // moves.
            if (currentNotState == HudTransitionState.On)
            {
                DrawNotificationList(spriteBatch);
            }

            DrawCashDisplay(spriteBatch, gameTime);
            DrawTimeDisplay(spriteBatch, gameTime);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws flashing controller buttons beside the base and its turrets when the trigger
        /// system asks for them. Positions are given in world offsets from the camera under a
        /// zoom-and-center transform.
        /// </summary>
        public void DrawHelpButtons(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Scaling by zoom and then moving the origin to the screen center turns
            // camera-relative world positions into screen pixels.
            Matrix buttonTransform = Matrix.CreateScale(Scene.camera.zoom, Scene.camera.zoom, 1) * Matrix.CreateTranslation(ScreenManager.centerOfScreen.X, ScreenManager.centerOfScreen.Y, 0);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, buttonTransform);

            // Buttons show for half of each second and hide for the other half.
            if ((int)(gameTime.TotalGameTime.TotalSeconds * 2) % 2 == 0)
            {
                // One pass per configured turret slot. Each pass reads the matching turret from
                // the base ship.
                for (int i = 0; i < scene.LocalGameData.AbaddonTurretInfo.Length; i++)
                {
                    if (scene.TriggerSystem.ShowTurretButton())
                    {
                        Weapon turret = scene.PlayerBase.Ship.Turrets[i];
                        Vector2 turretButtonOrigin = new Vector2(AbaddonContent.Y.Width / 2, AbaddonContent.Y.Height / 2);
                        // The 80-unit sideways offset is in world units. The sprite scale of 0.75
                        // / zoom cancels the transform's zoom, so the icon keeps a fixed size on
                        // screen.
                        spriteBatch.Draw(AbaddonContent.Y, turret.K.position - Scene.camera.K.position + new Vector2(80, 0), null, new Color(255, 255, 255, 255), 0, turretButtonOrigin, 0.75f / Scene.camera.zoom, SpriteEffects.None, 0);
                    }
                }

                if (scene.TriggerSystem.ShowRepairButton())
                {
                    Vector2 repairButtonOrigin = new Vector2(AbaddonContent.X.Width / 2, AbaddonContent.X.Height / 2);
                    spriteBatch.Draw(AbaddonContent.X, scene.PlayerBase.Ship.K.position - Scene.camera.K.position, null, new Color(255, 255, 255, 255), 0, repairButtonOrigin, 1 / Scene.camera.zoom, SpriteEffects.None, 0);
                }

                if (scene.TriggerSystem.ShowDockButton())
                {
                    Vector2 dockButtonOrigin = new Vector2(AbaddonContent.B.Width / 2, AbaddonContent.B.Height / 2);
                    spriteBatch.Draw(AbaddonContent.B, scene.PlayerBase.Ship.K.position - Scene.camera.K.position, null, new Color(255, 255, 255, 255), 0, dockButtonOrigin, 1 / Scene.camera.zoom, SpriteEffects.None, 0);
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws world-anchored health bars, or the zoomed-out radar, and the network list. While
        /// the player is docked it ends the batch and returns true. Otherwise it draws the radar
        /// frame with player and base bars, then arrows and the invulnerability bar, and returns
        /// false.
        /// </summary>
        public bool DrawCenterHUD(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Player p = scene.Player;

            // Above 0.02 zoom, health bars float over ships; at or below it the radar icons
            // replace them.
            if (Scene.camera.zoom > 0.02f)
            {
                foreach (Ship s in scene.EnemyShips)
                {
                    // Small ships and ships whose name contains "Gunboat" get no bars.
                    if (s.Attributes.SizeType != ShipSizeType.Small && !s.Attributes.Name.Contains("Gunboat"))
                    {
                        // The source rectangle keeps the rightmost part of the bar texture. For
                        // example, half shields on a 200-pixel bar gives a rectangle starting at x
                        // 100 and 100 pixels wide.
                        int shieldLength = (int)(shieldBar.Width * s.Shields / s.MaxShield);
                        int armorLength = (int)(armorBar.Width * s.Armor / s.MaxArmor);
                        Vector2 barOrigin = new Vector2(armorBar.Width / 2, armorBar.Height / 2);
                        float barScale = 0.5f;
                        float barSpacing = 1;

                        // Below 0.07 zoom, ships of a size other than Small, Medium, Large and
                        // ExtraLarge get bars at a third of full size with tighter spacing.
                        if (Scene.camera.zoom < 0.07 && s.Attributes.SizeType != ShipSizeType.Medium && s.Attributes.SizeType != ShipSizeType.Large && s.Attributes.SizeType != ShipSizeType.ExtraLarge)
                        {
                            barScale = 0.33f;
                            barSpacing = 0.66f;
                        }

                        spriteBatch.Draw(shieldBar, (s.K.position - Scene.camera.K.position) * Scene.camera.zoom + ScreenManager.centerOfScreen + new Vector2(0, 22), new Rectangle(shieldBar.Width - shieldLength, 0, shieldLength, shieldBar.Height), new Color(255, 255, 255, 150), 0, barOrigin, barScale, SpriteEffects.None, 1);
                        spriteBatch.Draw(armorBar, (s.K.position - Scene.camera.K.position) * Scene.camera.zoom + ScreenManager.centerOfScreen + new Vector2(0, 22 + 10 * barSpacing), new Rectangle(armorBar.Width - armorLength, 0, armorLength, armorBar.Height), new Color(255, 255, 255, 150), 0, barOrigin, barScale, SpriteEffects.None, 1);
                    }
                }

                // In deathmatch, other players' ships get the same bars. The local player's ship
                // and removable ships are skipped.
                if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
                {
                    foreach (KeyValuePair<int, Ship> ps in scene.NetworkShips.playerShips)
                    {
                        Ship s = ps.Value;
                        if (s != scene.Player.Ship && !s.Removable)
                        {
                            int shieldLength = (int)(shieldBar.Width * s.Shields / s.MaxShield);
                            int armorLength = (int)(armorBar.Width * s.Armor / s.MaxArmor);
                            Vector2 barOrigin = new Vector2(armorBar.Width / 2, armorBar.Height / 2);
                            float barScale = 0.5f;
                            float barSpacing = 1;

                            if (Scene.camera.zoom < 0.07 && s.Attributes.SizeType != ShipSizeType.Medium && s.Attributes.SizeType != ShipSizeType.Large && s.Attributes.SizeType != ShipSizeType.ExtraLarge)
                            {
                                barScale = 0.33f;
                                barSpacing = 0.66f;
                            }

                            spriteBatch.Draw(shieldBar, (s.K.position - Scene.camera.K.position) * Scene.camera.zoom + ScreenManager.centerOfScreen + new Vector2(0, 22), new Rectangle(shieldBar.Width - shieldLength, 0, shieldLength, shieldBar.Height), new Color(255, 255, 255, 150), 0, barOrigin, barScale, SpriteEffects.None, 1);
                            spriteBatch.Draw(armorBar, (s.K.position - Scene.camera.K.position) * Scene.camera.zoom + ScreenManager.centerOfScreen + new Vector2(0, 22 + 10 * barSpacing), new Rectangle(armorBar.Width - armorLength, 0, armorLength, armorBar.Height), new Color(255, 255, 255, 150), 0, barOrigin, barScale, SpriteEffects.None, 1);
                        }
                    }
                }
            }
            else
            {
                DrawMainRadar(spriteBatch);
            }

            if (scene.NetworkSession != null)
            {
                DrawNetworkInfo(scene.NetworkSession, spriteBatch);
            }

            // The allied station's bars sit on its screen position, with no downward offset.
            if (scene.AlliedStation.Created && !scene.AlliedStation.Destroyed)
            {
                int shieldLength = (int)(shieldBar.Width * scene.AlliedStation.Ship.Shields / scene.AlliedStation.Ship.MaxShield);
                int armorLength = (int)(armorBar.Width * scene.AlliedStation.Ship.Armor / scene.AlliedStation.Ship.MaxArmor);
                Vector2 barOrigin = new Vector2(armorBar.Width / 2, armorBar.Height / 2);
                float barScale = 0.5f;
                float barSpacing = 1;

                spriteBatch.Draw(shieldBar, (scene.AlliedStation.Ship.K.position - Scene.camera.K.position) * Scene.camera.zoom + ScreenManager.centerOfScreen + new Vector2(0, 0), new Rectangle(shieldBar.Width - shieldLength, 0, shieldLength, shieldBar.Height), new Color(255, 255, 255, 150), 0, barOrigin, barScale, SpriteEffects.None, 1);
                spriteBatch.Draw(armorBar, (scene.AlliedStation.Ship.K.position - Scene.camera.K.position) * Scene.camera.zoom + ScreenManager.centerOfScreen + new Vector2(0, 10 * barSpacing), new Rectangle(armorBar.Width - armorLength, 0, armorLength, armorBar.Height), new Color(255, 255, 255, 150), 0, barOrigin, barScale, SpriteEffects.None, 1);
            }

            // Docked: end the batch here and tell Draw to skip the rest.
            if (scene.PlayerDocked)
            {
                spriteBatch.End();
                return true;
            }

            // The radar and player bars draw in every state except Off, so they show while sliding
            // too.
            if (currentRadarState != HudTransitionState.Off)
            {
                // Shields as a fraction of half the maximum. For example, 30 of 100 gives 0.6, so
                // the percent text shows only below half shields, tinted 60% of the way from red
                // to shield blue.
                float shieldDamage = scene.Player.Ship.Shields * 2 / scene.Player.Ship.MaxShield;

                if (shieldDamage < 1)
                {
                    // The percent string is rebuilt only when the whole percentage differs from
                    // last frame's.
                    if ((int)(scene.Player.Ship.Shields / scene.Player.Ship.MaxShield * 100) != previousShield)
                    {
                        shieldString = ((int)(scene.Player.Ship.Shields / scene.Player.Ship.MaxShield * 100)).ToString();
                    }
                    shieldStringColor = Color.Lerp(shieldMincolor, shieldMaxColor, shieldDamage);

                    if (shieldString != null)
                    {
                        // The origin centers the number and the percent sign together, and the
                        // sign is drawn right after the number.
                        shieldStringOrigin.X = (font.MeasureString(shieldString).X + font.MeasureString("%").X) / 2;
                        shieldStringOrigin.Y = font.MeasureString(shieldString).Y;
                        spriteBatch.DrawString(font, shieldString, ScreenManager.centerOfScreen + radarDelta + shieldStringOffset, shieldStringColor, 0, shieldStringOrigin, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(font, "%", ScreenManager.centerOfScreen + radarDelta + shieldStringOffset+new Vector2(font.MeasureString(shieldString).X, 0), shieldStringColor, 0, shieldStringOrigin, 1, SpriteEffects.None, 1);
                    }
                }
                
                // Updated every frame, including frames where the text is hidden, so the first
                // drop below half still rebuilds the string.
                previousShield = (int)(scene.Player.Ship.Shields / scene.Player.Ship.MaxShield * 100);

                // The station status panel appears only on story level 6 while the allied station
                // stands. Strips fill from the left in proportion to shields and armor.
                if (scene.LocalGameData.CurrentLevel == 6 && scene.LocalGameData.GameMode == GameMode.Story && !scene.AlliedStation.Destroyed)
                {
                    Vector2 stationBasePosition = stationInfoPosition - new Vector2(stationInfo.Width / 2, stationInfo.Height);
                    spriteBatch.Draw(stationDropShadow, stationInfoPosition, null, Color.White, 0, stationOrigin, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(stationShieldBar, stationBasePosition + stationShieldOffset, new Rectangle(0, 0, (int)(stationShieldBar.Width * (scene.AlliedStation.Ship.Shields / scene.AlliedStation.Ship.Attributes.MaxShields)), stationShieldBar.Height), Color.CornflowerBlue, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(stationArmorBar, stationBasePosition + stationArmorOffset, new Rectangle(0, 0, (int)(stationArmorBar.Width * (scene.AlliedStation.Ship.Armor / scene.AlliedStation.Ship.Attributes.MaxArmor)), stationArmorBar.Height), Color.Red, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(stationInfo, stationInfoPosition, null, Color.White, 0, stationOrigin, 1, SpriteEffects.None, 1);
                }

                // Bar lengths in pixels, proportional to the player's armor and energy.
                int currentArmorLength = (int)(armorTexture.Width * p.Ship.Armor / p.Ship.MaxArmor);
                int currentEnergyLength = (int)(energyTexture.Width * p.Ship.Energy / p.Ship.MaxEnergy);
                Color adjustAbaddon = Color.Cyan;
                Texture2D currentFrame = frameTexture;
                Texture2D currentShadow = dropshadowTexture;

                if (!scene.PlayerBase.Destroyed && scene.PlayerBase.Ship != null)
                {
                    // On even whole seconds, a base below 25% armor swaps to the red frame, shadow
                    // and bar color, so it blinks once per two seconds.
                    if ((int)gameTime.TotalGameTime.TotalSeconds % 2 == 0)
                    {
                        if (scene.PlayerBase.Ship.Armor / scene.PlayerBase.Ship.MaxArmor < 0.25f)
                        {
                            adjustAbaddon = Color.Red;
                            currentShadow = dropShadowRed;
                            currentFrame = frameTexutureRed;
                        }
                    }
                }
                // After a drop, the change timer starts at glowTime. The bars then show white and
                // fade to red armor and lime energy as the timer runs out.
                Color armorBarColor = Color.Lerp(Color.Red, Color.White, (float)armorChangeTime / (float)glowTime);
                Color energyBarColor = Color.Lerp(Color.Lime, Color.White, (float)energyChangeTime / (float)glowTime);

                spriteBatch.Draw(currentShadow, radarPosition - radarDelta, null, new Color(256, 256, 256, arrowRadius), 0, radarOrigin, radarScale, SpriteEffects.None, 1);

                // The armor source keeps the rightmost pixels, and the draw point moves right by
                // the missing width, so the bar stays right-aligned and empties from its left end.
                spriteBatch.Draw(armorTexture, -radarDelta + armorBarPos + new Vector2((armorTexture.Width - currentArmorLength), 0) * radarScale, new Rectangle( armorTexture.Width - currentArmorLength,0,currentArmorLength,armorTexture.Height), armorBarColor, 0, armorBarOrigin, radarScale, SpriteEffects.None, 1);
                // The energy source keeps the leftmost pixels, so the bar empties from its right
                // end.
                spriteBatch.Draw(energyTexture, -radarDelta + energyBarPos, new Rectangle(0, 0, currentEnergyLength, energyTexture.Height), energyBarColor, 0, energyBarOrigin, radarScale, SpriteEffects.None, 1);
                // Base health bar placed relative to the scaled frame's top-left and cropped by
                // base armor over its attribute maximum.
                spriteBatch.Draw(abaddonTexture, -radarDelta + radarPosition - radarOrigin*radarScale +abaddonBarPos, new Rectangle(0, 0, (int)(abaddonTexture.Width * (scene.PlayerBase.Ship.Armor / scene.PlayerBase.Ship.Attributes.MaxArmor)), abaddonTexture.Height), adjustAbaddon, 0, abaddonBarOrigin, radarScale, SpriteEffects.None, 1);

                // With immediate sorting, sprites draw in call order, so the frame drawn last
                // overlays the shadow and bars.
                spriteBatch.Draw(currentFrame, radarPosition - radarDelta, null, Color.White, 0, radarOrigin, radarScale, SpriteEffects.None, 1);
            }

            // Arrows and the invulnerability bar draw whatever the radar state.
            DrawArrows(spriteBatch);
            DrawInvulnBars(spriteBatch);
            
            return false;
        }
         
        /// <summary>
        /// Draws the game-info line, which is the clock, countdown, rating or record message
        /// depending on mode and timers. It also draws installed power orbs and the current banner,
        /// and fires the goal, repair and deathmatch schedule banners. Tutorial mode draws none of
        /// this.
        /// </summary>
        public void DrawTimeDisplay(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Vector2 fontOrigin = new Vector2(0, 12);
            if (scene.LocalGameData.GameMode != GameMode.Tutorial)
            {
                if (CurrentBestScoreTime >= 0)
                {
                    CurrentBestScoreTime -= gameTime.ElapsedGameTime.TotalSeconds;
                }

                if (CurrentUntilScoreTime >= 0)
                {
                    CurrentUntilScoreTime -= gameTime.ElapsedGameTime.TotalSeconds;
                }

                if (CurrentNewRecordTime >= 0)
                {
                    CurrentNewRecordTime -= gameTime.ElapsedGameTime.TotalSeconds;
                }

                // Called before this method updates previousAmbushScore, so
                // InitiateUntilScoreDisplay still sees an intercept score change.
                InitiateUntilScoreDisplay(TimeSpan.FromSeconds(scene.Time));



                // Practice, Story and Deathmatch always show their normal line. The other modes
                // show it only once all three message timers have run out.
                if ((CurrentBestScoreTime <= 0 && CurrentUntilScoreTime <= 0 && CurrentNewRecordTime <= 0) || scene.LocalGameData.GameMode == GameMode.Practice || scene.LocalGameData.GameMode == GameMode.Story || scene.LocalGameData.GameMode == GameMode.Deathmatch)
                {
                    if (scene.LocalGameData.GameMode == GameMode.Assault || scene.LocalGameData.GameMode == GameMode.Survival || scene.LocalGameData.GameMode == GameMode.Deathmatch)
                    {
                        // Assault and Survival show elapsed scene time as mm:ss. The string is
                        // rebuilt only when the whole second changes.
                        TimeSpan gameclock = TimeSpan.FromSeconds(scene.Time);
                        if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
                        {
                            // Deathmatch counts down from 600 seconds. At scene time 125 the clock
                            // reads 475 seconds, shown as 07:55.
                            gameclock = TimeSpan.FromSeconds(600-scene.Time);
                        }
                        if (previousSecond != (int)gameclock.TotalSeconds)
                        {
                            timeString = gameclock.Minutes.ToString("00") + ":" + gameclock.Seconds.ToString("00");
                        }
                        output = timeString;
                        previousSecond = (int)gameclock.TotalSeconds;
                        fontOrigin = font.MeasureString(output) / 2;
                        fontOrigin.X = 0;
                        spriteBatch.DrawString(font, output, gameInfoPosition + stringOffset, hudColor, 0, fontOrigin, 1, SpriteEffects.None, 0.5f);
                    }
                    else if (scene.LocalGameData.GameMode == GameMode.Story)
                    {
                        // The story countdown shows only after SetStoryModeTime, centered 200
                        // pixels below the screen middle.
                        if (displayStoryModeTime)
                        {
                            bool writeToHud = false;
                            if (scene.Time < currentStoryModeTime && currentStoryModeTime > 0)
                            {
                                TimeSpan gameclock = TimeSpan.FromSeconds(currentStoryModeTime - scene.Time);
                                if (previousSecond != (int)gameclock.TotalSeconds)
                                {
                                    timeString = gameclock.Minutes.ToString("00") + ":" + gameclock.Seconds.ToString("00");
                                }
                                output = timeString;
                                writeToHud = true;

                                previousSecond = (int)gameclock.TotalSeconds;
                            }

                            // Once the deadline passes, levels 3, 4 and 7 replace the countdown
                            // with an objective line. Level 4 shows its line only until the named
                            // trigger has run; other levels show nothing.
                            if (scene.Time >= currentStoryModeTime && currentStoryModeTime > 0)
                            {
                                if (scene.LocalGameData.CurrentLevel == 4 && !scene.TriggerSystem.TriggerExecuted("Level3_EndConvo"))
                                {
                                    output = "Destroy remaining Aurin!";
                                    writeToHud = true;
                                }
                                else if (scene.LocalGameData.CurrentLevel == 3)
                                {
                                    output = "Return to Abaddon!";
                                    writeToHud = true;
                                }
                                else if (scene.LocalGameData.CurrentLevel == 7)
                                {
                                    output = "Destroy remaining Aurin!";
                                    writeToHud = true;
                                }
                            }
                            if (writeToHud)
                            {
                                fontOrigin = font.MeasureString(output) / 2;
                                fontOrigin.Y = 0;
                                spriteBatch.DrawString(font, output, ScreenManager.centerOfScreen + new Vector2(0, 200), hudColor, 0, fontOrigin, 1, SpriteEffects.None, 0.5f);
                            }
                           
                        }
                    }
                    else if (scene.LocalGameData.GameMode == GameMode.Intercept || scene.LocalGameData.GameMode == GameMode.Practice)
                    {
                        // Intercept shows the rating and Practice the spawn selection, both from
                        // scoreString.
                        output = scoreString;
                        fontOrigin = font.MeasureString(output) / 2;
                        fontOrigin.X = 0;
                        spriteBatch.DrawString(font, output, gameInfoPosition + stringOffset, hudColor, 0, fontOrigin, 1, SpriteEffects.None, 0.5f);
                    }
                }
                else
                {
                    // While a message timer runs, text appears only on even whole seconds. If the
                    // until and new-record timers are both done, the best-score line shows. If
                    // only the until timer is done, the record message shows. Otherwise the
                    // distance-to-record message shows.
                    if ((int)gameTime.TotalGameTime.TotalSeconds % 2 == 0 && CurrentUntilScoreTime <= 0 && CurrentNewRecordTime <= 0)
                    {
                        output = bestString;
                        fontOrigin = font.MeasureString(output) / 2;
                        fontOrigin.X = 0;
                        spriteBatch.DrawString(font, output, gameInfoPosition + stringOffset, hudColor, 0, fontOrigin, 1, SpriteEffects.None, 0.5f);

                    }
                    else if ((int)gameTime.TotalGameTime.TotalSeconds % 2 == 0 && CurrentUntilScoreTime <= 0 )
                    {
                        output = recordString;
                        fontOrigin = font.MeasureString(output) / 2;
                        fontOrigin.X = 0;
                        spriteBatch.DrawString(font, output, gameInfoPosition + stringOffset, hudColor, 0, fontOrigin, 1, SpriteEffects.None, 0.5f);
                    }
                    else if ((int)gameTime.TotalGameTime.TotalSeconds % 2 == 0)
                    {
                        output = untilString;
                        fontOrigin = font.MeasureString(output) / 2;
                        fontOrigin.X = 0;
                        spriteBatch.DrawString(font, output, gameInfoPosition + stringOffset, hudColor, 0, fontOrigin, 1, SpriteEffects.None, 0.5f);
                    }
                }
                if (scene.LocalGameData.GameMode == GameMode.Intercept)
                {
                    // The rating string is rebuilt only when the kill count changes.
                    if (previousAmbushScore != scene.LocalGameData.CurrentAmbushKills)
                    {
                        scoreString = "Intercept Rating: " + scene.LocalGameData.CurrentAmbushKills.ToString();
                    }
                    previousAmbushScore = scene.LocalGameData.CurrentAmbushKills;
                }

                if (scene.LocalGameData.GameMode == GameMode.Practice)
                {
                    // Only the host or a single player sees the spawn selection; other clients get
                    // a fixed notice instead.
                    if (scene.NetworkSession == null || scene.NetworkSession.IsHost)
                    {
                        if (previousAmbushScore != scene.Spawner.PracticeShips)
                        {
                            scoreString = "Currently Spawning: " + LevelManager.PracticeShipStringArray[scene.Spawner.PracticeShips];
                        }
                        previousAmbushScore = scene.Spawner.PracticeShips;
                    }
                    else
                    {
                        scoreString = "Only host can spawn enemies";
                    }
                }

                

                // Installed orbs are drawn in a row of 30-pixel squares, 36 pixels apart, starting
                // 20 right and 92 down from gameInfoPosition. Each is tinted with its own color.
                // Levels start at 1, so level 1 uses texture slot 0.
                for (int i = 0; i < scene.LocalPlayerData.InstalledPowerOrbs.Count; i++ )
                {
                    Vector2 position = gameInfoPosition + new Vector2(20, 92) + new Vector2(36, 0) * i;
                    spriteBatch.Draw(powerOrbTextures[(int)(scene.LocalPlayerData.InstalledPowerOrbs[i].Attributes.Level-1)], new Rectangle((int)position.X, (int)position.Y, 30, 30), null, scene.LocalPlayerData.InstalledPowerOrbs[i].Attributes.Color, 0, Vector2.Zero, SpriteEffects.None, 1);
                }

                // On the first call, the goal banner for the current mode is sent, centered; Story
                // and Tutorial have none.
                if (!initialNoteSent)
                {
                    if (scene.LocalGameData.GameMode == GameMode.Survival)
                    {
                        SendTextureToCenter(goalSurvival, "", true, 0.6f);
                    }
                    if (scene.LocalGameData.GameMode == GameMode.Intercept)
                    {
                        SendTextureToCenter(goalIntercept, "", true, 0.6f);
                    }
                    if (scene.LocalGameData.GameMode == GameMode.Assault)
                    {
                        SendTextureToCenter(goalAssault, "", true, 0.6f);
                    }
                    if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
                    {
                        SendTextureToCenter(goalVersus1, "", true, 0.6f);
                    }
                    if (scene.LocalGameData.GameMode == GameMode.Practice)
                    {
                        SendTextureToCenter(goalPractice, "", true, 1f);
                    }
                    initialNoteSent = true;
                }

                // The banner and its caption draw in every state except Off, so they slide
                // together.
                if (currentImportantNoteState != HudTransitionState.Off)
                {
                    spriteBatch.Draw(currentImportantNoteTexture, importantNotePosition + importantNoteDelta, null, Color.White, 0, importantNoteOrigin, importantNoteScale, SpriteEffects.None, 0f);
                    fontOrigin = consoleFont.MeasureString(currentCostString) / 2;
                    spriteBatch.DrawString(consoleFont, currentImportantNoteString, importantNotePosition + importantNoteDelta + new Vector2(0, 26), Color.White, 0, fontOrigin, 0.8f, SpriteEffects.None, 0.5f);
                }

                // Fires only when NeedsRepaired turns true, and only if the player has repair
                // warnings enabled. It shows the cost, centered.
                if (previousNeedsRepaired != scene.PlayerBase.NeedsRepaired && scene.PlayerBase.NeedsRepaired)
                {
                    if (scene.LocalPlayerData.AbaddonRepairWarnings)
                    {
                        currentCostString = "Cost: " + scene.Player.SurvivalRepairCost.ToString();
                        currentNeedsRepairTime = 0;
                        SendTextureToCenter(warningRepair, currentCostString, true, 0.6f);
                    }
                }

                // Fires when HasBeenRepaired turns true and shows the next cost below center.
                if (previousRepaired != scene.PlayerBase.HasBeenRepaired && scene.PlayerBase.HasBeenRepaired)
                {
                    if (scene.LocalPlayerData.AbaddonRepairWarnings)
                    {
                        currentRepairTime = 0;
                        currentCostString = "Next Repair: " + scene.Player.SurvivalRepairCost.ToString();
                        // Clearing the base's flag consumes the event, so the next repair raises a
                        // new false-to-true change.
                        scene.PlayerBase.HasBeenRepaired = false;
                        currentNeedsRepairTime = repairDisplayTime;
                        SendTextureToCenter(warningRepaired, currentCostString, false, 0.6f);
                    }
                }

                // Deathmatch schedule banners.
                if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
                {
                    // Spawn notices fire after 60, 180, 300, 420 and 540 seconds.
                    if (scene.Time > 60 + 120 * versusSpawnDisplayIndex)
                    {
                        if (!versusSpawnDisplay[versusSpawnDisplayIndex])
                        {
                            versusSpawnDisplay[versusSpawnDisplayIndex] = true;
                            versusSpawnDisplayIndex++;

                            SendTextureToCenter(goalVersus5, "", false, 0.6f);
                        }
                    }

                    // Docking windows open after 0, 120, 240, 360 and 480 seconds. The opening
                    // banner is skipped for the first window, which is open from the start.
                    if (scene.Time > 120 * versusDockingIndex && versusDockingIndex < versusDockingStart.Length)
                    {
                        if (!versusDockingStart[versusDockingIndex])
                        {
                            versusDockingStart[versusDockingIndex] = true;
                            if (versusDockingIndex > 0)
                            {
                                SendTextureToCenter(goalVersus2, "", true, 0.6f);
                            }
                        }
                    }

                    // Windows close 30 seconds after opening. The fifth close, after 510 seconds,
                    // shows the final banner; earlier closes show the between-windows banner.
                    if (scene.Time > 30 + 120 * versusDockingIndex && versusDockingIndex < versusDockingEnd.Length)
                    {
                        if (!versusDockingEnd[versusDockingIndex])
                        {
                            versusDockingEnd[versusDockingIndex] = true;
                            versusDockingIndex++;
                            if (versusDockingIndex == versusDockingEnd.Length)
                            {
                                SendTextureToCenter(goalVersus4, "", false, 0.6f);
                            }
                            else
                            {
                                SendTextureToCenter(goalVersus3, "", false, 0.6f);
                            }

                        }
                    }
                }
                // Last-frame copies are stored after all checks, so each change is seen exactly
                // once.
                previousNeedsRepaired = scene.PlayerBase.NeedsRepaired;
                previousRepaired = scene.PlayerBase.HasBeenRepaired;
            }
        }

        /// <summary>
        /// Draws the cash amount with an orb icon. A gain briefly enlarges the text; a loss turns
        /// the text and icon red, fading back over greenSpentTime.
        /// </summary>
        public void DrawCashDisplay(SpriteBatch spriteBatch, GameTime gameTime)
        {
            int cashAmount = (int)scene.LocalPlayerData.CurrentCash;
            if (currentGreenTime > 0)
            {
                currentGreenTime -= gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (currentSpentTime > 0)
            {
                currentSpentTime -= gameTime.ElapsedGameTime.TotalSeconds;
            }

            // A change in cash restarts the gain or spend timer and rebuilds the string; an
            // unchanged amount reuses it.
            if (cashAmount != previousCash)
            {
                if (cashAmount > previousCash)
                {
                    currentGreenTime = greenCollectTime;
                }
                else
                {
                    currentSpentTime = greenSpentTime;
                }

                cashString = cashAmount.ToString();
                if (cashAmount == 0)
                {
                    cashString = "0";
                }
            }
            // Extra scale of up to 0.15. Right after a gain, currentGreenTime is 0.5 and the text
            // draws at 1.15 times size, shrinking back to 1 over half a second.
            float scaleGreenBuff = (float)currentGreenTime / (float)greenCollectTime * 0.15f;
            float scaleRedBuff = (float)currentSpentTime / (float)greenSpentTime;
            // The dot moves from red back to green as the spend timer runs down from 1.5 s.
            Color greenSpentColor = Color.Lerp(new Color(0, 255, 0, (int)hudColor.A), new Color(255, 0, 0, (int)hudColor.A), scaleRedBuff);
            Color greenTimerColor = Color.Lerp(new Color(173, 216, 230, (int)hudColor.A), new Color(173, 216, 230, (int)hudColor.A), scaleGreenBuff / 0.15f);
            // During a spend, the text fades from red to white, and the enlargement follows the
            // spend timer instead of the gain timer.
            if (currentSpentTime > 0)
            {
                greenTimerColor = Color.Lerp(new Color(255, 255, 255, (int)hudColor.A), new Color(255, 0, 0, (int)hudColor.A), scaleRedBuff);
                scaleGreenBuff = (float)currentSpentTime / (float)greenSpentTime * 0.15f;
            }

            Vector2 cashOrigin = new Vector2(0, 12);
            // The text sits 16 pixels right of the dot, which is centered at gameInfoPosition plus
            // cashOffset.
            spriteBatch.DrawString(font, cashString, gameInfoPosition + cashOffset + new Vector2(16, 0), greenTimerColor, 0, cashOrigin, 1 + scaleGreenBuff, SpriteEffects.None, 0.50f);
            spriteBatch.Draw(dotTexture, gameInfoPosition + cashOffset, null, greenSpentColor, 0, new Vector2(dotTexture.Width / 2, dotTexture.Height / 2), 0.1f + scaleGreenBuff, SpriteEffects.None, 1);
            // Stored after drawing, so the next frame compares against this amount.
            previousCash = cashAmount;
        }

        /// <summary>
        /// Starts the radar slide-in at the curve's midpoint, so it arrives in 1 second instead of
        /// 2.
        /// </summary>
        public void SendRadarOn()
        {
            currentRadarState = HudTransitionState.TransitionOn;
            currentRadarTransitionTime = 1;
        }

        /// <summary>
        /// Shows a banner texture with a caption. true centers it on screen; false places it 256
        /// pixels below center. Any current banner is replaced, and the new one slides in over 1
        /// second, holds 3.5 seconds, then slides out over 2.
        /// </summary>
        public void SendTextureToCenter(Texture2D texture, string str, bool centerOrBottom, float scale)
        {

            if (centerOrBottom)
            {
                importantNotePosition = ScreenManager.centerOfScreen;
            }
            else
            {
                importantNotePosition = ScreenManager.centerOfScreen + new Vector2(0, 256);
            }
            currentImportantNoteTexture = texture;
            importantNoteOrigin = new Vector2(texture.Width, texture.Height) / 2;
            currentImportantNoteState = HudTransitionState.TransitionOn;
            currentImportantNoteTransitionTime = 1;
            currentImportantNoteString = str;
            importantNoteScale = scale;
        }

        /// <summary>
        /// Slides the radar, notifications and game info in from the curve's midpoint;
        /// communications are not affected.
        /// </summary>
        public void SendAllOn()
        {
            currentRadarState = HudTransitionState.TransitionOn;
            currentRadarTransitionTime = 1;
            currentNotState = HudTransitionState.TransitionOn;
            currentNotTransitionTime = 1;
            currentGameInfoState = HudTransitionState.TransitionOn;
            currentGameInfoTransitionTime = 1;
        }

        /// <summary>
        /// Hides the radar, notifications and game info at once, with no slide. Communications and
        /// banners keep their state.
        /// </summary>
        public void TurnAllOff()
        {
            currentRadarState = HudTransitionState.Off;
            currentRadarTransitionTime = 0;
            currentNotState = HudTransitionState.Off;
            currentNotTransitionTime = 0;
            currentGameInfoState = HudTransitionState.Off;
            currentGameInfoTransitionTime = 0;
        }

        /// <summary>
        /// Slides communications in over the full 2 seconds and sends notifications out, so the two
        /// panels trade places.
        /// </summary>
        public void SendCommunicationsOn()
        {
            currentCommState = HudTransitionState.TransitionOn;
            currentCommTransitionTime = 0;
            currentNotState = HudTransitionState.TransitionOff;
            currentNotTransitionTime = 0;
        }

        /// <summary>
        /// Shows the given texture in the communications panel and hides it automatically after
        /// time seconds. A time of zero keeps it up until SendCommunicationsOff. Notifications are
        /// left as they are.
        /// </summary>
        public void SendCommunicationsOn(Texture2D texture, float time)
        {
            commTransitionTime = time;
            currentCommOnTime = time;
            communicationsTexture = texture;
            // The origin is the right-center of the new texture, so it stays flush with the right
            // margin whatever its size.
            communicationOrigin = new Vector2(texture.Width, texture.Height / 2);
            currentCommState = HudTransitionState.TransitionOn;
            currentCommTransitionTime = 0;
        }

        public void SendCommunicationsOff()
        {
            currentCommState = HudTransitionState.TransitionOff;
            currentCommTransitionTime = 0;
        }

        /// <summary>
        /// Zoomed-out radar view. It draws icons at each object's screen position, computed as
        /// (world - camera) * zoom + screen center, for enemy formations, money orbs, the base,
        /// stations, gates and networked players.
        /// </summary>
        public void DrawMainRadar(SpriteBatch spriteBatch)
        {
            Vector2 commonOrigin;
            foreach (Enemy e in scene.Enemies)
            {
                if (e.IsLeader && !e.Ship.Removable)
                {
                    Ship s = e.Ship;
                    commonOrigin = new Vector2(enemyFormationIcon.Width / 2, enemyFormationIcon.Height / 2);
                    // The same 200000 weight split as the arrows picks the formation icon or the
                    // supply icon.
                    if (e.Ship.Attributes.Weight < 200000)
                    {
                        spriteBatch.Draw(enemyFormationIcon, ((s.K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.25f, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        spriteBatch.Draw(supplyFormationIcon, ((s.K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.25f, SpriteEffects.None, 0f);
                    }

                }
            }

            // Walks every pool slot and draws each orb whose Removable flag is false, as a tiny
            // green dot.
            foreach (Pool<MoneyOrb>.Node node in scene.OrbPool.NodeArray)
            {
                MoneyOrb mo = node.Item;
                if (!mo.Removable)
                {
                    Vector2 orbOrigin = new Vector2(dotTexture.Width / 2, dotTexture.Height / 2);
                    spriteBatch.Draw(dotTexture, ((mo.K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, new Color(0f, 1f, 0f, 1f), 0, orbOrigin, 0.025f, SpriteEffects.None, 0);
                }

            }

            // Base, station and gate icons share the formation icon's center as their origin.
            commonOrigin = new Vector2(enemyFormationIcon.Width / 2, enemyFormationIcon.Height / 2);
            if (!scene.PlayerBase.Destroyed)
            {
                spriteBatch.Draw(abaddonIcon, ((scene.PlayerBase.Ship.K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.35f, SpriteEffects.None, 0f);
            }

            if (scene.EnemyStation.IsCreated && !scene.EnemyStation.IsDestroyed())
            {
                spriteBatch.Draw(stationIcon, ((scene.EnemyStation.Position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.35f, SpriteEffects.None, 0f);
            }

            if (scene.AlliedStation.Created && !scene.AlliedStation.Destroyed)
            {
                spriteBatch.Draw(stationIcon2, ((scene.AlliedStation.Ship.K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.35f, SpriteEffects.None, 0f);
            }

            // Each of the four gate slots gets an icon only when filled and named with "Gate".
            if (scene.Spawner.Gates[0] != null && scene.Spawner.Gates[0].Attributes.Name.Contains("Gate"))
            {
                spriteBatch.Draw(gateIcon, ((scene.Spawner.Gates[0].K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.35f, SpriteEffects.None, 0f);
            }

            if (scene.Spawner.Gates[1] != null && scene.Spawner.Gates[1].Attributes.Name.Contains("Gate"))
            {
                spriteBatch.Draw(gateIcon, ((scene.Spawner.Gates[1].K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.35f, SpriteEffects.None, 0f);
            }

            if (scene.Spawner.Gates[2] != null && scene.Spawner.Gates[2].Attributes.Name.Contains("Gate"))
            {
                spriteBatch.Draw(gateIcon, ((scene.Spawner.Gates[2].K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.35f, SpriteEffects.None, 0f);
            }

            if (scene.Spawner.Gates[3] != null && scene.Spawner.Gates[3].Attributes.Name.Contains("Gate"))
            {
                spriteBatch.Draw(gateIcon, ((scene.Spawner.Gates[3].K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.White, 0f, commonOrigin, 0.35f, SpriteEffects.None, 0f);
            }

            if (scene.NetworkSession != null)
            {
                // Player icons are cyan, and the gamertag is drawn at the same point with the
                // icon's origin at 64% size.
                foreach (KeyValuePair<int, Ship> s in scene.NetworkShips.playerShips)
                {
                    if (!s.Value.Removable)
                    {
                        commonOrigin = new Vector2(playerIcon.Width / 2, playerIcon.Height / 2);
                        spriteBatch.Draw(playerIcon, ((s.Value.K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, null, Color.Cyan, 0f, commonOrigin, 0.25f, SpriteEffects.None, 0f);

                        Gamer g = scene.NetworkSession.FindGamerById((byte)s.Key);
                        if (g != null)
                        {
                            spriteBatch.DrawString(consoleFont, g.Gamertag, ((s.Value.K.position - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen, Color.White, 0, commonOrigin, 0.64f, SpriteEffects.None, 0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Per-frame HUD state. It rebuilds notifications, counts down the glow and cooldown
        /// timers, sets bar glows on drops, and runs the base-armor red cycle. It then advances
        /// each panel's slide and offset and starts, adjusts or stops the cockpit alarm.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            PopulateNotificationList(scene.controllerInfoGui);

            // Each timer counts down only while not negative, so it stops just below zero until
            // something sets it again.
            if (energyChangeTime >= 0)
            {
                energyChangeTime -= gameTime.ElapsedGameTime.TotalSeconds;

            }

            if (shieldChangeTime >= 0)
            {
                shieldChangeTime -= gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (armorChangeTime >= 0)
            {
                armorChangeTime -= gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (currentCoolDownTime >= 0)
            {
                currentCoolDownTime -= gameTime.ElapsedGameTime.TotalSeconds;
            }

            Player p = scene.Player;

            // Armor and energy as fractions of their texture heights, compared with last frame's
            // values to detect drops.
            float armorCompLength = armorTexture.Height * p.Ship.Armor / p.Ship.MaxArmor;
            float energyCompLength = energyTexture.Height * p.Ship.Energy / p.Ship.MaxEnergy;

            // Any armor drop restarts the armor glow.
            if (previousArmorLength > armorCompLength)
            {
                armorChangeTime = glowTime;
            }
            previousArmorLength = armorCompLength;

            // Energy must fall by more than 0.01 to restart its glow, so tiny changes do not flash
            // the bar.
            if (previousEnergyLength > energyCompLength + .01f)
            {
                energyChangeTime = glowTime;
            }
            previousEnergyLength = energyCompLength;

            // Below 20% base armor, the pause between red phases is 3 * fraction / 0.2. At 10%
            // armor the pause is 1.5 seconds; at 2% it is 0.3 seconds, so flashing speeds up as
            // armor falls.
            if (scene.PlayerBase.Ship.Armor / scene.PlayerBase.Ship.MaxArmor < startRedPercentage)
            {
                currentRedDelay = 3 * (scene.PlayerBase.Ship.Armor / scene.PlayerBase.Ship.MaxArmor) / startRedPercentage;
                if (currentRedDelayTime >= 0)
                {
                    currentRedDelayTime -= gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    // After the pause runs out, the red phase counts down from redShowTime. When
                    // it ends, both timers reload and the cycle repeats.
                    if (currentRedTime >= 0)
                    {
                        currentRedTime -= gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        currentRedTime = redShowTime;
                        currentRedDelayTime = currentRedDelay;
                    }
                }
            }
            else
            {
                // Above the threshold, both timers clear so the next cycle starts at once.
                currentRedTime = 0;
                currentRedDelayTime = 0;
            }

            // Communications offset: the curve value at 2 s while Off, sliding in from there, at
            // rest while On, and sliding back out.
            if (currentCommState == HudTransitionState.Off)
            {
                currentCommTransitionTime = 0;
                // While Off, the panel is parked at the curve's end value, -4000 pixels.
                communicationsDelta.X = bounceCurve.Evaluate(transitionTime);
            }
            else if (currentCommState == HudTransitionState.TransitionOn)
            {
                currentCommTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Evaluating 2 - elapsed runs the curve backward, through the 50-pixel overshoot
                // at 0.25 s remaining, to rest at 0.
                communicationsDelta.X = bounceCurve.Evaluate(transitionTime - currentCommTransitionTime);

                if (currentCommTransitionTime >= transitionTime)
                {
                    currentCommState = HudTransitionState.On;
                }
            }
            else if (currentCommState == HudTransitionState.On)
            {
                currentCommTransitionTime = 0;
                communicationsDelta.X = bounceCurve.Evaluate(0);

                // Only a timed panel counts its on-time down. When that time runs out it starts
                // sliding out and clears commTransitionTime.
                if (commTransitionTime > 0)
                {
                    currentCommOnTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (currentCommOnTime < 0)
                    {
                        currentCommState = HudTransitionState.TransitionOff;
                        commTransitionTime = 0;
                        currentCommTransitionTime = 0;
                    }
                }
            }
            else if (currentCommState == HudTransitionState.TransitionOff)
            {
                currentCommTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                communicationsDelta.X = bounceCurve.Evaluate(currentCommTransitionTime);

                if (currentCommTransitionTime >= transitionTime)
                {
                    currentCommState = HudTransitionState.Off;
                }
            }


            // Radar offset with the curve negated, so while Off the radar sits 4000 pixels above
            // its rest place.
            if (currentRadarState == HudTransitionState.Off)
            {
                currentRadarTransitionTime = 0;
                radarDelta.Y = -bounceCurve.Evaluate(transitionTime);
            }
            else if (currentRadarState == HudTransitionState.TransitionOn)
            {
                currentRadarTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                radarDelta.Y = -bounceCurve.Evaluate(transitionTime - currentRadarTransitionTime);

                if (currentRadarTransitionTime >= transitionTime)
                {
                    currentRadarState = HudTransitionState.On;
                }
            }
            else if (currentRadarState == HudTransitionState.On)
            {
                currentRadarTransitionTime = 0;
                radarDelta.Y = -bounceCurve.Evaluate(0);
            }
            else if (currentRadarState == HudTransitionState.TransitionOff)
            {
                currentRadarTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                radarDelta.Y = -bounceCurve.Evaluate(currentRadarTransitionTime);

                if (currentRadarTransitionTime >= transitionTime)
                {
                    currentRadarState = HudTransitionState.Off;
                }
            }

            // Notifications offset, also negated, so while Off the panel sits 4000 pixels to the
            // right.
            if (currentNotState == HudTransitionState.Off)
            {
                currentNotTransitionTime = 0;
                notificationsDelta.X = -bounceCurve.Evaluate(transitionTime);
            }
            else if (currentNotState == HudTransitionState.TransitionOn)
            {
                currentNotTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                notificationsDelta.X = -bounceCurve.Evaluate(transitionTime - currentNotTransitionTime);

                if (currentNotTransitionTime >= transitionTime)
                {
                    currentNotState = HudTransitionState.On;
                }
            }
            else if (currentNotState == HudTransitionState.On)
            {
                currentNotTransitionTime = 0;
                notificationsDelta.X = -bounceCurve.Evaluate(0);
            }
            else if (currentNotState == HudTransitionState.TransitionOff)
            {
                currentNotTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                notificationsDelta.X = -bounceCurve.Evaluate(currentNotTransitionTime);

                if (currentNotTransitionTime >= transitionTime)
                {
                    currentNotState = HudTransitionState.Off;
                }
            }

            // Game info offset, using the curve's own sign.
            if (currentGameInfoState == HudTransitionState.Off)
            {
                currentGameInfoTransitionTime = 0;
                gameInfoDelta.X = bounceCurve.Evaluate(transitionTime);
            }
            else if (currentGameInfoState == HudTransitionState.TransitionOn)
            {
                currentGameInfoTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                gameInfoDelta.X = bounceCurve.Evaluate(transitionTime - currentGameInfoTransitionTime);

                if (currentGameInfoTransitionTime >= transitionTime)
                {
                    currentGameInfoState = HudTransitionState.On;
                }
            }
            else if (currentGameInfoState == HudTransitionState.On)
            {
                currentGameInfoTransitionTime = 0;
                gameInfoDelta.X = bounceCurve.Evaluate(0);
            }
            else if (currentGameInfoState == HudTransitionState.TransitionOff)
            {
                currentGameInfoTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                gameInfoDelta.X = bounceCurve.Evaluate(currentGameInfoTransitionTime);

                if (currentGameInfoTransitionTime >= transitionTime)
                {
                    currentGameInfoState = HudTransitionState.Off;
                }
            }

            // Banner offset. On and TransitionOff add a stay timer before the slide-out, which
            // starts once importantNoteTime, 3.5 s, has passed.
            if (currentImportantNoteState == HudTransitionState.Off)
            {
                currentImportantNoteTransitionTime = 0;
                importantNoteDelta.Y = bounceCurve.Evaluate(transitionTime);
            }
            else if (currentImportantNoteState == HudTransitionState.TransitionOn)
            {
                currentImportantNoteTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                importantNoteDelta.Y = -bounceCurve.Evaluate(transitionTime - currentImportantNoteTransitionTime);

                if (currentImportantNoteTransitionTime >= transitionTime)
                {
                    currentImportantNoteState = HudTransitionState.On;
                }
            }
            else if (currentImportantNoteState == HudTransitionState.On)
            {
                // The stay timer advances only while fully On.
                currentImportantNoteStayTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                currentImportantNoteTransitionTime = 0;
                importantNoteDelta.Y = bounceCurve.Evaluate(0);

                if (currentImportantNoteStayTime > importantNoteTime)
                {
                    currentImportantNoteState = HudTransitionState.TransitionOff;
                    currentImportantNoteStayTime = 0;
                }
            }
            else if (currentImportantNoteState == HudTransitionState.TransitionOff)
            {
                currentImportantNoteTransitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                importantNoteDelta.Y = -bounceCurve.Evaluate(currentImportantNoteTransitionTime);

                if (currentImportantNoteTransitionTime >= transitionTime)
                {
                    currentImportantNoteState = HudTransitionState.Off;
                }
            }

            // The alarm runs while armor plus shields is below 40% of max armor. Volume is 1.5
            // minus that sum over the threshold, clamped to 0..1. With max armor 1000 the
            // threshold is 400: a sum of 300 gives 0.75 volume, and 200 or less gives full volume.
            if (scene.Player.Ship.Armor + scene.Player.Ship.Shields < scene.Player.Ship.MaxArmor * 0.4f && !scene.Player.Ship.Removable)
            {
                float soundPercent = 1.5f - (scene.Player.Ship.Armor + scene.Player.Ship.Shields) / (scene.Player.Ship.MaxArmor * 0.4f);
                soundPercent = MathHelper.Clamp(soundPercent, 0, 1);

                // The looped sound starts once and keeps its handle; later frames only adjust the
                // volume.
                if (alarmSoundEffectIndex < 0)
                {
                    
                    alarmSoundEffectIndex = scene.AudioManager.PlaySoundLooped("Cockpit Alarm", soundPercent, 0, Scene.camera, Scene.camera.K.position);
                }
                else
                {
                    scene.AudioManager.AdjustVolumeOfPlayingSound(alarmSoundEffectIndex, soundPercent, Scene.camera, Scene.camera.K.position);
                }
            }
            else
            {
                // Leaving danger, or having a removable ship, stops the loop and resets the
                // handle, so the next danger starts a fresh one.
                if (alarmSoundEffectIndex >= 0)
                {
                    scene.AudioManager.StopSound(alarmSoundEffectIndex);
                    alarmSoundEffectIndex = -1;
                }
            }
        }
        /// <summary>
        /// Tracks progress toward the stored best for Assault, Survival and Intercept. It latches
        /// bestScore when the record is reached, then sets the record message and restarts its
        /// timer. Until that point, it refreshes the distance-to-record message and restarts the
        /// until timer at fixed moments. DrawTimeDisplay calls it every frame.
        /// </summary>
        public void InitiateUntilScoreDisplay(TimeSpan gameTime)
        {
            GameMode gameMode = scene.LocalGameData.GameMode;
            bool previous = bestScore;
            int playerScore = 0;
            // The record checks run only until the latch is set. A result of zero or less from the
            // matching Best call means the record is reached; the MP variants are used inside a
            // network session.
            if (!bestScore)
            {
                if (scene.NetworkSession == null)
                {
                    if (gameMode == GameMode.Assault && scene.LocalPlayerData.BestAssault(gameTime) <= 0)
                    {
                        bestScore = true;
                    }
                    if (gameMode == GameMode.Survival && scene.LocalPlayerData.BestSurvival(gameTime) <= 0)
                    {
                        bestScore = true;
                    }
                    if (gameMode == GameMode.Intercept && scene.LocalPlayerData.BestIntercept(scene.LocalGameData.CurrentAmbushKills) <= 0)
                    {
                        bestScore = true;
                    }
                }
                else
                {
                    if (gameMode == GameMode.Assault && scene.LocalPlayerData.BestAssaultMP(gameTime) <= 0)
                    {
                        bestScore = true;
                    }
                    if (gameMode == GameMode.Survival && scene.LocalPlayerData.BestSurvivalMP(gameTime) <= 0)
                    {
                        bestScore = true;
                    }
                    if (gameMode == GameMode.Intercept && scene.LocalPlayerData.BestInterceptMP(scene.LocalGameData.CurrentAmbushKills) <= 0)
                    {
                        bestScore = true;
                    }
                }
            }

            // On the frame the latch flips, Assault shows one of two fixed lines chosen by whether
            // an existing best is listed as N/A. Other modes play a chime and announce a beaten
            // record.
            if (previous != bestScore)
            {
                if (gameMode == GameMode.Assault)
                {
                    if (((scene.NetworkSession == null && scene.LocalPlayerData.BestAssaultTimeString() == "N/A") || (scene.NetworkSession != null && scene.LocalPlayerData.BestAssaultTimeStringMP() == "N/A")))
                    {
                        recordString = "Best Assault Time: N/A";
                    }
                    else
                    {
                        recordString = "You have failed to achieve a new record!";
                    }
                   
                }
                else
                {
                    scene.AudioManager.PlaySound("Chime2");
                    recordString = "You have beaten your previous best!";
                }
                // Restarting the record timer lets DrawTimeDisplay blink the record message for 7
                // seconds.
                CurrentNewRecordTime = NewRecordTime;
            }

            // Once latched, no distance messages are built.
            if (bestScore)
            {
                return;
            }

            // Intercept: each new kill restarts the until timer and rebuilds the distance message
            // and rating text.
            if (gameMode == GameMode.Intercept)
            {
                if (previousAmbushScore != scene.LocalGameData.CurrentAmbushKills)
                {
                    CurrentUntilScoreTime = UntilScoreTime;
                    playerScore = scene.NetworkSession == null ? scene.LocalPlayerData.BestIntercept(scene.LocalGameData.CurrentAmbushKills) : scene.LocalPlayerData.BestInterceptMP(scene.LocalGameData.CurrentAmbushKills);

                    if (playerScore != previousUntil)
                    {
                        untilString = playerScore.ToString() + " away from best rating!";
                    }
                    scoreString = "Intercept Rating: " + scene.LocalGameData.CurrentAmbushKills.ToString();
                }
            }
            if (gameMode == GameMode.Survival || gameMode == GameMode.Assault)
            {
                // For timed modes, the until timer restarts at each whole minute from 60 seconds
                // on, once the previous run has expired.
                if ((int)gameTime.TotalSeconds % 60 == 0 && CurrentUntilScoreTime <= 0 && (int)gameTime.TotalSeconds > 59)
                {
                    CurrentUntilScoreTime = UntilScoreTime;
                }

                // While the gap to the record reads exactly 10, the until timer is held at 10
                // every frame; once the gap moves on, it counts down from 10.
                if (scene.NetworkSession == null)
                {
                    if ((scene.LocalPlayerData.BestSurvival(gameTime) == 10 && gameMode == GameMode.Survival) || (scene.LocalPlayerData.BestAssault(gameTime) == 10 && gameMode == GameMode.Assault))
                    {
                        CurrentUntilScoreTime = 10;
                    }
                }
                if (scene.NetworkSession != null)
                {
                    if ((scene.LocalPlayerData.BestSurvivalMP(gameTime) == 10 && gameMode == GameMode.Survival) || (scene.LocalPlayerData.BestAssaultMP(gameTime) == 10 && gameMode == GameMode.Assault))
                    {
                        CurrentUntilScoreTime = 10;
                    }
                }

                if (gameMode == GameMode.Survival)
                {
                    playerScore = scene.NetworkSession == null ? scene.LocalPlayerData.BestSurvival(gameTime) : scene.LocalPlayerData.BestSurvivalMP(gameTime);

                    // The message text is rebuilt only when the gap changes while the until timer
                    // is still running.
                    if (playerScore != previousUntil && CurrentUntilScoreTime >= 0)
                    {
                        untilString = "New Record in " + playerScore.ToString() + " seconds!";
                    }

                }

                if (gameMode == GameMode.Assault)
                {
                    playerScore = scene.NetworkSession == null ? scene.LocalPlayerData.BestAssault(gameTime) : scene.LocalPlayerData.BestAssaultMP(gameTime);

                    if (playerScore != previousUntil && CurrentUntilScoreTime >= 0)
                    {
                        untilString = "Previous best will pass in " + playerScore.ToString() + " seconds!";
                    }
                }
            }

            // Guarantees a non-null string for DrawTimeDisplay to measure.
            if (untilString == null)
            {
                untilString = "";
            }
            // Stores this frame's gap for the next change check; it stays 0 in modes without a
            // tracked record.
            previousUntil = playerScore;
        }

        public void DrawGlow(SpriteBatch spriteBatch)
        {
        }
    }
}
