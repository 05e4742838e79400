/*
 * Shows a transfer screen that lists each offering team beside the player's current team and lets
 * the user pick an offer, then accept or refuse. The constructor stores the offers and current
 * terms and sets newLoad, so the first ProcessInput builds the buttons and sliders through
 * CreateMenu. ProcessInput finds the button under the mouse and turns a fresh click on ACCEPT or
 * REFUSE into Action. ProcessVisual draws the layout and also handles clicks on an offer row,
 * setting Selected and rebuilding the menu. It recomputes the row positions CreateMenu uses, so
 * the two must stay in step.
 */
using System;
using System.Collections.Generic;
using Resources;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Cricket.Utility;
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateOffer : GameState
    {
        private int start = -1;
        private float spd = 0.01f, size = 32;
        private bool dir = true;
        Camera2D temp = new Camera2D();
        Vector3D light = new Vector3D();
        List<Vector3D> lightList = new List<Vector3D>();
        private static IsoModel notifyModel;

        private string texture;
        public string Selected { get; set; }


        List<MenuOption> option = new List<MenuOption>();
        List<MenuSlider> list = new List<MenuSlider>();

        /// <summary>
        /// Terms of the current contract, read with the same indices as each offer array: element 1
        /// under BAT, element 0 under BOWL, element 3 as salary.
        /// </summary>
        private float[] existing;

        /// <summary>
        /// Offers keyed by the name shown in the TEAM column; each array is read the same way as
        /// existing.
        /// </summary>
        private Dictionary<string, float[]> offers;

        /// <summary>
        /// Index of the button under the mouse, or -1 for none; set in ProcessInput and passed to
        /// each option's Draw for highlighting.
        /// </summary>
        private int idx = -1;

        /// <summary>
        /// Stays -1 until a click: ACCEPT sets 1 and REFUSE sets 0.
        /// </summary>
        public int Action { get; set; }

        public GameStateOffer(Dictionary<string, float[]> offers, float[] existing)
        {
            Action = -1;
            Selected = null;
            // CreateMenu reads parent and the screen size, so the layout is built on the first
            // ProcessInput instead of here.
            newLoad = true;
            this.existing = existing;
            this.offers = offers;
        }
        /// <summary>
        /// Groups the digits in threes from the right, e.g. 1234567 becomes 1,234,567; a comma goes
        /// in before each new group of three digits, so 123 gets none.
        /// </summary>
        public string Split(int value)
        {
            string a = "" + value;

            string ret = "";
            int counter = 0;
            for (int i = a.Length - 1; i >= 0; i--)
            {
                if (counter > 0 && counter % 3 == 0) ret = "," + ret;
                ret = a[i] + ret;
                counter++;
            }

            return ret;
        }
        private void CreateMenu()
        {
            option = new List<MenuOption>();
            list = new List<MenuSlider>();

            int x = OpenGL.Width / 2 - 102;
            // ACCEPT gets true as its last argument only while no offer is selected, which is why
            // the menu is rebuilt whenever the selection changes.
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "ACCEPT", 0, Selected == null));
            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "REFUSE", 1, false));


            // w is the full row width: 200 for the team name, 75 for each of the two sliders, 100
            // for salary and three 5-pixel gaps make 465.
            int x1, y, w = 465;

            // Centres the block vertically: one 35-pixel row per offer plus the header (30+5), the
            // CURRENT label (30+5) and the current row (30); with two offers that is 170, so y
            // starts at Height/2 - 85.
            y = OpenGL.Height / 2 - (offers.Keys.Count * 35 + 30 + 5 + 30 + 5 + 30) / 2;

            x1 = OpenGL.Width / 2 - w / 2;
            // Labels use index 1000 and have hover disabled, so clicking them never matches the
            // ACCEPT or REFUSE cases in ProcessInput.
            MenuOption mo = new MenuOption(x1, y, x1 + 200, y + 30, "TEAM", 1000, false); mo.disableHover = true;
            option.Add(mo);
            x1 += 205;
            mo = new MenuOption(x1, y, x1 + 75, y + 30, "BAT", 1000, false); mo.disableHover = true;
            option.Add(mo);
            x1 += 80;
            mo = new MenuOption(x1, y, x1 + 75, y + 30, "BOWL", 1000, false); mo.disableHover = true;
            option.Add(mo);
            x1 += 80;
            mo = new MenuOption(x1, y, x1 + 100, y + 30, "SALARY", 1000, false); mo.disableHover = true;
            option.Add(mo);

            y += 35;
            foreach (string s in this.offers.Keys)
            {

                x1 = OpenGL.Width / 2 - w / 2;
                mo = new MenuOption(x1, y, x1 + 200, y + 30, s, 1000, false); mo.disableHover = true;
                option.Add(mo);

                x1 += 205;
                // The BAT slider reads element 1 and the BOWL slider element 0; the salary is
                // truncated to int before Split formats it.
                list.Add(new MenuSlider(x1, y, x1 + 75, y + 30, 0, 100, this.offers[s][1], 1, "", "", true, false));
                x1 += 80;
                list.Add(new MenuSlider(x1, y, x1 + 75, y + 30, 0, 100, this.offers[s][0], 1, "", "", true, false));
                x1 += 80;
                mo = new MenuOption(x1, y, x1 + 100, y + 30, "R" + Split((int)this.offers[s][3]), 1000, false); mo.disableHover = true;
                option.Add(mo);

                y += 35;
            }

            x1 = OpenGL.Width / 2 - w / 2;
            mo = new MenuOption(x1, y, x1 + 200, y + 30, "CURRENT", 1000, false); mo.disableHover = true;
            option.Add(mo);

            y += 35;
            x1 = OpenGL.Width / 2 - w / 2;
            mo = new MenuOption(x1, y, x1 + 200, y + 30, parent.FindPlayerTeam(), 1000, true); mo.disableHover = true;
            option.Add(mo);

            x1 += 205;
            list.Add(new MenuSlider(x1, y, x1 + 75, y + 30, 0, 100, existing[1], 1, "", "", true, false));
            x1 += 80;
            list.Add(new MenuSlider(x1, y, x1 + 75, y + 30, 0, 100, existing[0], 1, "", "", true, false));
            x1 += 80;
            mo = new MenuOption(x1, y, x1 + 100, y + 30, "R" + Split((int)existing[3]), 1000, true); mo.disableHover = true;
            option.Add(mo);
        }

        public override void ProcessInput(float ms)
        {
            if (newLoad)
            {
                newLoad = false;
                CreateMenu();
            }

            // Takes the first option under the mouse; the break keeps an earlier button ahead of
            // any later one that overlaps it.
            idx = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = option[i].Index;
                    break;
                }
            }

            // Requiring OldLeftButton to be up means a held button fires once, on the frame it
            // goes down.
            if (SDL.LeftButton && !SDL.OldLeftButton && idx != -1)
            {
                switch (idx)
                {
                    case 0:
                        {
                            this.Action = 1;
                            break;
                        }

                    case 1:
                        {
                            this.Action = 0;
                            break;
                        }
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - (833 / 2), OpenGL.Height / 2 - (644 / 2), 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour c2 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour c3 = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            int width = font.MeasureString("RECORDS")[0];

            GameStateMenu.DrawHeader("TRANSFER OFFER");

            OpenGL.DrawButton(10, 50, OpenGL.Width - 10, OpenGL.Height - 40, c2);

            // Must match the start y in CreateMenu so the clickable row areas line up with the
            // sliders and labels built there; the extra 35 skips the header row.
            int y = OpenGL.Height / 2 - ((offers.Keys.Count) * 35 + 30 + 5 + 30 + 5 + 30) / 2;
            int w = 465;

            y += 35;
            foreach (string s in offers.Keys)
            {
                if (SDL.MouseX >= OpenGL.Width / 2 - w / 2 && SDL.MouseX <= OpenGL.Width / 2 + w / 2 && SDL.MouseY >= y && SDL.MouseY <= y + 30)
                {
                    GameStateMenu.DrawButton(OpenGL.Width / 2 - w / 2 - 5, y - 5, OpenGL.Width / 2 + w / 2 + 5, y + 35);

                    // Clicking a row selects that offer and rebuilds the menu so ACCEPT is rebuilt
                    // with Selected set.
                    if (SDL.LeftButton && !SDL.OldLeftButton)
                    {
                        Selected = s;
                        CreateMenu();
                    }
                }
                else if (Selected == s)
                    GameStateMenu.DrawButton4(OpenGL.Width / 2 - w / 2 - 5, y - 5, OpenGL.Width / 2 + w / 2 + 5, y + 35);
                y += 35;
            }


            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(idx, ms);
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Sliders are drawn with -1, so none of them is drawn as hovered.
                list[i].Draw(-1, ms);
            }

            Gl.glColor3f(1, 1, 1);
            // The cursor is drawn last so it sits above the menu.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }
    }
}
