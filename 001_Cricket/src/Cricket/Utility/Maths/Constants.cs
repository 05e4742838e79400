/*
 * Holds one shared float tolerance of 0.001 in a static field that callers can reassign.
 */
namespace Cricket.Utility.Maths
{
    class Constants
    {
        public static float EPSILON = 0.001f;
    }
}
