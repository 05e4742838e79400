/*
 * Lets the team that won the toss choose to bat or field, then moves on to GameStateVersus.
 * CreateMenu lays out the BAT and FIELD options. ProcessInput records the hovered option in idx.
 * On a left click it rewrites TeamManager's batting team, bowling team and choice, animates out
 * and replaces this state. ProcessVisual draws the backdrop, header, options and cursor from that
 * same idx, and plays the entrance animation once after animate is set.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Utility.Graphics;
using Utility.Input;

using Resources.Sprites;
using Resources.Fonts;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateChooseBatOrField : GameStateMenu
    {
        /// <summary>
        /// While false, hover and click drive the menu; when true, any key or mouse button instead
        /// adds GameStateVersus.
        /// </summary>
        private bool done = false;

        private List<MenuOption> option = new List<MenuOption>();

        private bool animate = true;

        public GameStateChooseBatOrField()
        {
            this.CreateMenu();
        }

        private void CreateMenu()
        {
            this.option = new List<MenuOption>();

            // For a 600-pixel-high screen this is 20 + 290 - 32 = 278, so BAT spans 278–308 and
            // FIELD, 35 lower, spans 313–343, both 200 wide around the horizontal centre.
            int posy = 20 + (OpenGL.Height - 20) / 2 - 32;

            this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "BAT", (int)MenuOption.Option.Bat));

            posy += 35;

            this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "FIELD", (int)MenuOption.Option.Field));
        }

        public override void ProcessInput(float ms)
        {
            // If the first option's left edge is negative and no entrance is pending, the layout
            // is rebuilt and the entrance animation re-armed.
            if (this.option[0].x1 < 0 && !this.animate)
            {
                this.CreateMenu();

                this.animate = true;
            }

            if (!this.done)
            {
                // This is reset every pass, and the loop has no break, so if options overlap the
                // last one under the mouse wins.
                this.idx = -1;

                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        this.idx = option[i].Index;
                    }
                }

                if (SDL.LeftButton && this.idx != -1)
                {
                    // Spins until the button is released, so the click is finished before teams
                    // are assigned and the state changes.
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    switch (this.idx)
                    {
                        case (int)MenuOption.Option.Bat:
                            {
                                string wontoss = TeamManager.Instance.WonToss;

                                string bat = TeamManager.Instance.BattingTeam;

                                // bat starts as the batting team and is swapped for the bowling
                                // team when that matches the toss winner. Example: with A batting,
                                // B bowling and A winning the toss, bat = B, so A bats and B
                                // bowls; had B won, bat stays A and B bats.
                                if (bat.CompareTo(wontoss) == 0)
                                {
                                    bat = TeamManager.Instance.BowlingTeam;
                                }

                                TeamManager.Instance.BattingTeam = wontoss;
                                TeamManager.Instance.BowlingTeam = bat;

                                TeamManager.Instance.Choices = TeamManager.Choice.Bat; 
                            } break;
                        case (int)MenuOption.Option.Field:
                            {
                                string wontoss = TeamManager.Instance.WonToss;

                                string bat = TeamManager.Instance.BattingTeam;

                                if (bat.CompareTo(wontoss) == 0)
                                {
                                    bat = TeamManager.Instance.BowlingTeam;
                                }

                                // This uses the same lookup as the Bat case with roles reversed:
                                // the toss winner bowls.
                                TeamManager.Instance.BattingTeam = bat;
                                TeamManager.Instance.BowlingTeam = wontoss;

                                TeamManager.Instance.Choices = TeamManager.Choice.Bowl; 
                            } break;
                    }

                    // The exit animation is played through ProcessVisual before this state is
                    // popped and the versus screen pushed.
                    GameStateMenu.AnimateOut(option, ProcessVisual);
                    parent.RemoveState();
                    parent.AddState(new GameStateVersus());
                }
            }
            else
            {
                if (SDL.KeyPressed || SDL.RightButton || SDL.LeftButton)
                {
                    while (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
                    {
                        SDL.Update();
                    }

                    parent.AddState(new GameStateVersus());
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 644 / 2, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour bleft = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            Colour bright = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            //--CONTENT--

            string header = "BAT OR FIELD";

            font.MeasureString(header);

            DrawHeader("TOSS WON");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(this.idx, ms);
            }

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The flag is cleared before AnimateIn, which is handed ProcessVisual, so a call back
            // into this method does not restart the animation.
            if (this.animate)
            {
                this.animate = false;

                GameStateMenu.AnimateIn(this.option, ProcessVisual);
            }
        }
    }
}
