/*
 * Tracks per-theme mastery stars from the highest single win recorded for each theme. Tuning data
 * gives each level a list of win thresholds, and a theme's level and star count come from
 * comparing its record against them. The static constructor hooks the persisted-data and
 * tuning-data loaders, and the tuning callback parses thresholds, clears caches and fires the
 * loaded event. CheckForMasteryStars takes each win, raises the record and reports when a new
 * threshold is crossed. Level and star counts are cached per theme and dropped for a theme when it
 * earns a star.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FC;

public static class MasteryStarsModel
{
  /// <summary>
  /// One threshold list per level, in tuning order; _levelNames holds the matching names at the
  /// same indexes.
  /// </summary>
  private static List<List<double>> _allStarsData;
  private static List<string> _levelNames;

  public static PersistedData _pd  { get; private set; }
  
  // Data from tuning data should only really change on purchases and not during normal game play,
  // It means that we dont have to remake these calculations constantly
  private static Dictionary<string, int> _cachedLevelForTheme;
  private static Dictionary<string, int> _cachedStarsInLevelForTheme;

  private static bool _loadedData = false;

  static MasteryStarsModel()
  {
    DataPersister.instance.AddOnDataLoadedCallback(OnPersistedDataLoaded);
    TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);

    _cachedLevelForTheme = new Dictionary<string, int>();
    _cachedStarsInLevelForTheme = new Dictionary<string, int>();
  }

  public static event Action _onMasterStarsDataLoaded;
  public static event Action _onNewStar;

  /// <summary>
  /// Subscribers added after loading are also called at once, so they still get the data.
  /// </summary>
  public static void AddOnMasterStarsDataLoadedCallback(Action cb)
  {
    if(cb != null)
    {
      _onMasterStarsDataLoaded += cb;
      if(_loadedData) cb();
    }
  }

  public static void RemoveOnMasterStarsDataLoadedCallback(Action cb)
  {
    _onMasterStarsDataLoaded -= cb;
  }

  private static void OnPersistedDataLoaded(PersistedData data)
  {
    _pd = data;
    
    if(_pd.highestWinForTheme == null)
    {
      _pd.highestWinForTheme = new Dictionary<string, double>();
    }
  }

  private static void OnTuningDataLoaded(TuningData data)
  {
    ParseTuningData(data._masteryStarsData);
    // The caches were computed against the old thresholds, so they are cleared.
    _cachedLevelForTheme.Clear();
    _cachedStarsInLevelForTheme.Clear();

    if(_onMasterStarsDataLoaded != null) _onMasterStarsDataLoaded();
    _loadedData = true;
  }

  /// <summary>
  /// True when the theme is on the last level with every star of it earned.
  /// </summary>
  public static bool IsMaxLevelAndStars(string theme)
  {
    int level = GetLevelForTheme(theme);
    if(GetLevelForTheme(theme) == _allStarsData.Count - 1)
    {
      int starsInLevel = _allStarsData[level].Count;
      if(GetStarsInLevelForTheme(theme) == starsInLevel)
      {
        return true;
      }
    }

    return false;
  }
  
  public static double GetHighestWinForTheme(string theme)
  {
    double highestWinForTheme;
    if(_pd.highestWinForTheme.TryGetValue(theme, out highestWinForTheme))
    {
      return highestWinForTheme;
    }
    return 0;
  }

  /// <summary>
  /// The level is one past the highest level whose last threshold the record meets, capped at the
  /// last level; no record, or a record below every level's last threshold, gives 0. With
  /// thresholds [[100,200],[500,1000]], a record of 300 gives level 1, and 1500 gives 2, capped to
  /// 1.
  /// </summary>
  public static int GetLevelForTheme(string theme)
  {
    int level = 0;
    if (_cachedLevelForTheme.TryGetValue(theme, out level))
    {
      return level;
    }

    double highestWin = GetHighestWinForTheme(theme);

    if (highestWin > 0)
    {
      for (int i = _allStarsData.Count - 1; i >= 0; i--)
      {
        int lastIndex = _allStarsData[i].Count-1;
        if(_allStarsData[i][lastIndex] <= highestWin)
        {
          level = i + 1;
          break;
        }
      }

      if(level == _allStarsData.Count)
      {
        level = _allStarsData.Count-1;
      }
    }
    else
    {
      level = 0;
    }
    
    _cachedLevelForTheme.Add(theme, level);
    return level;
  }

  /// <summary>
  /// Counts the level's thresholds met in order, stopping at the first one not met. With the same
  /// thresholds, 300 on level 1 gives 0 stars and 1500 gives 2, the maximum.
  /// </summary>
  public static int GetStarsInLevelForTheme(string theme)
  {
    int starsInLevel = 0;
    if (_cachedStarsInLevelForTheme.TryGetValue(theme, out starsInLevel))
    {
      return starsInLevel;
    }

    int level = GetLevelForTheme(theme);

    double highestWin = GetHighestWinForTheme(theme);

    if (highestWin > 0)
    {
      for (int i = 0, ii = _allStarsData[level].Count; i < ii; i++)
      {
        if(_allStarsData[level][i] <= highestWin)
        {
          starsInLevel++;
        }
        else
        {
          break;
        }
      }
    }
    else
    {
       starsInLevel = 0;
    }
    
    _cachedStarsInLevelForTheme.Add(theme, starsInLevel);
    return starsInLevel;
  }

  public static string GetLevelName(int level)
  {
    return _levelNames[level];
  }

  public static double[] GetWinAmountsForLevel(int level)
  {
    return _allStarsData[level].ToArray();
  }

  /// <summary>
  /// Returns false before tuning has loaded, for a zero win, and for any win not above the stored
  /// record. Otherwise it raises the record and returns true only when the win reaches the next
  /// goal: with a goal of 500 and a record of 300, a win of 400 gives false and 600 gives true.
  /// </summary>
  public static bool CheckForMasteryStars(double totalWin, string currentTheme)
  {
    if(!_loadedData || totalWin == 0)
    {
      return false;
    }

    double highestWin = GetHighestWinForTheme(currentTheme);
    // The goal comes from the record before this win, so it is read before the win is saved.
    double nextGoal = GetNextGoal(currentTheme);
    
    if(highestWin > 0)
    {
      if(highestWin < totalWin)
      {
        _pd.highestWinForTheme[currentTheme] = totalWin;
      }
      else
      {
        return false;
      }
    }
    else
    {
      _pd.highestWinForTheme.Add(currentTheme, totalWin);
    }

    // A goal of -1 means every star is earned. The theme's caches are dropped so the tracking
    // fields below are recomputed from the new record.
    if(totalWin >= nextGoal && nextGoal != -1)
    {
      _cachedLevelForTheme.Remove(currentTheme);
      _cachedStarsInLevelForTheme.Remove(currentTheme);

      TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.feature, TrackingEventType.mastery_stars)
      {
        sub3 = GetLevelName(GetLevelForTheme(currentTheme)),
        sub4 = GetStarsInLevelForTheme(currentTheme).ToString(),
        val = (ulong)totalWin
      });

      if(_onNewStar != null) _onNewStar();

      return true;
    }

    return false;
  }

  /// <summary>
  /// Returns the next unmet threshold: the first one of the next level when the current level is
  /// complete, or -1 when the last level is complete.
  /// </summary>
  private static double GetNextGoal(string theme)
  {
    int level = GetLevelForTheme(theme);
    int starsInLevel = GetStarsInLevelForTheme(theme);
    
    if(starsInLevel == _allStarsData[level].Count)
    {
      if(level == _allStarsData.Count-1) return -1;
      return _allStarsData[level+1][0];
    }

    return _allStarsData[level][starsInLevel];
  }

  /// <summary>
  /// Reads name,number pairs in order, and a name that differs from the previous one starts a new
  /// level; for example, a,10 a,20 b,50 gives level a [10,20] and level b [50].
  /// </summary>
  private static void ParseTuningData(string data)
  {
    _allStarsData = new List<List<double>>();
    _levelNames = new List<string>();

    int index = 0;
    string prevLevelName = null;

    foreach (Match match in Regex.Matches(data, @"(\w+)\,(\d+)"))
    {
      string levelName = match.Groups[1].Value;
      
      if(levelName != prevLevelName)
      {
        _levelNames.Add(levelName);
        prevLevelName = levelName;

        // Counts levels so far, making index-1 the current level's list.
        index++;
        _allStarsData.Add(new List<double>());
      }

      _allStarsData[index-1].Add(double.Parse(match.Groups[2].Value));
    }
  }
}
