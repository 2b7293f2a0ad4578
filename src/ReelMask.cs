using UnityEngine;

/// <summary>
/// The window of a reel through which its symbols show: a unit mask scaled to the size.
/// </summary>
public class ReelMask : MonoBehaviour
{
    public Vector2 _size;

    public void CreateMask(float width, float height)
    {
        _size = new Vector2(width, height);
        ResetMask();
    }

    public void ResetMask()
    {
        transform.localScale = new Vector3(_size.x, _size.y, 1f);
    }
}
