/*
 * Holds the game clock as seconds since midnight, and derives the hour, the minute, the sun
 * position and the lighting from it. Every assignment to Time recomputes the sun position and
 * rebuilds the LightManager lights, adding four corner floodlights from 17:00 onwards. The shared
 * Instance also loads a Duckworth–Lewis resource table from a space-separated data file, keyed by
 * over, with one value per wicket count. Ambient blends rows of the field's sun colour table by
 * time of day.
 */
using System;
using System.Collections.Generic;
using Cricket.Utility.Maths;
using System.IO;
namespace Cricket.Main.GameObject
{
  public class TimeManager
  {
    private static TimeManager manager;

    protected float time;
    protected Vector3D position;
    protected Dictionary<int,  List<float> > dl;
    private int timeAllowed = 60000000;
    private bool isBETA = false;
    public int TimeAllowed
    {
      get
      {
        return timeAllowed;
      }
    }
    public bool IsBeta
    {
      get
      {
        return isBETA;
      }
      set
      {
        isBETA = value;
      }
    }
    public Dictionary<int,  List<float> > DuckworthLewis
    {
      get
      {
        return dl;
      }
      set
      {
        dl = value;
      }
    }

    /// <summary>
    /// Negative arguments are clamped to 0. An over missing from the table, or a wicket index past
    /// the end of its list, throws.
    /// </summary>
    public float GetDuckworthLewisResources(int wickets, int over)
    {
      if (wickets < 0)
      {
        wickets = 0;
      }
      if (over < 0)
      {
        over = 0;
      }
      return dl[over][wickets];
    }
    /// <summary>
    /// Only this accessor fills the Duckworth–Lewis table; an instance built with the constructor
    /// leaves it null. Each file line is a key followed by values, and a repeated key throws on
    /// Add.
    /// </summary>
    public static TimeManager Instance
    {
      get
      {
        if (manager == null)
        {
          manager = new TimeManager();
          manager.DuckworthLewis = new Dictionary<int, List<float>>();
          StreamReader sr = new StreamReader(".\\data\\dl.dat");
          while (!sr.EndOfStream)
          {
            String line = sr.ReadLine();
            string[] data = line.Split(' ');
            int tmp = int.Parse(data[0]);
            manager.DuckworthLewis.Add(tmp, new List<float>());
            for (int i = 1; i < data.Length; i++)
            {
              // Empty fields produced by consecutive spaces are skipped.
              if (data[i].Length > 0)
              {
                float tmp2 = float.Parse(data[i]);
                manager.DuckworthLewis[tmp].Add(tmp2);
              }
            }
          }
          sr.Close();
        }
        return manager;
      }
    }
    public TimeManager()
    {
      position = new Vector3D();
      this.Time = 0;
    }
    public void SetTime(int hour, int minute, int second)
    {
      // For example, 14, 30, 0 gives 52200 seconds.
      Time = hour * 60 * 60 + minute * 60 + second;
    }
    public int GetMinutes(float _time)
    {
      GameInstance.NOPLn("TIME: " + _time);
      return (int)(_time / 60);
    }
    public int AsMinutes
    {
      get
      {
        // Returns the total minutes since midnight, not the minute within the hour.
        return (int)time / 60;
      }
    }
    /// <summary>
    /// Cosine easing: a=0 gives x, a=1 gives y, and a=0.5 gives the midpoint.
    /// </summary>
    public float CosInterpolate(float x, float y, float a)
    {
      float value = ((float)(1 - Math.Cos((a) * Math.PI))) * .5f;
      return (((float)x) * (1 - value)) + ((float)y) * value;
    }

    private Vector3D light = new Vector3D();
    private global::Utility.Graphics.Colour ambient = new global::Utility.Graphics.Colour();
    public global::Utility.Graphics.Colour Ambient
    {
      get
      {
        if (Field.Instance.sunColours != null)
        {
          // t is the number of hours since 05:00, so 13:00 gives 8. Each row of sunColours covers
          // an equal share of 24 hours, and beta blends a row with the next one.
          float t = Instance.Hour - 5 + Instance.Minute / 60.0f;
          float t2 = Math.Max(0, t) / 24 * (
                  (float)Field.Instance.sunColours.Length / 3);

          int iA = (int)t2;
          int iB = Math.Min(iA + 1, Field.Instance.sunColours.Length / 3);
          float beta = t2 - iA;
          float alpha = 1 - beta;

          // i rises from 0 to 1 between 17:30 and 19:00 and fades the colour toward white.
          float i = Math.Max(0.0f, Math.Min(1.0f, (t - 12.5f) / 1.5f));

          float cr = ((Field.Instance.sunColours[iA, 0] * alpha + Field.Instance.sunColours[iB, 0] * beta) * (1 - i) + i);
          float cg = ((Field.Instance.sunColours[iA, 1] * alpha + Field.Instance.sunColours[iB, 1] * beta) * (1 - i) + i);
          float cb = ((Field.Instance.sunColours[iA, 2] * alpha + Field.Instance.sunColours[iB, 2] * beta) * (1 - i) + i);

          // The colour is compressed into the range 0.8 to 1.0. The same Colour object is
          // overwritten on every read.
          ambient.Red = (0.8f + 0.2f * cr);
          ambient.Green = (0.8f + 0.2f * cg);
          ambient.Blue = (0.8f + 0.2f * cb);
        }
        else
        {
          ambient.Red = (1.0f);
          ambient.Green = (1.0f);
          ambient.Blue = (1.0f);
        }
        return ambient;
      }
    }
    private static List<float[]> floodMatrix;
    public List<float[]> FloodMatrix
    {
      get
      {
        if (floodMatrix == null)
        {
          floodMatrix = new List<float[]>();
          floodMatrix.Add(new float[] { 1.0f, 1.0f });
          floodMatrix.Add(new float[] { -10.0f, 10.0f });
          floodMatrix.Add(new float[] { 10.0f, 10.0f });
          floodMatrix.Add(new float[] { -1.0f, 1.0f });
        }
        return floodMatrix;
      }
    }
    private static Vector3D[] floodLight;
    public Vector3D[] FloodLight
    {
      get
      {
        if (floodLight == null)
        {
          floodLight = new Vector3D[4];
          // Four points at (±1, ±1) in X and Y, each scaled through Multiply by 2000.
          floodLight[0] = (new Vector3D(-1, -1, 1, 1)).Multiply(2000.0f);
          floodLight[1] = (new Vector3D(1, -1, 1, 1)).Multiply(2000.0f);
          floodLight[2] = (new Vector3D(1, 1, 1, 1)).Multiply(2000.0f);
          floodLight[3] = (new Vector3D(-1, 1, 1, 1)).Multiply(2000.0f);
        }
        return floodLight;
      }
    }
    public Vector3D Light
    {
      get
      {
        float dayTime = 60 * 60 * 24;
        if (time > dayTime)
        {
          time -= dayTime;
        }
        // angle is the fraction of the day, so the sin term for Z peaks at noon (angle 0.5 gives
        // 1) and is 0 at midnight.
        float angle = (Hour + (Minute / 60f)) / 24f;

        light.X = (0);
        light.Y = (angle);
        light.Z = ((float)Math.Sin(angle * Math.PI));
        light.W = (1);

        return light;
      }
    }
    public float Time
    {
      get
      {
        return time;
      }
      set
      {
        time = value;
        float dayTime = (float)60 * 60 * (float)24;
        // Only one day is subtracted, so 90000 becomes 3600.
        if (time > dayTime)
        {
          time -= dayTime;
        }

        // The sun moves on a circle of radius 100. At noon X is -100 and Y is 0; at 06:00 X is 0
        // and Y is -100.
        position.X = (float)(Math.Cos((time / dayTime) * Math.PI * 2) * 100);
        position.Y = (float)(Math.Sin((time / dayTime) * Math.PI * 2 - Math.PI) * 100);
        position.Z = Hour;
        position.W = 1;   

        if (Hour >= 17)
        {
          
          LightManager.Instance.List.Clear();
          float _h = (Hour * 60 + Minute) / 60.0f;
          // At 17:00 a is 1/3, which gives 0.75; intZ is then capped at 1.
          float intM = CosInterpolate(0, 3f, Math.Min(1, 1 - (19.0f - _h) / 3.0f));
          float intZ = intM;
          if (intZ > 1)
          {
            intZ = 1;
          }
            
          // The base light's height eases from 17 at 17:00 to 8.5 at 17:30 and to 0 from 18:00.
          position.Z = CosInterpolate(17, 0, Math.Min(1, 1 - (18.0f - _h) / 1.0f));
          LightManager.Instance.BaseLight = new Resources.Models.ShadowLight(position);
          LightManager.Instance.List.Add(new Resources.Models.ShadowLight(new Vector3D(300, -300, intZ)));
          LightManager.Instance.List.Add(new Resources.Models.ShadowLight(new Vector3D(300, 300, intZ)));
          LightManager.Instance.List.Add(new Resources.Models.ShadowLight(new Vector3D(-300, 300, intZ)));
          LightManager.Instance.List.Add(new Resources.Models.ShadowLight(new Vector3D(-300, -300, intZ)));
        }
        else if (20 > Hour)
        {
          // Reached for hours below 17; emptying the list removes evening floodlights when the
          // clock is set back.
          LightManager.Instance.List.Clear();
          LightManager.Instance.BaseLight = new Resources.Models.ShadowLight(position);
        }
      }
    }
    public int Hour
    {
      get
      {
        return (int)time / (60 * 60);
      }
    }
    public int Minute
    {
      get
      {
        // For example, 52230 seconds gives Hour 14, Minute 30 and Second 30.
        return (int)(((float)time - (float)Hour * 60 * 60) / 60);
      }
    }
    public int Second
    {
      get
      {
        return (int)time % 60;
      }
    }
    public Vector3D Position
    {
      get
      {
        return position;
      }
    }
  }
}
