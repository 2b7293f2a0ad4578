using UnityEngine;

/// <summary>
/// The look of a machine's big win banner: a theme whose prefab carries one shows its wins on it.
/// It hands itself to the banner when the theme loads and takes itself back when the theme goes.
/// </summary>
public class BigWinTextSkin : MonoBehaviour
{
    public bool _containsFiveOfAKind;

    public BigWinText.CustomBigWin _customBigWin = new BigWinText.CustomBigWin();

    void Awake()
    {
        BigWinText bigWin = Core.Get<BigWinText>();
        if (bigWin != null)
        {
            bigWin._customBigWinSkin = this;
        }
        _customBigWin._banner.gameObject.SetActive(false);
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
