/*
 * Steps through a list of decoded server spins for one theme, handing out paid spins by index
 * along with the free spins linked behind each one. The PersistedData constructor ties _themeSpin
 * to the stored entry for the theme, so counting a paid spin in NextSpin updates that stored
 * array. SetSpins has to run before NextSpin, and SetIndex chooses where the next paid spin is
 * taken from.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;


public class ServerSpinSet
{
    public ServerSpinsManager.ServerSpinsType _type;

    public int[] _themeSpin;

    public List<ServerSpin> _spins { get; private set; }

    public int _idx { get; private set; }

    public int _sequenceIdx { get; private set; }

    public ServerSpin _spin { get; private set; }

    public int _cnt { get; private set; }

    public ServerSpinSet(int[] themeSpin)
    {
        this._themeSpin = themeSpin;
    }

    public ServerSpinSet(PersistedData pd, string themeId, ServerSpinsManager.ServerSpinsType type)
    {
        if (pd.themeSpins == null)
        {
            pd.themeSpins = new Dictionary<string, int[]>();
        }

        // The array that is found or created is the same one held in the dictionary, so later
        // changes to _themeSpin are visible through pd.
        if (!pd.themeSpins.TryGetValue(themeId, out _themeSpin))
        {
            this._themeSpin = new int[2];
            pd.themeSpins.Add(themeId, _themeSpin);
        }

        _type = type;
    }

    public void SetSpins(List<ServerSpin> spins)
    {
        // Only local-file spin lists are shuffled. A null list is ignored, and the previous list
        // is kept.
        if (spins != null)
        {
            _spins = spins;
            _cnt = _spins.Count;

            if (_type == ServerSpinsManager.ServerSpinsType.LocalFile)
            {
                HelperMethods.Shuffle(_spins);
            }
        }
    }

    public bool InSpinSequence()
    {
        if (this._spin == null || this._spin._nextSpin == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool IsFtueSpin()
    {
        return this._spin != null && this._spin._isFtue;
    }

    public void NextSpin(bool forcePaid)
    {
        // A paid spin is taken at _idx before _idx is advanced. After SetIndex(0), for example,
        // the first call uses spins[0] and leaves _idx at 1; _idx has to stay below the list
        // count.
        if (!this.InSpinSequence() || forcePaid)
        {
            // Get next paid spin
            this._themeSpin[0]++;
            this.SetSpinFromIndex();
            _idx++;
        }
        else
        {
            // Get next free spin
            this._spin = this._spin._nextSpin;
            this._sequenceIdx++;
            // By now _idx points past the parent paid spin, so -1 gives each free spin its
            // parent's index, while _sequenceIdx counts 1, 2 and so on.
            this.SetSpinDebugData(-1);
        }
    }

    public void SetIndex(int idx)
    {
        this._idx = idx;
        // Clearing _spin makes the next NextSpin take a paid spin from this index.
        this._spin = null;
    }

    private void SetSpinFromIndex()
    {
        this._spin = _spins[this._idx];
        this._sequenceIdx = 0;
        this.SetSpinDebugData();
    }

    public ServerSpin GetSpinAtIndex(int index)
    {
        return _spins[index];
    }

    private void SetSpinDebugData(int mod = 0)
    {
        this._spin._idx = this._idx + mod;
        this._spin._sequenceIdx = this._sequenceIdx;
    }

    public override string ToString()
    {
        return "idx=" + (_spin != null ? _spin._idx + "-" + _spin._sequenceIdx : _idx + "-" + _sequenceIdx) + " spin=" + _spin + ", cnt=" + _cnt;
    }

    public int AvailableSpins()
    {
        return _cnt - this._idx;
    }

    public void AddDebugSpin(ServerSpin spin)
    {
        _spins.Add(spin);
        _cnt++;
        // Points _idx at the new spin so that the next paid NextSpin returns it.
        _idx = (this._cnt - 1);
    }
}
