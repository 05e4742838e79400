/*
 * Sets static form bounds of 0.85 and 1.15 on the end-of-match game state.
 */
using Cricket.Main.GameObject;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public partial class GameStateEndOfMatch : GameState
    {
        public static float MIN_FORM = 0.85f;
        public static float MAX_FORM = 1.15f;
    }
}
