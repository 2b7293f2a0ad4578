using System;
using System.Collections;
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

    public static TournamentDataManager instance;

    /// <summary>The tournament the player is in, if any.</summary>
    public static Tournament _data;

    /// <summary>True once the tournament list came from the server.</summary>
    public static bool _dataLoaded;

    public Tournament[] _tournaments;
    public bool _tournamentsOnTuning;

    public event Action<Tournament> TournamentStarted;
    public event Action TournamentEnded;
    public event Action<Tournament[]> TournamentListUpdated;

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

    public void PostTournamentScore(bool final, bool showResults)
    {
        throw new NotImplementedException();
    }

    public double GetCurrentWinnings()
    {
        throw new NotImplementedException();
    }

    public double CheckPointsToCoinsGuam(double payout)
    {
        throw new NotImplementedException();
    }

    public bool CanPlayInTournament()
    {
        throw new NotImplementedException();
    }

    public bool ProgressiveTournamentActive()
    {
        throw new NotImplementedException();
    }
}
