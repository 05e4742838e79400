/*
 * Shows an over-by-over score breakdown for both sides and leaves it on a key press or click.
 * ProcessVisual picks the innings to show, groups the overs into rows, and prints each row's runs
 * and wickets for the batting side on the left and the other side on the right. ProcessInput
 * decides from the parent's state stack whether to pop back to the previous screen or move on to
 * choosing a bowler.
 */
using System;
using Utility.Input;
using Tao.OpenGl;
using Utility.Graphics;
using Resources.Fonts;
using Resources.Sprites;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
	public class GameStateBreakdown : GameStateMenu
	{
		/// <summary>
		/// Set so that the first frame drawn starts a fade-in, then cleared so it happens only
		/// once.
		/// </summary>
		public bool faded = true;

		public GameStateBreakdown() : base()
		{
		}

		public override void ProcessInput(float ms)
		{
			if (SDL.KeyPressed || SDL.MouseClicked)
			{
				// Polls until every key and button is released so the same press does not reach
				// the next state.
				while (SDL.KeyPressed || SDL.MouseDown)
					SDL.Update();
				ModalRenderFadeOut(120f);
				GameState[] state = parent.State.ToArray();
				bool end=false;
				for (int i = 0; i < state.Length; i++)
					if (state[i].GetType() == typeof(GameStateEndOfMatch) || state[i].GetType() == typeof(GameStateMatchState))
						end = true;
				bool menu = false;
				for (int i = 0; i < state.Length; i++)
					if (state[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
						menu = true;
				// Pops back when an end-of-match or match-state screen is on the stack, or when
				// the stack has more than two states and one of them is a menu. Otherwise it
				// switches to bowler selection.
				if ((state.Length > 2 && menu) || end)
					parent.RemoveState();
				else
					SwitchState(true, new GameStateChooseBowler());
			}
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// While another state is on top, this screen only advances the loader.
			if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateBreakdown))
			{
				Game.UpdateLoader(ms, true, 500, true);
				return;
			}
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 644 / 2, 833, 644);
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Team batting = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam], bowling = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam];

			Colour high = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			// Centres a panel 308 pixels wide. The two 47-pixel flag buttons sit at its left edge
			// and 257 pixels in.
			int border = OpenGL.Width / 2 - 154;
			OpenGL.DrawButton(border,0, border + 47, 35, high);
			Gl.glColor3f(1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", batting.Animation, 0, border + 5, 5f, 37f, 24f);
			OpenGL.DrawButton(border+257, 0, border +257+ 47, 35, high);
			Gl.glColor3f(1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", bowling.Animation, 0, border + 257 + 5, 5f, 37f, 24f);

			OpenGL.DrawButton(border, 40, OpenGL.Width - border, OpenGL.Height - 5, high);

			// Fetch score statistics
			int inning = parent.InningNumber;
			// Clamps to the statistics array, then steps back past innings that have no statistics
			// yet.
			while (inning >= parent.InningStatistics.Length)
				inning--;
			while (inning > 0 && parent.InningStatistics[inning] == null)
				inning--;

			if (parent.IsSplit && parent.SplitCount > 0)
				inning = 1;

			// Number of overs grouped into each row: 5 by default, 2 in Beach mode and 1 in Test
			// mode.
			int ballsPer = 5;
			if (parent.Mode == GameInstance.GameMode.Beach)
				ballsPer = 2;
			else if (parent.Mode == GameInstance.GameMode.Test)
				ballsPer = 1;
			// Index of the other side's innings for the right column. In innings 0 this is 1,
			// which hides that column because it is greater than inning.
			int over = 0, batter = (inning == 0 ? 1 : 0);
			// Offset from the top of the screen
			int offset = 65;
			// Spreads the rows over the free height. For example, 20 overs at 5 per row gives 4
			// rows and a divisor of 3, and Math.Max keeps the divisor at least 1.
			int height = (OpenGL.Height -5 - 50 - f.MeasureString("P")[1])/ Math.Max(1,parent.OldMaximumOvers/ballsPer -1);
			for(int b=0;b<parent.OldMaximumOvers;b+=ballsPer)
			{
				string text = (b + 1) + " - " + (b + 1 + ballsPer - 1);
				int[] lengths = f.MeasureString(text);
				Gl.glColor3f(1f, 1f, 0f);
				DrawOutline(OpenGL.Width / 2 - lengths[0] / 2, offset + (b * height)/ballsPer, text, Colour.Yellow, f);

				Gl.glColor3f(1f, 1f, 1f);
				// Batting side's score
				int runs = parent.InningStatistics[inning].CountRuns(over, ballsPer);
				int wickets = parent.InningStatistics[inning].CountWickets(over, ballsPer);
				// A row with no runs and no wickets shows "-". Otherwise ScoreType 0 prints
				// runs/wickets and any other value prints wickets/runs.
				if (runs == 0 && wickets == 0)
					text = "-";
				else if (OptionsManager.Instance.ScoreType == 0)
					text = runs + "/" + wickets;
				else
					text = wickets + "/" + runs;
				DrawOutline(border + 5, offset + (b * height) / ballsPer, text, Colour.White, f);
				// Bowling side's score
				if (batter <= inning)
				{
					runs = parent.InningStatistics[batter].CountRuns(over, ballsPer);
					wickets = parent.InningStatistics[batter].CountWickets(over, ballsPer);
					if (runs == 0 && wickets == 0)
						text = "-";
					else if (OptionsManager.Instance.ScoreType == 0)
						text = runs + "/" + wickets;
					else
						text = wickets + "/" + runs;

					lengths = f.MeasureString(text);
					DrawOutline(OpenGL.Width - border - 5 - lengths[0], offset + (b * height) / ballsPer, text, Colour.White, f);
				}
				over += ballsPer;
			}

			if (faded)
			{
				faded = false;
				ModalRenderFadeIn(120f);
			}
		}
	}
}
