/*
 * Holds a player's cumulative batting and bowling career counters, derives rate statistics from
 * them, and writes or reads them as text. Copy makes a field-by-field duplicate. Save writes one
 * value per line and Load reads them back in exactly that order, so the two must change together.
 * Store emits the same sequence as a single comma-separated line. Each rate property returns -1
 * when its divisor is zero or negative, so callers must treat -1 as "no value", not as a real
 * rate.
 */
namespace Cricket.Main.GameObject {
public class CareerDescription
{
	public int matches;
	public int captain;
	public int mom;
	public int wickets, balls, runsConceded, fwHauls, fwHauls2, twHauls,
	innings2, bWickets, bRuns, bWickets2, bRuns2;
	public int fours, sixes, runs, innings, notOuts, fifties, hundreds, ballsFaced, highestScore;
	public int mostWickets, mostRuns;
	/// <summary>
	/// Persisted as "1" or "0" rather than as a bool string, so Load can compare text directly.
	/// </summary>
	public bool highestNotOut;
	
	/// <summary>
	/// Every field is an int or bool, so the copy shares no state with the source. A field added to
	/// the class must also be added here, in Store, Save and Load.
	/// </summary>
	public CareerDescription Copy()
	{
		CareerDescription newDescription = new CareerDescription();
		newDescription.captain = captain;
		newDescription.balls = balls;
		newDescription.ballsFaced = ballsFaced;
		newDescription.bRuns = bRuns;
		newDescription.bRuns2 = bRuns2;
		newDescription.bWickets = bWickets;
		newDescription.bWickets2 = bWickets2;
		newDescription.fifties = fifties;
		newDescription.fours = fours;
		newDescription.fwHauls = fwHauls;
		newDescription.fwHauls2 = fwHauls2;
		newDescription.highestNotOut = highestNotOut;
		newDescription.highestScore = highestScore;
		newDescription.hundreds = hundreds;
		newDescription.innings = innings;
		newDescription.innings2 = innings2;
		newDescription.matches = matches;
		newDescription.mostRuns = mostRuns;
		newDescription.mostWickets = mostWickets;
		newDescription.notOuts = notOuts;
		newDescription.runs = runs;
		newDescription.runsConceded = runsConceded;
		newDescription.sixes = sixes;
		newDescription.twHauls = twHauls;
		newDescription.wickets = wickets;
		newDescription.mom = mom;
		return newDescription;
	}
	
	/// <summary>
	/// Runs conceded per six balls. For example, 30 runs off 24 balls gives 30 / 24 * 6 = 7.5.
	/// </summary>
	public float Econ
	{
		get
		{
			if (balls <= 0)
				return -1.0f;
			return (float)runsConceded / (float)balls * 6.0f;
		}
	}
	
	/// <summary>
	/// Runs per 100 balls faced. For example, 45 runs off 60 balls gives 75.
	/// </summary>
	public float BattingSR
	{
		get
		{
			if (ballsFaced <= 0)
				return -1.0f;
			return (float)runs / (float)ballsFaced * 100.0f;
		}
	}
	
	/// <summary>
	/// Balls bowled per wicket. For example, 120 balls and 4 wickets give 30.
	/// </summary>
	public float BowlingSR
	{
		get
		{
			if (wickets <= 0)
				return -1.0f;
			return (float)balls / (float)wickets;
		}
	}
	
	/// <summary>
	/// Divides by dismissals, not innings, so not-out innings do not lower the average. For
	/// example, 240 runs in 10 innings with 2 not outs gives 240 / 8 = 30. If every innings was not
	/// out, the result is -1.
	/// </summary>
	public float BattingAve
	{
		get
		{
			int dismissals = innings - notOuts;
			if (dismissals <= 0)
				return -1.0f;
			return (float)runs / (float)dismissals;
		}
	}
	
	/// <summary>
	/// Runs conceded per wicket taken. For example, 90 runs for 3 wickets gives 30.
	/// </summary>
	public float BowlingAve
	{
		get
		{
			if (wickets <= 0)
				return -1.0f;
			return (float)runsConceded / (float)wickets;
		}
	}
	
	/// <summary>
	/// Gives 26 values joined by commas, with no comma after the last one (mom).
	/// </summary>
	public string Store()
	{
		string result = "";
		result += matches.ToString() + ",";
		result += wickets.ToString() + ",";
		result += balls.ToString() + ",";
		result += runsConceded.ToString() + ",";
		result += fwHauls.ToString() + ",";
		result += fwHauls2.ToString() + ",";
		result += twHauls.ToString() + ",";
		result += innings2.ToString() + ",";
		result += bWickets.ToString() + ",";
		result += bRuns.ToString() + ",";
		result += bWickets2.ToString() + ",";
		result += bRuns2.ToString() + ",";
		result += fours.ToString() + ",";
		result += sixes.ToString() + ",";
		result += runs.ToString() + ",";
		result += innings.ToString() + ",";
		result += notOuts.ToString() + ",";
		result += fifties.ToString() + ",";
		result += hundreds.ToString() + ",";
		result += ballsFaced.ToString() + ",";
		result += highestScore.ToString() + ",";
		result += mostWickets.ToString() + ",";
		result += mostRuns.ToString() + ",";
		result += (highestNotOut ? "1" : "0") + ",";
		result += captain.ToString() + ",";
		result += mom.ToString();
		return result;
	}
	
	/// <summary>
	/// Only writes lines to the given writer. Flushing and closing it are left to the caller.
	/// </summary>
	public void Save(System.IO.StreamWriter dat)
	{
		dat.WriteLine(matches.ToString());
		dat.WriteLine(wickets.ToString());
		dat.WriteLine(balls.ToString());
		dat.WriteLine(runsConceded.ToString());
		dat.WriteLine(fwHauls.ToString());
		dat.WriteLine(fwHauls2.ToString());
		dat.WriteLine(twHauls.ToString());
		dat.WriteLine(innings2.ToString());
		dat.WriteLine(bWickets.ToString());
		dat.WriteLine(bRuns.ToString());
		dat.WriteLine(bWickets2.ToString());
		dat.WriteLine(bRuns2.ToString());
		dat.WriteLine(fours.ToString());
		dat.WriteLine(sixes.ToString());
		dat.WriteLine(runs.ToString());
		dat.WriteLine(innings.ToString());
		dat.WriteLine(notOuts.ToString());
		dat.WriteLine(fifties.ToString());
		dat.WriteLine(hundreds.ToString());
		dat.WriteLine(ballsFaced.ToString());
		dat.WriteLine(highestScore.ToString());
		dat.WriteLine(mostWickets.ToString());
		dat.WriteLine(mostRuns.ToString());
        dat.WriteLine((highestNotOut ? "1" : "0"));
        dat.WriteLine(captain.ToString());
        dat.WriteLine(mom.ToString());
	}
	
	/// <summary>
	/// Reads 26 lines in Save's order. A non-numeric line makes int.Parse throw, and so does a
	/// stream that ends early, because ReadLine then returns null. Fields read before the failure
	/// keep their new values.
	/// </summary>
	public void Load(System.IO.StreamReader dat)
	{
		matches = int.Parse(dat.ReadLine());
		wickets = int.Parse(dat.ReadLine());
		balls = int.Parse(dat.ReadLine());
		runsConceded = int.Parse(dat.ReadLine());
		fwHauls = int.Parse(dat.ReadLine());
		fwHauls2 = int.Parse(dat.ReadLine());
		twHauls = int.Parse(dat.ReadLine());
		innings2 = int.Parse(dat.ReadLine());
		bWickets = int.Parse(dat.ReadLine());
		bRuns = int.Parse(dat.ReadLine());
		bWickets2 = int.Parse(dat.ReadLine());
		bRuns2 = int.Parse(dat.ReadLine());
		fours = int.Parse(dat.ReadLine());
		sixes = int.Parse(dat.ReadLine());
		runs = int.Parse(dat.ReadLine());
		innings = int.Parse(dat.ReadLine());
		notOuts = int.Parse(dat.ReadLine());
		fifties = int.Parse(dat.ReadLine());
		hundreds = int.Parse(dat.ReadLine());
		ballsFaced = int.Parse(dat.ReadLine());
		highestScore = int.Parse(dat.ReadLine());
		mostWickets = int.Parse(dat.ReadLine());
		mostRuns = int.Parse(dat.ReadLine());
		// Any text other than exactly "1", including a missing line, yields false.
		highestNotOut = (dat.ReadLine() == "1");
        captain = int.Parse(dat.ReadLine());
        mom = int.Parse(dat.ReadLine());
	}
}

} // end namespace
