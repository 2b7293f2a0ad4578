/*
 * Tracks how many more times each tooltip may appear, using the persisted log's _availableTips
 * dictionary keyed by Type names. SetupNewData seeds that dictionary for a new log. OnDataLoaded
 * adds one more SmbBananas show when the log's updateDate is at least 14 days old and none is
 * pending. ShouldShow uses up one show, drops the entry once its count reaches zero, and nulls the
 * dictionary once it is empty.
 */
using System;
using System.Collections.Generic;

//NOTE: it's odd to have an enum & version strings in the Data package since they're really for Tooltips but this is a real Data class and no good way to put it in the Tooltips folder since it's a code package

public class ToolTipShowData
{
    /// <summary>
    /// Saved entries are keyed by these member names through ToString, so renaming a member leaves
    /// its stored entry unreachable.
    /// </summary>
    public enum Type
    {
        SmbBananas = 0,
        SonicBonus,
        FirstBossNode,
        FirstMultiThemeQuest,
    }

    public int _showsLeft;
    public DateTime _lastShowTime;
    public int _minutesBetweenShows;

    public override string ToString()
    {
        return "showsLeft=" + _showsLeft + ", lastShowTime=" + _lastShowTime + ", minutesBetweenShows=" + _minutesBetweenShows;
    }

    public bool ShouldShow()
    {
        // _lastShowTime defaults to DateTime.MinValue, so the first call passes the interval
        // check. With 2 shows and 1440 minutes, the first call shows and leaves 1, a call within
        // 24 hours returns false, and a later one shows and leaves 0.
        if (_showsLeft >= 0 && DateTime.UtcNow >= _lastShowTime.AddMinutes(_minutesBetweenShows))
        {
            _showsLeft--;
            _lastShowTime = DateTime.UtcNow;
            return true;
        }
        else
        {
            return false;
        }
    }
}

public static class ToolTipShowDataManager
{
    public static bool ShouldShow(ToolTipShowData.Type type)
    {
        //go through all our stuff here
        Dictionary<string, ToolTipShowData> tips = DataPersister.instance._log._availableTips;
        if (tips == null || tips.Count == 0)
        {
            return false;
        }

        ToolTipShowData td = null;
        bool ret = false;

        if (tips.TryGetValue(type.ToString(), out td))
        {
            if (td.ShouldShow())
            {
                ret = true;
            }
            // Checked even when nothing was shown, so an entry already at zero is removed on the
            // next call.
            if (td._showsLeft <= 0)
            {
                tips.Remove(type.ToString());
                if (tips.Count == 0)
                {
                    // Stored as null rather than empty; both ShouldShow and OnDataLoaded handle a
                    // null dictionary.
                    DataPersister.instance._log._availableTips = null;
                }
            }
        }
        return ret;
    }

    public static void SetupNewData(PersistedDataLog log)
    {
        // Replaces any dictionary the log already had.
        log._availableTips = new Dictionary<string, ToolTipShowData>();
        var tips = log._availableTips;

        tips.Add(ToolTipShowData.Type.SonicBonus.ToString(),
            new ToolTipShowData()
            {
                _showsLeft = 1
            });

        tips.Add(ToolTipShowData.Type.SmbBananas.ToString(),
            new ToolTipShowData()
            {
                _showsLeft = 2,
                _minutesBetweenShows = 24 * 60
            });

        tips.Add(ToolTipShowData.Type.FirstBossNode.ToString(),
        new ToolTipShowData()
        {
            _showsLeft = 1
        });

        tips.Add(ToolTipShowData.Type.FirstMultiThemeQuest.ToString(),
        new ToolTipShowData()
        {
            _showsLeft = 1
        });
    }

    public static void OnDataLoaded(PersistedDataLog log)
    {
        // The log's updateDate must be set and at least 14 days old; for example, an update 15
        // days ago adds a show.
        if (HelperMethods.IsSet(log.updateDate) && log.updateDate.AddDays(2 * 7) <= DateTime.UtcNow)
        {
            FC.Debug.Log("ToolTips: 2 weeks have passed, adding another SMB show! " + log.updateDate + " vs " + DateTime.UtcNow);

            //don't clobber existing tips
            Dictionary<string, ToolTipShowData> tips = DataPersister.instance._log._availableTips;
            if (tips == null)
            {
                tips = new Dictionary<string, ToolTipShowData>();
                DataPersister.instance._log._availableTips = tips;
            }

            //is there already one available?
            if (tips.ContainsKey(ToolTipShowData.Type.SmbBananas.ToString()))
            {
                return;
            }

            tips.Add(ToolTipShowData.Type.SmbBananas.ToString(),
                new ToolTipShowData()
                {
                    _showsLeft = 1
                });
        }
    }
}
