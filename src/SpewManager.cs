using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Coin spews flying to a balance and the coin sounds that go with them. Made once at startup from
/// GameLoadingManager._spewManager.
/// </summary>
public class SpewManager : MonoBehaviour
{
    public static SpewManager instance;

    /// <summary>
    /// Volume of the coin hit sounds; lowered while a win sound plays.
    /// </summary>
    public float _coinHitVolume = 1f;

    /// <summary>
    /// A coin of the spew (blank art), how many leave per second and how long one flies.
    /// </summary>
    public GameObject _coinPrefab;
    public float _coinsPerSecond = 10f;
    public float _coinFlightTime = 0.5f;
    public FCSoundClip _coinSound = new FCSoundClip();

    int _spews;

    /// <summary>
    /// Raised by StopCoinsLoop: the loops started before it stop sending coins.
    /// </summary>
    int _loopGeneration;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Whether a spew is on screen.
    /// </summary>
    public bool Shown()
    {
        return _spews > 0;
    }

    /// <summary>
    /// The coin sound, looping for the duration.
    /// </summary>
    public void LoopCoinAudio(float duration)
    {
        FCSoundClip loop = new FCSoundClip { _audioClip = _coinSound._audioClip, _mixer = _coinSound._mixer, _looping = true };
        AudioPlayer.instance.PlaySoundEffect(loop, 0f, _coinHitVolume, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, duration);
    }

    /// <summary>
    /// Spews coins from a transform (moved by additionalFromPosition) to a balance for the given
    /// time: to toPosition when one is given, else to the balance's coin target.
    /// </summary>
    public void SpewCoinsLoop(float time, Transform from, Vector3 additionalFromPosition, CreditBalance to, Vector3 toPosition)
    {
        Vector3 start = from.position + additionalFromPosition;
        Vector3 end = toPosition != Vector3.zero ? toPosition : to._coinTarget.position;
        StartCoroutine(SpewCor(time, start, end));
    }

    /// <summary>
    /// Stops the coin loops running; the coins already flying land.
    /// </summary>
    public void StopCoinsLoop()
    {
        _loopGeneration++;
    }

    IEnumerator SpewCor(float time, Vector3 start, Vector3 end)
    {
        int generation = _loopGeneration;
        _spews++;
        LoopCoinAudio(time);
        float sent = 0f;
        for (float t = 0f; t < time && generation == _loopGeneration; t += Time.deltaTime)
        {
            for (; sent < t * _coinsPerSecond; sent++)
            {
                if (_coinPrefab != null)
                {
                    GameObject coin = Instantiate(_coinPrefab, start, Quaternion.identity, transform);
                    coin.transform.DOMove(end, _coinFlightTime).OnComplete(() => Destroy(coin));
                }
            }
            yield return null;
        }
        _spews--;
    }
}
