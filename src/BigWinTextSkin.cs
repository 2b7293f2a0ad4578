using UnityEngine;

/// <summary>
/// The look of a machine's big win banner.
/// </summary>
public class BigWinTextSkin : MonoBehaviour
{
    public bool _containsFiveOfAKind;
}
