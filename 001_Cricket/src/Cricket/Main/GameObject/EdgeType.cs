/*
 * Defines six named edge kinds; None is first, so it is the default value of 0.
 */
namespace Cricket.Main.GameObject {
    public enum EdgeType { None, Outside, Inside, Top, Bottom, Leading }
}
