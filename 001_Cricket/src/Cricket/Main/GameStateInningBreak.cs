/*
 * Runs a timed break between play. It records the starting game time in minutes and ends itself
 * once timeOut minutes have passed on TimeManager. At that point it calls ReduceSettledness(0.5f)
 * on each batsman at the crease and restores stamina for both batsmen and for the first 11 players
 * of the bowling team. It also lowers rashness for those 11 bowling-team players. In QuickSim mode
 * the clock jumps forward at once. Otherwise ProcessVisual adds 10 to the clock on each frame it
 * draws, and the end check runs in ProcessInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cricket.Main;
using Tao.Sdl;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Resources.Textures;
using Resources.Fonts;
using Resources.Sprites;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
	public class GameStateInningBreak : GameStateMenu
	{
		private string title;
		/// <summary>
		/// Length of the break, compared against the change in TimeManager.AsMinutes.
		/// </summary>
		private int timeOut;
		private int startTime;
		/// <summary>
		/// True while the fade-in is still pending for the first drawn frame.
		/// </summary>
		public bool faded = true;
		
		public GameStateInningBreak(string _title, int _timeOut)
		{
			title = _title;
			timeOut = _timeOut;
			startTime = GameObject.TimeManager.Instance.AsMinutes;
		}
		
		public override void ProcessInput(float ms)
		{
			if(parent.QuickSim)
			{
				Done = true;
				// The clock moves in steps of 60 until at least timeOut minutes have passed since
				// startTime.
				while(GameObject.TimeManager.Instance.AsMinutes - startTime < timeOut)
                {
                     GameObject.TimeManager.Instance.Time += 60;
                }
                
                // The names are read once and reused below. An empty or null name means there is
                // no batsman in that slot, and that slot is skipped.
                string newbatsmana = parent.Batsman[0].Name;
				string newbatsmanb = parent.Batsman[1].Name;
				
				// Resettle batsmen
				if(!string.IsNullOrEmpty(parent.Batsman[0].Name))
				{
					parent.InningStatistics[parent.InningNumber].Batsman[parent.Batsman[0].Name].ReduceSettledness(0.5f);
				}
				if(!string.IsNullOrEmpty(parent.Batsman[1].Name))
				{
					parent.InningStatistics[parent.InningNumber].Batsman[parent.Batsman[1].Name].ReduceSettledness(0.5f);
				}
				
				// Restore stamina
                if(newbatsmana != null && newbatsmana.Length > 0)
                {
                	// Stamina gains timeOut/60, capped at 10. For example, a 40-minute break adds
                	// about 0.67.
                	PlayerDescriptionManager.Instance.List[newbatsmana].Stamina = Math.Min(10, PlayerDescriptionManager.Instance.List[newbatsmana].Stamina + timeOut / 60.0f);
                }
                if(newbatsmanb != null && newbatsmanb.Length > 0)
                {
                	PlayerDescriptionManager.Instance.List[newbatsmanb].Stamina = Math.Min(10, PlayerDescriptionManager.Instance.List[newbatsmanb].Stamina + timeOut / 60.0f);
                }
                // Assumes the bowling team lists at least 11 players.
                for(int i=0;i<11;i++)
                {
                	PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Stamina = Math.Min(10, PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Stamina + timeOut / 60.0f);
                }
                for(int i=0;i<11;i++)
                {
                	// Rash drops by a tenth of the stamina gain and never below 0. For example, a
                	// 40-minute break removes about 0.067.
                	PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Rash = Math.Max(0, PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Rash - timeOut / 60.0f * 0.1f);
                }
			}
			else
			{
				// Outside QuickSim, the state only finishes once enough game time has passed, so
				// it depends on the clock advancing elsewhere, such as in ProcessVisual.
				if(GameObject.TimeManager.Instance.AsMinutes - startTime >= timeOut)
				{
					Done = true;
					if(GameInstance.VERBOSE)
					{
						GameInstance.NOPLn("INNING BREAK");
					}
	                // Waiting for release keeps a held key or button from carrying into the next
	                // state.
	                while(SDL.KeyPressed || SDL.MouseDown)
	                {
	                    SDL.Update();
	                }
	                // The fade-out runs before the stat changes below.
	                ModalRenderFadeOut(120);
	                
	                // Relative fitness recovery for centre
	                string newbatsmana = parent.Batsman[0].Name;
					string newbatsmanb = parent.Batsman[1].Name;
					
					// Resettle batsmen
					if(!string.IsNullOrEmpty(parent.Batsman[0].Name))
					{
						parent.InningStatistics[parent.InningNumber].Batsman[parent.Batsman[0].Name].ReduceSettledness(0.5f);
					}
					if(!string.IsNullOrEmpty(parent.Batsman[1].Name))
					{
						parent.InningStatistics[parent.InningNumber].Batsman[parent.Batsman[1].Name].ReduceSettledness(0.5f);
					}
					
					// Restore stamina
	                if(newbatsmana != null && newbatsmana.Length > 0)
	                {
	                	PlayerDescriptionManager.Instance.List[newbatsmana].Stamina = Math.Min(10, PlayerDescriptionManager.Instance.List[newbatsmana].Stamina + timeOut / 60.0f);
	                }
	                if(newbatsmanb != null && newbatsmanb.Length > 0)
	                {
	                	PlayerDescriptionManager.Instance.List[newbatsmanb].Stamina = Math.Min(10, PlayerDescriptionManager.Instance.List[newbatsmanb].Stamina + timeOut / 60.0f);
	                }
	                for(int i=0;i<11;i++)
	                {
	                	PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Stamina = Math.Min(10, PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Stamina + timeOut / 60.0f);
	                }
	                for(int i=0;i<11;i++)
	                {
	                	PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Rash = Math.Max(0, PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Rash - timeOut / 60.0f * 0.1f);
	                }
				}
			}
		}
		
		/// <summary>
		/// Left-pads with zeros to the given width. For example, "7" with width 2 becomes "07", and
		/// longer strings are returned unchanged.
		/// </summary>
		public string Pad(string txt, int length)
		{
		    while (txt.Length < length)
		        txt = "0" + txt;
		    return txt;
		}
		
		public override void ProcessVisual(float ms, float ms2)
		{
			// Nothing is drawn in any simulation mode.
			if(parent.SimulateUntilGame || parent.SimulateFromStart || parent.QuickSim)
			{
				return;
			}
			// Draw logo placeholder
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);	

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour colour2 = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            int[] size = font.MeasureString(title);

			DrawHeader("BREAK");
			
			// Builds an HH:MM:SS clock string from TimeManager.
			string text = Pad("" + GameObject.TimeManager.Instance.Hour,2) + ":" + Pad("" + GameObject.TimeManager.Instance.Minute,2) + ":" + Pad("" + GameObject.TimeManager.Instance.Second,2);
					
			DrawButton(OpenGL.Width/2 - 60, OpenGL.Height/2 + 25, OpenGL.Width/2 + 60, OpenGL.Height/2 + 45);
			font.DrawString(OpenGL.Width/2 - font.MeasureString(text)[0]/2, OpenGL.Height/2 + 35 + font.MeasureString(text)[1]/2, text, 0);
            
            // Draw Cursor
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            
            // Each rendered frame adds 10 to the game clock, so the break's real-time length
            // depends on the frame rate.
            TimeManager.Instance.Time += 10;
            
            // Fade-in runs once, on the first frame drawn.
            if(faded)
            {
            	faded = false;
            	ModalRenderFadeIn(120);
            }
		}
	}
}
