/*
 * Shows a dialog listing players who were newly unlocked for the active profile, and may post the
 * first such title to Twitter or Facebook. On its first input pass the state checks every lockable
 * player on the batting and bowling teams against the "unlocked" table of the "main" database. It
 * inserts a row for each one not yet recorded and collects its name. ProcessVisual draws those
 * names as a centred list. ProcessInput removes the state when the list is empty or the left mouse
 * button is pressed.
 */
using System;
using System.Collections.Generic;
using In = Utility.Input;
using Gfx = Utility.Graphics;
using Res = Resources;
using System.Drawing;
using Resources.Sprites;
using Utility.Graphics;
using Resources.Fonts;
using System.Resources;
using Tao.OpenGl;
using Resources;
using Utility.Input;
using GameEngine.Database;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    class GameStateUnlockedDialog : GameStateMenu
    {
        /// <summary>
        /// Player titles unlocked by this dialog, filled once in ProcessInput and read by
        /// ProcessVisual; an empty list means the dialog closes on the next input pass.
        /// </summary>
        private List<String> unlocked = new List<String>();
        /// <summary>
        /// Set false after the first row is drawn, so the social post happens once per dialog
        /// instance rather than once per frame.
        /// </summary>
        private bool first = true;
        /// <summary>
        /// True until the first ProcessInput call does the database work; the lookup and insert
        /// must run only once or titles would be re-added each frame.
        /// </summary>
        private bool Init;

        public GameStateUnlockedDialog()
        {
            Init = true;
        }

        /// <summary>
        /// Doubles each double quote so a value can sit inside a double-quoted SQL string literal,
        /// e.g. a"b becomes a""b; null passes through as null.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        public override void ProcessInput(float ms)
        {
            if (Init)
            {
                Init = false;
                // Both teams are handled by the same loop body below; only players whose
                // description is Lockable are considered.
                string team1 = TeamManager.Instance.BattingTeam;
                string team2 = TeamManager.Instance.BowlingTeam;
                
                for (int i = 0; i < TeamManager.Instance.TeamList[team1].Players.Count; i++)
                {
                    if (PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[team1].Players[i]].Lockable == true)
                    {
                        bool isUnlocked = false;
                        List<List<object>> results = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select * from unlocked where title = \"" + Escape(TeamManager.Instance.TeamList[team1].Players[i]) + "\" and type == 0 and profile=\"" + Escape(ProfileManager.Instance.ActiveProfile.Name) + "\"");
                        // Any returned row with at least one column counts as already unlocked for
                        // this profile with type 0.
                        if (results != null && results.Count > 0 && results[0].Count > 0) { isUnlocked = true; }
                        if (!isUnlocked)
                        {
                            // The new row stores the profile, type 0 and the player title, so the
                            // query above finds it next time and the player is listed only once.
                            GameEngine.Database.DatabaseManager.Instance.ExecuteCommand("main", "insert into unlocked values(null, \"" + Escape(ProfileManager.Instance.ActiveProfile.Name) + "\", 0, \"" + Escape(TeamManager.Instance.TeamList[team1].Players[i]) + "\")");
                            this.unlocked.Add(TeamManager.Instance.TeamList[team1].Players[i]);
                        }
                    }
                }

                for (int i = 0; i < TeamManager.Instance.TeamList[team2].Players.Count; i++)
                {
                    if (PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[team2].Players[i]].Lockable == true)
                    {
                        bool isUnlocked = false;
                        List<List<object>> results = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select * from unlocked where title = \"" + Escape(TeamManager.Instance.TeamList[team2].Players[i]) + "\" and type == 0 and profile=\"" + Escape(ProfileManager.Instance.ActiveProfile.Name) + "\"");
                        if (results != null && results.Count > 0 && results[0].Count > 0) { isUnlocked = true; }
                        if (!isUnlocked)
                        {
                            GameEngine.Database.DatabaseManager.Instance.ExecuteCommand("main", "insert into unlocked values(null, \"" + Escape(ProfileManager.Instance.ActiveProfile.Name) + "\", 0, \"" + Escape(TeamManager.Instance.TeamList[team2].Players[i]) + "\")");
                            this.unlocked.Add(TeamManager.Instance.TeamList[team2].Players[i]);
                        }
                    }
                }
            }

            // Checked every frame; with nothing newly unlocked the dialog is removed on its first
            // pass without ever being drawn.
            if ((global::Utility.Input.SDL.LeftButton || this.unlocked == null)
                || this.unlocked.Count == 0)
            {
                while (global::Utility.Input.SDL.LeftButton) { global::Utility.Input.SDL.Update(); };
                parent.RemoveState();
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // Nothing is drawn when no titles were unlocked, matching the immediate close in
            // ProcessInput.
            if (this.unlocked == null || this.unlocked.Count == 0)
            {
                return;
            }


            Gfx.OpenGL.DrawBox(0, 0, Gfx.OpenGL.Width, Gfx.OpenGL.Height,
                Colour.White, Colour.White,
                Colour.White, Colour.White);

            Gl.glColor3f(1f, 1f, 1f);
            Res.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D(
                "logo", "base", 0,
                Gfx.OpenGL.Width / 2 - 416,
                Gfx.OpenGL.Height / 2 - 322,
                833f, 644f);


            //Top
            Gfx.OpenGL.DrawBox(0, 0,
                (float)Gfx.OpenGL.Width, (float)Gfx.OpenGL.Height, Game.black);


            Res.Fonts.Font font = Res.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour onColour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour offColour = new Colour(0.0f, 0.69f, 0.73f, 0f);

            DrawHeader("FEATURES UNLOCKED!");

            int[] stringSize = font.MeasureString("P");
            // Box height is one text row plus 10 pixels of spacing per extra row, plus 20 pixels
            // of padding; e.g. 3 titles with 20-pixel text give 2*30+20+20 = 100.
            int totalheight = ((this.unlocked.Count - 1) * (stringSize[1] + 10)) + stringSize[1] + 20;
            int top = (Gfx.OpenGL.Height / 2) - (totalheight / 2);
            
            int totalwidth = 0;
            for (int i = 0; i < this.unlocked.Count; i++)
            {
                stringSize = font.MeasureString(this.unlocked[i]);
                if (stringSize[0] > totalwidth) { totalwidth = stringSize[0]; }
            }
            // The box is the widest title plus 50 pixels, leaving room for the ball marker column
            // on the left.
            totalwidth += 50;

            Gfx.OpenGL.DrawButton(Gfx.OpenGL.Width / 2 - (totalwidth / 2), Gfx.OpenGL.Height / 2 - (totalheight / 2),
                Gfx.OpenGL.Width / 2 + (totalwidth / 2), Gfx.OpenGL.Height / 2 + (totalheight / 2), onColour);

            Gl.glColor3f(1f, 1f, 1f);

            top += 10;

            int left = (Gfx.OpenGL.Width / 2 - (totalwidth / 2) + 10);
            int right = left + 20;
            int ballwidth = (int)Res.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Width;
            int ballheight = (int)Res.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Height;

            // stringSize now holds the measurement of the last title from the width loop, so its
            // height sets the row pitch below.
            top += stringSize[1];
            for (int i = 0; i < this.unlocked.Count; i++)
            {
                top += 2;
                // With text height h, row i's marker box runs from top+(i-1)*(h+10)+5 to
                // top+i*(h+10); the temporary +2 shifts only the marker, not the text.
                DrawButton3(left, top + (i - 1) * (stringSize[1] + 10) + 5, right, top + (i) * (stringSize[1] + 10));
                int x = ((left + right) / 2) - (ballwidth / 2);
                // Centres the ball sprite vertically in the same span used for the marker box.
                int y = (((top + (i - 1) * (stringSize[1] + 10) + 5) + (top + (i) * (stringSize[1] + 10))) / 2) - (ballheight / 2);

                Res.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "ball", 0, x, y);
                top -= 2;
                font.DrawString(right + 10, top + i * (stringSize[1] + 10), this.unlocked[i], 0);
                // Only the first drawn title (index 0) is posted, and only on the first frame.
                if (first) {
                    first = false;
                    if (OptionsManager.Instance.UseTwitter)
                    {
                        // Any failure from the social call is caught so drawing continues.
                        try { Social.PostTweet(" unlocked a secret: " + unlocked[i] + "!"); }
                        catch(Exception e){}
                    }
                    if (OptionsManager.Instance.UseFacebook)
                    {
                        try { Social.PostWall(" unlocked a secret: " + unlocked[i] + "!"); }
                        catch (Exception e) { }
                    }
                }
            }

            // The cursor is drawn last so it appears above the dialog.
            Res.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);
        }

        
    }
}
