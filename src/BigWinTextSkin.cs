using UnityEngine;

/// <summary>
/// The look of a machine's big win banner: a theme whose prefab carries one shows its wins on it.
/// It hands itself to the banner when the theme loads and takes itself back when the theme goes.
/// </summary>
public class BigWinTextSkin : MonoBehaviour
{
    public bool _containsFiveOfAKind;

    public BigWinText.CustomBigWin _customBigWin = new BigWinText.CustomBigWin();

    /// <summary>
    /// The free spins' banners, when the skin has them (their banner set): the intro as free spins
    /// are won, and the summary counting up what they won as they end.
    /// </summary>
    public BigWinText.CustomBigWin _freeSpinsIntro = new BigWinText.CustomBigWin();
    public BigWinText.CustomBigWin _freeSpinsSummary = new BigWinText.CustomBigWin();

    void Awake()
    {
        BigWinText bigWin = Core.Get<BigWinText>();
        if (bigWin != null)
        {
            bigWin._customBigWinSkin = this;
        }
        foreach (BigWinText.CustomBigWin custom in new[] { _customBigWin, _freeSpinsIntro, _freeSpinsSummary })
        {
            if (custom._banner != null)
            {
                custom._banner.gameObject.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        BigWinText bigWin = Core.Get<BigWinText>();
        if (bigWin != null && bigWin._customBigWinSkin == this)
        {
            bigWin._customBigWinSkin = null;
        }
    }
}
