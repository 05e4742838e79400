/*
 * Chooses a fielding position and field coordinates for each fielder before a delivery, based on
 * where the facing batsman has scored, the bowler type, the game mode and the scoring rate.
 * SetField first scores every named position in FieldSettingManager.Instance.Position and ranks
 * them. The scores start from the batsman's runs at that position, then per-mode position
 * multipliers and bowler-specific boosts are applied. It then derives caps from the innings
 * statistics: slips, boundary fielders, inner-ring and close fielders, and how many may stand
 * behind or in front of square. A repeated pass re-ranks candidates away from positions already
 * taken, places at most one fielder per pass into parent.Fielder, and loosens some checks as
 * passes accumulate. State is shared with the rest of the class through fieldSet, parent and r,
 * and ActiveBowlerDescription.Slip is rewritten on every call.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Cricket.Utility.Maths;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
  public partial class GameStateChooseDelivery : GameState
  {
    /// <summary>
    /// The facing batsman must already have an entry in the current innings' Batsman statistics,
    /// because that entry is indexed directly further down and a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    public void SetField()
    {
      fieldSet = true;

      if(!parent.FieldSet.ContainsKey(PlayerDescriptionManager.Instance.ActiveBatsman))
      {
        parent.FieldSet.Add(PlayerDescriptionManager.Instance.ActiveBatsman, false);
      }

      // Records per batsman that a field has been set, so the flag stays keyed by whoever is the
      // active batsman at the time of the call.
      parent.FieldSet[PlayerDescriptionManager.Instance.ActiveBatsman] = true;

      // Maps a running integer to each position name in the enumeration order of Position.Keys;
      // that integer is the key that weightings, best and the index lists use throughout, so they
      // all follow this order.
      Dictionary<int, string> possibleField = new Dictionary<int, string>();

      int key = 0;
      
      foreach(string fieldPosition in FieldSettingManager.Instance.Position.Keys)
      {
        possibleField.Add(key, fieldPosition);
        key++;
      }

      // weightings holds one score per position key; indexes holds the same keys and is the list
      // that sorting rearranges, so weightings itself never moves.
      List<float> weightings = new List<float>();
      List<float> played = new List<float>();
      List<int> indexes = new List<int>();

      float total = 1;

      // Spin is detected here by the two spin types, while some later checks match the type name
      // containing SPIN instead.
      bool isSpinBowling = (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin
        || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin);

      PlayerDescription.HandType battingHand = PlayerDescriptionManager.Instance.List[ parent.Batsman[0].Name ].BattingHand;
      PlayerDescription.HandType nextBattingHand = PlayerDescriptionManager.Instance.List[ parent.Batsman[1].Name ].BattingHand;

      // Work out probabilities based upon facing or not facing
      if(parent.InningNumber < 4)
      foreach(int key2 in possibleField.Keys)
      {
        // location[0] is an angle in degrees and location[1] a distance as a fraction of the
        // boundary radius; above 0.5 is treated as outfield and 0.13 or less as close. location[2]
        // and location[3] are position multipliers for limited-overs and Test modes.
        float[] location = FieldSettingManager.Instance.Position[ possibleField[key2] ];
        
        // The score is the runs the facing batsman has hit at this position this innings; a
        // batsman with no statistics yet, or no runs there, scores 0.
        if(parent.InningStatistics[ parent.InningNumber ].Batsman.ContainsKey(parent.Batsman[ parent.InningStatistics[ parent.InningNumber ].Facing ].Name) && parent.InningStatistics[ parent.InningNumber ].Batsman[parent.Batsman[ parent.InningStatistics[ parent.InningNumber ].Facing ].Name].RunsScored.ContainsKey(possibleField[key2]))
        {
          weightings.Add( parent.InningStatistics[ parent.InningNumber ].Batsman[parent.Batsman[ parent.InningStatistics[ parent.InningNumber ].Facing ].Name].RunsScored[possibleField[key2]] );
          played.Add(1);
        }
        else
        {
          weightings.Add(0);
          played.Add(0);
        }

        // Against pace, positions nearer than 0.25 get -1, which keeps them out of every
        // positive-weight pool below; only slip names are lifted back, through the absolute value
        // taken when slips are multiplied by 1000.
        if(location[1] < 0.25f && !isSpinBowling)
        {
          weightings[weightings.Count - 1] = -1;
        }

        if(weightings.Count > key2)
        {
          total = total + weightings[key2];
        }
        else
        {
          total = total + 0;
        }

        indexes.Add(key2);
      }

      // Batting hand of the facing batsman, used for the Test spin boosts and for the off/leg
      // split of the run wheel.
      bool rightHandBat = PlayerDescriptionManager.Instance.List[ parent.Batsman[parent.InningStatistics[ parent.InningNumber ].Facing].Name].BattingHand == PlayerDescription.HandType.Right;

      // Cleared here and set again only when a slip is actually placed below, so after the call it
      // tells whether this field contains a slip.
      PlayerDescriptionManager.Instance.ActiveBowlerDescription.Slip = false;

      // Starting slip count: 1 for spinners, and for pace 3 in Test and 1 otherwise.
      int slipsNeeded = (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToUpper().IndexOf("SPIN") != -1) ? 1 : ( parent.Mode == GameInstance.GameMode.Test ? 3 : 1 );

      // Check if needs to up slips
      if(parent.Mode != GameInstance.GameMode.Test)
      {
        // True once more than a fifth of the maximum overs have been bowled, e.g. more than 4
        // overs of a 20-over innings.
        bool isRunning = parent.InningStatistics[ parent.InningNumber ].Over.Count > (parent.MaximumOvers / 5.0f);
     
        // Runs per wicket, with zero wickets treated as one so the division is defined.
        float average = parent.InningStatistics[ parent.InningNumber ].Runs / ( parent.InningStatistics[ parent.InningNumber ].Wickets > 0 ? parent.InningStatistics[ parent.InningNumber ].Wickets : 1 );

        if(parent.Mode == GameInstance.GameMode.OneDay)
        {
          // In one-day mode, a window run rate above 6 or 40 or more runs per wicket removes the
          // slip.
          if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 6 || average >= 40)
          {
            slipsNeeded = 0;
          }
          else if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 5 || average >= 25)
          {
            slipsNeeded = 1;
          }
          else
          {
            slipsNeeded = 1;
          }
        }
        else if(parent.Mode == GameInstance.GameMode.T20)
        {
          if( (parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 8 && isRunning) || average <= 20 )
          {
            slipsNeeded = 1;
          }
          else if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate < 8 || average <= 20)
          {
            slipsNeeded = 1;
          }
          else if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate < 9 || average <= 40)
          {
            slipsNeeded = 1;
          }
          else
          {
            slipsNeeded = 0;
          }

          float rash = PlayerDescriptionManager.Instance.List[ parent.Batsman[parent.InningStatistics[ parent.InningNumber ].Facing].Name].Rash;

          // A batsman with Rash of 0.5 or more keeps at least one slip in T20.
          if(rash >= 0.5f)
          {
            slipsNeeded = System.Math.Max(slipsNeeded, 1);
          }
        }

        if(parent.Mode == GameInstance.GameMode.Beach)
        {
          slipsNeeded = 1;
        }

        // The slip count is kept only while the current partnership is under 50: 20 runs gives
        // ceil(1 - 0.4) = 1, and 50 or more gives ceil(0) = 0, which clears it.
        slipsNeeded *= (int)System.Math.Ceiling(1.0f - System.Math.Min(1.0f, parent.InningStatistics[ parent.InningNumber ].CurrentPartnership.Runs / 50.0f));

        if(slipsNeeded == 0)
        {
          // With no slip left, timing sets the count to 2*(1 - Timing/100) rounded: Timing 80
          // gives 0.9, truncated to 0; Timing 60 gives 1.3, so 1; Timing 20 gives 2.1, so 2.
          slipsNeeded = (int)( (1.0f - (PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100.0f)) * 2 + 0.5f );
        }
      }

      // Ceiling applied to the slip count in the clamp below; the Test rules replace both values.
      int maxSlipsAllowed = slipsNeeded;

      // restrictive second slipsNeeded
      if(parent.Mode == GameInstance.GameMode.Test)
      {
        // Integer runs per wicket, with zero wickets counted as one; e.g. 260 for 3 gives 86 and
        // so 2 slips.
        int average = parent.InningStatistics[ parent.InningNumber ].Runs / ( parent.InningStatistics[ parent.InningNumber ].Wickets > 0 ? parent.InningStatistics[ parent.InningNumber ].Wickets : 1 );

        if(average >= 100)
        {
          slipsNeeded = 1;
        }
        else if(average >= 50)
        {
          slipsNeeded = 2;
        }
        else
        {
          slipsNeeded = 3;
        }

        maxSlipsAllowed = slipsNeeded;

        // In this Test branch a poorly timing batsman overrides the average: Timing up to 33
        // forces 3 slips, and up to 66 forces 2.
        if( ( PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100.0f ) <= 0.33f )
        {
          if(parent.Mode == GameInstance.GameMode.Test)
          {
            slipsNeeded = 3;
            maxSlipsAllowed = 3;
          }
          else
          {
            slipsNeeded = 2;
            maxSlipsAllowed = 2;
          }
        }
        else if( ( PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100.0f ) <= 0.66f )
        {
          if(parent.Mode == GameInstance.GameMode.Test)
          {

            slipsNeeded = 2;
            maxSlipsAllowed = 2;
          }
          else
          {

            slipsNeeded = 1;
            maxSlipsAllowed = 1;
          }
        }

      }

      // Clamps to the ceiling but never below 1 here; later steps can still lower the count to 0.
      slipsNeeded = System.Math.Max(1, System.Math.Min(slipsNeeded, maxSlipsAllowed));

      // Name fragments that bar a position from placement. Any name containing 'short' or 'silly'
      // is skipped, unless the Test spin rules below boost short leg or silly point and remove the
      // fragment so that position becomes eligible.
      List<string> slipPositions = new List<string>();

      slipPositions.Add("short");
      slipPositions.Add("silly");
      
      // Adjust weightings based upon probabilities
      for(int i = 0; i < weightings.Count; i++)
      {
        float[] location = FieldSettingManager.Instance.Position[ possibleField[indexes[i]] ];

        for(int j = 0; j < parent.SlogOver.Count; j++)
        {
          if(parent.InningStatistics[ parent.InningNumber ].Over.Count >= parent.SlogOver[j][0]
            && parent.InningStatistics[ parent.InningNumber ].Over.Count <= parent.SlogOver[j][1])
          {
            break;
          }
        }

        // Weights of 0 up to just under 2, including unscored positions, become 1, so every
        // position that is not excluded starts with a usable weight; -1 exclusions stay negative.
        if(weightings[indexes[i]] < 2 && weightings[indexes[i]] >= 0)
        {
          weightings[indexes[i]] = 1;
        }

        // While slips are wanted, every slip name is raised to at least 1000, including -1
        // exclusions via the absolute value. That puts slips at the top of the ranking and outside
        // the 0..1000 band used for sector sums and radius changes.
        if(slipsNeeded > 0 && possibleField[indexes[i]].IndexOf("slip") != -1)
        {
          weightings[indexes[i]] = System.Math.Abs(weightings[indexes[i]] * 1000);
        }

        // Only weights below 1000 get the position multiplier, location[3] in Test and location[2]
        // otherwise; negative weights stay negative if the multiplier is positive.
        if(weightings[indexes[i]] < 1000)
        {
          weightings[indexes[i]] = weightings[indexes[i]] * (parent.Mode == GameInstance.GameMode.Test ? location[3] : location[2]);

          if(parent.Mode != GameInstance.GameMode.Test)
          {
            // For limited-overs spin, names containing '3rd' or 'fine leg' are divided by 5 and
            // long-on and long-off are multiplied by 5; for pace, names containing '3rd' are
            // multiplied by 10.
            if(isSpinBowling)
            {
              if(possibleField[indexes[i]].IndexOf("3rd") != -1 || possibleField[indexes[i]].IndexOf("fine leg") != -1)
              {
                weightings[indexes[i]] = weightings[indexes[i]] / 5.0f;
              }
              else if(possibleField[indexes[i]].IndexOf("long-on") != -1 || possibleField[indexes[i]].IndexOf("long-off") != -1)
              {
                weightings[indexes[i]] = weightings[indexes[i]] * 5.0f;
              }
            }
            else if(possibleField[indexes[i]].IndexOf("3rd") != -1)
            {
              weightings[indexes[i]] = weightings[indexes[i]] * 10.0f;
            }
          }
          else
          {
            if(isSpinBowling)
            {
              // In Test spin, short leg or silly point gets a hundredfold boost depending on
              // batting hand, bowling hand and spin type, and its fragment leaves slipPositions so
              // the boosted spot can be chosen.
              if(rightHandBat)
              {
                if
                (
                  (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin) 
                    || (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin)
                )
                {
                  if(possibleField[indexes[i]].IndexOf("short leg") != -1)
                  {
                    weightings[indexes[i]] = weightings[indexes[i]] * 100;

                    slipPositions.Remove("short");
                  }
                }
                else if(((PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                  || (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin)) && possibleField[indexes[i]].IndexOf("silly point") != -1)
                {
                  weightings[indexes[i]] = weightings[indexes[i]] * 100;

                  slipPositions.Remove("silly");
                }
              }
              else if
              (
                (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin) 
                  || (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin)
              )
              {
                if(possibleField[indexes[i]].IndexOf("short leg") != -1)
                {
                  weightings[indexes[i]] = weightings[indexes[i]] * 100;

                  slipPositions.Remove("short");
                }
              }
              else if(PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin
                || (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin))
              {
                if(possibleField[indexes[i]].IndexOf("silly point") != -1)
                {
                  weightings[indexes[i]] = weightings[indexes[i]] * 100;

                  slipPositions.Remove("silly");
                }
              }
            }
          }

        }
      }

      // Order from most favourable to least
      for(int i = 0; i < weightings.Count; i++)
      {
        // Exchange sort of indexes by weighting, highest first: after pass i, indexes[i] holds the
        // key of the largest remaining weighting.
        for(int j = i + 1; j < weightings.Count; j++)
        {
          if(weightings[indexes[j]] > weightings[indexes[i]])
          {
            int temp = indexes[j];
            indexes[j] = indexes[i];
            indexes[i] = temp;
          }
        }
      }

      float curWeight = 0;

      // Despite the names, curSlips counts fielders placed beyond distance 0.5 and maxSlips caps
      // them; slipsPlaced and slipsNeeded count actual slip positions.
      int curSlips = 0;
      int fieldersPlaced = 0;

      int maxSlips = 5;

      // Each FieldRestrictions entry is [first over, end over, limit]. When the overs bowled fall
      // in [first, end), its limit becomes the starting outfield cap, and the last matching entry
      // wins.
      for(int i = 0; i < parent.FieldRestrictions.Count; i++)
      {
        if(parent.InningStatistics[ parent.InningNumber ].Over.Count >= parent.FieldRestrictions[i][0]
          && parent.InningStatistics[ parent.InningNumber ].Over.Count < parent.FieldRestrictions[i][1])
        {
          maxSlips = parent.FieldRestrictions[i][2];
        }
      }

      List<float> anglesDone = new List<float>();
      List<float> lenDone = new List<float>();

      // Only place fielders up to the maximum amount allowed
      int attempts = 0;

      int curBacks = 0;
      int curFronts = 0;
      int slipsPlaced = 0;

      if(parent.Mode == GameInstance.GameMode.Test)
      {
        // Run rate is the larger of the overall and window rates, scaled down before 15 overs.
        // E.g. 3.0 after 30 overs with Timing 70 gives floor(2.1) = 2; minus 1 is 1, which is
        // raised to the floor of 2.
        float runRate = System.Math.Max(parent.InningStatistics[ parent.InningNumber ].RunRate, parent.InningStatistics[ parent.InningNumber ].WindowRunRate);

        runRate *= System.Math.Min(1.0f, parent.InningStatistics[ parent.InningNumber ].Over.Count / 15.0f);

        maxSlips = (int)System.Math.Max(2, System.Math.Min(5, System.Math.Floor(runRate * PlayerDescriptionManager.Instance.List[ parent.Batsman[parent.InningStatistics[ parent.InningNumber ].Facing].Name].Timing / 100.0f)) - 1);

        if(maxSlips < 0)
        {
          maxSlips = 0;
        }

        // In Test the slip count follows the outfield cap: 4 or more outfielders allow no slips, 3
        // allow one and 2 allow two.
        if(maxSlips > 3)
        {
          slipsNeeded = 0;
        }
        else if(maxSlips > 2)
        {
          slipsNeeded = 1;
        }
        else if(maxSlips > 1)
        {
          slipsNeeded = 2;
        }
        else
        {
          slipsNeeded = 3;
        }
      }
      else
      {
        // Limited-overs caps come from the larger of window and overall run rates, divided by 1.5
        // in T20 or 1.25 in one-day and rounded. E.g. a T20 window rate of 9 gives 6 and an
        // overall 7.5 gives 5, so 6. The starting restriction then caps the result, and it is
        // raised to at least 2.
        int restriction = maxSlips;

        if(parent.Mode == GameInstance.GameMode.T20)
        {
          maxSlips = (int)(parent.InningStatistics[ parent.InningNumber ].WindowRunRate / 1.5f + 0.5f);
        }
        else if(parent.Mode == GameInstance.GameMode.OneDay)
        {
          maxSlips = (int)(parent.InningStatistics[ parent.InningNumber ].WindowRunRate / 1.25f + 0.5f);
        }

        if(parent.Mode == GameInstance.GameMode.T20)
        {
          maxSlips = System.Math.Max(maxSlips, (int)(parent.InningStatistics[ parent.InningNumber ].RunRate / 1.5f + 0.5f));
        }
        else if(parent.Mode == GameInstance.GameMode.OneDay)
        {
          maxSlips = System.Math.Max(maxSlips, (int)(parent.InningStatistics[ parent.InningNumber ].RunRate / 1.25f + 0.5f));
        }

        if(maxSlips > restriction)
        {
          maxSlips = restriction;
        }

        if(maxSlips < 2)
        {
          maxSlips = 2;
        }
      }

      // Counts outfield positions whose weight is above 1 after scaling; the outfield cap cannot
      // exceed this count.
      int weightedOutfield = 0;

      for(int i = 0; i < weightings.Count; i++)
      {
        float[] location = FieldSettingManager.Instance.Position[ possibleField[indexes[i]] ];

        if(location[1] > 0.5f && weightings[indexes[i]] > 1)
        {
          weightedOutfield++;
        }
      }

      maxSlips = System.Math.Min(weightedOutfield, maxSlips);

      // Sums positive infield weights below 1000 into eight 45-degree sectors by location[0]; e.g.
      // 100 degrees lands in sector 2. Each placed infielder's radius is later set from its share
      // of its sector's sum.
      float[] bestWeightings = new float[8];
      // Keeps outfield positions, in ranked order, unless location[0] is within 45 of an already
      // kept outfield position weighted above 1. The count of these spread boundary spots caps the
      // outfield again.
      List<int> polarBlocked = new List<int>();

      for(int i = 0; i < weightings.Count; i++)
      {
        float[] location = FieldSettingManager.Instance.Position[ possibleField[indexes[i]] ];

        if(location[1] <= 0.5f && weightings[indexes[i]] < 1000)
        {
          curWeight += weightings[indexes[i]];
        }

        if(location[1] <= 0.5f && weightings[indexes[i]] > 0 && weightings[indexes[i]] < 1000)
        {
          bestWeightings[(int)(location[0] / 45.0f)] += weightings[indexes[i]];
        }

        if(location[1] > 0.5f && weightings[indexes[i]] >= 0)
        {
          bool covered = false;

          for(int j = 0; j < polarBlocked.Count; j++)
          {
            if(i != polarBlocked[j])
            {
              int other = polarBlocked[j];

              float[] otherLocation = FieldSettingManager.Instance.Position[ possibleField[indexes[other]] ];

              if(otherLocation[1] > 0.5f && weightings[indexes[other]] > 1 && System.Math.Abs(location[0] - otherLocation[0]) < 45)
              {
                covered = true;
                break;
              }
            }
          }

          if(!covered)
          {
            polarBlocked.Add(i);
          }
        }
      }

      maxSlips = System.Math.Min(polarBlocked.Count, maxSlips);

      // outfield caps infield placements, not outfielders; it starts at 9 minus the outfield cap,
      // so the two caps share nine spots.
      int outfield = 10;

      if(parent.Mode != GameInstance.GameMode.Test)
      {
        float scale = 1;
        float windowRunRate = parent.InningStatistics[ parent.InningNumber ].WindowRunRate;

        if(parent.Mode == GameInstance.GameMode.OneDay)
        {
          if(windowRunRate > 6)
          {
            scale = 1.0f;
          }
          else if(windowRunRate > 5)
          {
            scale = 0.9f;
          }
          else if(windowRunRate > 4)
          {
            scale = 0.8f;
          }
          else
          {
            scale = 0.75f;
          }
        }
        else if(parent.Mode == GameInstance.GameMode.T20)
        {
          if(windowRunRate > 7)
          {
            scale = 1.0f;
          }
          else if(windowRunRate > 6)
          {
            scale = 0.9f;
          }
          else if(windowRunRate > 5)
          {
            scale = 0.8f;
          }
          else
          {
            scale = 0.75f;
          }
        }
        else
        {
          scale = 1.0f;
        }

        // E.g. maxSlips 4 with scale 0.75 gives ceil(3.5) = 4, so the infield cap is 5.
        outfield = 9 - (int)System.Math.Min(maxSlips, System.Math.Ceiling(maxSlips * scale + 0.5f));
      }
      else
      {
        outfield = 9 - maxSlips;
      }

      // Limits non-slip fielders at distance 0.13 or less. A faster window rate removes them, Test
      // spin keeps up to 2 while the window rate is at most 3.5, and limited-overs pace keeps the
      // default of 1.
      int maxCloseFielders = 1;

      if(parent.Mode == GameInstance.GameMode.Test)
      {
        if(!isSpinBowling)
        {
          if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 3.5f)
          {
            maxCloseFielders = 0;
          }
          else
          {
            maxCloseFielders = 1;
          }
        }
        else if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 3.75f)
        {
          maxCloseFielders = 0;
        }
        else if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 3.5f)
        {
          maxCloseFielders = 1;
        }
        else
        {
          maxCloseFielders = 2;
        }
      }
      else if(isSpinBowling)
      {
        if(parent.Mode == GameInstance.GameMode.OneDay)
        {
          if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 5)
          {
            maxCloseFielders = 0;
          }
          else
          {
            maxCloseFielders = 1;
          }
        }
        else if(parent.InningStatistics[ parent.InningNumber ].WindowRunRate > 7)
        {
          maxCloseFielders = 0;
        }
        else
        {
          maxCloseFielders = 1;
        }
      }

      int infieldPlaced = 0;
      int closePlaced = 0;

      if(parent.Mode != GameInstance.GameMode.Test)
      {
        // In limited-overs, slips and outfielders share four spots: an outfield cap of 4 leaves no
        // slips, and a cap of 2 leaves up to 2.
        slipsNeeded = System.Math.Max(0, System.Math.Min(slipsNeeded, 4 - maxSlips));
      }

      // Caps fielders behind square (positive cosine of the angle) at this many, while 9 minus it
      // caps those in front.
      int restrictedSlips = 3;

      float offSideRuns = 0;
      float legSideRuns = 0;

      BatsmanStatistics facingStatistics = parent.InningStatistics[ parent.InningNumber ].Batsman[parent.Batsman[ parent.InningStatistics[ parent.InningNumber ].Facing ].Name];

      // Splits the batsman's eight-sector run wheel by side. Sectors whose angle has a
      // non-negative cosine count as leg side for a right-hander and off side for a left-hander.
      if(facingStatistics.Wheel.Length > 0)
      {
        for(int i = 0; i < 8; i++)
        {
          float wheelAngle = i / 8.0f * 360;

          if(System.Math.Cos(wheelAngle / 180.0f * System.Math.PI) >= 0)
          {
            if(rightHandBat)
            {
              legSideRuns += facingStatistics.Wheel[i];
            }
            else
            {
              offSideRuns += facingStatistics.Wheel[i];
            }
          }
          else if(rightHandBat)
          {
            offSideRuns += facingStatistics.Wheel[i];
          }
          else
          {
            legSideRuns += facingStatistics.Wheel[i];
          }
        }
      }

      if(offSideRuns + legSideRuns > 10 && legSideRuns / (offSideRuns + legSideRuns) > 0.5f)
      {
        restrictedSlips = 3;
      }

      List<string> placedPositions = new List<string>();

      // A batsman with Timing under 75 keeps one slip even where earlier rules removed it.
      if(slipsNeeded == 0 && PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100.0f < 0.75f)
      {
        slipsNeeded = 1;
      }

      string slipPosition = "";

      // With exactly one slip, only the position named '2nd slip' may take it; the placement loop
      // rejects every other slip name while this string is set.
      if(slipsNeeded == 1)
      {
        slipPosition = "2nd slip";
      }

      // Beach uses no slips and no outfielders, an infield cap of 5 and at most 2 behind square.
      // Hong Kong Sixes allows up to 5 outfielders and starts with no infield allowance, which
      // only the increases inside the placement loop raise.
      if(parent.Mode == GameInstance.GameMode.Beach)
      {
        slipsNeeded = 0;
        maxSlips = 0;
        outfield = 5;
        restrictedSlips = 2;
      }
      else if(parent.Mode == GameInstance.GameMode.HongKongSixes)
      {
        slipsNeeded = 0;
        maxSlips = 5;
        outfield = 0;
        restrictedSlips = 3;
      }

      // best holds per-pass scores keyed by position; indexes2 is the per-pass ranking built from
      // them.
      float[] best = new float[possibleField.Count];
      int[] indexes2 = new int[possibleField.Count];

      // Each pass places at most one fielder, so the loop repeats until parent.Fielders positions
      // are filled; attempts counts passes and relaxes several checks as it grows.
      while(fieldersPlaced < parent.Fielders)
      {
        // Every pass restarts from the base weightings in sorted order, so penalties for placed
        // fielders are recomputed rather than compounded across passes.
        for(int i = 0; i < weightings.Count; i++)
        {
          indexes2[i] = indexes[i];
          best[ indexes2[i] ] = weightings[ indexes[i] ];
        }

        for(int i = 0; i < weightings.Count; i++)
        {
          float[] location = FieldSettingManager.Instance.Position[ possibleField[indexes[i]] ];

          for(int j = 0; j < placedPositions.Count; j++)
          {
            float[] target = FieldSettingManager.Instance.Position[placedPositions[j]];

            float diff = Diff2(location[0], target[0]);

            // For each placed position the candidate's score is multiplied by min(1, Diff2/π/4). A
            // Diff2 result of 4π or more leaves the score unchanged, and a smaller result scales
            // it down in proportion.
            best[indexes[i]] = best[indexes[i]] * System.Math.Min(1, diff / (float)System.Math.PI / 4);
          }
        }

        for(int i = 0; i < weightings.Count; i++)
        {
          for(int j = i + 1; j < weightings.Count; j++)
          {
            if(best[indexes2[j]] > best[indexes2[i]])
            {
              int temp = indexes2[j];
              indexes2[j] = indexes2[i];
              indexes2[i] = temp;
            }
          }
        }

        // Walks candidates best first and stops at the first one that passes every check.
        for(int j = 0; j < weightings.Count; j++)
        {
          int i = indexes2[j];

          bool requireExtra = false;

          for(int k = 0; k < slipPositions.Count; k++)
          {
            if(possibleField[i].IndexOf(slipPositions[k]) != -1)
            {
              requireExtra = true;
              break;
            }
          }

          if(!requireExtra)
          {
            float[] location = FieldSettingManager.Instance.Position[possibleField[i]];

            // The angle is converted from degrees to radians for the trigonometry and for Diff.
            float angle = (float)(location[0] / 360 * System.Math.PI * 2);
            float distance = location[1];

            // Infielders are pulled slightly in by a factor from 0.9 to 1.0 that rises with
            // LastAggro: 100 gives 0.95, and 200 or more gives 1.0; outfielders use the full
            // radius.
            float maximumRadius = 0.9f + System.Math.Min(0.1f, parent.InningStatistics[ parent.InningNumber ].LastAggro / 200.0f * 0.1f);

            // If close to boundary
            if(distance > 0.5f)
            {
              maximumRadius = 1.0f;
            }

            bool isBack = false;

            if(System.Math.Cos(angle) > 0)
            {
              isBack = true;
            }

            int negRange = (9 - restrictedSlips);

            // Coordinates lie on an ellipse around the pitch, built from the boundary's width and
            // height radii, so distance is a fraction of the boundary in each direction.
            float radii_h_x = (float)(Pitch.Instance.Position.X + System.Math.Cos(angle) * (distance * Field.Instance.BoundaryRadiusW * maximumRadius));
            float radii_h_y = (float)(Pitch.Instance.Position.Y + System.Math.Sin(angle) * (distance * Field.Instance.BoundaryRadiusH * maximumRadius));

			if(PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin
				|| PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
			{
				// Against spin a slip stands at a quarter of its nominal distance, without the
				// radius factor.
				if(possibleField[i].IndexOf("slip") != -1)
				{
					radii_h_x = (float)(Pitch.Instance.Position.X + System.Math.Cos(angle) * (distance / 4 * Field.Instance.BoundaryRadiusW));
					radii_h_y = (float)(Pitch.Instance.Position.Y + System.Math.Sin(angle) * (distance / 4 * Field.Instance.BoundaryRadiusH));
				}
			}

            // Non-slip spots are shifted by half the pitch width and length; this check lowercases
            // the name, unlike the others.
            if(possibleField[i].ToLower().IndexOf("slip") == -1)
            {
              radii_h_x = radii_h_x + PitchDescription.PITCH_WIDTH / 2;
              radii_h_y = radii_h_y + PitchDescription.PITCH_LENGTH / 2;
            }

            bool loosenRestrictions = false;

            // Placement happens only inside this block. Outside Test, an infield candidate is
            // passed over until the outfield cap is reached or ten passes have gone by, so
            // boundary fielders are placed first.
            if(parent.Mode == GameInstance.GameMode.Test || curSlips >= maxSlips || distance > 0.5f || attempts >= 10)
            {
              // Rejects a candidate that shares a side (cosine sign) with an earlier fielder and
              // is too close by Diff. For two inner-ring fielders between 0.1 and 0.5, the minimum
              // gap is max(15, 45 - attempts) degrees; for two outfielders it is max(35, 45 -
              // attempts). After 20 passes these are 25 and 35.
              for(int k = 0; k < anglesDone.Count; k++)
              {
                float c1 = (float)System.Math.Cos(angle);
                float c2 = (float)System.Math.Cos(anglesDone[k]);

                if
                (
                  System.Math.Sign(c1) == System.Math.Sign(c2)
                )
                {
                  if(possibleField[i].IndexOf("slip") == -1 && distance > 0.1f && distance <= 0.5f
                    && lenDone[k] <= 0.5f && lenDone[k] > 0.1f && Diff(angle, anglesDone[k]) < System.Math.Max(15, 45 - attempts) / 360.0f * System.Math.PI * 2)
                  {
                    loosenRestrictions = true;
                    break;
                  }
                  else if(distance > 0.5f && lenDone[k] > 0.5f && Diff(angle, anglesDone[k]) < System.Math.Max(35, 45 - attempts) / 360.0f * System.Math.PI * 2)
                  {
                    loosenRestrictions = true;
                    break;
                  }
                }
              }

              // Behind square, a candidate is refused once restrictedSlips fielders are there, or
              // once two are there if it is an outfielder; in front, it is refused once negRange
              // fielders are there.
              if((isBack && curBacks > restrictedSlips - 1) || (isBack && curBacks > 1 && distance > 0.5f))
              {
                loosenRestrictions = true;
              }

              if(!isBack && curFronts > negRange - 1)
              {
                loosenRestrictions = true;
              }

              // When the front is full and more than one fielder is behind, the infield cap grows,
              // so the remaining fielders can still be given inner spots.
              if(curFronts >= negRange && curBacks > 1)
              {
                outfield++;
              }
              
              // After five passes with the infield cap reached, one spot moves from the outfield
              // cap to the infield cap.
              if(attempts > 5 && infieldPlaced >= outfield)
              {
                outfield++;
                maxSlips--;
              }

              // Caps on outfielders and infielders are checked against the count after this
              // placement, hence the + 1.
              if(distance > 0.5f && curSlips + 1 > maxSlips)
              {
                loosenRestrictions = true;
              }

              if(distance <= 0.5f && infieldPlaced + 1 > outfield)
              {
                loosenRestrictions = true;
              }

              // Close fielders count against maxCloseFielders only when they are not slips.
              if(distance <= 0.13f && closePlaced >= maxCloseFielders && possibleField[i].IndexOf("slip") == -1)
              {
                loosenRestrictions = true;
              }

              // Slips stop at slipsNeeded, and against spin at one.
              if(possibleField[i].IndexOf("slip") != -1 && slipsPlaced + 1 > slipsNeeded)
              {
                loosenRestrictions = true;
              }

              if(possibleField[i].IndexOf("slip") != -1 && slipsPlaced > 0)
              {
                if(PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin
                  || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                {
                  loosenRestrictions = true;
                }
              }

              // A position name can be used only once per field.
              if(placedPositions.Contains( possibleField[i] ))
              {
                loosenRestrictions = true;
              }

              if(possibleField[i].IndexOf("slip") != -1 && slipPosition.Length > 0 && possibleField[i].CompareTo(slipPosition) != 0)
              {
                loosenRestrictions = true;
              }
                  
              // Outside Test, slips whose name begins with a digit above 2 are refused. This
              // parses the first character, so every name containing 'slip' must start with a
              // digit or Int32.Parse throws FormatException.
              if(possibleField[i].IndexOf("slip") != -1 && parent.Mode != GameInstance.GameMode.Test && System.Int32.Parse("" + possibleField[i][0]) > 2)
              {
                loosenRestrictions = true; 
              }

              if(!loosenRestrictions)
              {
                placedPositions.Add(possibleField[i]);

                if(possibleField[i].IndexOf("slip") != -1)
                {
                  slipsPlaced++;

                  // Marks the bowler as having a slip for this field, after the reset at the start
                  // of the call.
                  PlayerDescriptionManager.Instance.ActiveBowlerDescription.Slip = true;
                }

                // Outfielders count toward the outfield cap and everyone else toward the infield
                // cap.
                if(distance > 0.5f)
                {
                  curSlips++;
                }
                else
                {
                  infieldPlaced++;
                  // An infielder weighted between 0 and 1000 moves in by its share of its sector's
                  // sum. E.g. weight 6 in a sector totalling 12 gives 1 - 0.75*0.5 = 0.625, or
                  // 0.5625 after the Test factor, which is raised to the 0.6 floor. Positions
                  // nearer than 0.4 keep the full radius.
                  if(weightings[i] < 1000 && weightings[i] > 0)
                  {
                    // The angle goes back to degrees to pick the same 45-degree sector used when
                    // summing bestWeightings.
                    int index = (int)( (angle / System.Math.PI * 180) / 45 );

                    maximumRadius = 1.0f - (parent.Mode == GameInstance.GameMode.Test ? 0.75f : 0.75f) * System.Math.Min(1.0f, weightings[i] / bestWeightings[index]);

                    int facing = parent.InningStatistics[ parent.InningNumber ].Facing;

                    if(parent.Mode == GameInstance.GameMode.Test)
                    {
                      maximumRadius *= 0.9f;
                    }

                    if(maximumRadius < 0.6f)
                    {
                      maximumRadius = 0.6f;
                    }

                    // Jitters the radius down by up to 2.5% using r.NextDouble().
                    maximumRadius = maximumRadius * (0.975f + (float)r.NextDouble() * 0.025f);

                    if(distance < 0.4f)
                    {
                      maximumRadius = 1.0f;
                    }
                  }

                  // Recomputes the coordinates with the final radius, replacing those worked out
                  // before the checks.
                  radii_h_x = (float)( Pitch.Instance.Position.X  + System.Math.Cos(angle) * (distance * Field.Instance.BoundaryRadiusW * maximumRadius) );
                  radii_h_y = (float)( Pitch.Instance.Position.Y  + System.Math.Sin(angle) * (distance * Field.Instance.BoundaryRadiusH * maximumRadius) );

				  // The recompute above overwrote the quarter-distance spot for a slip against
				  // spin, so it is applied again.
				  if(PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin
                 		|| PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
					{
						if(possibleField[i].IndexOf("slip") != -1)
						{
							radii_h_x = (float)(Pitch.Instance.Position.X + System.Math.Cos(angle) * (distance / 4 * Field.Instance.BoundaryRadiusW));
							radii_h_y = (float)(Pitch.Instance.Position.Y + System.Math.Sin(angle) * (distance / 4 * Field.Instance.BoundaryRadiusH));
						}
					}
                }
                
                // Fielder slots fill in placement order, so parent.Fielder must hold at least
                // parent.Fielders entries.
                parent.Fielder[fieldersPlaced].Position = new Vector3D( radii_h_x, radii_h_y, 0);
                parent.Fielder[fieldersPlaced].OriginalPosition = new Vector3D( radii_h_x, radii_h_y, 0);
                parent.Fielder[fieldersPlaced].FieldPosition = possibleField[i];
                
                if(distance <= 0.13f)
                {
                  closePlaced++;
                }

                // Angles are stored in radians, the unit the same-side spacing check compares with
                // Diff.
                anglesDone.Add(angle);
                lenDone.Add(distance);

                fieldersPlaced++;

                if(isBack)
                {
                  curBacks++;
                }
                else
                {
                  curFronts++;
                }

                // Stops after one placement so the next pass re-scores candidates against the new
                // fielder.
                break;
              }
            }
          }
        }

        // Between passes the infield cap grows while both caps together sum to fewer than
        // parent.Fielders; e.g. with 10 fielders, caps of 4 and 5 sum to 9, so the infield cap
        // becomes 6.
        if(maxSlips + outfield <= (parent.Fielders - 1))
        {
          outfield++;
        }

        attempts++;

        // Unless QuickSim is set, the loader is updated on the first pass and then on every
        // even-numbered pass.
        if(!parent.QuickSim)
        {
          if(attempts == 1 || attempts % 2 == 0)
            Game.UpdateLoader(1.5f, false, 250, true);
        }
      }
      
      // FixField runs only for a left-handed active batsman, and only after every fielder has been
      // placed.
      if(PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == PlayerDescription.HandType.Left)
      {
		FixField();
      }
    }
  }
}
