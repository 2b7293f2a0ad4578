using UnityEngine;

/// <summary>
/// An object drawn in one color: setting _color tints the sprites on it and under it.
/// </summary>
public class ColorableObject : MonoBehaviour
{
    [SerializeField]
    private Color _tint = Color.white;

    public Color _color
    {
        get { return _tint; }
        set
        {
            _tint = value;
            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
            {
                sr.color = value;
            }
        }
    }
}
