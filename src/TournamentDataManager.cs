using System;
using System.Collections;
using System.Globalization;
using System.Threading.Tasks;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The tournaments from the server (tournaments.json, a list of Tournament). Brain makes it at
/// boot; each time tuning data arrives it downloads the list, trying again every RETRY_SECONDS
/// until the server answers, and tells the lobby's tiles through TournamentListUpdated.
/// </summary>
public class TournamentDataManager : MonoBehaviour
{
    const string TOURNAMENTS_FILE = "tournaments.json";
    const float RETRY_SECONDS = 30f;
    const string LEADERBOARD_FOLDER = "leaderboards/";
    const string SCORE_KEY_PREFIX = "tournament_";

    public static TournamentDataManager instance;

    /// <summary>The tournament the player is in, if any.</summary>
    public static Tournament _data;

    /// <summary>True once the tournament list came from the server.</summary>
    public static bool _dataLoaded;

    public Tournament[] _tournaments;
    public bool _tournamentsOnTuning;

    /// <summary>The leaderboard of the tournament the player plays, as the server last sent it.</summary>
    public LeaderboardRank[] _leaderboard;
    public Sprite[] _guestSprites;

    public event Action<Tournament> TournamentStarted;
    public event Action TournamentEnded;
    public event Action<Tournament[]> TournamentListUpdated;
    public event Action<LeaderboardRank[]> LeaderboardUpdated;

    Coroutine _downloading;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnGotTuningData);
    }

    void OnGotTuningData(TuningData data)
    {
        if (_downloading == null)
        {
            _downloading = StartCoroutine(DownloadTournaments());
        }
    }

    IEnumerator DownloadTournaments()
    {
        while (true)
        {
            Task<string> request = RemoteSaves.GetText(TOURNAMENTS_FILE);
            while (!request.IsCompleted)
            {
                yield return null;
            }

            if (request.Status == TaskStatus.RanToCompletion)
            {
                Tournament[] tournaments = null;
                try
                {
                    tournaments = JsonReader.Deserialize<Tournament[]>(request.Result);
                }
                catch (Exception e)
                {
                    FC.Debug.LogError("TournamentDataManager: bad tournaments from the server: " + e.Message);
                }

                if (tournaments != null)
                {
                    _tournaments = tournaments;
                    _dataLoaded = true;
                    FC.Debug.Log("TournamentDataManager: got " + _tournaments.Length + " tournaments");

                    _downloading = null;
                    if (TournamentListUpdated != null)
                    {
                        TournamentListUpdated(_tournaments);
                    }
                    yield break;
                }
            }
            else
            {
                FC.Debug.LogWarning("TournamentDataManager: getting tournaments failed: " + RemoteSaves.ErrorOf(request));
            }

            yield return new WaitForSeconds(RETRY_SECONDS);
        }
    }

    /// <summary>The progressive tournament running now on the theme, else null.</summary>
    public Tournament TryGetProgressiveTournament(string themeId)
    {
        if (_tournaments == null)
        {
            return null;
        }

        DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
        foreach (Tournament tournament in _tournaments)
        {
            if (tournament.progressive && tournament.theme == themeId && now >= tournament.startTime && now < tournament.endTime)
            {
                return tournament;
            }
        }
        return null;
    }

    /// <summary>
    /// A tournament is running now; with inTournamentTheme, only while its theme is the machine
    /// being played.
    /// </summary>
    public bool TournamentActive(bool inTournamentTheme)
    {
        if (_tournaments == null)
        {
            return false;
        }

        DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
        foreach (Tournament tournament in _tournaments)
        {
            if (now < tournament.startTime || now >= tournament.endTime)
            {
                continue;
            }
            if (!inTournamentTheme || (UiManager.instance.InSlotMachine && SlotMachine.instance._themeId == tournament.theme))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The tournament running now on the theme (any theme when null), else null.
    /// </summary>
    public Tournament GetRunningTournament(string themeId)
    {
        if (_tournaments == null)
        {
            return null;
        }

        DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
        foreach (Tournament tournament in _tournaments)
        {
            if (now >= tournament.startTime && now < tournament.endTime && (themeId == null || tournament.theme == themeId))
            {
                return tournament;
            }
        }
        return null;
    }

    /// <summary>
    /// The spins played now count for a tournament: the machine's theme has one running and the
    /// player's level opens it.
    /// </summary>
    public bool IsBettingInTournament()
    {
        return TournamentActive(true) && CanPlayInTournament();
    }

    /// <summary>
    /// Adds a spin's points to the player's score in the tournament of the machine being played,
    /// kept in the save under the tournament's key.
    /// </summary>
    public void AddPointsToView(double points)
    {
        Tournament tournament = GetRunningTournament(SlotMachine.instance._themeId);
        if (tournament == null)
        {
            return;
        }

        _data = tournament;
        double score = GetScore(tournament) + points;
        Brain.instance.GetGenericKeyValueCollection().Set(SCORE_KEY_PREFIX + tournament.key, score.ToString("R", CultureInfo.InvariantCulture));
        FC.Debug.Log("TournamentDataManager.AddPointsToView: " + points.ToString("N0") + " points, score " + score.ToString("N0") + " in " + tournament.key);
    }

    /// <summary>The player's score in the tournament, from the save.</summary>
    public double GetScore(Tournament tournament)
    {
        GenericKeyValueCollection values = Brain.instance.GetGenericKeyValueCollection();
        string saved;
        double score;
        if (values != null && values._values != null && values._values.TryGetValue(SCORE_KEY_PREFIX + tournament.key, out saved)
            && double.TryParse(saved, NumberStyles.Float, CultureInfo.InvariantCulture, out score))
        {
            return score;
        }
        return 0d;
    }

    /// <summary>
    /// The player is in a progressive tournament running now and plays its theme: a bonus game
    /// may win its jackpot.
    /// </summary>
    public bool CanWinProgressive()
    {
        if (_data == null || !_data.progressive || SlotMachine.instance == null || SlotMachine.instance._themeId != _data.theme)
        {
            return false;
        }

        DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
        return now >= _data.startTime && now < _data.endTime;
    }

    /// <summary>
    /// Claims the progressive jackpot, the tournament's pool, for the player; the pool starts again
    /// from 0. Nothing (0) when it cannot be won.
    /// </summary>
    public double TryClaimProgressiveGift()
    {
        if (!CanWinProgressive())
        {
            return 0d;
        }

        double amount = _data.prizePool;
        _data.prizePool = 0d;
        FC.Debug.Log("TournamentDataManager: progressive jackpot of " + _data.key + " claimed: " + amount);
        return amount;
    }

    /// <summary>
    /// Sends the player's score in the tournament they play to the server, which answers with the
    /// tournament's leaderboard (kept in _leaderboard, and LeaderboardUpdated raised).
    /// </summary>
    public void PostTournamentScore(bool final, bool showResults)
    {
        Tournament tournament = _data ?? GetRunningTournament(UiManager.instance.InSlotMachine ? SlotMachine.instance._themeId : null);
        if (tournament == null)
        {
            return;
        }

        PersistedData pd = DataPersister.instance._data;
        LeaderboardRank mine = new LeaderboardRank
        {
            s = GetScore(tournament),
            n = DataPersister.instance._FirstName,
            g = pd.guid,
            f = pd.fbUserId,
        };
        FC.Debug.Log("TournamentDataManager.PostTournamentScore: " + tournament.key + " score(" + mine.s.ToString("N0") + ") final(" + final + ") showResults(" + showResults + ")");
        StartCoroutine(PostScore(tournament, JsonWriter.Serialize(mine)));
    }

    IEnumerator PostScore(Tournament tournament, string json)
    {
        Task<string> request = RemoteSaves.Post(LEADERBOARD_FOLDER + tournament.key, json);
        while (!request.IsCompleted)
        {
            yield return null;
        }

        if (request.Status != TaskStatus.RanToCompletion)
        {
            FC.Debug.LogWarning("TournamentDataManager: posting the score failed: " + RemoteSaves.ErrorOf(request));
            yield break;
        }

        _leaderboard = JsonReader.Deserialize<LeaderboardRank[]>(request.Result);
        if (LeaderboardUpdated != null)
        {
            LeaderboardUpdated(_leaderboard);
        }
    }

    /// <summary>The player's winnings in the tournament they play: their score while it runs.</summary>
    public double GetCurrentWinnings()
    {
        return _data == null ? 0d : GetScore(_data);
    }

    /// <summary>
    /// The win a spin's sounds are sized by. The server's tournaments here pay in coins (none
    /// turns points into coins), so it is the payout itself.
    /// </summary>
    public double CheckPointsToCoinsGuam(double payout)
    {
        return payout;
    }

    /// <summary>The player's level opens the tournament running on the machine's theme.</summary>
    public bool CanPlayInTournament()
    {
        Tournament tournament = GetRunningTournament(SlotMachine.instance._themeId);
        return tournament != null && (int)DataPersister.instance._data.xpLevel >= tournament.GetLockLevel();
    }

    /// <summary>A progressive tournament runs on the machine's theme.</summary>
    public bool ProgressiveTournamentActive()
    {
        return TryGetProgressiveTournament(SlotMachine.instance._themeId) != null;
    }

    /// <summary>A guest's picture, picked by the guid from _guestSprites; null when there are none.</summary>
    public Sprite GetGuestSprite(string guid)
    {
        if (_guestSprites == null || _guestSprites.Length == 0 || string.IsNullOrEmpty(guid))
        {
            return null;
        }
        int hash = 0;
        foreach (char c in guid)
        {
            hash = hash * 31 + c;
        }
        return _guestSprites[(hash & int.MaxValue) % _guestSprites.Length];
    }
}
