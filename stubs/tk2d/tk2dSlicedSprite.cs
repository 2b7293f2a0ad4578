// Stand-in for 2D Toolkit's tk2dSlicedSprite (2D Toolkit is not part of this project).
using UnityEngine;

/// <summary>A nine-sliced sprite; dimensions is its size in pixels.</summary>
public class tk2dSlicedSprite : MonoBehaviour
{
    [SerializeField]
    Vector2 _dimensions = new Vector2(50f, 50f);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }
}
