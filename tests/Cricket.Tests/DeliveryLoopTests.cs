using System;
using System.Linq;
using Cricket.Main;
using Cricket.Main.GameObject;
using Xunit;
using Xunit.Abstractions;

namespace Cricket.Tests
{
    /// <summary>
    /// The delivery loop through the real states: ChooseDelivery (the computer sets its field and
    /// chooses the ball), RunUp, Deliver (release, the batsman's stroke, fielding and running),
    /// and back to ChooseDelivery through NextBall, until an over is bowled.
    /// </summary>
    [Collection("Game singletons")]
    public class DeliveryLoopTests
    {
        readonly ITestOutputHelper output;

        public DeliveryLoopTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        [Fact]
        public void TheComputerBowlsAnOverAndTheInningsRecordsIt()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            InningStatistics inning = gi.InningStatistics[gi.InningNumber];
            Assert.Empty(inning.Over.Where(o => o.ValidBalls > 0));
            string bowler = null;

            // Frames of the loop until the first over has six legal balls and the next over begins.
            Type last = null;
            int frames = 0;
            for (; frames < 20000; frames++)
            {
                if (gi.State.Peek().GetType() != last)
                {
                    last = gi.State.Peek().GetType();
                    output.WriteLine(frames + " " + last.Name + " overs " + inning.Over.Count + " balls " + inning.Over.Sum(o => o.ValidBalls) + " runs " + inning.Runs);
                }
                if (bowler == null && gi.State.Peek() is GameStateDeliver)
                    bowler = PlayerDescriptionManager.Instance.ActiveBowler;
                if (inning.Over.Count > 0 && inning.Over[0].ValidBalls >= 6 && gi.State.Peek() is GameStateChooseDelivery)
                    break;
                // "Press any key for next delivery...": the run-up waits for a key, which the
                // test gives every other frame (a press is a key down that was up).
                global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, gi.State.Peek() is GameStateRunUp && frames % 2 == 0);
                MatchJobsTests.Frame(gi);
            }
            Assert.True(inning.Over.Count > 0 && inning.Over[0].ValidBalls == 6, "an over of six legal balls after " + frames + " frames");
            OverStatistics over = inning.Over[0];
            Assert.NotNull(bowler);
            BowlerStatistics figures = inning.Bowler[bowler];
            Assert.Equal(over.ValidBalls, figures.Balls);
            Assert.Equal(over.Runs, figures.Runs + inning.Extras - figures.Wides - figures.NoBalls);
            Assert.Equal(over.Runs, inning.Runs);
            Assert.Equal(over.Wickets, inning.Wickets);
        }
    }
}
