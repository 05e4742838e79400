/*
 * Base class for game screens: it holds a parent GameInstance, the screen's kind and a fade level.
 * Update runs ProcessInput and then ProcessVisual, which subclasses override; Finish runs only the
 * input step. For fades, DoFadeIn or DoFadeOut sets a start value and a direction, Fade moves the
 * level each tick and sets fadeDone once it clamps, and RenderFade darkens the drawn frame by that
 * level. The modal fade methods block the thread, redrawing until the fade ends. SwitchState asks
 * the parent to replace or stack states unless the static Modal flag is set, and the static
 * helpers draw outlined text.
 */
using System;
using System.Drawing;
using System.Threading;
using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;

using Tao.OpenGl;

namespace Cricket.Main
{
    public class GameState
    {
        public enum GameStateEnum 
        { 
            Bat_ChooseBatsman, Bowl_ChooseBowler, Bowl_ChooseDelivery, Bowl_Runup, 
            Bowl_Deliver, Fielding, Boundary, Wicket, OverBowled 
        };

        protected GameInstance parent;
        protected GameState.GameStateEnum s;
        /// <summary>
        /// Visible fraction of the scene: 0 is fully black and 1 is fully shown, through
        /// RenderFade's blend.
        /// </summary>
        protected float fade;
        /// <summary>
        /// Either -1 (fading out), +1 (fading in) or 0 (no change, because Fade multiplies by it).
        /// </summary>
        protected float fadeDirection;
        protected bool fadeDone;
        protected bool b;
        protected bool _done;
        protected bool _newstate;
        protected bool ao;
        protected bool firstRun;
        protected bool newLoad;

        /// <summary>The state's kind, as State reports it to GameInstance.</summary>
        protected GameState.GameStateEnum an
        {
            get { return s; }
            set { s = value; }
        }

        /// <summary>Option indices shared by menu screens.</summary>
        public enum MenuOptionID
        {
            GENERIC_RETURN,
            CUMULATIVE_TEAM_TYPE, CUMULATIVE_VIEW_BAT, CUMULATIVE_VIEW_BOWL, CUMULATIVE_VIEW_FORMAT,
            CUMULATIVE_CLEAR, CUMULATIVE_EXPORT, CUMULATIVE_FORMAT_LEFT, CUMULATIVE_FORMAT_RIGHT,
            CUMULATIVE_TEAM_LEFT, CUMULATIVE_TEAM_RIGHT, CUMULATIVE_TEAM_UP, CUMULATIVE_TEAM_DOWN,
            CUMULATIVE_SEARCH
        };

        public static Colour bc1 = new Colour(1f, 1f, 1f, 0.5f);
        public static Colour bc2 = new Colour(0.95f, 0.95f, 0.95f, 0.5f);
        public static Colour bc3 = new Colour(0.85f, 0.85f, 0.85f, 0.5f);
        public static Colour bc4 = new Colour(0.9f, 0.9f, 0.9f, 0.5f);
        /// <summary>
        /// While true, the next SwitchState call only clears this flag and switches nothing.
        /// </summary>
        public static bool Modal = false;

        public GameState()
        {
        }

        public void BlankScreen()
        {
            global::Utility.Graphics.OpenGL.Clear();
        }

        /// <summary>
        /// With a parent, one frame is drawn at full visibility; with no parent the screen is
        /// cleared and fade is fixed at 1 with direction 0, so Fade leaves it there.
        /// </summary>
        public void DoFadeOut()
        {
            fadeDirection = -1;
            fadeDone = false;
            fade = 1;
            if (parent != null)
                ProcessVisual(0, 0);
            else
            {
                BlankScreen();
                fadeDirection = 0;
                fade = 1;
            }
        }

        public void DoFadeIn()
        {
            fadeDirection = 1;
            fadeDone = false;
            fade = 0;
            if (parent != null)
                ProcessVisual(0, 0);
            else
            {
                BlankScreen();
                fadeDirection = 0;
                fade = 1;
            }
        }

        /// <summary>
        /// Example: Fade(120, 1) while fading in adds 0.12 per call, so a start of 0 passes 1 on
        /// the ninth call (1.08) and is clamped to 1 with fadeDone set. It clamps only on crossing
        /// in the current direction.
        /// </summary>
        public void Fade(float ms, float time)
        {
            fade += ((ms / 1000) * time) * fadeDirection;
            if (fade < 0 && fadeDirection < 0)
            {
                fade = 0;
                fadeDone = true;
            }
            else if (fade > 1 && fadeDirection > 0)
            {
                fade = 1;
                fadeDone = true;
            }
        }

        /// <summary>
        /// Blend factors of (1 - alpha) for the black quad and alpha for the frame leave each pixel
        /// at frame times fade, so fade 0.5 halves brightness.
        /// </summary>
        public void RenderFade()
        {
            Gl.glColor4f(0, 0, 0, fade);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ONE_MINUS_SRC_ALPHA, Gl.GL_SRC_ALPHA);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glVertex2i(0, 0);
            Gl.glVertex2i(OpenGL.Width, 0);
            Gl.glVertex2i(OpenGL.Width, OpenGL.Height);
            Gl.glVertex2i(0, OpenGL.Height);
            Gl.glEnd();
            Gl.glDisable(Gl.GL_BLEND);
        }

        public void ModalRenderFadeIn(float spd = 120f)
        {
            DoFadeIn();
            ProcessVisual(1, 1);
            // DoFadeIn may have set direction 0 with no parent; that fade counts as already done,
            // so the loop is skipped.
            fadeDone = fadeDirection == 0;
            // A set GameInstance.Ignore ends the loop early, leaving fadeDone false and fade
            // partway.
            while (!fadeDone && !GameInstance.Ignore)
            {
                ProcessVisual(1, 1);
                RenderFade();
                SDL.Update();
                OpenGL.Update();
                Fade(spd, 1f);
                Thread.Sleep(16);
            }

        }

        public void ModalRenderFadeOut(float spd = 120f)
        {
            DoFadeOut();
            ProcessVisual(1, 1);
            // Same condition as the fade-in loop: with no parent, fade stays fixed and the fade
            // counts as already done.
            fadeDone = fadeDirection == 0;
            while (!fadeDone && !GameInstance.Ignore)
            {
                ProcessVisual(1, 1);
                RenderFade();
                SDL.Update();
                OpenGL.Update();
                Fade(spd, 1f);
                Thread.Sleep(16);
            }

        }

        public bool Done
        {
            set { _done = value; }
            get { return _done; }
        }

        public GameInstance Parent
        {
            set { parent = value; }
            get { return parent; }
        }

        /// <summary>
        /// Four black copies offset by one pixel make the outline, then the coloured text goes on
        /// top; the colour is reset to opaque white afterward.
        /// </summary>
        public static void DrawOutline(int x, int y, string txt, Colour c, Resources.Fonts.Font f)
        {
            if (txt == null) return;
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor3f(0, 0, 0);
            f.DrawString(x - 1, y, txt);
            f.DrawString(x + 1, y, txt);
            f.DrawString(x, y - 1, txt);
            f.DrawString(x, y + 1, txt);
            Gl.glColor3f(c.Red, c.Green, c.Blue);
            f.DrawString(x, y, txt);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Same outline as DrawOutline but blended with the colour's alpha, so the outline and text
        /// share one transparency.
        /// </summary>
        public static void DrawOutlineA(int x, int y, string txt, Colour c, Resources.Fonts.Font f)
        {
            if (txt == null) return;
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glColor4f(0, 0, 0, c.Alpha);
            f.DrawStringA(x - 1, y, txt);
            f.DrawStringA(x + 1, y, txt);
            f.DrawStringA(x, y - 1, txt);
            f.DrawStringA(x, y + 1, txt);
            Gl.glColor4f(c.Red, c.Green, c.Blue, c.Alpha);
            f.DrawStringA(x, y, txt);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Draws (2w+1)² black copies in a square around the point, so w = 1 gives 9 copies; with a
        /// negative w the loops are skipped and only the coloured text is drawn.
        /// </summary>
        public static void DrawOutline(int x, int y, int w, string txt, Colour c, Resources.Fonts.Font f)
        {
            if (txt == null) return;
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor3f(0, 0, 0);
            for(int a = -w; a <= w; a++)
                for(int b = -w; b <= w; b++) 
               f.DrawString(x + b, y + a, txt);
            Gl.glColor3f(c.Red, c.Green, c.Blue);
            f.DrawString(x, y, txt);
        }

        /// <summary>
        /// Same square of offsets as the sized DrawOutline, using the font's vertical string
        /// drawing.
        /// </summary>
        public static void DrawOutlineVertical(int x, int y, int w, string txt, Colour c, Resources.Fonts.Font f)
        {
            if (txt == null) return;
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor3f(0, 0, 0);
            for (int a = -w; a <= w; a++)
                for (int b = -w; b <= w; b++)
                    f.DrawStringVertical(x + b, y + a, txt);
            Gl.glColor3f(c.Red, c.Green, c.Blue);
            f.DrawStringVertical(x, y, txt);
        }

        /// <summary>
        /// With terminate, the parent's current state is removed before newState is added, and a
        /// null newState means removal only; parent must be set unless Modal is true.
        /// </summary>
        protected void SwitchState(bool terminate, GameState newState)
        {
            if (GameState.Modal)
            {
                GameState.Modal = false;
                return;
            }

            if (terminate)
            {
                parent.RemoveState();
                if (newState != null)
                    parent.AddState(newState, false);
            }
            else if (newState != null)
                parent.AddState(newState, false);
        }

        public GameState.GameStateEnum State
        {
            get { return s; }
        }

        public virtual void ProcessInput(float ms)
        {
        }

        public virtual void ProcessVisual(float ms, float ms2)
        {
        }

        /// <summary>
        /// Shortens the first word to its first letter: "John Smith" gives "J Smith", "Mary Ann
        /// Lee" gives "M Ann Lee", and a single word comes back unchanged.
        /// </summary>
        public string Strip(string n)
        {
            // Splitting only on single spaces means doubled spaces yield empty parts, and an empty
            // first part makes words[0][0] throw.
            string[] words = n.Split(' ');
            if (words.Length > 1)
            {
                string shortName = "" + words[0][0];
                for (int i = 1; i < words.Length; i++)
                {
                    shortName += " " + words[i];
                }
                return shortName;
            }
            return n;
        }

        /// <summary>
        /// Runs one input step with no drawing.
        /// </summary>
        public void Finish(float ms)
        {
            ProcessInput(ms);
        }

        /// <summary>
        /// Input runs before drawing, so the frame drawn reflects this tick's input.
        /// </summary>
        public void Update(float ms, float ms2)
        {
            this.ProcessInput(ms);
            this.ProcessVisual(ms, ms2);
        }
    }
}
