/*
 * Shows and edits the bowling tactics for one named player during the current innings. The first
 * ProcessInput call builds a list of clickable options and a list of display sliders from
 * parent.InningStatistics[parent.InningNumber]. Each click on an option changes one field of that
 * record within a clamped range, then rebuilds both lists so that labels and slider values show
 * the new setting. ProcessVisual draws the dimmed logo background, the header, both lists and the
 * cursor, and it fades in on the first frame it draws. Pressing key 8 or clicking RETURN removes
 * this state from the parent's state stack.
 */
using System;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public class GameStateManageBowler : GameStateMenu
    {
        /// <summary>
        /// Player name given to the constructor. It is written to ManagePlayer and used as the key
        /// into PlayerDescriptionManager.Instance.List for the stamina slider.
        /// </summary>
        private string p;

        /// <summary>
        /// Sliders are only drawn. ProcessInput hit-tests the option list alone, so the sliders
        /// never react to the mouse.
        /// </summary>
        System.Collections.Generic.List<MenuSlider> list=new System.Collections.Generic.List<MenuSlider>();

        protected System.Collections.Generic.List<MenuOption> option=new System.Collections.Generic.List<MenuOption>();

        /// <summary>
        /// True while the fade-in is still pending. ProcessVisual clears it on the first frame it
        /// draws.
        /// </summary>
        public bool faded = true;
        /// <summary>
        /// Makes the first ProcessInput call build the menu, because CreateMenu reads parent state
        /// that the constructor does not touch.
        /// </summary>
        private bool focusOnly;
        /// <summary>
        /// Index of the option under the mouse for this frame, or -1 when the mouse is over none.
        /// ProcessVisual passes it to each option's Draw.
        /// </summary>
        private int over = -1;

        public GameStateManageBowler(string player)
        {
            p = player;
            focusOnly = true;
        }

        /// <summary>
        /// Replaces both lists with new ones each time it runs, so repeated calls after each change
        /// never pile up duplicate controls. It also marks the innings record as managing player p
        /// rather than a generic manage.
        /// </summary>
        public void CreateMenu()
        {
            parent.InningStatistics[parent.InningNumber].GenericManage = false;
            parent.InningStatistics[parent.InningNumber].ManagePlayer=p;

            option = new System.Collections.Generic.List<MenuOption>();
            list = new System.Collections.Generic.List<MenuSlider>();

            int count=6;
            // Centres a block of count rows, 35 pixels apart, plus 90 extra pixels below the top
            // 20 pixels. For example, with a height of 768: 20 + 748/2 - 300/2 = 244.
            int start = 20 + ((OpenGL.Height - 20) / 2 - (count * 35 + 30+60) / 2);

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "RETURN", 0, false));
            start += 50;
            // Arrows 6 and 7 step BowlingAggression down or up by 10. They sit on the same row as
            // the variation slider or label.
            option.Add(new MenuOptionImage(OpenGL.Width/2-130, start, OpenGL.Width/2-105, start + 30, 6, false, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width/2+105, start, OpenGL.Width/2+130, start + 30, 7, false, "gui", "gui", "next"));
            // A positive aggression shows a 0–200 slider. Zero shows the label "VARIATION: AUTO"
            // instead, with index 100, which has no switch case, so clicking it only waits for the
            // button to be released.
            if (parent.InningStatistics [parent.InningNumber].BowlingAggression > 0) {
                list.Add (new MenuSlider (OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, 0, 200, parent.InningStatistics [parent.InningNumber].BowlingAggression, 0.5f, "%", "VARIATION", true, false));
            } else {
                option.Add (new MenuOption (OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "VARIATION: AUTO", 100, true));
            }
            start += 35;
            option.Add (new MenuOptionImage (OpenGL.Width / 2 - 130, start, OpenGL.Width / 2 - 105, start + 30, 14, false, "gui", "gui", "prev"));
            option.Add (new MenuOptionImage (OpenGL.Width / 2 + 105, start, OpenGL.Width / 2 + 130, start + 30, 15, false, "gui", "gui", "next"));
            // A BowlingLine of -1 shows AUTO. Values 0 to 2 are cast to Ball.LineState and show
            // its upper-cased name. Arrows 14 and 15 step the value within that range.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "LINE: " + (parent.InningStatistics [parent.InningNumber].BowlingLine > -1 ? ((Ball.LineState)parent.InningStatistics [parent.InningNumber].BowlingLine).ToString ().ToUpper () : "AUTO"), 100, true));
            start += 35;
            option.Add(new MenuOptionImage(OpenGL.Width/2-130, start, OpenGL.Width/2-105, start + 30, 16, false, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width/2+105, start, OpenGL.Width/2+130, start + 30, 17, false, "gui", "gui", "next"));
            // Same scheme as the line row, using Ball.LengthState, arrows 16 and 17, and label
            // index 101.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "LENGTH: " + (parent.InningStatistics [parent.InningNumber].BowlingLength > -1 ? ((Ball.LengthState)parent.InningStatistics [parent.InningNumber].BowlingLength).ToString ().ToUpper () : "AUTO"), 101, true));
            start += 35;
            list.Add(new MenuSlider(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start+30, 0, 10, PlayerDescriptionManager.Instance.List[p].Stamina, 10, "%", "STAMINA", true, false));
            start += 35;
            //Concentration
            //(10-Value)/5                                           *  (Max-Skill)/10
            int conc = 100 - (int)(Math.Min(10, Math.Max(0, ((10f - parent.Bowler.Stamina) / 5 * (100f - PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill) / 10f)
            //   + Min((Runs*(Balls/Overs))/4,2)
            + Math.Min(((float)parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Runs / (parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count + 1)) / 4f, 2)
            //   -Wickets*2
            - parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Wickets * 2)
            //   +Min(Water,1)*2.5f
            + Math.Min(Field.Instance.AverageWater, 1f) * 2.5f) * 10);
            // Concentration is read from the active bowler (parent.Bowler and
            // ActiveBowlerDescription), not from p. The code computes Max(0, stamina term +
            // Min(Runs/(Over.Count+1)/4, 2) - 2*Wickets), adds Min(AverageWater,1)*2.5, caps the
            // sum at 10, and subtracts ten times the result from 100. Example: stamina 5 and skill
            // 80 give 2. Runs 24 over 2 overs give 24/3/4 = 2. One wicket gives -2. So the inner
            // part is 2. Water 0.4 adds 1, giving 3, and concentration is 100 - 30 = 70. The cap
            // at 10 keeps the result at or above 0.
            list.Add(new MenuSlider(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start+30, 0, 100, conc, 1, "%", "CONCENTRATION", true, false));
        }

        public override void ProcessInput(float ms)
        {
            if (focusOnly)
            {
                CreateMenu();
                focusOnly = false;
            }

            over = -1;
            // The first option whose box holds the mouse wins. The arrow boxes (±105..130) do not
            // overlap the label boxes (±100).
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    over = option[i].Index;
                    break;
                }
            }

            // Key 8 closes the screen the same way the RETURN option does.
            if (SDL.Key(8))
            {
                ModalRenderFadeOut(120);
                parent.RemoveState();
                // Rebuilds the in-game menu left on top of the stack so that it shows any setting
                // changed here.
                if (parent.State.Peek().GetType() == typeof(GameStateInGameMenu))
                {
                    (parent.State.Peek() as GameStateInGameMenu).CreateMenu();
                }
                return;
            }

            if (SDL.LeftButton && over != -1)
            {
                // Waits here until the button is released, so that one click is applied once
                // instead of on every frame the button stays down. SDL.Update refreshes the button
                // state on each pass.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }
                switch (over)
                {
                    // RETURN removes this state without the in-game menu rebuild that the key 8
                    // path does.
                    case 0:
                        ModalRenderFadeOut(120);
                        parent.RemoveState();
                        break;
                    case 1:
                    parent.InningStatistics[parent.InningNumber].AutoBattingLineup = !parent.InningStatistics[parent.InningNumber].AutoBattingLineup;
                        CreateMenu();
                        break;
                    case 10:
                    parent.InningStatistics[parent.InningNumber].AutoFielding = !parent.InningStatistics[parent.InningNumber].AutoFielding;
                    CreateMenu();
                    break;
                    case 11:
                    parent.InningStatistics[parent.InningNumber].RunningAggression -= 10;
                    if (parent.InningStatistics[parent.InningNumber].RunningAggression < 0)
                        {
                        parent.InningStatistics[parent.InningNumber].RunningAggression = 0;
                        }
                        CreateMenu();
                        break;
                    case 12:
                    parent.InningStatistics[parent.InningNumber].RunningAggression += 10;
                    if (parent.InningStatistics[parent.InningNumber].RunningAggression > 200)
                        {
                        parent.InningStatistics[parent.InningNumber].RunningAggression = 200;
                        }
                        CreateMenu();
                        break;
                    case 13:
                    parent.InningStatistics[parent.InningNumber].KeepStrike = !parent.InningStatistics[parent.InningNumber].KeepStrike;
                    CreateMenu();
                    break;
                    case 14:
                    // The bowling line moves one step per click and is clamped to -1..2, where -1
                    // means AUTO. At -1, prev leaves it at -1 and next gives 0.
                    parent.InningStatistics[parent.InningNumber].BowlingLine -= 1;
                    if (parent.InningStatistics[parent.InningNumber].BowlingLine < -1)
                        {
                        parent.InningStatistics[parent.InningNumber].BowlingLine = -1;
                        }
                        CreateMenu();
                        break;
                    case 15:
                    parent.InningStatistics[parent.InningNumber].BowlingLine += 1;
                    if (parent.InningStatistics[parent.InningNumber].BowlingLine > 2)
                        {
                        parent.InningStatistics[parent.InningNumber].BowlingLine = 2;
                        }
                        CreateMenu();
                        break;
                    case 16:
                    // The length uses the same -1..2 clamp, with -1 meaning AUTO.
                    parent.InningStatistics[parent.InningNumber].BowlingLength -= 1;
                    if (parent.InningStatistics[parent.InningNumber].BowlingLength < -1)
                        {
                        parent.InningStatistics[parent.InningNumber].BowlingLength = -1;
                        }
                        CreateMenu();
                        break;
                    case 17:
                    parent.InningStatistics[parent.InningNumber].BowlingLength += 1;
                    if (parent.InningStatistics[parent.InningNumber].BowlingLength > 2)
                        {
                        parent.InningStatistics[parent.InningNumber].BowlingLength = 2;
                        }
                        CreateMenu();
                        break;
                    case 2:
                    parent.InningStatistics[parent.InningNumber].AutoBowlingLineup = !parent.InningStatistics[parent.InningNumber].AutoBowlingLineup;
                        CreateMenu();
                        break;
                    case 3:
                    parent.InningStatistics[parent.InningNumber].AutoDecisions = !parent.InningStatistics[parent.InningNumber].AutoDecisions;
                        CreateMenu();
                        break;
                    case 4:
                    parent.InningStatistics[parent.InningNumber].BattingAggression -= 10;
                    if (parent.InningStatistics[parent.InningNumber].BattingAggression < 0)
                        {
                        parent.InningStatistics[parent.InningNumber].BattingAggression = 0;
                        }
                        CreateMenu();
                        break;
                    case 5:
                    parent.InningStatistics[parent.InningNumber].BattingAggression += 10;
                    if (parent.InningStatistics[parent.InningNumber].BattingAggression > 200)
                        {
                        parent.InningStatistics[parent.InningNumber].BattingAggression = 200;
                        }
                        CreateMenu();
                        break;
                    case 6:
                    // Aggression moves in steps of 10 within 0..200. Lowering it to 0 makes
                    // CreateMenu show the AUTO label in place of the slider. Raising it from 0
                    // gives 10 and brings the slider back.
                    parent.InningStatistics[parent.InningNumber].BowlingAggression -= 10;
                    if (parent.InningStatistics[parent.InningNumber].BowlingAggression < 0)
                        {
                        parent.InningStatistics[parent.InningNumber].BowlingAggression = 0;
                        }
                        CreateMenu();
                        break;
                    case 7:
                    // From 200 a further click stays at 200. The rebuilt slider then shows the
                    // clamped value.
                    parent.InningStatistics[parent.InningNumber].BowlingAggression += 10;
                    if (parent.InningStatistics[parent.InningNumber].BowlingAggression > 200)
                        {
                        parent.InningStatistics[parent.InningNumber].BowlingAggression = 200;
                        }
                        CreateMenu();
                        break;
                    case 8:
                    parent.InningStatistics[parent.InningNumber].FieldAggression -= 10;
                    if (parent.InningStatistics[parent.InningNumber].FieldAggression < 0)
                        {
                        parent.InningStatistics[parent.InningNumber].FieldAggression = 0;
                        }
                        CreateMenu();
                        break;
                    case 9:
                    parent.InningStatistics[parent.InningNumber].FieldAggression += 10;
                    if (parent.InningStatistics[parent.InningNumber].FieldAggression > 200)
                        {
                        parent.InningStatistics[parent.InningNumber].FieldAggression = 200;
                        }
                        CreateMenu();
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one frame of the menu. While another state sits on top of the stack, it only
        /// advances the loader and returns.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateManageBowler))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }
            // Paints a white background, draws the logo centred at 833×644, then covers the whole
            // screen with Game.black so that the menu text stands out.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo","base",0,OpenGL.Width/2-416,OpenGL.Height/2-322,833,644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour top = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour bottom = new Colour(0, 0.69f, 0.73f, 0);
            float width = font.MeasureString(p)[0];

            // The header is drawn before the controls and the cursor, so they appear above it.
            GameStateMenu.DrawHeader("BOWLING TACTICS");

            for (int i = 0; i < option.Count; i++)
            {
                // Passing over lets the option under the mouse draw itself highlighted.
                option[i].Draw(over, ms);
            }
            for (int i = 0; i < list.Count; i++)
            {
                // Sliders get -1 as the hover index, so none of them is ever drawn highlighted.
                list[i].Draw(-1, ms);
            }
            // The cursor sprite is drawn last so that it stays above every control.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // Runs the fade-in only once, after the first full frame has been drawn.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }
    }
}
