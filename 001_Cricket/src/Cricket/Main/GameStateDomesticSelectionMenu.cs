/*
 * Shows a scrollable list of the domestic leagues from DomesticManager, lets the player pick one,
 * and starts a domestic tournament from it. CreateMenu rebuilds the whole screen (arrow and
 * PLAY/RETURN buttons plus only the visible league rows) from the start and selected fields, so
 * every change to scroll position or selection is followed by a call to it. ProcessInput updates
 * hover state, toggles the selection, scrolls, or hands off to the tournament or mode-menu state.
 * ProcessVisual draws the screen and a track bar that can also move start.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using System.Windows.Forms;
using System.Management;
using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
    public class GameStateDomesticSelectionMenu : GameStateMenu
    {
        private global::Utility.Graphics.Colour black = new global::Utility.Graphics.Colour( 0.0f, 0.0f, 0.0f, 0.5f );
        private Dictionary<string, string> files;


        /// <summary>
        /// Fixed buttons whose Index values 0 to 3 are up, down, PLAY and RETURN; ProcessInput
        /// switches on these indexes.
        /// </summary>
        private List<MenuOption> option;
        /// <summary>
        /// Rows for the visible window only, so an index here is a row on screen, not a position in
        /// the full league list.
        /// </summary>
        private List<MenuList> list;
        public bool faded = true;
        /// <summary>
        /// Position, in the sorted league order, of the first row shown.
        /// </summary>
        private int start;

        /// <summary>
        /// Row in list under the mouse, or -1 when none.
        /// </summary>
        private int lidx;
        private int error;

        /// <summary>
        /// Key of the chosen league, or an empty string when none is chosen.
        /// </summary>
        private string selected;

        /// <summary>
        /// Created lazily on the first ProcessVisual call with the range 0 to the league count and
        /// a page size of one screen of rows.
        /// </summary>
        private MenuTrackBar bar;

        public void CreateMenu()
        {
            this.option = new List<MenuOption>();
            // Up and down arrows are 24 pixels wide, centred 40 pixels from the right edge, above
            // and below the track bar's column.
            this.option.Add( new MenuOptionImage( global::Utility.Graphics.OpenGL.Width - 40 - 12, 60, global::Utility.Graphics.OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up" ) );
            this.option.Add( new MenuOptionImage( global::Utility.Graphics.OpenGL.Width - 40 - 12, global::Utility.Graphics.OpenGL.Height  - 80, global::Utility.Graphics.OpenGL.Width - 40 + 12, global::Utility.Graphics.OpenGL.Height - 55, 1, false, "gui", "gui", "down" ) );

            // Two 100-pixel buttons 5 pixels apart around the centre: PLAY spans centre-102 to
            // centre-2, RETURN centre+3 to centre+103.
            int px = global::Utility.Graphics.OpenGL.Width / 2 - 102;
            // The final flag is true exactly when nothing is selected, so the PLAY button's state
            // follows the selection on every rebuild.
            this.option.Add( new MenuOption( px, global::Utility.Graphics.OpenGL.Height - 30, px + 100, global::Utility.Graphics.OpenGL.Height - 1, "PLAY", 2, ( this.selected.Length == 0 ) ) );
            px += 105;
            this.option.Add( new MenuOption( px, global::Utility.Graphics.OpenGL.Height - 30, px + 100, global::Utility.Graphics.OpenGL.Height - 1, "RETURN", 3, false ) );

            this.list = new List<MenuList>();
            List<string> folders = new List<string>();
            foreach ( string rp in GameObject.DomesticManager.Instance.DomesticList.Keys )
            {
                folders.Add( rp );
            }

            // Alphabetical sort first; the swap loop below then reorders by Location, putting at
            // each position i the greatest remaining Location, so the result runs in descending
            // Location order.
            folders.Sort();
            for ( int i = 0; i < folders.Count; ++i )
            {
                for ( int j = i + 1; j < folders.Count; ++j )
                {
                    if ( GameObject.DomesticManager.Instance.DomesticList[folders[j]].Location.CompareTo( GameObject.DomesticManager.Instance.DomesticList[folders[i]].Location ) > 0 )
                    {
                        string swap = folders[j];
                        folders[j] = folders[i];
                        folders[i] = swap;
                    }
                }
            }
            int r = 0, rx = 0;


            Resources.Fonts.Font f = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
            int[] s = f.MeasureString( "P" );

            // Rows that fit between the 58-pixel top offset and the 50-pixel bottom margin; with a
            // 16-pixel glyph and a 600-pixel screen, (600-108)/26 gives 18 rows.
            int d = ( global::Utility.Graphics.OpenGL.Height - 58 - 50 ) / ( s[1] + 10 );

            // Iterates over the league count while reading folders[i]; r tracks the sorted
            // position and rx the row on screen.
            for ( int i = 0; i < GameObject.DomesticManager.Instance.DomesticList.Count; ++i )
            {
                // Only positions start to start+d-1 get rows; with start 2 and d 18, positions 2
                // to 19 are built as rows 0 to 17.
                if ( r >= this.start && r < this.start + d )
                {
                    string rp = folders[i];
                    f.MeasureString( rp );

                    // Each row is 26 pixels apart in the example above, with 2 pixels left as a
                    // gap, and shows the flag sprite named by the league's lower-cased Location.
                    MenuList m = new MenuListImage( 35, 58 + rx * ( s[1] + 10 ), global::Utility.Graphics.OpenGL.Width - 60, 58 + ( rx + 1 ) * ( s[1] + 10 ) - 2, rp, rx, "flags", "flags", GameObject.DomesticManager.Instance.DomesticList[rp].Location.ToLower() );
m.Center = false;
                    // Re-marks the chosen league after each rebuild, since the rows are created
                    // fresh every time.
                    if (this.selected.CompareTo( rp ) == 0) m.Selected = true;

                    this.list.Add( m );
                    ++rx;
                }
                ++r;
            }
        }

        public GameStateDomesticSelectionMenu()
        {
            // Must be set before CreateMenu, which calls Length and CompareTo on it and would fail
            // on null.
            this.selected = "";
            this.CreateMenu();
        }

        public override void ProcessInput(float ms)
        {
            // While the error field is nonzero, hover tracking stops and the next left press only
            // clears it.
            if ( this.error == 0 )
            {
                this.aq = -1;
                // Records the Index of the first option under the mouse, or -1.
                for ( int i = 0; i < this.option.Count; ++i )
                {
                    if ( this.option[i].MouseOver( global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY ) == true )
                    {
                        this.aq = this.option[i].Index;
                        break;
                    }
                }
                this.lidx = -1;
                for ( int i = 0; i < this.list.Count; ++i )
                {
                    if ( this.list[i].MouseOver( global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY ) == true )
                    {
                        this.lidx = i;
                        break;
                    }
                }
            }

            // Waiting until the button is released makes one press give exactly one toggle.
            if ( global::Utility.Input.SDL.LeftButton == true && this.lidx != -1 && this.error == 0 )
            {
                while ( global::Utility.Input.SDL.LeftButton ) global::Utility.Input.SDL.Update();
                string rp = this.list[this.lidx].Text;
                // Clicking the selected row clears the choice; clicking another selects it, and
                // the rebuild unmarks the old row.
                this.list[this.lidx].Selected = !this.list[this.lidx].Selected;
                if ( this.list[this.lidx].Selected == true )
                {
                    this.selected = rp;
                }
                else
                {
                    this.selected = "";
                }
                this.CreateMenu();
            }
            else if ( global::Utility.Input.SDL.MouseClicked == true && global::Utility.Input.SDL.LeftButton == true && this.aq != -1 && this.error == 0 )
            {
                while ( global::Utility.Input.SDL.LeftButton ) global::Utility.Input.SDL.Update();
                switch ( this.aq )
                {
                case 0:
                    // Stops at the top of the list; the track bar is moved too so both stay in
                    // step.
                    if ( this.start > 0 )
                    {
                        --this.start;
                        bar.SetValue( this.start );
                        this.CreateMenu();
                    }
                    break;
                case 1:
                    {
                        Resources.Fonts.Font f = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
                        int[] s = f.MeasureString( "P" );
                        // Same row count as CreateMenu; scrolling down is only allowed while a
                        // league lies past the window, so 20 leagues with 18 rows lets start reach
                        // 2.
                        int d = ( global::Utility.Graphics.OpenGL.Height - 58 - 50 ) / ( s[1] + 10 );
                        if ( this.start + d < GameObject.DomesticManager.Instance.DomesticList.Count )
                        {
                            ++this.start;
                            bar.SetValue( this.start );
                            this.CreateMenu();
                        }
                        break;
                    }
                case 2:
                    {
                        ModalRenderFadeOut( 120.0f );
                        // The league data is reloaded from file before the chosen league is looked
                        // up and copied into the parent's tournament settings.
                        Cricket.Main.GameObject.DomesticManager.Instance.Load( ".\\data\\domestic.bdb" );
                        Cricket.Main.GameObject.Domestic d = GameObject.DomesticManager.Instance.DomesticList[this.selected];

                        this.parent.InningNumber = 0;
                        this.parent.Mode = d.Type;
                        this.parent.TournamentTeams = d.Teams.Count;
                        this.parent.TournamentLocation = d.Location.ToUpper();
                        this.parent.TournamentName = "";
                        this.parent.DomesticLeague = this.selected;
                        // Pool count is the number of keys in the Games entry for the first stage
                        // in StageSequence.
                        parent.TournamentPools = d.Games[d.StageSequence[0]].Keys.Count;
                        parent.ClearTeam();
                        this.parent.IsCustom = false;
                        
                        foreach ( string rt in d.Teams )
                        {
                            // Empties the squad of every team in the league before fixtures are
                            // generated.
                            Cricket.Main.GameObject.TeamManager.Instance.TeamList[rt].Squad.Clear();
                        }
                        // This state is removed, fixtures are generated, then the
                        // control-selection state is pushed; the return skips the key check below.
                        this.parent.RemoveState();
                        this.parent.GenerateDomesticFixtures();
                        this.parent.AddState( new GameStateTournamentControlSelection(), false );
                        return;
                    }

                case 3:
                    ModalRenderFadeOut( 120.0f );
                    this.parent.RemoveState();
                    this.parent.AddState( new GameStateModeMenu(), false );
                    return;
                }
            }
            else if ( global::Utility.Input.SDL.LeftButton == true && this.error != 0 )
            {
                while ( global::Utility.Input.SDL.LeftButton ) global::Utility.Input.SDL.Update();
                this.error = 0;
            }

            // Key code 8 does the same as RETURN, at any time, even while an error is pending.
            if ( global::Utility.Input.SDL.Key( 8 ) == true )
            {
                ModalRenderFadeOut( 120.0f );
                this.parent.RemoveState();
                this.parent.AddState( new GameStateModeMenu(), false );
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // When another state is on top of the parent's stack, only the loader is drawn and the
            // menu is skipped.
            if ( this.parent.State.Count > 0 && this.parent.State.Peek().GetType() != typeof( GameStateDomesticSelectionMenu ) )
            {
                Game.UpdateLoader( ms, true, 500, true );
                return;
            }
            // Layers are drawn back to front: white fill, logo, the shared dim overlay, header,
            // panel, buttons, rows, track bar, then cursor.
            global::Utility.Graphics.OpenGL.DrawBox( 0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White );

            Gl.glColor3f( 1.0f, 1.0f, 1.0f );

            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet( "logo" ).BlitSpriteScale2D( "logo", "base", 0, global::Utility.Graphics.OpenGL.Width / 2 - 416, global::Utility.Graphics.OpenGL.Height / 2 - 322, 833.0f, 644.0f );

            global::Utility.Graphics.OpenGL.DrawBox( 0.0f, 0.0f, (float)global::Utility.Graphics.OpenGL.Width, (float)global::Utility.Graphics.OpenGL.Height, Game.black );

            Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont( ".\\textures\\font_default.png" );

            global::Utility.Graphics.Colour c = new global::Utility.Graphics.Colour( 0.05f, 0.31f, 0.38f, 0.6f );
            global::Utility.Graphics.Colour c2 = new global::Utility.Graphics.Colour( 0.0f, 0.69f, 0.73f, 0.0f );
            int[] mx = f.MeasureString( "SAVED GAMES" );

            GameStateMenu.DrawHeader("SELECT DOMESTIC LEAGUE");

            global::Utility.Graphics.OpenGL.DrawButton(20, 50, global::Utility.Graphics.OpenGL.Width - 20, global::Utility.Graphics.OpenGL.Height - 50, c);

            for ( int i = 0; i < this.option.Count; ++i )
            {
                this.option[i].Draw( this.aq, ms );
            }

            for ( int i = 0; i < this.list.Count; ++i )
            {
                this.list[i].Draw();
            }

            int[] a = f.MeasureString( "P" );
            int d = ( global::Utility.Graphics.OpenGL.Height - 58 - 50 ) / ( a[1] + 10 );

            int px = global::Utility.Graphics.OpenGL.Width;
            int py = global::Utility.Graphics.OpenGL.Height;
            float pc1 = (float)Math.Min( this.start, GameObject.DomesticManager.Instance.DomesticList.Count ) / (float)GameObject.DomesticManager.Instance.DomesticList.Count;
            px = global::Utility.Graphics.OpenGL.Width;
            py = global::Utility.Graphics.OpenGL.Height;
            float pc2 = (float)Math.Min( this.start + d, GameObject.DomesticManager.Instance.DomesticList.Count ) / (float)GameObject.DomesticManager.Instance.DomesticList.Count;
            // The bar is built here instead of in CreateMenu, so it is not rebuilt with each row
            // list.
            if ( this.bar == null )
            {
                this.bar = new MenuTrackBar( global::Utility.Graphics.OpenGL.Width - 40 - 12, 90, global::Utility.Graphics.OpenGL.Width - 40 + 12, global::Utility.Graphics.OpenGL.Height - 85, 0, GameObject.DomesticManager.Instance.DomesticList.Count, 0, d );
            }
            int ba = this.bar.Update();
            // A result other than -1 from the bar is taken as the new first row, and the rows are
            // rebuilt to match.
            if ( ba != -1 )
            {
                this.start = ba;
                this.CreateMenu();
            }
            this.bar.Draw();

            Gl.glColor3f( 1.0f, 1.0f, 1.0f );
            // Cursor drawn last so it stays above every other layer.
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY );

            // Fades in once, on the first frame drawn after creation.
            if ( this.faded == true )
            {
                this.faded = false;
                this.ModalRenderFadeIn( 120.0f );
            }
        }
    }
}
