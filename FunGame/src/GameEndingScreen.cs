/*
 * Runs the results screen shown when a match or story mission ends. It shows a series of cards,
 * one after another. Card 0 is the mission status, and rank points, a promotion or a power orb
 * each add a later card. Each card has one entry in messageOffsets1, one in messageOffsets2 and
 * usually one in bottomStrings. LoadContent grants the rewards, builds every card and, in network
 * games, builds the bragging-rights labels. Update advances the card timer, blocks exit until the
 * last step, and trades score packets with remote gamers. HandleInput moves displayIndex forward
 * on select, and Draw animates the current card in and the previous card out. After the last card
 * it draws the placement table or the bragging rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using FunGame;
using Microsoft.Xna.Framework.Content;

namespace FunGame
{
    /// <summary>
    /// The screen builds its content once, in LoadContent. Every call to LoadContent calls
    /// AssignRankPoints and AwardPowerOrb again, so rewards are granted once per call. The
    /// constructor only stores the match result and picks the exit text and the tab entries.
    /// </summary>
    class GameEndingScreen : TabMenuScreen 
    {

        /// <summary>
        /// Used as the time key of the final curve keys. Both bounce curves therefore finish at 2
        /// seconds of timer, and each card's drop animation lasts that long.
        /// </summary>
        const float transitionTime = 2f;

        GameMode gameMode;
        TimeSpan time;
        /// <summary>
        /// Picks the success or the failure status image, except in modes that always show the
        /// completed image.
        /// </summary>
        bool isSuccess;
        /// <summary>
        /// True when this run set a new best. It swaps the bottom text for a record message, and it
        /// makes the best-score label show the previous best instead of the current one.
        /// </summary>
        bool bestScore;

        /// <summary>
        /// Null in single-player games. Most branches test this to choose between local and network
        /// behaviour.
        /// </summary>
        NetworkSession networkSession;

        /// <summary>
        /// One reader and one writer are kept for the life of the screen and reused for every
        /// packet sent or received in Update.
        /// </summary>
        PacketReader packetReader = new PacketReader();
        PacketWriter packetWriter = new PacketWriter();

        Texture2D powerOrbTexture;
        Texture2D backgroundTexture;
        Texture2D seperator;

        TabMenuPicture orbDisplayPicture;

        Vector2 scorePos = new Vector2(260, 462);

        /// <summary>
        /// Ids of gamers whose CurrentScorePacket has arrived. Update stops sending score requests
        /// to a remote gamer once its Id is in this list. A second packet from the same gamer adds
        /// a duplicate, which Contains handles the same way.
        /// </summary>
        List<byte> gamerScoresRecieved = new List<byte>();
        TabMenuLabel bragLabelMVP;
        TabMenuLabel bragLabelMDP;
        TabMenuLabel bragLabelMAP;
        TabMenuLabel bragLabelMEP;
        TabMenuLabel bragLabelMHP;
        /// <summary>
        /// Set to true at the start of each network Update pass. It is cleared only when a request
        /// round finds a remote gamer that has not yet replied.
        /// </summary>
        bool allGamerScoresRecieved = false;
        /// <summary>
        /// Milliseconds since the last round of score requests. It starts at 1000, so the first
        /// Update pushes it past the 1000 threshold and the first requests go out at once. For
        /// example, 1000 + 16 = 1016, which is greater than 1000.
        /// </summary>
        int scoreRequestTime = 1000;
        bool braggingRightsAdded = false;

        /// <summary>
        /// Reset on every advance in HandleInput, so the Slam sound plays once per card.
        /// </summary>
        bool soundPlayed = false;
        /// <summary>
        /// Gamertags shown for the five bragging categories. LoadContent sets them to placeholder
        /// text, and they are replaced whenever FindGamerById returns a gamer.
        /// </summary>
        string mvs, mds, mas,mes,mhs;


        /// <summary>
        /// Story mode picks a hint by index. Index 0 is used on levels 2 and 3 when there have been
        /// no cash injections. On later levels, RecentCashInjections values 0 to 3 select indices 1
        /// to 4 through the +1, which stays inside the five entries.
        /// </summary>
        string[] HintStrings = { "HINT:  Fly over Abaddon and press 'X' to repair it.  You need 10,000 units of green matter, and this cost doubles each time!",
                                   "HINT:  Sometimes you can't succeed on your own.  Upgrade Abaddon's turrets to help you out!",
                                   "HINT:  Is your ship too bulky and slow?  Purchasing the speed burst ability may be the answer!",
                                   "HINT:  Quality over quantity!  Abaddon is much more effective with a few long-range turrets, as opposed to many weapons that don't even reach the enemy.",
                                   "HINT:  Still having trouble?  Play the Skirmish modes to obtain better power orbs!"};
        

        /// <summary>
        /// Card header curve. After the constructor adds its keys, it starts at -4000 at time 0,
        /// dips to 50 at 2/3 s and settles at 0 at 2 s. The header therefore falls from far above,
        /// overshoots and comes back.
        /// </summary>
        Curve bounceCurve = new Curve();
        /// <summary>
        /// Lower-box curve. It has the same fall and the same dip to 50 at 2/3 s, but it stays at
        /// 50 at 2 s, so the box ends 50 px lower than its base position.
        /// </summary>
        Curve bounceCurve2 = new Curve();

        /// <summary>
        /// The key1 and key2 instances are added to both curves, so changing either key changes
        /// both animations.
        /// </summary>
        CurveKey key0 = new CurveKey(transitionTime, 0);
        CurveKey key1 = new CurveKey(2f / 3f, 50);
        CurveKey key2 = new CurveKey(0, -4000);
        CurveKey key3 = new CurveKey(transitionTime, 50);

        /// <summary>
        /// Anchor for every card, 200 px above the screen centre. Cards add their own offsets on
        /// top of it.
        /// </summary>
        Vector2 displayPosition = ScreenManager.centerOfScreen - new Vector2(0, 200);

        /// <summary>
        /// Seconds since the current card started. HandleInput resets it to 0 on each advance. It
        /// drives the bounce curves, the slide-out, the fade-in colour and the Slam sound.
        /// </summary>
        double timer = 0;
        /// <summary>
        /// One entry per card. messageOffsets1 moves the header picture and messageOffsets2 moves
        /// the lower box or status image. Their Count is the number of cards, and displayIndex is
        /// compared against Count - 1. The constructor adds entry 0, so Count is at least 1.
        /// </summary>
        List<Vector2> messageOffsets1 = new List<Vector2>();
        List<Vector2> messageOffsets2 = new List<Vector2>();

        TabMenuPicture status1;
        TabMenuPicture status2;
        TabMenuPicture rankPoints1;
        TabMenuPicture rankPoints2;
        TabMenuPicture promotion1;
        TabMenuPicture promotion2;
        TabMenuPicture promotion3;
        TabMenuPicture powerOrb1;
        TabMenuPicture powerOrb2;
        TabMenuPicture powerOrb3;
        TabMenuLabel bestString1;
        TabMenuLabel yourString1;
        TabMenuLabel bestString2;
        TabMenuLabel yourString2;
        TabMenuLabel rankPoints3;
        TabMenuLabel bottomString;

        /// <summary>
        /// Bottom text for each card, added in the same order as the reward cards. Story hint cards
        /// add offsets but no text, so this list can be shorter than messageOffsets1. The bounds
        /// check in HandleInput covers that case.
        /// </summary>
        List<string> bottomStrings = new List<string>();
        List<int> killList = new List<int>();


        /// <summary>
        /// Index of the card on screen. It runs from 0 to Count - 1 for cards. It reaches Count
        /// only in the network scores view, after DisplayScoresAfter allows one more step.
        /// </summary>
        int displayIndex = 0;
        /// <summary>
        /// Only stores the result and sets up curves, exit text and tabs. Nothing is loaded or
        /// granted here.
        /// </summary>
        public GameEndingScreen(NetworkSession networkSession, bool isSuccess, bool bestScore, GameMode gameMode, TimeSpan time)
        {
            this.networkSession = networkSession;
            this.time = time;
            this.gameMode = gameMode;
            this.isSuccess = isSuccess;
            this.bestScore = bestScore;


            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

            // Keys are added out of time order. The curve's key collection sorts them by position,
            // which gives the -4000 → 50 → 0 shape described on the field.
            bounceCurve.Keys.Add(key0);
            bounceCurve.Keys.Add(key1);
            bounceCurve.Keys.Add(key2);

            bounceCurve2.Keys.Add(key2);
            bounceCurve2.Keys.Add(key1);
            bounceCurve2.Keys.Add(key3);

            // Slot 0 belongs to the mission status card, which every mode shows.
            messageOffsets1.Add(Vector2.Zero);
            messageOffsets2.Add(Vector2.Zero);

            // The host and client branches set the same text. Story mode then overrides whichever
            // branch ran.
            if (this.networkSession == null)
            {
                exitString = "Main Menu:";
            }
            else if (!networkSession.IsHost)
            {
                exitString = "Return to Lobby";
            }
            else
            {
                exitString = "Return to Lobby";
            }

            if (this.gameMode == GameMode.Story)
            {
                exitString = "Return to Main Menu";
            }


            // The Debriefing tab is added only outside story mode. OnCancel uses the tab count to
            // decide whether cancel leaves the screen or only clears the menu selection.
            if (gameMode != GameMode.Story)
            {
                
                MenuEntry entry0 = new MenuEntry("Debriefing");
                entry0.SpecialFont = true;
                entry0.NoBorder = true;
                entry0.UseLargeFont = false;
                entry0.unSelectedColor = new Color(100, 150, 180);
                tabMenuEntries.Add(entry0);

            }

            // When there is more than one tab entry, the first cancel only clears this flag
            // instead of exiting.
            IsMenuSelected = true;
        }

        /// <summary>
        /// Loads the art and builds the status card and the story hint text. It then grants rank
        /// points and any power orb, adding one card per reward, and builds the score-comparison
        /// labels. In network games it also builds the bragging-rights labels. Finally, the host
        /// ends the session.
        /// </summary>
        public override void LoadContent()
        {
            backgroundTexture = ScreenManager.Game.Content.Load<Texture2D>("Images/lobbyBackground");
            seperator = ScreenManager.Game.Content.Load<Texture2D>("images/guiSeperator");

            status1 = new TabMenuPicture(new Vector2(663, 177), 0, this);
            status1.Position = displayPosition;
            status1.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/egmissionstatus");

            status2 = new TabMenuPicture(new Vector2(354,94), 0, this);
            status2.Position = displayPosition + new Vector2(0, 118);

            // Modes listed in the next test ignore this choice and show the completed image
            // instead.
            if(isSuccess)
                status2.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/egsuccess");
            else
                status2.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/egfailure");

            if (gameMode == GameMode.Practice || gameMode == GameMode.Deathmatch || gameMode == GameMode.Survival)
            {
                status2.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/egcompleted");
            }


            bottomString = new TabMenuLabel(Color.Green, "", 0, this);
            bottomString.LineWidth = 600;
            bottomString.Position = ScreenManager.centerOfScreen + new Vector2(0, 150);

            // Worked cases: on level 2 with no cash injections, hint 0 is shown and no card is
            // added. On level 3 with none, hint 0 is shown and a second card is added. On level 5
            // with 2 injections, HintStrings[3] is shown and a card is added. On level 5 with 4 or
            // more injections, nothing changes.
            if (gameMode == GameMode.Story)
            {
                if ((ScreenManager.LocalGameData.CurrentLevel == 2 || ScreenManager.LocalGameData.CurrentLevel == 3) && ScreenManager.LocalPlayerData.RecentCashInjections == 0)
                {
                    bottomString.LabelString = HintStrings[0];
                    bottomString.LineWidth = 600;

                    if (ScreenManager.LocalGameData.CurrentLevel == 3)
                    {
                        messageOffsets1.Add(Vector2.Zero);
                    }

                }
                else if (ScreenManager.LocalGameData.CurrentLevel > 3 && ScreenManager.LocalPlayerData.RecentCashInjections < 4)
                {
                    bottomString.LabelString = HintStrings[ScreenManager.LocalPlayerData.RecentCashInjections + 1];
                    bottomString.LineWidth = 600;
                    messageOffsets1.Add(Vector2.Zero);
                }
            }

            

            // A new best replaces any hint text chosen above. In Story mode this happens only for
            // the text, not for the extra hint card.
            if (bestScore)
            {
                if (gameMode == GameMode.Story)
                {
                    bottomString.LabelString = "You have destroyed the enemy base in record time.  Your superior performance has been logged.";
                    bottomString.LineWidth = 600;
                }
                else if (this.gameMode == GameMode.Intercept)
                {
                    bottomString.LabelString = "This has been your most successful intercept yet!  Your superior performance has been noted.";
                    bottomString.LineWidth = 600;
                }
                else if (this.gameMode == GameMode.Survival)
                {
                    bottomString.LabelString = "Abaddon has never survived this long before!  Your superior performance has been noted.";
                    bottomString.LineWidth = 600;
                }
            }



            // Captured after all overrides, so bottomStrings[0] is the text for card 0.
            bottomStrings.Add(bottomString.LabelString);


            // Rewards are given for a won story mission and for Survival, Intercept and
            // Deathmatch. Practice and failed story missions get none.
            if ((gameMode == GameMode.Story && isSuccess == true) || gameMode == GameMode.Survival || gameMode == GameMode.Intercept || gameMode == GameMode.Deathmatch)
            {
                // The rank name is read before points are assigned. A different name afterwards,
                // checked below, means AssignRankPoints caused a promotion.
                string rankString = ScreenManager.LocalPlayerData.RankToString();
                // The last argument tells AssignRankPoints whether the match was a network game.
                // The ambush kill count and the match time are passed through unchanged.
                int rankPointsAwarded = ScreenManager.LocalPlayerData.AssignRankPoints(this.gameMode, this.time, ScreenManager.LocalGameData.CurrentAmbushKills, networkSession != null);

                if (rankPointsAwarded > 0)
                {
                    string bottomString1 = "You have gained " + rankPointsAwarded + " rank points towards your next promotion.";

                    if (networkSession == null)
                    {
                        bottomString1 += "\nPilots earn double rank points when they play MULTIPLAYER game modes!";
                    }

                    bottomStrings.Add(bottomString1);
                    // Each reward card starts 5000 px above its resting place, so it stays off
                    // screen. It only comes into view once it becomes the current card and Draw
                    // drives its offset along the curves.
                    messageOffsets1.Add(new Vector2(0, -5000));
                    messageOffsets2.Add(new Vector2(0, -5000));

                    rankPoints1 = new TabMenuPicture(new Vector2(663, 177), 0, this);
                    rankPoints1.Position = displayPosition;
                    rankPoints1.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/egrankpointsearned");

                    rankPoints2 = new TabMenuPicture(new Vector2(200, 160), 0, this);
                    rankPoints2.Position = displayPosition + new Vector2(0, 424);
                    rankPoints2.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/iGuiBox");


                    // Drawn with DrawCenteredBig over the rankPoints2 box, at the same position.
                    rankPoints3 = new TabMenuLabel(Color.White, rankPointsAwarded + " RP", 0, this);
                    rankPoints3.Position = ScreenManager.centerOfScreen + new Vector2(0, 150);


                    if (rankString != ScreenManager.LocalPlayerData.RankToString())
                    {

                        string bottomString2 = "Congratulations, you have been promoted to " + ScreenManager.LocalPlayerData.RankToString() + "!";

                        bottomStrings.Add(bottomString2);
                        messageOffsets1.Add(new Vector2(0, -5000));
                        messageOffsets2.Add(new Vector2(0, -5000));

                        promotion1 = new TabMenuPicture(new Vector2(663, 177), 0, this);
                        promotion1.Position = displayPosition;
                        promotion1.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/egpromotion");

                        promotion2 = new TabMenuPicture(new Vector2(200, 160), 0, this);
                        promotion2.Position = displayPosition + new Vector2(0, 424);
                        promotion2.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/iGuiBox");

                        promotion3 = new TabMenuPicture(new Vector2(128, 128), 0, this);
                        promotion3.Position = displayPosition + new Vector2(0, 424);
                        // The badge texture name comes from the new rank index. For example, an
                        // index of 4 loads "images/rank4".
                        promotion3.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/rank" + ScreenManager.LocalPlayerData.RankIndex());
                    }


                }


                // A null return means no orb was earned, and then no orb card is added.
                PowerOrb powerOrbReward = ScreenManager.LocalPlayerData.AwardPowerOrb(this.gameMode, this.time, ScreenManager.LocalGameData.CurrentAmbushKills, ScreenManager);

                if (powerOrbReward != null)
                {

                    string addedAnywayString = "";


                    // A false return from the first add means the inventory is full. The orb is
                    // then given through ReplaceWeakestPowerOrb, and the text tells the player the
                    // weakest orb is removed.
                    if (!ScreenManager.LocalPlayerData.AddPowerOrbToInventory(powerOrbReward, true))
                    {
                        addedAnywayString = " (Full! Removing weakest power orb)";
                        ScreenManager.LocalPlayerData.ReplaceWeakestPowerOrb(powerOrbReward);
                    }

                    ScreenManager.LocalPlayerData.ResetPowerOrbIventory();

                    // The orb image is chosen by the numeric value of its Level. A level whose
                    // value is 2 loads "images/PowerOrb2". The orb's Color tints that image on
                    // powerOrb3 below.
                    powerOrbTexture = ScreenManager.Game.Content.Load<Texture2D>    ("images/PowerOrb" + (int)powerOrbReward.Attributes.Level); 
                        


                    // Level and Type are concatenated by their enum names. The description call
                    // and any inventory-full note follow them.
                    string bottomString3 = "You have been awarded a " + powerOrbReward.Attributes.Level + " " + powerOrbReward.Attributes.Type +
                        " for your superb execution.  It " + powerOrbReward.Attributes.GetDescription(false) + addedAnywayString;

                    bottomStrings.Add(bottomString3);
                    messageOffsets1.Add(new Vector2(0, -5000));
                    messageOffsets2.Add(new Vector2(0, -5000));

                        powerOrb1 = new TabMenuPicture(new Vector2(663, 177), 0, this);
                        powerOrb1.Position = displayPosition;
                        powerOrb1.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/egPowerOrb");

                        powerOrb2 = new TabMenuPicture(new Vector2(200, 160), 0, this);
                        powerOrb2.Position = displayPosition + new Vector2(0, 424);
                        powerOrb2.Texture = ScreenManager.Game.Content.Load<Texture2D>("images/iGuiBox");

                        powerOrb3 = new TabMenuPicture(new Vector2(128, 128), 0, this);
                        powerOrb3.Position = displayPosition + new Vector2(0, 424);
                        powerOrb3.Texture = powerOrbTexture;
                        powerOrb3.Color = powerOrbReward.Attributes.Color;

                }
            }

            // Intercept is scored by kills, so it is labelled as a rating. Every other mode is
            // labelled as a time.
            if (gameMode == GameMode.Intercept)
            {
                
                bestString1 = new TabMenuLabel(Color.White, "Best Rating: ", 0, this);
                bestString1.Position = new Vector2(350, 400);
                yourString1 = new TabMenuLabel(Color.White, "Your Rating: ", 0, this);
                yourString1.Position = new Vector2(930, 400);

            }
            else
            {
                
                bestString1 = new TabMenuLabel(Color.White, "Best Time: ", 0, this);
                bestString1.Position = new Vector2(350, 400);
                yourString1 = new TabMenuLabel(Color.White, "Your Time: ", 0, this);
                yourString1.Position = new Vector2(930, 400);
            }

            // When this run set the record, the current best already equals this run's score. The
            // previous best is fetched instead so the two labels show a comparison.
            if (!bestScore)
            {
                bestString2 = new TabMenuLabel(Color.White, ScreenManager.LocalPlayerData.BestScoreString(this.gameMode, networkSession != null), 0, this);
            }
            else
            {
                bestString2 = new TabMenuLabel(Color.White, ScreenManager.LocalPlayerData.BestOldScoreString(this.gameMode, networkSession != null), 0, this);
            }
            bestString2.Position = new Vector2(bestString1.Position.X, bestString1.Position.Y + 30);


            string yourScoreText = "";

            // Formats the time as mm:ss.t. For example, 83.456 s gives Minutes 1, Seconds 23 and
            // Milliseconds 456 / 100 = 4, which produces "01:23.4".
            yourScoreText = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + "." + (time.Milliseconds / 100).ToString();

            if (gameMode == GameMode.Intercept)
            {
                yourScoreText = ScreenManager.LocalGameData.CurrentAmbushKills.ToString();
            }

            // A failed story mission has no score to compare, so "N/A" replaces the time.
            if (gameMode == GameMode.Story && !isSuccess)
            {
                yourScoreText = "N/A";
            }


            yourString2 = new TabMenuLabel(Color.White, yourScoreText, 0, this);
            yourString2.Position = new Vector2(yourString1.Position.X, yourString1.Position.Y + 30);


            // The bragging-rights block goes into guiItems with layer 1. UpdateBraggingRights
            // later edits these labels as remote scores arrive.
            if (networkSession != null)
            {


                Vector2 pos = ScreenManager.centerOfScreen - new Vector2(0, 221);

                


                // Each score query returns a gamer Id, cast to byte for the lookup. FindGamerById
                // gives null for a gamer no longer in the session, and then the placeholder text
                // set next to it remains.
                NetworkGamer gamer1 = networkSession.FindGamerById((byte)ScreenManager.LocalGameData.MultiplayerScores.MostValuable());
                mvs = "A clone that has already left";
                NetworkGamer gamer2 = networkSession.FindGamerById((byte)ScreenManager.LocalGameData.MultiplayerScores.MostDeadly());
                mds = "A clone that has already left";
                NetworkGamer gamer3 = networkSession.FindGamerById((byte)ScreenManager.LocalGameData.MultiplayerScores.MostDamaging());
                mas = "A clone that has already left";
                NetworkGamer gamer4 = networkSession.FindGamerById((byte)ScreenManager.LocalGameData.MultiplayerScores.LeastDeaths());
                mes = "A clone that has already left";
                NetworkGamer gamer5 = networkSession.FindGamerById((byte)ScreenManager.LocalGameData.MultiplayerScores.MostHonorable());
                mhs = "A clone that has already left";

                if (gamer1 != null)
                {
                    mvs = gamer1.Gamertag;
                }
                if (gamer2 != null)
                {
                    mds = gamer2.Gamertag;
                }
                if (gamer3 != null)
                {                    
                    mas = gamer3.Gamertag;
                }
                if (gamer4 != null)
                {
                    mes = gamer4.Gamertag;
                }
                if (gamer5 != null)
                {
                    mhs = gamer5.Gamertag;
                }

                // Layout rule used for every row: the label is centred by subtracting half of its
                // scaled width from pos. Separators are 788 px wide and shifted left by 394 to
                // centre them. pos.Y moves down 28 px per text line.
                TabMenuLabel label = new TabMenuLabel(Color.Navy, "Bragging Rights:", 1, this);
                label.Scale = 1.2f;
                label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                guiItems.Add(label);

                pos.Y = pos.Y + 28;

                TabMenuPicture picLine = new TabMenuPicture(new Vector2(788, 6), 1, this);
                picLine.Texture = seperator;
                picLine.Position = pos - new Vector2(394, 0);
                guiItems.Add(picLine);

                pos.Y = pos.Y + label.GetHeight(this) + 2;

                label = new TabMenuLabel(Color.Navy, "Most Valuable Pilot: ", 1, this);
                label.Scale = 1.2f;
                label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                guiItems.Add(label);
                
                pos.Y = pos.Y + 28;

                bragLabelMVP = new TabMenuLabel(Color.Green, mvs, 1, this);
                bragLabelMVP.Scale = 1.0f;
                bragLabelMVP.Position = pos - new Vector2(bragLabelMVP.GetWidth(this) / 2 * bragLabelMVP.Scale, 0);
                guiItems.Add(bragLabelMVP);

                pos.Y = pos.Y + 28;

                picLine = new TabMenuPicture(new Vector2(788, 6), 1, this);
                picLine.Texture = seperator;
                picLine.Position = pos - new Vector2(394, 0);
                guiItems.Add(picLine);

                pos.Y = pos.Y + label.GetHeight(this) + 2;

                label = new TabMenuLabel(Color.Navy, "Most Dutiful Pilot: ", 1, this);
                label.Scale = 1.2f;
                label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                guiItems.Add(label);

                pos.Y = pos.Y + 28;

                // Holds the MostHonorable gamertag, under the Most Dutiful heading.
                bragLabelMHP = new TabMenuLabel(Color.Green, mhs + " spent the most repairing Abaddon's hull and turrets.", 1, this);
                bragLabelMHP.Scale = 1.0f;
                bragLabelMHP.Position = pos - new Vector2(bragLabelMHP.GetWidth(this) / 2 * bragLabelMHP.Scale, 0);
                guiItems.Add(bragLabelMHP);

                pos.Y = pos.Y + 28;

                picLine = new TabMenuPicture(new Vector2(788, 6), 1, this);
                picLine.Texture = seperator;
                picLine.Position = pos - new Vector2(394, 0);
                guiItems.Add(picLine);

                pos.Y = pos.Y + label.GetHeight(this) + 2;
                
                label = new TabMenuLabel(Color.Navy, "Deadliest Pilot: ", 1, this);
                label.Scale = 1.2f;
                label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                guiItems.Add(label);

                pos.Y = pos.Y + 28;

                bragLabelMDP = new TabMenuLabel(Color.Green, mds + " had the most kills.", 1, this);
                bragLabelMDP.Scale = 1.0f;
                bragLabelMDP.Position = pos - new Vector2(bragLabelMDP.GetWidth(this) / 2 * bragLabelMDP.Scale, 0);
                guiItems.Add(bragLabelMDP);

                pos.Y = pos.Y + 28;

                picLine = new TabMenuPicture(new Vector2(788, 6), 1, this);
                picLine.Texture = seperator;
                picLine.Position = pos - new Vector2(394, 0);
                guiItems.Add(picLine);

                pos.Y = pos.Y + label.GetHeight(this) + 2;

                label = new TabMenuLabel(Color.Navy, "Most Destructive Pilot: ", 1, this);
                label.Scale = 1.2f;
                label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                guiItems.Add(label);

                pos.Y = pos.Y + 28;

                bragLabelMAP = new TabMenuLabel(Color.Green, mas + " caused the most damage amongst the enemy.", 1, this);
                bragLabelMAP.Scale = 1.0f;
                bragLabelMAP.Position = pos - new Vector2(bragLabelMAP.GetWidth(this) / 2 * bragLabelMAP.Scale, 0);
                guiItems.Add(bragLabelMAP);

                pos.Y = pos.Y + 28;

                picLine = new TabMenuPicture(new Vector2(788, 6), 1, this);
                picLine.Texture = seperator;
                picLine.Position = pos - new Vector2(394, 0);
                guiItems.Add(picLine);

                pos.Y = pos.Y + label.GetHeight(this) + 2;

                label = new TabMenuLabel(Color.Navy, "Most Effecient Pilot: ", 1, this);
                label.Scale = 1.2f;
                label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                guiItems.Add(label);

                pos.Y = pos.Y + 28;

                bragLabelMEP = new TabMenuLabel(Color.Green, mes + " required the least reviving.", 1, this);
                bragLabelMEP.Scale = 1.0f;
                bragLabelMEP.Position = pos - new Vector2(bragLabelMEP.GetWidth(this) / 2 * bragLabelMEP.Scale, 0);
                guiItems.Add(bragLabelMEP);

                pos.Y = pos.Y + 28;



            }


            // The base screen's content loads only after all cards and labels above exist.
            base.LoadContent();

            // The host records the outcome (Win on success, Lose on failure), marks the network
            // state as ended, and ends the game for everyone.
            if (networkSession != null && networkSession.IsHost)
            {
                if (isSuccess)
                    networkSession.SessionProperties[(int)SessionProperty.GameWinState] = (int)GameWinState.Win;
                else
                    networkSession.SessionProperties[(int)SessionProperty.GameWinState] = (int)GameWinState.Lose;
                networkSession.SessionProperties[(int)SessionProperty.CurrentNetworkState] = (int)CurrentNetworkState.EndGame;
                networkSession.EndGame();

            }

        }

        /// <summary>
        /// True for network games other than Practice. In that case one extra step after the last
        /// card shows the scores view, so displayIndex can reach messageOffsets1.Count. It reads
        /// LocalGameData.GameMode, not the gameMode field.
        /// </summary>
        public bool DisplayScoresAfter()
        {
            return networkSession != null && ScreenManager.LocalGameData.GameMode != GameMode.Practice;
        }

        /// <summary>
        /// Advances the card timer and sets ExitBlocked. In network games it also answers score
        /// requests, merges incoming scores and re-requests missing ones. It plays the Slam sound
        /// as a card lands, then passes control to the base screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            double elapsedGameTime = gameTime.ElapsedGameTime.TotalSeconds;

            // The timer only advances while the screen is fully active, so the transition-on time
            // does not use up the card animation.
            if (ScreenState == ScreenState.Active)
                timer += elapsedGameTime;

            // Example with Count 3: in single-player, exit is blocked at cards 0 and 1 and open at
            // card 2. In a network game it is also blocked at card 2 and opens at index 3, the
            // scores view. With Count 1, only the network rule can block.
            if ((displayIndex < messageOffsets1.Count - 1 && messageOffsets1.Count != 1) ||
                (DisplayScoresAfter() && displayIndex == messageOffsets1.Count-1))
                ExitBlocked = true;
            else
                ExitBlocked = false;


            if (networkSession != null)
            {
                scoreRequestTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

                // While the session still reports Playing, the host sets EndGame again and calls
                // EndGame on every frame.
                if (networkSession.IsHost && networkSession.SessionState == NetworkSessionState.Playing)
                {
                    networkSession.SessionProperties[(int)SessionProperty.CurrentNetworkState] = (int)CurrentNetworkState.EndGame;
                    networkSession.EndGame();
                }

                // Drains every waiting packet for the first local gamer. Each packet begins with a
                // PacketType byte. Any exception while reading a packet is caught and ignored, and
                // the loop moves on.
                while (networkSession.LocalGamers[0].IsDataAvailable)
                    {

                    try
                    {
                        NetworkGamer sender;
                        networkSession.LocalGamers[0].ReceiveData(packetReader, out sender);

                        PacketType packetType = (PacketType)packetReader.ReadByte();

                        if (packetType == PacketType.ScoreRequestPacket)
                        {

                            // A peer asked for our scores, so the current scores, tagged with our
                            // Id, are sent back reliably to that sender only.
                            ScreenManager.LocalGameData.MultiplayerScores.WriteCurrentScorePacket(packetWriter, networkSession.LocalGamers[0].Id);
                            networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, sender);
                        }

                        if (packetType == PacketType.CurrentScorePacket)
                        {
                            // The merged scores can change the winners, so the labels are
                            // refreshed. The sender is recorded so no further requests go to it.
                            ScreenManager.LocalGameData.MultiplayerScores.ReadCurrentScorePacket(packetReader);

                            UpdateBraggingRights();

                            gamerScoresRecieved.Add(sender.Id);
                        }
                        }
                    catch { }
                    }

                    allGamerScoresRecieved = true;

                    // Requests go out about once per second. For example, after the reset to 0,
                    // about 63 frames of 16 ms are needed before the counter passes 1000 again.
                    // Only remote gamers missing from gamerScoresRecieved are asked.
                    if (scoreRequestTime > 1000)
                    {
                        foreach (NetworkGamer remoteGamer in networkSession.RemoteGamers)
                        {
                            if (!gamerScoresRecieved.Contains(remoteGamer.Id))
                            {
                                // A request is just the type byte, with no payload.
                                packetWriter.Write((Byte)PacketType.ScoreRequestPacket);
                                networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, remoteGamer);

                                allGamerScoresRecieved = false;
                            }
                        }

                        scoreRequestTime = 0;
                    }
                }


            // Once per card, the sound plays when the timer passes 2/3 s, the moment the bounce
            // curves reach their lowest point. It does not play in the scores view, where
            // displayIndex equals Count.
            if (ScreenState == ScreenState.Active && soundPlayed == false)
            {
                if (timer > (double)2 / 3 && displayIndex < messageOffsets1.Count)
                {
                    ScreenManager.AudioManager.PlaySound("Slam");
                    soundPlayed = true;
                }
            }


                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }





        /// <summary>
        /// Recomputes the five winners from the merged scores and takes the gamertag of each one
        /// still in the session. It then rewrites the label text and recentres each label
        /// horizontally, keeping its Y. It is called only from Update's network branch, after
        /// LoadContent has created the labels.
        /// </summary>
        public void UpdateBraggingRights()
        {
            int i1 = ScreenManager.LocalGameData.MultiplayerScores.MostValuable();
            int i2 = ScreenManager.LocalGameData.MultiplayerScores.MostDeadly();
            int i3 = ScreenManager.LocalGameData.MultiplayerScores.MostHonorable();
            int i4 = ScreenManager.LocalGameData.MultiplayerScores.MostDamaging();
            int i5 = ScreenManager.LocalGameData.MultiplayerScores.LeastDeaths();


            // The lookups are not in query order. gamer3 comes from i4 (MostDamaging) and gamer5
            // from i3 (MostHonorable), which matches mas for damage and mhs for honour.
            NetworkGamer gamer1 = networkSession.FindGamerById((byte)i1);
            NetworkGamer gamer2 = networkSession.FindGamerById((byte)i2);
            NetworkGamer gamer3 = networkSession.FindGamerById((byte)i4);
            NetworkGamer gamer4 = networkSession.FindGamerById((byte)i5);
            NetworkGamer gamer5 = networkSession.FindGamerById((byte)i3);

            if (gamer1 != null)
            {
                mvs = gamer1.Gamertag;
            }
            if (gamer2 != null)
            {
                mds = gamer2.Gamertag;
            }
            if (gamer3 != null)
            {
                mas = gamer3.Gamertag;
            }
            if (gamer4 != null)
            {
                mes = gamer4.Gamertag;
            }
            if (gamer5 != null)
            {
                mhs = gamer5.Gamertag;
            }

            // Only X is recomputed, because the new text changes the width but the row stays where
            // LoadContent placed it.
            bragLabelMVP.LabelString = mvs;
            bragLabelMVP.Position = new Vector2(ScreenManager.centerOfScreen.X - bragLabelMVP.GetWidth(this) / 2 * bragLabelMVP.Scale, bragLabelMVP.Position.Y);

            bragLabelMDP.LabelString = mds + " had the most kills.";
            bragLabelMDP.Position = new Vector2(ScreenManager.centerOfScreen.X - bragLabelMDP.GetWidth(this) / 2 * bragLabelMDP.Scale, bragLabelMDP.Position.Y);

            bragLabelMAP.LabelString = mas + " caused the most damage amongst the enemy.";
            bragLabelMAP.Position = new Vector2(ScreenManager.centerOfScreen.X - bragLabelMAP.GetWidth(this) / 2 * bragLabelMAP.Scale, bragLabelMAP.Position.Y);

            bragLabelMEP.LabelString = mes + " required the least amount of reviving.";
            bragLabelMEP.Position = new Vector2(ScreenManager.centerOfScreen.X - bragLabelMEP.GetWidth(this) / 2 * bragLabelMEP.Scale, bragLabelMEP.Position.Y);

            // Deathmatch also rebuilds the kill list in the score data after each merge.
            if (gameMode == GameMode.Deathmatch)
            {
                killList.Clear();
                ScreenManager.LocalGameData.MultiplayerScores.UpdateKillList();
            }


        }

        /// <summary>
        /// Cancel leaves only at the final step. Select either walks through the cards or, on the
        /// last story card, restarts the campaign. The X button restarts the campaign in story
        /// mode.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);


            PlayerIndex playerIndex;

            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // The final step is Count - 1 when no scores view follows, and Count when one
                // does. For example, with 3 cards, cancel works at index 2 in single-player and at
                // index 3 in a network game.
                if (!DisplayScoresAfter() && displayIndex == messageOffsets1.Count-1 || 
                    DisplayScoresAfter() && displayIndex == messageOffsets1.Count)
                {
                    OnCancel(playerIndex);
                }
            }

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // In Story, select moves to the next card until the last one. On the last card it
                // reloads the slot with true and starts the level again. This matches the A prompt
                // drawn on the last story card.
                if (gameMode == GameMode.Story)
                {
                    if (displayIndex < messageOffsets1.Count - 1)
                    {
                        displayIndex++;
                    }
                    else 
                    {
                            // Restart sequence: reset the campaign data, restore Story mode and
                            // reload the current slot. Then the gameplay screen is queued behind a
                            // loading-finished screen whose Accepted event starts gameplay.
                            ScreenManager.ResetDataForCampaignFail();
                            ScreenManager.LocalGameData.GameMode = GameMode.Story;
                            ScreenManager.LoadCampaignSlot(ScreenManager.LocalGameData.CurrentSlot, true);

                            GameplayScreen gameplayScreen = new GameplayScreen(null, false);

                            LoadingFinishedScreen loadingFinishedScreen = new LoadingFinishedScreen("Press any button to continue", true);
                            loadingFinishedScreen.CampaignLevel = ScreenManager.LocalGameData.CurrentLevel;
                            loadingFinishedScreen.Accepted += gameplayScreen.BeginGamePlay;

                            LoadingScreen.Load(ScreenManager, true, playerIndex, false,
                                gameplayScreen,
                                loadingFinishedScreen);
                    }
                }
                
                // Outside the network final step, a card can only be skipped after 0.5 s of its
                // timer. Moving from the last card to the scores view needs no wait. An advance
                // restarts the timer and the sound for the new card and shows its text if it has
                // any.
                if (timer > .5 && displayIndex < messageOffsets1.Count-1 || DisplayScoresAfter() && displayIndex == messageOffsets1.Count-1)
                {
                    timer = 0;
                    displayIndex++;
                    soundPlayed = false;

                    if (displayIndex < bottomStrings.Count)
                    {
                        bottomString.LabelString = bottomStrings[displayIndex];
                        bottomString.LineWidth = 600;
                    }
                }
            }

            // In Story mode, X takes the same restart path as select on the last card but reloads
            // the slot with false. This matches the X prompt drawn on the last story card.
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                if (gameMode == GameMode.Story)
                {
                        ScreenManager.ResetDataForCampaignFail();
                        ScreenManager.LocalGameData.GameMode = GameMode.Story;
                        ScreenManager.LoadCampaignSlot(ScreenManager.LocalGameData.CurrentSlot, false);

                        GameplayScreen gameplayScreen = new GameplayScreen(null, false);

                        LoadingFinishedScreen loadingFinishedScreen = new LoadingFinishedScreen("Press any button to continue", true);
                        loadingFinishedScreen.CampaignLevel = ScreenManager.LocalGameData.CurrentLevel;
                        loadingFinishedScreen.Accepted += gameplayScreen.BeginGamePlay;

                        LoadingScreen.Load(ScreenManager, true, playerIndex, false,
                            gameplayScreen,
                            loadingFinishedScreen);
                }
            }
            
        }

        /// <summary>
        /// Leaves when the menu is deselected or there is at most one tab entry. Network players
        /// request a save and load the lobby with the same session, and the host and client
        /// branches do the same thing. Single-player adds the main menu directly. In every leaving
        /// case the screen then exits. Otherwise this cancel only deselects the menu.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (!IsMenuSelected || tabMenuEntries.Count <= 1)
            {
                if (networkSession != null)
                {
                    if (networkSession.IsHost)
                    {
                        ScreenManager.GameSaveRequested = true;
                        LoadingScreen.Load(ScreenManager, true, null, false,
                            new BackgroundScreen(),
                            new LobbyScreen(networkSession));
                    }
                    else
                    {
                        ScreenManager.GameSaveRequested = true;
                        LoadingScreen.Load(ScreenManager, true, null, false,
                            new BackgroundScreen(),
                            new LobbyScreen(networkSession));
                    }
                }
                else
                {
                    ScreenManager.AddScreen(new BackgroundScreen(), null);
                    ScreenManager.AddScreen(new MainMenuScreen(), null);
                }

                ExitScreen();
            }
            else
            {
                IsMenuSelected = false;
            }
        }

        /// <summary>
        /// White whose alpha rises linearly with the timer and reaches full opacity at 2 s. For
        /// example, a timer of 0.5 gives amount 0.25 and alpha about 64.
        /// </summary>
        public Color GetWhiteColorTransition()
        {
            return Color.Lerp(new Color((byte)255,(byte)255,(byte)255,(byte)0), new Color((byte)255, (byte)255, (byte)255, (byte)255), (float)timer / 2);
        }

        /// <summary>
        /// Draws the background in its own batch and then the base screen. After that it draws
        /// either the story status with offer or retry prompts, the current and previous cards, or
        /// the final network scores view.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            // The origin is the texture's centre, so the flipped background is centred on the
            // screen.
            spriteBatch.Draw(backgroundTexture, ScreenManager.centerOfScreen, null, Color.White, 0, new Vector2(backgroundTexture.Width / 2, backgroundTexture.Height / 2), 1f, SpriteEffects.FlipHorizontally ,0);

            spriteBatch.End();

            base.Draw(gameTime);


            spriteBatch.Begin();

            // Index into PlayerData.CashArray for the current level. It is checked to be
            // non-negative before use.
            int i = ScreenManager.LocalGameData.CurrentLevel - 1;

            if (ScreenManager.LocalGameData.GameMode == GameMode.Story)
            {
                // In Story mode only card 0 moves. Hint cards change the prompt below but are not
                // drawn as cards.
                messageOffsets1[0] = new Vector2(0, bounceCurve.Evaluate((float)timer));
                messageOffsets2[0] = new Vector2(0, bounceCurve2.Evaluate((float)timer));

                status2.Position = displayPosition + new Vector2(0, 72) + messageOffsets2[0];
                status1.Position = displayPosition + messageOffsets1[0];

                status2.DrawCentered(gameTime);
                status1.DrawCentered(gameTime);

                if (i >= 0)
                {
                    // Shown on the last story card when the level has a cash amount. The offer
                    // grows with each earlier injection. For example, with 2 injections and a
                    // CashArray entry of 10000, the offer is (2 + 1) × 10000 = 30000. Each line is
                    // centred by using half its measured size as the origin.
                    if (displayIndex == messageOffsets1.Count - 1 && PlayerData.CashArray[i] != 0)
                    {
                        string message = "The fleet has offered " + ((ScreenManager.LocalPlayerData.RecentCashInjections + 1) * PlayerData.CashArray[i]) + " units of green matter ";
                        string message2 = "to help you with your shortcomings.";

                        Vector2 adjust = ScreenManager.MediumFont.MeasureString(message) / 2;
                        Vector2 adjust2 = ScreenManager.MediumFont.MeasureString(message2) / 2;

                        if (timer > 0)
                        {
                            spriteBatch.DrawString(ScreenManager.MediumFont, message, ScreenManager.centerOfScreen,
                                Color.White, 0, adjust, 1, SpriteEffects.None, 1);

                            spriteBatch.DrawString(ScreenManager.MediumFont, message2, ScreenManager.centerOfScreen + new Vector2(0, 40),
                                Color.White, 0, adjust2, 1, SpriteEffects.None, 1);


                            // The prompt labels and button images are built again on every frame
                            // rather than stored.
                            TabMenuLabel statsLabel = new TabMenuLabel(Color.Black, "Accept Offer:", 0, this);
                            statsLabel.Position = new Vector2(258, 624);
                            statsLabel.Draw(gameTime);

                            TabMenuPicture statsPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
                            statsPicture.Texture = AbaddonContent.A;
                            statsPicture.Position = statsLabel.Position + new Vector2(statsLabel.GetWidth(this) + 5, -16);

                            statsPicture.Draw(gameTime);

                            statsLabel = new TabMenuLabel(Color.Black, "Decline Offer:", 0, this);
                            statsLabel.Position = new Vector2(530, 624);
                            statsLabel.Draw(gameTime);

                            statsPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
                            statsPicture.Texture = AbaddonContent.X;
                            statsPicture.Position = statsLabel.Position + new Vector2(statsLabel.GetWidth(this) + 5, -16);

                            statsPicture.Draw(gameTime);
                        }
                    }
                    else
                    {
                        // With a single card there is no offer or hint card, so the only prompt is
                        // Retry on A.
                        if (messageOffsets1.Count == 1)
                        {
                            TabMenuLabel statsLabel = new TabMenuLabel(Color.Black, "Retry:", 0, this);
                            statsLabel.Position = new Vector2(258, 624);
                            statsLabel.Draw(gameTime);

                            TabMenuPicture statsPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
                            statsPicture.Texture = AbaddonContent.A;
                            statsPicture.Position = statsLabel.Position + new Vector2(statsLabel.GetWidth(this) + 5, -16);

                            statsPicture.Draw(gameTime);
                        }

                        bottomString.DrawCentered(gameTime);
                    }

                }

                
            }
            else if (displayIndex < messageOffsets1.Count)
            {


                if (displayIndex < messageOffsets1.Count)
                {
                    // The current card falls in along the bounce curves.
                    messageOffsets1[displayIndex] = new Vector2(0, bounceCurve.Evaluate((float)timer));
                    messageOffsets2[displayIndex] = new Vector2(0, bounceCurve2.Evaluate((float)timer));
                }
                if (displayIndex > 0 && displayIndex <= messageOffsets1.Count)
                {
                    // The previous card slides right at 4024 px per second of timer and keeps its
                    // Y. For example, a timer of 0.25 gives x = 1006.
                    messageOffsets1[displayIndex - 1] = new Vector2((float)timer * 4024, messageOffsets1[displayIndex - 1].Y);
                    messageOffsets2[displayIndex - 1] = new Vector2((float)timer * 4024, messageOffsets2[displayIndex - 1].Y);
                }

                // The cards are walked in the order LoadContent added them: status, rank points,
                // promotion, orb. index steps only for cards that exist, so it matches their slots
                // in the offset lists.
                int index = 0;

                status2.Position = displayPosition + new Vector2(0, 72) + messageOffsets2[index];
                status1.Position = displayPosition + messageOffsets1[index];

                if (rankPoints1 != null)
                {
                    index++;

                    // Lower boxes rest 106 px below the anchor. The rank label and the badge or
                    // orb image share the box's position.
                    rankPoints2.Position = displayPosition + new Vector2(0, 106) + messageOffsets2[index];
                    rankPoints3.Position = displayPosition + new Vector2(0, 106) + messageOffsets2[index];
                    rankPoints1.Position = displayPosition + messageOffsets1[index];
                }

                if (promotion1 != null)
                {
                    index++;
                    promotion2.Position = displayPosition + new Vector2(0, 106) + messageOffsets2[index];
                    promotion3.Position = displayPosition + new Vector2(0, 106) + messageOffsets2[index];
                    promotion1.Position = displayPosition + messageOffsets1[index];
                }

                if (powerOrb2 != null)
                {
                    index++;

                    powerOrb2.Position = displayPosition + new Vector2(0, 106) + messageOffsets2[index];
                    powerOrb3.Position = displayPosition + new Vector2(0, 106) + messageOffsets2[index];
                    powerOrb1.Position = displayPosition + messageOffsets1[index];
                }

                // Nothing is drawn until the first active Update frame has moved the timer above
                // 0.
                if (timer > 0)
                {
                    status2.DrawCentered(gameTime);
                    status1.DrawCentered(gameTime);


                    if (rankPoints1 != null)
                    {
                        rankPoints2.DrawCentered(gameTime);
                        rankPoints3.DrawCenteredBig(gameTime);
                        rankPoints1.DrawCentered(gameTime);
                    }

                    if (promotion1 != null)
                    {
                        promotion2.DrawCentered(gameTime);
                        promotion3.DrawCentered(gameTime);
                        promotion1.DrawCentered(gameTime);
                    }

                    if (powerOrb1 != null)
                    {
                        powerOrb2.DrawCentered(gameTime);
                        powerOrb3.DrawCentered(gameTime);
                        powerOrb1.DrawCentered(gameTime);
                    }
                }

                // The score comparison appears in every mode except Story, Practice and
                // Deathmatch. Its bottom text appears only after the 2/3 s landing point.
                if (gameMode != GameMode.Story && gameMode != GameMode.Practice && gameMode != GameMode.Deathmatch)
                {
                    bestString1.DrawCentered(gameTime);
                    yourString1.DrawCentered(gameTime);
                    bestString2.DrawCentered(gameTime);
                    yourString2.DrawCentered(gameTime);

                    if (timer > (double)2 / 3)
                    {
                        bottomString.DrawCentered(gameTime);
                    }
                }
            }
            else
            {

                 

                // Placement rows follow the stored order of VersusScores. Gamers who have left are
                // skipped without using up a place. Each row puts the gamertag at the left of a
                // column sized from a 20-character sample plus 128 px. The score is right-aligned
                // by using its own width as the origin, and rows are spaced one font line apart.
                if (gameMode == GameMode.Deathmatch)
                {
                    int i1 = 0;

                    Vector2 pos3 = ScreenManager.centerOfScreen - new Vector2(0, 156);
                    SpriteFont font = ScreenManager.Font;

                    spriteBatch.DrawString(font, "PLACEMENT:", pos3 - new Vector2(0,100), GetWhiteColorTransition(), 0, font.MeasureString("PLACEMENT:") / 2, 1, SpriteEffects.None, 1);

                    foreach (VersusScore vScore in ScreenManager.LocalGameData.MultiplayerScores.VersusScores)
                    {

                        NetworkGamer gamer = networkSession.FindGamerById((byte)vScore.PlayerId);

                        if (gamer != null)
                        {
                            string gamertag = gamer.Gamertag;
                            string score = vScore.ScoreString;

                            string placed = "4th. ";
                            if (i1 == 0)
                                placed = "1st. ";
                            if (i1 == 1)
                                placed = "2nd. ";
                            if (i1 == 2)
                                placed = "3rd. ";
                            if (i1 == 3)
                                placed = "4th. ";   
                            if (i1 == 4)
                                placed = "5th. ";


                            gamertag = placed + gamertag;

                            float scoreWidth = font.MeasureString(score).X;
                            float width1 = font.MeasureString("16CHARACTERS12345678").X;
                            Vector2 pos = new Vector2(pos3.X - (width1 + 128) / 2, pos3.Y + i1 * font.LineSpacing);
                            Vector2 pos2 = new Vector2(pos.X + width1 + 128, pos3.Y + i1 * font.LineSpacing);
                            Vector2 adjust = new Vector2(scoreWidth, 0);
                            Vector2 adjust1 = new Vector2(0f, 0f);

                            spriteBatch.DrawString(font, gamertag, pos, GetWhiteColorTransition(), 0, adjust1, 1, SpriteEffects.None, 1);
                            spriteBatch.DrawString(font, score, pos2, GetWhiteColorTransition(),
                                0, adjust, 1, SpriteEffects.None, 1);

                            i1++;
                        }

                    }
                }
                else if(gameMode != GameMode.Practice)
                {
                    Vector2 pos = ScreenManager.centerOfScreen - new Vector2(0, 221);

                    // Outside Deathmatch and Practice, the bragging rights are drawn again every
                    // frame with the fade-in colour. The label fields are replaced with new labels
                    // each frame, and those are the objects that UpdateBraggingRights then edits.
                    TabMenuLabel label = new TabMenuLabel(GetWhiteColorTransition(), "BRAGGING RIGHTS:", 1, this);
                    label.Scale = 1.2f;
                    label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                    label.Color = GetWhiteColorTransition();
                    label.Draw(gameTime);

                    pos.Y = pos.Y + 50;

                    label = new TabMenuLabel(Color.Navy, "Most Valuable Pilot: ", 1, this);
                    label.Scale = 1.2f;
                    label.Color = GetWhiteColorTransition();
                    label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                    label.Draw(gameTime);

                    pos.Y = pos.Y + 28;

                    bragLabelMVP = new TabMenuLabel(GetWhiteColorTransition(), mvs, 1, this);
                    bragLabelMVP.Color = GetWhiteColorTransition();
                    bragLabelMVP.Scale = 1.0f;
                    bragLabelMVP.Position = pos - new Vector2(bragLabelMVP.GetWidth(this) / 2 * bragLabelMVP.Scale, 0);
                    bragLabelMVP.Draw(gameTime);

                    pos.Y = pos.Y + 50;

                    label = new TabMenuLabel(Color.Navy, "Most Dutiful Pilot: ", 1, this);
                    label.Scale = 1.2f;
                    label.Color = GetWhiteColorTransition();
                    label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                    label.Draw(gameTime);

                    pos.Y = pos.Y + 28;

                    bragLabelMHP = new TabMenuLabel(GetWhiteColorTransition(), mhs, 1, this);
                    bragLabelMHP.Color = GetWhiteColorTransition();
                    bragLabelMHP.Scale = 1.0f;
                    bragLabelMHP.Position = pos - new Vector2(bragLabelMHP.GetWidth(this) / 2 * bragLabelMHP.Scale, 0);
                    bragLabelMHP.Draw(gameTime);

                    pos.Y = pos.Y + 50;

                    label = new TabMenuLabel(Color.Navy, "Deadliest Pilot: ", 1, this);
                    label.Scale = 1.2f;
                    label.Color = GetWhiteColorTransition();
                    label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                    label.Draw(gameTime);

                    pos.Y = pos.Y + 28;

                    bragLabelMDP = new TabMenuLabel(GetWhiteColorTransition(), mds, 1, this);
                    bragLabelMDP.Color = GetWhiteColorTransition();
                    bragLabelMDP.Scale = 1.0f;
                    bragLabelMDP.Position = pos - new Vector2(bragLabelMDP.GetWidth(this) / 2 * bragLabelMDP.Scale, 0);
                    bragLabelMDP.Draw(gameTime);

                    pos.Y = pos.Y + 50;

                    label = new TabMenuLabel(Color.Navy, "Most Conservative Pilot: ", 1, this);
                    label.Scale = 1.2f;
                    label.Color = GetWhiteColorTransition();
                    label.Position = pos - new Vector2(label.GetWidth(this) / 2 * label.Scale, 0);
                    label.Draw(gameTime);

                    pos.Y = pos.Y + 28;

                    bragLabelMEP = new TabMenuLabel(Color.Green, mes, 1, this);
                    bragLabelMEP.Color = GetWhiteColorTransition();
                    bragLabelMEP.Scale = 1.0f;
                    bragLabelMEP.Position = pos - new Vector2(bragLabelMEP.GetWidth(this) / 2 * bragLabelMEP.Scale, 0);
                    bragLabelMEP.Draw(gameTime);

                    pos.Y = pos.Y + 50;


                }

            }

            spriteBatch.End();

            if (orbDisplayPicture != null)
            {
                ScreenManager.SpriteBatch.Begin();

                
                ScreenManager.SpriteBatch.End();
            }

        }
    }
}
