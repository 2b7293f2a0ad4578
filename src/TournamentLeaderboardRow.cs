/*
 * Fills one leaderboard row from a LeaderboardRank: rank, score, name, a medal for top ranks, and
 * either a guest sprite or a downloaded Facebook picture.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TournamentLeaderboardRow : MonoBehaviour
{
    public TextBoxProxy _rank;
    public TextBoxProxy _leaderboardPoints;
    public TextBoxProxy _name;
    public Image _medal;
    public Sprite[] _medalSprites;
    public Image _playerPicture;
    public RawImage _fbPicture;

    public void Fill(LeaderboardRank rank)
    {
        // r is zero-based: r=0 shows "1", r=3 shows "#4". The first three ranks have no hash.
        _rank.text = (rank.r >= 3 ? "#" : string.Empty) + (rank.r + 1).ToString("N0");
        _leaderboardPoints.text = rank.s.ToString("N0");
        _name.text = string.IsNullOrEmpty(rank.n) ? TournamentDataManagerModel.GetGuestName(rank.g) : rank.n;

        long rankIndex = rank.r;
        // Only ranks below the sprite count get a medal; with three sprites, r 0–2.
        if (rankIndex < _medalSprites.Length)
        {
            _medal.sprite = _medalSprites[rankIndex];
            _medal.enabled = true;
        }
        else
        {
            _medal.enabled = false;
        }

        _playerPicture.sprite = TournamentDataManager.instance.GetGuestSprite(rank.g);
        _playerPicture.gameObject.SetActive(_playerPicture.sprite != null);

        // A non-empty f hides the guest sprite in favor of the Facebook picture. The download
        // component is added once and reused when the row is filled again.
        if (!string.IsNullOrEmpty(rank.f))
        {
            _fbPicture.gameObject.SetActive(true);
            _playerPicture.gameObject.SetActive(false);

            FCQuadSpriteDownload download = GetComponent<FCQuadSpriteDownload>();
            if (download == null)
            {
                download = gameObject.AddComponent<FCQuadSpriteDownload>();
                download._image = _fbPicture;
            }

            download.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(rank.f, false), null, null);
        }
        else
        {
            _fbPicture.gameObject.SetActive(false);
        }
    }
}
