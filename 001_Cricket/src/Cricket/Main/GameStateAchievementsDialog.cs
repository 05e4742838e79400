/*
 * Shows a centred dialog naming the achievements just gained, passed in as row positions in the
 * active profile's achievement query, and stores them. On the first ProcessInput or Render call,
 * Update re-reads the rows, works out a weighted score, and writes the current difficulty's level
 * mask to each listed row whose tier it raises. When the profile is logged in and registered, it
 * also sends the score and those rows to the Service client. The first ProcessVisual frame posts
 * each listed name to Twitter or Facebook when those options are on, and a left click pops the
 * dialog while it is on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Graphics;
using Resources.Sprites;
using Resources.Fonts;
using Utility.Input;
using Cricket.Main.GameObject;
using Tao.OpenGl;

namespace Cricket.Main
{
    /*
     * This is the Achievements dialog, that shows which achievements
     * the user has gotten for the game.
     */
    public class GameStateAchievementsDialog : Cricket.Main.GameStateMenu
    {
        #region Variables

        // Indices of the achievements that were just gained
        private List<int> update;

        /// <summary>
        /// Runs when the dialog is constructed, before Update writes any new levels. ProcessVisual
        /// reads names from it at the positions held in update.
        /// </summary>
        private List<List<Object>> achievements = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select * from achievements where profile=" + SqlText(ProfileManager.Instance.ActiveProfile.Name));

        /// <summary>
        /// Makes Update run its work once, whichever of ProcessInput or Render calls it first.
        /// </summary>
        private bool first = true;
        #endregion
        #region Constructor

        // Initialises the dialog with a list of achievements that the
        // user has unlocked
        public GameStateAchievementsDialog(List<int> u)
        {
            // ao stays set until the end of the first ProcessVisual frame, which is when the
            // social posts are made.
            this.ao = true;
            this.update = u;
        }
        #endregion
        #region Function

        // Quotes a text value for use in an SQL statement.
        private static string SqlText(string value)
        {
            // Doubles each single quote and wraps the result in quotes, with null treated as
            // empty; for example O'Neil becomes 'O''Neil'.
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }

        private void Update()
        {
            if (first)
            {
                first = false;
                // A fresh query is used for scoring, so it should return rows in the same order as
                // the field the positions in update refer to.
                List<List<Object>> achievements = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select * from achievements where profile=" + SqlText(ProfileManager.Instance.ActiveProfile.Name));
                List<int> toUpdate = new List<int>();
                float totalScore = 0;
                for (int i = 0; i < achievements.Count; i++)
                {
                    int id = int.Parse(achievements[i][0].ToString());
                    // update holds row positions, not the id in column 0.
                    if (update.Contains(i))
                    {
                        int points = int.Parse(achievements[i][5].ToString());
                        int oldLevel = int.Parse(achievements[i][4].ToString());
                        // Difficulty level L becomes mask 2^L, which reduces to tier 1 for levels
                        // 0–1, tier 2 for 2–3 and tier 3 for 4–5; for example, level 2 gives mask
                        // 4 and tier 2.
                        int newLevel = (int)Math.Pow(2, (int)OptionsManager.Instance.Level);
                        if ((oldLevel & 0x10) != 0 || (oldLevel & 0x20) != 0)
                            oldLevel = 3;
                        else if ((oldLevel & 0x4) != 0 || (oldLevel & 0x8) != 0)
                            oldLevel = 2;
                        else if ((oldLevel & 0x1) != 0 || (oldLevel & 0x2) != 0)
                            oldLevel = 1;

                        if ((newLevel & 0x10) != 0 || (newLevel & 0x20) != 0)
                            newLevel = 3;
                        else if ((newLevel & 0x4) != 0 || (newLevel & 0x8) != 0)
                            newLevel = 2;
                        else if ((newLevel & 0x1) != 0 || (newLevel & 0x2) != 0)
                            newLevel = 1;
                        // The score uses the higher of the new tier and the stored one.
                        // For example, 30 points at silver tier 2 adds 20.
                        totalScore += points * Math.Max(newLevel, oldLevel) / 3f;

                        // A row is written only when the new tier is above the stored one. A
                        // repeat at the same or a lower difficulty still scores at the stored
                        // tier.
                        if (newLevel > oldLevel)
                        {
                            toUpdate.Add(i);
                        }
                    }
                    else
                    {
                        int points = int.Parse(achievements[i][5].ToString());

                        int oldLevel = int.Parse(achievements[i][4].ToString());
                        // Rows not gained in this game add to the score only if their stored mask
                        // is positive, weighted by their stored tier.
                        if (oldLevel > 0)
                        {
                            if ((oldLevel & 0x10) != 0 || (oldLevel & 0x20) != 0)
                                oldLevel = 3;
                            else if ((oldLevel & 0x4) != 0 || (oldLevel & 0x8) != 0)
                                oldLevel = 2;
                            else if ((oldLevel & 0x1) != 0 || (oldLevel & 0x2) != 0)
                                oldLevel = 1;
                            totalScore += points * oldLevel / 3f;
                        }

                    }
                }

                // The service call needs a logged-in, registered profile and at least one raised
                // row. Otherwise the else branch writes the local levels only.
                if (ProfileManager.Instance.LoggedIn && GameInstance.IsRegistered && toUpdate.Count > 0)
                {
                    int[] arrayToUpdate = toUpdate.ToArray();
                    try
                    {
                        Cricket.Main.Game.UpdateBar(1, 1, "Updating leaderboards...");
                        // Pairs each row position with the new mask; for example, rows 2 and 5 at
                        // level 2 give "2:4,5:4".
                        string payload = arrayToUpdate[0].ToString() + ":" + (int)Math.Pow(2, (int)OptionsManager.Instance.Level);
                        for (int i = 1; i < arrayToUpdate.Length; i++)
                        {
                            payload += "," + arrayToUpdate[i] + ":" + ((int)Math.Pow(2, (int)OptionsManager.Instance.Level));
                        }
                        int newLevel = (int)Math.Pow(2, (int)OptionsManager.Instance.Level);
                        for (int i = 0; i < arrayToUpdate.Length; i++)
                        {
                            // Sets the stored level to the single new mask, replacing the previous
                            // value. Rows are matched by their id column and the profile name.
                            GameEngine.Database.DatabaseManager.Instance.ExecuteCommand("main", "update achievements set level = " + newLevel + " where id = " + achievements[arrayToUpdate[i]][0].ToString() + " and profile=" + SqlText(ProfileManager.Instance.ActiveProfile.Name));
                        }

                        // Runs only after every write succeeds. Any exception skips the rest of
                        // the block and prints its message.
                        Cricket.Service.Service client = new Cricket.Service.Service();
                        client.UpdateAchievements(ProfileManager.Instance.ActiveProfile.Name, (int)totalScore, payload);
                        client.Dispose();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else
                {
                    // The same local writes without the service call. The progress bar text is
                    // shown even when no row was raised.
                    int[] arrayToUpdate = toUpdate.ToArray();
                    try
                    {
                        Cricket.Main.Game.UpdateBar(1, 1, "Updating leaderboards...");
                        int newLevel = (int)Math.Pow(2, (int)OptionsManager.Instance.Level);
                        for (int i = 0; i < arrayToUpdate.Length; i++)
                        {
                            GameEngine.Database.DatabaseManager.Instance.ExecuteCommand("main", "update achievements set level = " + newLevel + " where id = " + achievements[arrayToUpdate[i]][0].ToString() + " and profile=" + SqlText(ProfileManager.Instance.ActiveProfile.Name));
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the dialog on a left click.
        /// </summary>
        /// <param name="ms">time</param>
        public override void ProcessInput(float ms)
        {
            // Only the first call does any work, so running it every frame is cheap.
            Update();

            if (SDL.LeftButton)
            {
                // Waits for the button to be released so that the same click does not reach the
                // state underneath.
                while (SDL.LeftButton)
                    SDL.Update();
                // Pops only when this dialog is on top, so a state pushed above it is not removed.
                if (this.parent.State.Peek().GetType() == typeof(GameStateAchievementsDialog))
                {
                    this.parent.RemoveState();
                }
            }
        }

        /// <summary>
        /// Reroute to ProcessVisual
        /// </summary>
        public void Render(float ms)
        {
            Update();

            this.ProcessVisual(ms, ms);
        }

        /// <summary>
        /// Render.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            // retrieve the fonts for menu options and box title
            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour colour2 = new Colour(0f, 0.69f, 0.73f, 0f);

            // box title
            DrawHeader("ACHIEVEMENTS GAINED!");
            int[] strLength = font.MeasureString("P");

            // The height is one pitch per entry plus 10; for example, 3 entries with a glyph
            // height of 20 give 2 * 30 + 20 + 20 = 100, and an empty list gives 10.
            int dialogSize = (update.Count - 1) * (strLength[1] + 10) + strLength[1] + 20;

            int iy = OpenGL.Height / 2 - dialogSize / 2;

            int maxStringLength = 0;
            for (int i = 0; i < update.Count; i++)
            {
                strLength = font.MeasureString((achievements[update[i]][2]).ToString());
                if (strLength[0] > maxStringLength)
                    maxStringLength = strLength[0];
            }
            // The box is the widest gained name plus 50 pixels, centred on the screen.
            maxStringLength += 50;

            // dialog box
            OpenGL.DrawButton(OpenGL.Width / 2 - maxStringLength / 2, OpenGL.Height / 2 - dialogSize / 2, OpenGL.Width / 2 + maxStringLength / 2, OpenGL.Height / 2 + dialogSize / 2, colour);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            iy += 10;

            // The ball box is 20 pixels wide from the left padding, and each name starts 10 pixels
            // to its right.
            int x1 = OpenGL.Width / 2 - maxStringLength / 2 + 10;
            int x2 = x1 + 20;

            // Draw the ball image.
            int imgWidth = (int)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Width;
            int imgHeight = (int)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Height;

            // strLength now holds the size of the last name measured, so both this offset and the
            // row pitch use that height.
            iy += strLength[1];

            for (int i = 0; i < update.Count; i++)
            {
                iy += 2;
                DrawButton3(x1, iy + (i - 1) * (strLength[1] + 10) + 5, x2,
                                iy + (i) * (strLength[1] + 10));
                int imgX = (x1 + x2) / 2 - imgWidth / 2;
                int imgY = ((iy + (i - 1) * (strLength[1] + 10) + 5) + (iy + (i) * (strLength[1] + 10))) / 2 - imgHeight / 2;
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "ball", 0, imgX, imgY);
                iy -= 2;
                font.DrawString(x2 + 10, iy + i * (strLength[1] + 10), (achievements[update[i]][2]).ToString());

                // Posts go out only while ao is set, which is during the first frame. Each network
                // has its own try so that a failed post does not stop the drawing or the other
                // post.
                if (ao) {
                    try
                    {
                        if (OptionsManager.Instance.UseTwitter)
                        {
                            Social.PostTweet(" earned an achievement: " + (achievements[update[i]][2]).ToString() + "!");
                        }
                    }
                    catch (Exception e) { }
                    try
                    {
                        if (OptionsManager.Instance.UseFacebook)
                        {
                            Social.PostWall(" earned an achievement: " + (achievements[update[i]][2]).ToString() + "!");
                        }
                    }
                    catch (Exception e) { }
                }
            }
            // Cleared after the loop so that every gained achievement is posted on that first
            // frame.
            this.ao = false;
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }
        #endregion
    }
}
