/*
 * Runs the end-of-season career moves for the career player and ages every player in the league.
 * Both transfer methods rate a club by the mean OriginalSkill of its up to six best bowlers and
 * the mean OriginalTiming of its up to six best batsmen, counting only values above 39. A club the
 * player beats in either rating may make an offer, with a chance scaled by Popularity, and the
 * four best-rated offers go to a GameStateOffer screen that is pumped in a blocking loop. The
 * player then moves or a renewal notice is shown; the vertical path first builds the next stage's
 * domestic clubs and, on acceptance, replaces every domestic club in TeamManager. AgeRetirePlayers
 * replaces retirees with newly named players who keep the old description object, and all three
 * methods read and write the shared TeamManager and PlayerDescriptionManager singletons.
 */
using System;
using System.Collections.Generic;

namespace Cricket {
  namespace Main {
    public partial class GameInstance {
      /// <summary>
      /// Rates the career player's club and every other domestic club on the mean of their top six bowlers
      /// (OriginalSkill over 39) and top six batsmen (OriginalTiming over 39), offers moves to
      /// clubs the player outclasses in either skill, and either transfers the player or announces
      /// a renewal.
      /// </summary>
      public void OfferHorizontalTransfer() {
        // The career player's description is read once here and used for every comparison and
        // salary below.
        GameObject.PlayerDescription player = GameObject.PlayerDescriptionManager.Instance.List[FindCareerPlayer()];
        // Seeded from the clock, so the offers made differ from run to run, unlike the name-seeded
        // generator in OfferVerticalTransfer.
        Random rand = new Random((int)DateTime.Now.Ticks);
        // Maps each offering club to [bowler mean, batsman mean, average of the two, salary], the
        // same layout as playerTeamScored, which GameStateOffer receives for comparison.
        Dictionary<string, float[]> transferOffers = new Dictionary<string, float[]>();
        float[] playerTeamScored = null;
        string team = FindPlayerTeam();
        // These lists hold positions in the squad, not player names, so each lookup goes back
        // through Squad[index].
        List<int> bowlers = new List<int>();
        List<int> batsmen = new List<int>();
        // A squad member counts as a bowler when OriginalSkill is above 39 and as a batsman when
        // OriginalTiming is above 39; one player can be both or neither.
        for (int j = 0; j < GameObject.TeamManager.Instance.TeamList[team].Squad.Count; j++) {
          if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[j]].OriginalSkill > 39) {
            bowlers.Add(j);
          }

          if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[j]].OriginalTiming > 39) {
            batsmen.Add(j);
          }
        }

        // Exchange sort into descending OriginalSkill: each position j ends up holding the highest
        // value among the entries from j onward. Ties keep no particular order.
        for (int j = 0; j < bowlers.Count; j++) {
          for (int k = j + 1; k < bowlers.Count; k++) {
            if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[bowlers[k]]].OriginalSkill > GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[bowlers[j]]].OriginalSkill) {
              int temp = bowlers[j];
              bowlers[j] = bowlers[k];
              bowlers[k] = temp;
            }
          }
        }

        for (int j = 0; j < batsmen.Count; j++) {
          for (int k = j + 1; k < batsmen.Count; k++) {
            if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[batsmen[k]]].OriginalTiming > GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[batsmen[j]]].OriginalTiming) {
              int temp = batsmen[j];
              batsmen[j] = batsmen[k];
              batsmen[k] = temp;
            }
          }
        }

        // Only the top six stay; a list of six or fewer is left as it is.
        while (bowlers.Count > 6) {
          bowlers.RemoveAt(6);
        }

        while (batsmen.Count > 6) {
          batsmen.RemoveAt(6);
        }

        float batsmanScore = 0;
        float bowlerScore = 0;
        for (int j = 0; j < bowlers.Count; j++) {
          bowlerScore += GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[bowlers[j]]].OriginalSkill;
        }

        for (int j = 0; j < batsmen.Count; j++) {
          batsmanScore += GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[batsmen[j]]].OriginalTiming;
        }

        // With no qualifying bowler or batsman this is 0/0, which is NaN in float arithmetic.
        bowlerScore /= bowlers.Count;
        batsmanScore /= batsmen.Count;
        // Index 2 is the plain mean of the two ratings, e.g. bowlers 62 and batsmen 70 give 66;
        // index 3 is the salary at the current club.
        playerTeamScored = new float[] { bowlerScore, batsmanScore, (bowlerScore + batsmanScore) / 2, player.Salary(team) };
        foreach (string t in GameObject.TeamManager.Instance.TeamList.Keys) {
          // Only the domestic clubs play the league's series; the national sides stay for selection.
          if (t != FindPlayerTeam(FindCareerPlayer()) && GameObject.TeamManager.Instance.TeamList[t].Type == GameObject.Team.TeamType.Domestic) {
            // Each rival club is rated with the same filter, sort, top-six cut and mean as the
            // player's own club above.
            List<int> tBowlers = new List<int>();
            List<int> tBatsmen = new List<int>();
            for (int j = 0; j < GameObject.TeamManager.Instance.TeamList[t].Squad.Count; j++) {
              if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[j]].OriginalSkill > 39) {
                tBowlers.Add(j);
              }

              if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[j]].OriginalTiming > 39) {
                tBatsmen.Add(j);
              }
            }

            for (int j = 0; j < tBowlers.Count; j++) {
              for (int k = j + 1; k < tBowlers.Count; k++) {
                if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[tBowlers[k]]].OriginalSkill > GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[tBowlers[j]]].OriginalSkill) {
                  int temp = tBowlers[j];
                  tBowlers[j] = tBowlers[k];
                  tBowlers[k] = temp;
                }
              }
            }

            for (int j = 0; j < tBatsmen.Count; j++) {
              for (int k = j + 1; k < tBatsmen.Count; k++) {
                if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[tBatsmen[k]]].OriginalTiming > GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[tBatsmen[j]]].OriginalTiming) {
                  int temp = tBatsmen[j];
                  tBatsmen[j] = tBatsmen[k];
                  tBatsmen[k] = temp;
                }
              }
            }

            while (tBowlers.Count > 6) {
              tBowlers.RemoveAt(6);
            }

            while (tBatsmen.Count > 6) {
              tBatsmen.RemoveAt(6);
            }

            float tBatsmanScore = 0;
            float tBowlerScore = 0;
            for (int j = 0; j < tBowlers.Count; j++) {
              tBowlerScore += GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[tBowlers[j]]].OriginalSkill;
            }

            for (int j = 0; j < tBatsmen.Count; j++) {
              tBatsmanScore += GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[t].Squad[tBatsmen[j]]].OriginalTiming;
            }

            tBowlerScore /= tBowlers.Count;
            tBatsmanScore /= tBatsmen.Count;
            // The player needs to beat the club in only one discipline, e.g. timing 68 against a
            // batting mean of 65 qualifies even when skill is below the bowling mean.
            if (player.OriginalTiming > tBatsmanScore || player.OriginalSkill > tBowlerScore) {
              // The chance is Popularity divided by the sum of both means, halved: Popularity 50
              // with means 60 and 70 gives 50/130/2, about 0.19. If either mean is NaN the bound
              // is NaN, the comparison is false, and no offer is made.
              if (rand.NextDouble() < player.Popularity / (tBowlerScore + tBatsmanScore) / 2f) {
                transferOffers.Add(t, new float[] { tBowlerScore, tBatsmanScore, (tBowlerScore + tBatsmanScore) / 2, player.Salary(t) });
              }
            }
          }
        }

        // With no offers, control reaches the renewal notice at the end; with offers, the method
        // returns after the screen whatever the choice.
        if (transferOffers.Count > 0) {
          List<string> offerTeams = new List<string>();
          List<int> indexes = new List<int>();
          foreach (string offerTeam in transferOffers.Keys) {
            // indexes starts as 0..n-1, parallel to offerTeams, so the sort below can reorder
            // positions without touching the dictionary.
            indexes.Add(indexes.Count);
            offerTeams.Add(offerTeam);
          }

          for (int j = 0; j < indexes.Count; j++) {
            for (int k = j + 1; k < indexes.Count; k++) {
              // Orders offers by index 2, the club's average rating, highest first.
              if (transferOffers[offerTeams[indexes[k]]][2] > transferOffers[offerTeams[indexes[j]]][2]) {
                int temp = indexes[j];
                indexes[j] = indexes[k];
                indexes[k] = temp;
              }
            }
          }

          // At most four offers reach the screen; the weaker ones are dropped.
          int maxOffers = 4;
          while (indexes.Count > maxOffers) {
            indexes.RemoveAt(maxOffers);
          }

          Dictionary<string, float[]> shownOffers = new Dictionary<string, float[]>();
          for (int j = 0; j < indexes.Count; j++) {
            shownOffers.Add(offerTeams[indexes[j]], transferOffers[offerTeams[indexes[j]]]);
          }

          GameStateOffer gso = new GameStateOffer(shownOffers, playerTeamScored);
          gso.Parent = this;
          // Blocking modal loop: input, drawing, graphics, SDL input and Windows Forms events are
          // pumped by hand until the offer screen sets Action from -1 to a choice.
          while (gso.Action == -1) {
            gso.ProcessInput(1);
            gso.ProcessVisual(1, 1);
            global::Utility.Graphics.OpenGL.Update();
            global::Utility.Input.SDL.Update();
            System.Windows.Forms.Application.DoEvents();
          }

          // Action 1 accepts gso.Selected; any other value leaves the player where they are and
          // returns without a notice.
          if (gso.Action == 1) {
            string player_name = FindCareerPlayer();
            string currentTeam = FindPlayerTeam(player_name);
            // Both Players and Squad are edited so the player leaves the old club and joins the
            // new one in each list.
            GameObject.TeamManager.Instance.TeamList[currentTeam].Players.Remove(player_name);
            GameObject.TeamManager.Instance.TeamList[currentTeam].Squad.Remove(player_name);
            GameObject.TeamManager.Instance.TeamList[gso.Selected].Players.Add(player_name);
            GameObject.TeamManager.Instance.TeamList[gso.Selected].Squad.Add(player_name);
            // A move costs ten percent of Popularity, e.g. 50 becomes 45, which lowers the odds of
            // later offers. The new club is recorded in History.
            GameObject.PlayerDescriptionManager.Instance.List[player_name].Popularity *= 0.9f;
            GameObject.PlayerDescriptionManager.Instance.List[player_name].History.Add(gso.Selected);
            // Spins until both mouse buttons are up, so the press that closed the offer screen is
            // not still held when the message opens.
            while (global::Utility.Input.SDL.LeftButton || global::Utility.Input.SDL.RightButton) {
              global::Utility.Input.SDL.Update();
            }

            ModalMessage("[" + player_name + "] has been transferred to the " + gso.Selected + " squad. Good luck!", "NOTICE!");
            return;
          }

          return;
        } else {
          // Same button-release wait before the renewal notice is shown.
          while (global::Utility.Input.SDL.LeftButton || global::Utility.Input.SDL.RightButton) {
            global::Utility.Input.SDL.Update();
          }
        }

        // Reached only when no club made an offer.
        string playerName = FindCareerPlayer();
        string teamName = FindPlayerTeam(playerName);
        ModalMessage(teamName + " has renewed [" + playerName + "]'s contract. Good luck!", "NOTICE!");
      }

      /// <summary>
      /// Deterministic seed from the career player's name: a running product of the character codes
      /// reduced modulo Int16.MaxValue (32767). For "Ab": 1*65 = 65, then 65*98 = 6370. The running
      /// value stays below 32767 and a char code is at most 65535, so each product fits in an int.
      /// </summary>
      public int GetSeed {
        get {
          string player = FindCareerPlayer();
          int seed = 1;
          for (int i = 0; i < player.Length; i++) {
            seed = (seed * player[i]) % Int16.MaxValue;
          }

          return seed;
        }
      }

      /// <summary>
      /// Returns true only when the player accepts a move to a club of the next career stage. It
      /// returns false when the player falls short of the baseline (after a renewal notice), or
      /// when no offer is made or the offer is declined (with no notice).
      /// </summary>
      public bool OfferVerticalTransfer() {
        // Seeded from the player's name, so the baseline and the offer draws come out the same for
        // the same name and stage.
        Random random = new Random(GetSeed);
        // For careerStage 0 the first factor is 0.70, and the random factor lies in [0.9, 1.05),
        // so the baseline falls between 63 and 73.5.
        float baseline = ((0.65f + 0.05f * (careerStage + 1)) * (0.9f + (float)random.NextDouble() * 0.15f)) * 100;
        /*
        The base line for movement up
        */

        GameObject.PlayerDescription playerDescription = GameObject.PlayerDescriptionManager.Instance.List[FindCareerPlayer()];
        // Either OriginalTiming or OriginalSkill above the baseline is enough to be considered for
        // the next stage.
        if (playerDescription.OriginalTiming > baseline || playerDescription.OriginalSkill > baseline) {
          // Maps each region to a generated club name for the next stage.
          Dictionary<string, string> currentCountryTeams = GameObject.RegionalDescriptionManager.Instance.GenerateTeamNames("South Africa", careerStage + 1);
          List<string> originalTeams = new List<string>();
          Dictionary<string, string> oldTeamPairs = new Dictionary<string, string>();
          Dictionary<string, string> newTeamPairs = new Dictionary<string, string>();
          foreach (string region in currentCountryTeams.Keys) {
            // A region is paired with an existing club whose first word matches its own; the first
            // match in key order wins.
            string regionAbbrev = region.Split(' ')[0];
            string matchedTeam = "";
            foreach (string existing in GameObject.TeamManager.Instance.TeamList.Keys) {
              string existingAbbrev = existing.Split(' ')[0];
              if (regionAbbrev == existingAbbrev) {
                matchedTeam = existing;
                break;
              }
            }

            if (matchedTeam.Length > 0) {
              originalTeams.Add(matchedTeam);
              string generatedName = currentCountryTeams[region];
              string[] generatedWords = generatedName.Split(' ');
              string[] matchedWords = matchedTeam.Split(' ');
              // The new name takes words one and three from the generated name and word two from
              // the matched club, so the generated name needs at least three words and the matched
              // name at least two.
              string name = generatedWords[0] + " " + matchedWords[1] + " " + generatedWords[2];
              newTeamPairs.Add(region, name);
              // oldTeamPairs lets the matched club's strong players be routed to its renamed
              // successor below.
              oldTeamPairs.Add(matchedTeam, name);
            }
          }

          // Regions with a matched club take the combined name in place of the plain generated
          // one.
          foreach (string key in newTeamPairs.Keys) {
            currentCountryTeams[key] = newTeamPairs[key];
          }

          for (int i = 0; i < originalTeams.Count; i++) {
            currentCountryTeams.Remove(originalTeams[i]);
          }

          //Now generate squads for each of the remaining teams and grab the best 20 players for each
          Dictionary<string, Dictionary<string, GameObject.PlayerDescription>> teams = new Dictionary<string, Dictionary<string, GameObject.PlayerDescription>>();
          Dictionary<string, List<string>> playerNames = new Dictionary<string, List<string>>();
          foreach (KeyValuePair<string, string> kvp in currentCountryTeams) {
            // GenerateTeam receives playerNames as it grows, together with the baseline and the
            // career player's name. It returns generated descriptions keyed by name, which are not
            // yet in the global list.
            Dictionary<string, GameObject.PlayerDescription> dict = GameObject.TeamManager.Instance.GenerateTeam(GameObject.PlayerDescriptionManager.Instance.List, playerNames, "South Africa", baseline, 0.1f, 20, 6, 6, 2, 2, GameObject.PlayerDescriptionManager.Instance.List, FindCareerPlayer(), 18 + 2 * (careerStage + 1), 2 * (careerStage + 1));
            teams.Add(kvp.Value, dict);
            // Candidate lists are keyed by the club name (the value), which is also the key used
            // in teams.
            playerNames.Add(kvp.Value, new List<string>());
            foreach (string s in dict.Keys) {
              playerNames[kvp.Value].Add(s);
            }
          }

          // Existing players of matched clubs who beat the baseline in either skill join the
          // candidates of that club's renamed successor.
          foreach (string t in originalTeams) {
            for (int i = 0; i < GameObject.TeamManager.Instance.TeamList[t].Players.Count; i++) {
              string s = GameObject.TeamManager.Instance.TeamList[t].Players[i];
              if (GameObject.PlayerDescriptionManager.Instance.List[s].OriginalTiming > baseline || GameObject.PlayerDescriptionManager.Instance.List[s].OriginalSkill > baseline) {
                playerNames[oldTeamPairs[t]].Add(s);
              }
            }
          }

          foreach (string k in playerNames.Keys) {
            for (int i = 0; i < playerNames[k].Count; i++) {
              for (int j = i + 1; j < playerNames[k].Count; j++) {
                string x = playerNames[k][i];
                string y = playerNames[k][j];
                // Existing players are read from the global list and generated ones from that
                // club's generated dictionary.
                GameObject.PlayerDescription xplayer = GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(x) ? GameObject.PlayerDescriptionManager.Instance.List[x] : teams[k][x];
                GameObject.PlayerDescription yplayer = GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(y) ? GameObject.PlayerDescriptionManager.Instance.List[y] : teams[k][y];
                // Swaps when the later player beats the earlier one in either timing or skill.
                // This puts players strong in at least one discipline toward the front before the
                // list is cut to 20.
                if (yplayer.OriginalTiming > xplayer.OriginalTiming || yplayer.OriginalSkill > xplayer.OriginalSkill) {
                  string temp = playerNames[k][j];
                  playerNames[k][j] = playerNames[k][i];
                  playerNames[k][i] = temp;
                }
              }
            }

            while (playerNames[k].Count > 20) {
              playerNames[k].RemoveAt(20);
            }
          }

          Dictionary<string, float[]> transferOffers = new Dictionary<string, float[]>();
          float[] playerTeamScored = null;
          // The current club is rated exactly as in OfferHorizontalTransfer to fill
          // playerTeamScored for the offer screen.
          string team = FindPlayerTeam();
          List<int> bowlers = new List<int>();
          List<int> batsmen = new List<int>();
          for (int j = 0; j < GameObject.TeamManager.Instance.TeamList[team].Squad.Count; j++) {
            if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[j]].OriginalSkill > 39) {
              bowlers.Add(j);
            }

            if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[j]].OriginalTiming > 39) {
              batsmen.Add(j);
            }
          }

          for (int j = 0; j < bowlers.Count; j++) {
            for (int k = j + 1; k < bowlers.Count; k++) {
              if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[bowlers[k]]].OriginalSkill > GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[bowlers[j]]].OriginalSkill) {
                int temp = bowlers[j];
                bowlers[j] = bowlers[k];
                bowlers[k] = temp;
              }
            }
          }

          for (int j = 0; j < batsmen.Count; j++) {
            for (int k = j + 1; k < batsmen.Count; k++) {
              if (GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[batsmen[k]]].OriginalTiming > GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[batsmen[j]]].OriginalTiming) {
                int temp = batsmen[j];
                batsmen[j] = batsmen[k];
                batsmen[k] = temp;
              }
            }
          }

          while (bowlers.Count > 6) {
            bowlers.RemoveAt(6);
          }

          while (batsmen.Count > 6) {
            batsmen.RemoveAt(6);
          }

          float batsmanScore = 0;
          float bowlerScore = 0;
          for (int j = 0; j < bowlers.Count; j++) {
            bowlerScore += GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[bowlers[j]]].OriginalSkill;
          }

          for (int j = 0; j < batsmen.Count; j++) {
            batsmanScore += GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[team].Squad[batsmen[j]]].OriginalTiming;
          }

          bowlerScore /= bowlers.Count;
          batsmanScore /= batsmen.Count;
          playerTeamScored = new float[] { bowlerScore, batsmanScore, (bowlerScore + batsmanScore) / 2, playerDescription.Salary(team) };
          // The new clubs are rated from their generated dictionaries alone. Here the index lists
          // point into names, a snapshot of each dictionary's keys.
          foreach (string t in teams.Keys) {
            List<int> tBowlers = new List<int>();
            List<int> tBatsmen = new List<int>();
            List<string> names = new List<string>();
            foreach (string n in teams[t].Keys) {
              names.Add(n);
            }

            for (int j = 0; j < names.Count; j++) {
              if (teams[t][names[j]].OriginalSkill > 39) {
                tBowlers.Add(j);
              }

              if (teams[t][names[j]].OriginalTiming > 39) {
                tBatsmen.Add(j);
              }
            }

            for (int j = 0; j < tBowlers.Count; j++) {
              for (int k = j + 1; k < tBowlers.Count; k++) {
                if (teams[t][names[tBowlers[k]]].OriginalSkill > teams[t][names[tBowlers[j]]].OriginalSkill) {
                  int temp = tBowlers[j];
                  tBowlers[j] = tBowlers[k];
                  tBowlers[k] = temp;
                }
              }
            }

            for (int j = 0; j < tBatsmen.Count; j++) {
              for (int k = j + 1; k < tBatsmen.Count; k++) {
                if (teams[t][names[tBatsmen[k]]].OriginalTiming > teams[t][names[tBatsmen[j]]].OriginalTiming) {
                  int temp = tBatsmen[j];
                  tBatsmen[j] = tBatsmen[k];
                  tBatsmen[k] = temp;
                }
              }
            }

            while (tBowlers.Count > 6) {
              tBowlers.RemoveAt(6);
            }

            while (tBatsmen.Count > 6) {
              tBatsmen.RemoveAt(6);
            }

            float tBatsmanScore = 0;
            float tBowlerScore = 0;
            for (int j = 0; j < tBowlers.Count; j++) {
              tBowlerScore += teams[t][names[tBowlers[j]]].OriginalSkill;
            }

            for (int j = 0; j < tBatsmen.Count; j++) {
              tBatsmanScore += teams[t][names[tBatsmen[j]]].OriginalTiming;
            }

            tBowlerScore /= tBowlers.Count;
            tBatsmanScore /= tBatsmen.Count;
            if (playerDescription.OriginalTiming > tBatsmanScore || playerDescription.OriginalSkill > tBowlerScore) {
              // Same odds as the horizontal offer: Popularity over the sum of both means, halved.
              if (random.NextDouble() < playerDescription.Popularity / (tBowlerScore + tBatsmanScore) / 2) {
                transferOffers.Add(t, new float[] { tBowlerScore, tBatsmanScore, (tBowlerScore + tBatsmanScore) / 2, playerDescription.Salary(t) });
              }
            }
          }

          if (transferOffers.Count > 0) {
            List<string> offerTeams = new List<string>();
            List<int> indexes = new List<int>();
            foreach (string offerTeam in transferOffers.Keys) {
              indexes.Add(indexes.Count);
              offerTeams.Add(offerTeam);
            }

            for (int j = 0; j < indexes.Count; j++) {
              for (int k = j + 1; k < indexes.Count; k++) {
                if (transferOffers[offerTeams[indexes[k]]][2] > transferOffers[offerTeams[indexes[j]]][2]) {
                  int temp = indexes[j];
                  indexes[j] = indexes[k];
                  indexes[k] = temp;
                }
              }
            }

            int maxOffers = 4;
            while (indexes.Count > maxOffers) {
              indexes.RemoveAt(maxOffers);
            }

            Dictionary<string, float[]> shownOffers = new Dictionary<string, float[]>();
            for (int j = 0; j < indexes.Count; j++) {
              shownOffers.Add(offerTeams[indexes[j]], transferOffers[offerTeams[indexes[j]]]);
            }

            GameStateOffer gso = new GameStateOffer(shownOffers, playerTeamScored);
            gso.Parent = this;
            while (gso.Action == -1) {
              gso.ProcessInput(1);
              gso.ProcessVisual(1, 1);
              global::Utility.Graphics.OpenGL.Update();
              global::Utility.Input.SDL.Update();
              System.Windows.Forms.Application.DoEvents();
            }

            // Acceptance rebuilds the league: the old domestic clubs are dropped, the new ones are
            // built from their candidate lists, and players in no squad are pruned.
            if (gso.Action == 1) {
              string player_name = FindCareerPlayer();
              string currentTeam = FindPlayerTeam(player_name);
              // The flag names in use are collected, then the old domestic clubs give way to the
              // new level's; the national sides stay for selection and the FTP.
              List<string> animations = new List<string>();
              // Flag names are taken from every club before any removal, so new names also avoid
              // those of the clubs about to be dropped.
              foreach (string s in GameObject.TeamManager.Instance.TeamList.Keys) {
                animations.Add(GameObject.TeamManager.Instance.TeamList[s].Animation);
              }

              // Keys are copied to a list because removing from the dictionary while enumerating
              // it directly would throw.
              foreach (string s in new List<string>(GameObject.TeamManager.Instance.TeamList.Keys)) {
                if (GameObject.TeamManager.Instance.TeamList[s].Type == GameObject.Team.TeamType.Domestic) {
                  GameObject.TeamManager.Instance.TeamList.Remove(s);
                }
              }

              foreach (string teamKey in teams.Keys) {
                string name = "";
                // Reverse lookup from the club name back to its region, which supplies the home
                // ground and sprite sheet.
                foreach (string region in currentCountryTeams.Keys) {
                  if (currentCountryTeams[region] == teamKey) {
                    name = region;
                    break;
                  }
                }

                GameObject.Team nTeam = new GameObject.Team();
                nTeam.Animation = "";
                nTeam.HomeGround = GameObject.RegionalDescriptionManager.Instance.NamedList[name].Homeground;
                nTeam.Spritesheet = GameObject.RegionalDescriptionManager.Instance.NamedList[name].Sheet;
                nTeam.Type = GameObject.Team.TeamType.Domestic;
                nTeam.Players = new List<string>();
                nTeam.StartingLineup = new List<string>();
                nTeam.Abbrev = "";
                // Abbrev takes the first three capitals and Animation takes all of them, e.g.
                // "North Coast Hawks" gives "NCH" for both.
                for (int i = 0; i < teamKey.Length; i++) {
                  if (Char.IsUpper(teamKey[i])) {
                    if (nTeam.Abbrev.Length < 3) {
                      nTeam.Abbrev = nTeam.Abbrev + teamKey[i];
                    }

                    nTeam.Animation = nTeam.Animation + teamKey[i];
                  }
                }

                // A taken flag name gets the smallest free numeric suffix: if "NCH" and "NCH1" are
                // in use, the result is "NCH2".
                if (animations.Contains(nTeam.Animation)) {
                  int index = 1;
                  while (animations.Contains(nTeam.Animation + index)) {
                    index++;
                  }

                  nTeam.Animation = nTeam.Animation + index;
                }

                // A club whose flag name has no animation on the "flags" sheet gets a randomly
                // generated flag registered under that name.
                if (!Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations.ContainsKey(nTeam.Animation)) {
                  System.Drawing.Bitmap image = GameObject.TeamManager.Instance.GenerateRandomFlag();
                  GameObject.TeamManager.Instance.UpdateFlags(image, nTeam.Animation);
                }

                foreach (string candidate in playerNames[teamKey]) {
                  // The career player and repeated names are kept out of the squad; the player
                  // joins the chosen club separately below.
                  if (candidate != player_name && !nTeam.squad.Contains(candidate)) {
                    nTeam.squad.Add(candidate);
                    nTeam.Players.Add(candidate);
                    nTeam.StartingLineup.Add(candidate);
                  }

                  // Generated players are added to the global list; existing players are already
                  // present in it.
                  if (!GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(candidate)) {
                    GameObject.PlayerDescriptionManager.Instance.List.Add(candidate, teams[teamKey][candidate]);
                  }
                }

                GameObject.TeamManager.Instance.TeamList.Add(teamKey, nTeam);
              }

              // Collects every player no longer in any squad.
              List<string> unattached = new List<string>();
              // Removal happens in a second loop, because changing the dictionary while
              // enumerating its keys would throw.
              foreach (string s in GameObject.PlayerDescriptionManager.Instance.List.Keys) {
                bool found = false;
                foreach (string t in GameObject.TeamManager.Instance.TeamList.Keys) {
                  for (int i = 0; i < GameObject.TeamManager.Instance.TeamList[t].Squad.Count; i++) {
                    if (GameObject.TeamManager.Instance.TeamList[t].Squad[i] == s) {
                      found = true;
                      break;
                    }
                  }

                  if (found) {
                    break;
                  }
                }

                if (!found) {
                  unattached.Add(s);
                }
              }

              foreach (string s in unattached) {
                // Players in no squad are deleted unless IsPlayer is set, which keeps those
                // descriptions.
                if (!GameObject.PlayerDescriptionManager.Instance.List[s].IsPlayer) {
                  GameObject.PlayerDescriptionManager.Instance.List.Remove(s);
                }
              }

              // The old club was domestic and is already gone, so the player only needs to be
              // added to the chosen club.
              GameObject.TeamManager.Instance.TeamList[gso.Selected].Players.Add(player_name);
              GameObject.TeamManager.Instance.TeamList[gso.Selected].Squad.Add(player_name);
              GameObject.PlayerDescriptionManager.Instance.List[player_name].Popularity *= 0.9f;
              GameObject.PlayerDescriptionManager.Instance.List[player_name].History.Add(gso.Selected);
              // Every remaining player's scoreBatting and scoreBowling is set back to 500 for the
              // new stage.
              foreach (string s in GameObject.PlayerDescriptionManager.Instance.List.Keys) {
                GameObject.PlayerDescriptionManager.Instance.List[s].scoreBatting = 500;
                GameObject.PlayerDescriptionManager.Instance.List[s].scoreBowling = 500;
              }

              while (global::Utility.Input.SDL.LeftButton || global::Utility.Input.SDL.RightButton) {
                global::Utility.Input.SDL.Update();
              }

              ModalMessage("[" + player_name + "] has been transferred to the " + gso.Selected + " squad. Good luck!", "NOTICE!");
              return true;
            }
          }

          // Reached when no club offered or the player declined; no notice is shown here.
          return false;
        }

        // Below-baseline path: wait for the buttons to be released, then announce a renewal at the
        // current club.
        while (global::Utility.Input.SDL.LeftButton || global::Utility.Input.SDL.RightButton) {
          global::Utility.Input.SDL.Update();
        }

        string playerName = FindCareerPlayer();
        string teamName = FindPlayerTeam(playerName);
        ModalMessage(teamName + " has renewed [" + playerName + "]'s contract. Good luck!", "NOTICE!");
        return false;
      }

      public void AgeRetirePlayers() {
        // Clock-seeded, so retirements differ between runs.
        Random r = new Random((int)DateTime.Now.Ticks);
        // A snapshot of the keys is needed because retirements add and remove dictionary entries
        // during the loop; replacements added during the loop are not in it and are not aged this
        // pass.
        List<string> names = new List<string>();
        foreach (string s in GameObject.PlayerDescriptionManager.Instance.List.Keys) {
          names.Add(s);
        }

        for (int i = 0; i < names.Count; i++) {
          string name = names[i];
          GameObject.PlayerDescriptionManager.Instance.List[name].Age += 1;
          // Players over 30 retire with probability Age/40: age 31 gives 0.775, and from age 40 on
          // the draw, always below 1, always succeeds.
          if (GameObject.PlayerDescriptionManager.Instance.List[name].Age > 30 && r.NextDouble() < (GameObject.PlayerDescriptionManager.Instance.List[name].Age / 40f)) {
            string surname = GameObject.NameManager.Instance.GetSurname("rsa");
            string fullname = GameObject.NameManager.Instance.GenerateName("South Africa") + " " + surname;
            // New names are drawn until one is not already a key in the global list.
            while (GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(fullname)) {
              surname = GameObject.NameManager.Instance.GetSurname("rsa");
              fullname = GameObject.NameManager.Instance.GenerateName("South Africa") + " " + surname;
            }

            // The retiree's description object is stored under the new name, so the replacement
            // keeps its skills and history and only age and hands change.
            GameObject.PlayerDescriptionManager.Instance.List.Add(fullname, GameObject.PlayerDescriptionManager.Instance.List[name]);
            // The replacement is 0 to 10 years younger than the retiree's new age.
            GameObject.PlayerDescriptionManager.Instance.List[fullname].Age -= r.Next() % 11;
            GameObject.PlayerDescriptionManager.Instance.List[fullname].BattingHand = ((r.Next() % 2 == 0) ? GameObject.PlayerDescription.HandType.Left : GameObject.PlayerDescription.HandType.Right);
            GameObject.PlayerDescriptionManager.Instance.List[fullname].BowlingHand = ((r.Next() % 2 == 0) ? GameObject.PlayerDescription.HandType.Left : GameObject.PlayerDescription.HandType.Right);
            // Removing the old key leaves the description reachable only under the new name.
            GameObject.PlayerDescriptionManager.Instance.List.Remove(name);
            // The old name is swapped for the new one in every club's Players and Squad lists; the
            // new name is appended at the end rather than put in the old position.
            foreach (string team in GameObject.TeamManager.Instance.TeamList.Keys) {
              for (int j = 0; j < GameObject.TeamManager.Instance.TeamList[team].Players.Count; j++) {
                if (GameObject.TeamManager.Instance.TeamList[team].Players[j] == name) {
                  GameObject.TeamManager.Instance.TeamList[team].Players.RemoveAt(j);
                  GameObject.TeamManager.Instance.TeamList[team].Players.Add(fullname);
                }
              }

              for (int j = 0; j < GameObject.TeamManager.Instance.TeamList[team].Squad.Count; j++) {
                if (GameObject.TeamManager.Instance.TeamList[team].Squad[j] == name) {
                  GameObject.TeamManager.Instance.TeamList[team].Squad.RemoveAt(j);
                  GameObject.TeamManager.Instance.TeamList[team].Squad.Add(fullname);
                }
              }
            }
          }
        }
      }
    }
  }
}
