/*
 * Holds inspector references to a combo text prefab and its parent RectTransform.
 */
using UnityEngine;

public class DummyPromo : MonoBehaviour
{
    public DynamicPromoText _comboPrefab;
    public RectTransform _comboRoot;
}
