/*
 * Replays recorded frames of a delivery by writing a fractional frame index into the replay lists
 * held by the parent state's players, umpires, ball and stumps. On the first ProcessInput call it
 * loads batch 0 (when batches were given) and finds a start frame near the bowler's "bowl"
 * animation. It also saves the live camera offset, wait time, ball trail and per-object replay
 * snapshots, then moves the camera to a fixed view. Each later call tweens camera offset and wait
 * time between neighbouring frames, applies the frame to every object and advances the index when
 * unpaused. At the end it either loads the next batch or restores the saved state and removes
 * itself; ProcessVisual draws the scene, the control bar, a seek bar and a spinning model.
 */
#region usings

using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Utility.Input;
using Utility.Graphics;

using Resources.Sprites;
using Resources.Fonts;

using Cricket.Utility.Maths;
using Resources.Textures;
using Cricket.Main.GameObject;

#endregion

namespace Cricket.Main
{
    public class GameStateReplay : GameStateMenu
    {
        #region temporary camera

        /// <summary>
        /// Camera used only to render the spinning model; on first run it gets the same fixed
        /// offset as the parent camera.
        /// </summary>
        private Camera2D temp = new Camera2D();

        /// <summary>
        /// Copies of the live ball trail, taken before Ball.Instance.Reset on first run and
        /// appended back to the trail when the replay exits.
        /// </summary>
        List<Vector3D> prevTrail = new List<Vector3D>();

        #endregion

        /// <summary>
        /// Stays true until the first ProcessVisual call, which turns it off and starts a single
        /// fade-in.
        /// </summary>
        public bool faded = true;

        List<MenuOption> option;

        /// <summary>
        /// Starts true, so the constructor's CreateMenu builds the paused label for the play
        /// button; first-run setup sets it to false and rebuilds the menu.
        /// </summary>
        bool paused = true;
        /// <summary>
        /// Fractional frame index: the integer part selects the frame and the fraction weights the
        /// tween toward the next frame.
        /// </summary>
        float timeStep;
        /// <summary>
        /// Set from the bowler's replay length on every ProcessInput call; on the very first call
        /// it is still 0 when the next frame is chosen, so next equals act.
        /// </summary>
        int maxTimeStep;

        /// <summary>
        /// Snapshots built from the live objects during first-run setup and handed back to their
        /// SetReplay overloads when the replay exits.
        /// </summary>
        GameObjectReplay ball;
        GameObjectReplay bowler;
        GameObjectReplay keeper;
        List<PlayerReplay> batsmen;
        List<PlayerReplay> fielders;
        List<GameObjectReplay> stumps;

        /// <summary>
        /// Camera offset object saved on first run; it keeps the old values because the camera is
        /// then given new Vector2D instances rather than mutated, and X and Y are copied back on
        /// exit.
        /// </summary>
        Vector2D offset;
        /// <summary>
        /// Parent wait time saved on first run and written back when OK is pressed.
        /// </summary>
        float waitTime;

        BallStatistics bstat;

        /// <summary>
        /// Shared by every instance: whichever constructor runs first builds it, and later
        /// constructors only reset its rotation.
        /// </summary>
        static IsoModel model;

        /// <summary>
        /// Labels indexed by speed; the same index sets the playback divisor in ProcessInput.
        /// </summary>
        string[] SPEED = new string[] 
        {
            "SLOW",
            "NORMAL",
            "FAST"
        };

        /// <summary>
        /// Ranges over 0 to 2; the divisor 22 - 7 * speed gives 22, 15 and 8, so with speed 1 and
        /// ms 30 timeStep advances by 2 frames.
        /// </summary>
        public int speed;

        /// <summary>
        /// Seek bar whose range is reset every ProcessInput call to startIdx through maxTimeStep;
        /// dragging it in ProcessVisual writes timeStep directly.
        /// </summary>
        MenuTrackBar bar;

        GameStateDeliver prevState;


        //batches
        private List<ReplayBatch> Batches { get; set; }
        /// <summary>
        /// Supplies the umpire names, which are the same for every batch.
        /// </summary>
        private ReplaySuite Suite { get; set; }
        /// <summary>
        /// Index into Batches of the batch currently loaded into the parent's objects.
        /// </summary>
        int batchIdx;
        /// <summary>
        /// Set to 300 when playback reaches the last frame; once it drops below zero the next batch
        /// loads or the replay exits.
        /// </summary>
        float countdown = 0f;
        /// <summary>
        /// Ensures the countdown is armed only once per arrival at the end; cleared when the next
        /// batch loads.
        /// </summary>
        bool counting = false;

        /// <summary>
        /// First frame played: ten frames before the last bowler frame whose animation contains
        /// "bowl", clamped to 0.
        /// </summary>
        int startIdx;

        /// <summary>
        /// Clamps idx into 0..Count-1 (for example 5 becomes 2 with three batches), so Batches must
        /// be non-empty: with zero batches idx becomes -1 and the indexer throws. Every replay list
        /// is rebuilt as a new list copied from the batch rather than shared with it.
        /// </summary>
        private void SetBatch(int idx)
        {
            if (idx < 0)
            {
                idx = 0;
            }
            else if (idx > Batches.Count - 1)
            {
                idx = Batches.Count - 1;
            }
            batchIdx = idx;
            ReplayBatch batch = Batches[idx];
            TeamManager.Instance.BattingTeam = batch.BattingTeam;
            TeamManager.Instance.BowlingTeam = batch.BowlingTeam; 
            // Per-frame camera offsets, read by ProcessInput as parent.Offset[act] and
            // parent.Offset[next] for the tween.
            parent.Offset = new List<Vector2D>();
            for (int k = 0; k < batch.Camera.Count; k++)
            {
                parent.Offset.Add(batch.Camera[k]);
            }
            parent.WaitTimes = new List<float>();
            for (int r = 0; r < batch.WaitTimes.Count; r++)
            {
                parent.WaitTimes.Add(batch.WaitTimes[r]);
            }
            

            // Exactly two umpires; names come from Suite and frames from the batch.
            for (int i=0; i<2; i++)
            {
                parent.Umpires[i].Name = Suite.Umpire[i];
                parent.Umpires[i].Role = Player.PlayerRole.Umpire;
                parent.Umpires[i].Replay = new List<GameObjectReplay>();
                for (int j = 0; j < batch.Umpire[i].Count; j++)
                {
                    parent.Umpires[i].Replay.Add((GameObjectReplay)batch.Umpire[i][j]);
                }
            }
            

            // The parent's fielder count drives the loop, so batch.FielderName and batch.Fielder
            // need at least that many entries.
            for (int k = 0; k < parent.Fielders; k++)
            {
                parent.Fielder[k].Name = batch.FielderName[k];
                parent.Fielder[k].Role = Player.PlayerRole.Fielder;
                parent.Fielder[k].Replay = new List<GameObjectReplay>();
                for (int j = 0; j < batch.Fielder[k].Count; j++)
                {
                    parent.Fielder[k].Replay.Add((GameObjectReplay)batch.Fielder[k][j]);
                }
            }

            for (int h = 0; h < 2; h++)
            {
                parent.Batsman[h].Name = batch.BatsmanName[h];
                parent.Batsman[h].Role = Player.PlayerRole.Batsman;
                parent.Batsman[h].Replay = new List<GameObjectReplay>();
                for (int i = 0; i < batch.Batsman[h].Count; i++)
                {
                    parent.Batsman[h].Replay.Add((GameObjectReplay)batch.Batsman[h][i]);
                }
            }

            // The bowler name also goes to PlayerDescriptionManager as the active bowler.
            PlayerDescriptionManager.Instance.ActiveBowler = batch.BowlerName;
            parent.Bowler.Name = batch.BowlerName;
            parent.Bowler.Role = Player.PlayerRole.Bowler;
            parent.Bowler.Replay = new List<GameObjectReplay>();
            for (int i = 0; i < batch.Bowler.Count; i++)
            {
                parent.Bowler.Replay.Add((GameObjectReplay)batch.Bowler[i]);
            }
            

            parent.WicketKeeper.Name = batch.KeeperName;
            parent.WicketKeeper.Role = Player.PlayerRole.Keeper;
            parent.WicketKeeper.Replay = new List<GameObjectReplay>();
            for (int i = 0; i < batch.Keeper.Count; i++)
            {
                parent.WicketKeeper.Replay.Add((GameObjectReplay)batch.Keeper[i]);
            }

            // The ball's replay list is replaced wholesale; ProcessInput only applies it while
            // timeStep is below its count.
            Ball.Instance.Replay = new List<GameObjectReplay>();
            for (int i = 0; i < batch.Ball.Count; i++ )
            {
                Ball.Instance.Replay.Add((GameObjectReplay)batch.Ball[i]);
            }

            // Both sets of stumps get frames from the batch; they are applied without a length
            // check in ProcessInput.
            for (int j=0; j<2; j++)
            {
                parent.Stumps[j].Replay = new List<GameObjectReplay>();
                for (int i = 0; i < batch.Stump[j].Count; i++)
                {
                    parent.Stumps[j].Replay.Add((GameObjectReplay)batch.Stump[j][i]);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameStateReplay"/> class.
        /// </summary>
        /// <param name="batches">The batches.</param>
        public GameStateReplay(List<ReplayBatch> batches, ReplaySuite suite)
        {
            // Batches are only stored here; the first ProcessInput call loads batch 0 through
            // SetBatch.
            Suite = suite;
            Batches = batches; 
            batchIdx = 0;

            // Builds the shared model once: six quads on the faces of a cube spanning -1..1, then
            // triangulation, normalisation, centring and Discize. The result is scaled to a flat
            // 64 by 64 by 16 slab.
            if (model == null)
            {
                model = new IsoModel();
                model.Texture = TextureManager.Instance.GetTexture(".\\textures\\replay.bmp");
                // The z = 1 face maps the UV square (0,0)-(0.5,0.5) and the z = -1 face maps
                // (0.5,0.5)-(1,1); the remaining four faces get all-zero UVs.
                model.AddQuad(0.01f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(0.5f, 0), new Vector2D(0.5f, 0.5f), new Vector2D(0, 0.5f), 5);
                model.AddQuad(0.01f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1), new Vector2D(0.5f, 0.5f), new Vector2D(1, 0.5f), new Vector2D(1, 1), new Vector2D(0.5f, 1), 5);
                model.AddQuad(0.01f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.01f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.01f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.01f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model = model.Triangulate(0.01f);
                model.Normalize();
                model.Center(null);
                model.Discize(0.01f, 1);
                model.Normalize();
                // 48 + 16 gives 64 on X and Y and 16 on Z, applied after the second Normalize.
                model.Scaling = new Vector3D(48 + 16, 48 + 16, 16);
                model.Center(null);
                model.GetCenter();
                model.GetDimensions();
            }
            // Rotation is reset per instance because the model is static and ProcessVisual keeps
            // spinning it.
            model.Rotation = new Vector3D();

            bstat = null;

            // Makes the next ProcessInput call run the one-time setup.
            firstRun = true;

            CreateMenu();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameStateReplay"/> class.
        /// </summary>
        public GameStateReplay()
        {
            // Batches stays null here, so first-run setup skips SetBatch and plays the replay
            // lists the parent already holds. The end-of-playback countdown never advances a
            // batch, so playback holds on the last frame until OK.
            if (model == null)
            {
                model = new IsoModel();
                model.Texture = TextureManager.Instance.GetTexture(".\\textures\\replay.bmp");
                model.AddQuad(0.01f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(0.5f, 0), new Vector2D(0.5f, 0.5f), new Vector2D(0, 0.5f), 5);
                model.AddQuad(0.01f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1), new Vector2D(0.5f, 0.5f), new Vector2D(1, 0.5f), new Vector2D(1, 1), new Vector2D(0.5f, 1), 5);
                model.AddQuad(0.01f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.01f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.01f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.01f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model = model.Triangulate(0.01f);
                model.Normalize();
                model.Center(null);
                model.Discize(0.01f, 1);
                model.Normalize();
                model.Scaling = new Vector3D(48 + 16, 48 + 16, 16);
                model.Center(null);
                model.GetCenter();
                model.GetDimensions();
            }
            model.Rotation = new Vector3D();

            bstat = null;

            firstRun = true;

            CreateMenu();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameStateReplay"/> class.
        /// </summary>
        /// <param name="b">The b.</param>
        /// <param name="state">The state.</param>
        public GameStateReplay(BallStatistics b, GameStateDeliver state)
        {
            // Keeps the delivery state and statistics; its model tolerance of 0.000001 only takes
            // effect if this is the first constructor to build the shared model.
            prevState = state;

            if (model == null)
            {
                model = new IsoModel();
                model.Texture = TextureManager.Instance.GetTexture(".\\textures\\replay.bmp");
                model.AddQuad(0.000001f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(0.5f, 0), new Vector2D(0.5f, 0.5f), new Vector2D(0, 0.5f), 5);
                model.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1), new Vector2D(0.5f, 0.5f), new Vector2D(1, 0.5f), new Vector2D(1, 1), new Vector2D(0.5f, 1), 5);
                model.AddQuad(0.000001f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model.AddQuad(0.000001f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 5);
                model = model.Triangulate(0.000001f);
                model.Normalize();
                model.Center(null);
                model.Discize(0.000001f, 1);
                model.Normalize();
                model.Scaling = new Vector3D(48 + 16, 48 + 16, 16);
                model.Center(null);
                model.GetCenter();
                model.GetDimensions();
            }
            model.Rotation = new Vector3D();


            bstat = b;

            firstRun = true;

            CreateMenu();
        }

        /// <summary>
        /// Creates the menu.
        /// </summary>
        public void CreateMenu()
        {
            // Rebuilt whenever the play-state or speed label changes. The Index values match the
            // ProcessInput switch: 4 rewind, 0 previous, 1 play/pause, 2 next, 5 fast-forward, 10
            // speed and 3 OK; the coordinates given here are overwritten by the layout loop.
            option = new List<MenuOption>();

            option.Add(new MenuOptionImage(247, 460, 267, 479, 4, false, "gui", "gui", "rw"));
            option.Add(new MenuOptionImage(272, 460, 292, 479, 0, false, "gui", "gui", "prev"));
            if (paused)
            {
                option.Add(new MenuOption(297, 460, 317, 479, "\x17", 1, false));
            }
            else
            {
                option.Add(new MenuOption(297, 460, 317, 479, "\x16", 1, false));
            }
            option.Add(new MenuOptionImage(322, 460, 342, 479, 2, false, "gui", "gui", "next"));
            option.Add(new MenuOptionImage(347, 460, 367, 479, 5, false, "gui", "gui", "ffw"));

            option.Add(new MenuOption(372, 460, 392, 479, SPEED[speed], 10, false));

            option.Add(new MenuOption(372, 460, 392, 479, "OK", 3, false));

            // Centres a row of buttons 65 wide at a 70 stride: with 7 options the row is 6 * 70 +
            // 65 = 485 wide, so with a width of 800, x1 = 400 - 242 = 158.
            int x1 = OpenGL.Width / 2 - ((((option.Count - 1) * 70) + 65) / 2);
            int y1 = OpenGL.Height - 30;

            // The seek bar spans the same width as the button row, 25 to 5 pixels above it; its
            // range starts at 0..1 until ProcessInput sets it, and ProcessVisual moves it
            // vertically.
            bar = new MenuTrackBar(x1, y1 - 25, x1 + ((option.Count - 1) * 70) + 65, y1 - 5, 0, 0, 0, 1);

            for (int i = 0; i < option.Count; i++)
            {
                option[i].x1 = x1;
                option[i].y1 = y1;
                option[i].x2 = x1 + 65;
                option[i].y2 = y1 + 30;

                x1 += 70;
            }
        }

        /// <summary>
        /// Processes the input.
        /// </summary>
        /// <param name="ms">The ms.</param>
        public override void ProcessInput(float ms)
        {
            // One-time setup: load the first batch, find the start frame, save live state and
            // switch the parent's objects into replay mode.
            if (firstRun)
            {
                if (Batches != null)
                {
                    SetBatch(0);
                }
                

                // Has no break, so the last matching frame wins: a last "bowl" frame at 42 gives
                // startIdx 32, and one at 4 gives 0. Null frames are skipped, and with no match
                // startIdx keeps its previous value.
                for (int i = 0; i < parent.Bowler.Replay.Count; i++ )
                {
                    if (parent.Bowler.Replay[i] != null && (((PlayerReplay)(parent.Bowler.Replay[i]))).Animation.IndexOf("bowl") != -1)
                    {
                        startIdx = Math.Max(0, i - 10);
                    }
                }
                timeStep = startIdx;

                // Trail points are copied before Reset and appended back on exit.
                for (int i = 0; i < Ball.Instance.Trail.Count; i++)
                {
                    prevTrail.Add(Ball.Instance.Trail[i].Copy());
                }
                Ball.Instance.Reset();

                waitTime = parent.waitTime;
                offset = parent.Camera.Offset;
                // Fixed replay camera derived from the pitch offset and half the pitch length; the
                // temp camera gets the same values.
                parent.Camera.Offset = new Vector2D(-260 - PitchDescription.OFFSET, -50 - PitchDescription.PITCH_LENGTH / 2);
                temp.Offset = new Vector2D(-260 - PitchDescription.OFFSET, -50 - PitchDescription.PITCH_LENGTH / 2);

                firstRun = false;

                // Replay mode is flagged on the bowler, both batsmen and the fielders, and cleared
                // on the same objects on exit.
                parent.Bowler.InReplay = true;
                parent.Batsman[0].InReplay = true;
                parent.Batsman[1].InReplay = true;
                for (int i = 0; i < parent.Fielders; i++)
                {
                    parent.Fielder[i].InReplay = true;
                }
                
                // Snapshots are taken after SetBatch has replaced the replay lists; they are
                // restored through SetReplay on exit.
                ball = new BallReplay(Ball.Instance);
                bowler = new PlayerReplay(parent.Bowler);
                keeper = new PlayerReplay(parent.WicketKeeper);
                batsmen = new List<PlayerReplay>();
                fielders = new List<PlayerReplay>();
                stumps = new List<GameObjectReplay>();
                batsmen.Add(new PlayerReplay(parent.Batsman[0]));
                batsmen.Add(new PlayerReplay(parent.Batsman[1]));
                for (int i = 0; i < parent.Fielders; i++)
                {
                    fielders.Add(new PlayerReplay(parent.Fielder[i]));
                }
                stumps.Add(new StumpsReplay(parent.Stumps[0]));
                stumps.Add(new StumpsReplay(parent.Stumps[1]));

                // Playback starts at once, and the menu is rebuilt so the play button label
                // matches.
                paused = false;

                CreateMenu();
            }

            // percent is one minus the fraction: for timeStep 5.25, act is 5, next is 6 and
            // percent is 0.75, so the wait time is WaitTimes[5] * 0.75 + WaitTimes[6] * 0.25.
            float percent = 1 - (timeStep - (int)timeStep);
            int act = (int)timeStep;
            // At the last frame next stays equal to act, so the tween holds still.
            int next = act < maxTimeStep - 1 ? act + 1 : act;
            // The tween is skipped when the camera or wait-time list is shorter than the frame
            // being read.
            if (act < parent.Offset.Count && next < parent.Offset.Count)
            {
                parent.Camera.Offset = GameObjectReplay.Tween(parent.Offset[act], parent.Offset[next], percent);
            }

            if (act < parent.WaitTimes.Count && next < parent.WaitTimes.Count)
            {
                parent.waitTime = parent.WaitTimes[act] * percent + parent.WaitTimes[next] * (1 - percent);
            }
            

            // Bowler, keeper, batsmen and stumps take the frame unguarded; umpires, fielders and
            // ball are guarded because their lists may be shorter.
            parent.Bowler.SetReplay(timeStep);
            parent.WicketKeeper.SetReplay(timeStep);
            parent.Batsman[0].SetReplay(timeStep);
            parent.Batsman[1].SetReplay(timeStep);
            parent.Stumps[0].SetReplay(timeStep);
            parent.Stumps[1].SetReplay(timeStep);

            if (timeStep < parent.Umpires[0].Replay.Count)
            {
                parent.Umpires[0].SetReplay(timeStep);
            }
            if (timeStep < parent.Umpires[1].Replay.Count)
            {
                parent.Umpires[1].SetReplay(timeStep);
            }
            for (int i = 0; i < parent.Fielders; i++)
            {
                if (timeStep < parent.Fielder[i].Replay.Count)
                {
                    parent.Fielder[i].SetReplay(timeStep);
                }
            }
            if (timeStep < Ball.Instance.Replay.Count)
            {
                Ball.Instance.SetReplay(timeStep);
            }
            // After the frame is applied, every call zeroes Timer on each player, including
            // umpires and fielders.
            parent.Bowler.Timer = 0;
            parent.WicketKeeper.Timer = 0;
            parent.Batsman[0].Timer = 0;
            parent.Batsman[1].Timer = 0;
            parent.Umpires[0].Timer = 0;
            parent.Umpires[1].Timer = 0;
            for (int i = 0; i < parent.Fielders; i++)
            {
                parent.Fielder[i].Timer = 0;
            }

            // The bowler's list length defines the replay length, and the seek bar range follows
            // it on every call.
            maxTimeStep = parent.Bowler.Replay.Count;
            bar.SetMin(startIdx);
            bar.SetMax(maxTimeStep);
            if (!paused)
            {
                // Example: at speed 2 with ms 16, timeStep advances by 2; clamping at the last
                // frame arms the countdown the first time only.
                timeStep += ms / (22 - (speed * 7));
                if (timeStep > maxTimeStep - 1)
                {
                    timeStep = maxTimeStep - 1;
                    if (!counting)
                    {
                        countdown = 300f;
                        counting = true;
                    }

                }
                bar.SetValue((int)timeStep);
            }
            else
            {
                bar.SetValue(((int)timeStep));
            }

            // Decremented on every call, but it only matters once counting is set, since arming
            // resets it to 300.
            countdown -= ms;
            // Automatic advance only happens when a non-empty batch list was supplied; otherwise
            // control falls to the buttons.
            if (counting && countdown < 0 && Batches != null && Batches.Count > 0)
            {
                // After the last batch, saved state is restored and the state removes itself; any
                // other batch is followed by loading the next one.
                if (batchIdx == Batches.Count - 1)
                {
                    ModalRenderFadeOut(120f);
                    parent.Camera.Offset.X = offset.X;
                    parent.Camera.Offset.Y = offset.Y;

                    

                    // Live objects get their pre-replay snapshots back in the same order as the OK
                    // button path.
                    Ball.Instance.SetReplay(ball);
                    parent.Bowler.SetReplay(bowler);
                    parent.WicketKeeper.SetReplay(keeper);
                    parent.Batsman[0].SetReplay(batsmen[0]);
                    parent.Batsman[1].SetReplay(batsmen[1]);
                    for (int i = 0; i < parent.Fielders; i++)
                    {
                        parent.Fielder[i].SetReplay(fielders[i]);
                    }

                    for (int i = 0; i < prevTrail.Count; i++)
                    {
                        Ball.Instance.Trail.Add(prevTrail[i].Copy());
                    }

                    parent.Bowler.InReplay = false;
                    parent.Batsman[0].InReplay = false;
                    parent.Batsman[1].InReplay = false;
                    for (int i = 0; i < parent.Fielders; i++)
                    {
                        parent.Fielder[i].InReplay = false;
                    }

                    // Hands control back to whichever state the parent holds beneath this one.
                    parent.RemoveState();
                }
                else
                {

                    // Clears the countdown so the next batch can arm it again, then recomputes
                    // startIdx from 0 for the newly loaded frames.
                    countdown = 0;
                    counting = false;
                    SetBatch(batchIdx + 1);
                    startIdx = 0;
                    for (int i = 0; i < parent.Bowler.Replay.Count; i++)
                    {
                        if (parent.Bowler.Replay[i] != null && (((PlayerReplay)(parent.Bowler.Replay[i]))).Animation.IndexOf("bowl") != -1)
                        {
                            startIdx = Math.Max(0, i - 10);
                        }
                    }
                    timeStep = startIdx;
                }
            }
            else
            {

                // Takes the Index of the first option under the mouse, or -1 when the mouse is
                // over none.
                selected = -1;
                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        selected = option[i].Index;
                        break;
                    }
                }

                if (SDL.LeftButton && selected != -1)
                {
                    // Spins on SDL.Update until the button is released, so one click fires one
                    // action.
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    switch (selected)
                    {
                        // Steps back one frame, never below startIdx; when unpaused, playback
                        // continues from there.
                        case 0:
                            {
                                timeStep--;
                                if (timeStep < startIdx)
                                {
                                    timeStep = startIdx;
                                }
                                break;
                            }
                        // Toggles playback and rebuilds the menu so the button label follows.
                        case 1:
                            {
                                paused = !paused;
                                CreateMenu();
                                break;
                            }
                        // Steps forward one frame, clamped to the last frame.
                        case 2:
                            {
                                timeStep++;
                                if (timeStep > maxTimeStep - 1)
                                {
                                    timeStep = maxTimeStep - 1;
                                }
                                bar.SetValue((int)timeStep);
                                break;
                            }
                        // Rewinds to the start frame rather than to frame 0.
                        case 4:
                            {
                                timeStep = startIdx;
                                bar.SetValue((int)timeStep);
                                break;
                            }
                        // Jumps to the last frame; when unpaused, the next advance hits the clamp
                        // and arms the countdown.
                        case 5:
                            {
                                timeStep = maxTimeStep - 1;
                                bar.SetValue((int)timeStep);
                                break;
                            }
                        // Fades out and restores camera, wait time, object snapshots, ball trail
                        // and replay flags before the state removes itself.
                        case 3:
                            {

                                ModalRenderFadeOut(120f);
                                parent.Camera.Offset.X = offset.X;
                                parent.Camera.Offset.Y = offset.Y;
                                parent.waitTime = waitTime;

                                Ball.Instance.SetReplay(ball);
                                parent.Bowler.SetReplay(bowler);
                                parent.WicketKeeper.SetReplay(keeper);
                                parent.Batsman[0].SetReplay(batsmen[0]);
                                parent.Batsman[1].SetReplay(batsmen[1]);
                                for (int i = 0; i < parent.Fielders; i++)
                                {
                                    parent.Fielder[i].SetReplay(fielders[i]);
                                }

                                for (int i = 0; i < prevTrail.Count; i++)
                                {
                                    Ball.Instance.Trail.Add(prevTrail[i].Copy());
                                }

                                parent.Bowler.InReplay = false;
                                parent.Batsman[0].InReplay = false;
                                parent.Batsman[1].InReplay = false;
                                for (int i = 0; i < parent.Fielders; i++)
                                {
                                    parent.Fielder[i].InReplay = false;
                                }

                                parent.RemoveState();

                                break;
                            }
                        // Cycles the speed 0, 1, 2, 0 and rebuilds the menu so the label shows the
                        // new speed.
                        case 10:
                            {
                                speed = (speed + 1) % SPEED.Length;
                                CreateMenu();
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Processes the visual.
        /// </summary>
        /// <param name="ms">The ms.</param>
        /// <param name="ms2">The ms2.</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            Colour background = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour black = new Colour(0, 0.69f, 0.73f, 0);

            FontManager.Instance.GetFont(".\\textures\\font_default.png");
            // The scene itself is drawn only when the Simulate option is on.
            if (OptionsManager.Instance.Simulate)
            {
                parent.Display(-1);
            }

            // Buttons appear only while the mouse is within 55 pixels of the bottom edge.
            if (SDL.MouseY >= OpenGL.Height - 55)
            {
                for (int i = 0; i < option.Count; i++)
                {
                    option[i].Draw(selected, ms);
                }
            }

            // Clears depth before the seek bar and model, so depth values left by the scene do not
            // hide them.
            Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);
            // The bar sits just above the buttons while they are visible, and drops to 20 pixels
            // from the bottom otherwise.
            if (SDL.MouseY >= OpenGL.Height - 55)
            {
                int T = OpenGL.Height - 30 - 25;
                bar.y1 = T;
                bar.y2 = T + 20;
            }
            else
            {
                int T = OpenGL.Height - 20;
                bar.y1 = T;
                bar.y2 = T + 20;
            }
            bar.Draw();
            // Any value other than -1 from the bar is taken as the new frame index.
            int value = bar.Update();
            if (value != -1)
            {
                timeStep = value;
            }


            // The spin adds 0.05 per ms to Y, so a 20 ms frame turns it by 1; it renders with the
            // temp camera.
            model.Rotation.Y += ms * 0.05f;
            model.Render(48, 48, 0f, temp, ms, null, IsoModel.defaultLightColour, false);


            // The cursor is drawn last so it stays on top of the controls and model.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120);
            }

        }
    }
}
