/*
 * Checks the Mersenne Twister's ranges, spread and seeding. Bounded draws stay inside their range
 * and reach every value in it. Doubles lie in [0, 1), average near one half, and about a tenth
 * fall below 0.1. Equal seeds repeat the same sequence.
 */
using System.Linq;
using Cricket.Utility.Maths;
using Xunit;

namespace Cricket.Tests
{
    public class MersenneTwisterTests
    {
        [Fact]
        public void NextWithAMaximumGivesEveryValueBelowIt()
        {
            MersenneTwister r = new MersenneTwister(1);
            // With a fixed seed the result is repeatable; 6000 draws over six values give about
            // 1000 of each.
            int[] draws = Enumerable.Range(0, 6000).Select(i => r.Next(6)).ToArray();
            Assert.All(draws, d => Assert.InRange(d, 0, 5));
            Assert.Equal(6, draws.Distinct().Count());
        }

        [Fact]
        public void NextWithBoundsGivesEveryValueFromMinimumToBelowMaximum()
        {
            MersenneTwister r = new MersenneTwister(2);
            // The maximum is exclusive, so the bounds -3 and 4 give the seven values -3 to 3.
            int[] draws = Enumerable.Range(0, 7000).Select(i => r.Next(-3, 4)).ToArray();
            Assert.All(draws, d => Assert.InRange(d, -3, 3));
            Assert.Equal(7, draws.Distinct().Count());
        }

        [Fact]
        public void NextDoubleSpreadsOverTheUnitInterval()
        {
            MersenneTwister r = new MersenneTwister(3);
            double[] draws = Enumerable.Range(0, 10000).Select(i => r.NextDouble()).ToArray();
            Assert.All(draws, d => Assert.True(d >= 0 && d < 1));
            Assert.InRange(draws.Average(), 0.48, 0.52);
            // About 1000 of the 10000 draws should fall below 0.1; anything from 900 to 1100
            // passes.
            Assert.InRange(draws.Count(d => d < 0.1), 900, 1100);
        }

        [Fact]
        public void SameSeedGivesTheSameSequence()
        {
            MersenneTwister a = new MersenneTwister(42), b = new MersenneTwister(42), c = new MersenneTwister(43);
            double[] first = Enumerable.Range(0, 1000).Select(i => a.NextDouble()).ToArray();
            Assert.Equal(first, Enumerable.Range(0, 1000).Select(i => b.NextDouble()).ToArray());
            // A neighbouring seed must give a different sequence.
            Assert.NotEqual(first, Enumerable.Range(0, 1000).Select(i => c.NextDouble()).ToArray());
        }
    }
}
