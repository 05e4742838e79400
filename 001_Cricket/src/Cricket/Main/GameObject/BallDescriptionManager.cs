/*
 * Keeps one shared, name-keyed table of ball descriptions (radius, mass, spritesheet), created on
 * first use of Instance. Load and Save both use a text format of a count line followed by one
 * comma-separated line per ball, so a saved file can be read back. Loaded entries are merged into
 * whatever the table already holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace Cricket.Main.GameObject
{
  public class BallDescriptionManager
  {
    private static BallDescriptionManager manager;
    public static BallDescriptionManager Instance
    {
      get
      {
        if (manager == null)
        {
          manager = new BallDescriptionManager();
        }
        return manager;
      }
    }
    protected Dictionary<string,  BallDescription> ballList;
    public BallDescriptionManager()
    {
      ballList = new Dictionary<string, BallDescription>();
    }
    public Dictionary<string, BallDescription> BallList
    {
      get
      {
        return ballList;
      }
      set
      {
        ballList = value;
      }
    }
    
    /// <summary>
    /// Inserts or replaces: an existing name gets the new description, and a new name is added.
    /// </summary>
    public void UpdateBall(String name, BallDescription bd)
    {
      if (ballList.ContainsKey(name))
      {
        ballList[name] = bd;
      }
      else
      {
        ballList.Add(name, bd);
      }
    }
    /// <summary>
    /// Removing a name that is not present does nothing.
    /// </summary>
    public void RemoveBall(String name)
    {
      if (ballList.ContainsKey(name))
      {
        ballList.Remove(name);
      }
    }
    /// <summary>
    /// The first line must hold the entry count; later lines beyond it are ignored. Each entry line
    /// needs at least four fields in the order name, radius, mass, spritesheet. Because entries go
    /// in through Add, a name already in the table or repeated in the file throws.
    /// </summary>
    public void Load(string filename)
    {
      StreamReader sr = new StreamReader(filename);

      int number = int.Parse(sr.ReadLine());

      for (int i = 0; i < number; i++)
      {
        String line = sr.ReadLine();
        string[] data = line.Split(',');

        String name = data[0];
        // Invariant culture makes "0.5" parse the same on any locale, matching the way Save writes
        // numbers.
        float radius = float.Parse(data[1], CultureInfo.InvariantCulture);
        float mass = float.Parse(data[2], CultureInfo.InvariantCulture);
        String spritesheet = data[3];
        BallDescription bd = new BallDescription();
        bd.Mass = mass;
        bd.Radius = radius;
        bd.Spritesheet = spritesheet;
        ballList.Add(name, bd);

      }
      sr.Close();
    }
    public void Save(string filename)
    {
      StreamWriter sw = new StreamWriter(filename);

      // The count goes first so that Load knows how many lines to read.
      sw.WriteLine(ballList.Keys.Count);
      foreach (string key in ballList.Keys)
      {
        sw.WriteLine(key + "," + ballList[key].Radius.ToString(CultureInfo.InvariantCulture) + ","
          + ballList[key].Mass.ToString(CultureInfo.InvariantCulture) + "," + ballList[key].Spritesheet);
      }
      sw.Close();
    }
  }
}
