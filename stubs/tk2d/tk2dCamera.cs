// Stand-in for 2D Toolkit's tk2dCamera (2D Toolkit is not part of this project).
using UnityEngine;

/// <summary>
/// A pixel-perfect 2D camera: one world unit per screen pixel at zoom 1. It renders through the
/// Camera on its own GameObject.
/// </summary>
public class tk2dCamera : MonoBehaviour
{
    float zoomFactor = 1f;

    /// <summary>The Unity camera this tk2d camera renders through.</summary>
    public Camera ScreenCamera
    {
        get { return GetComponent<Camera>(); }
    }

    /// <summary>Zoom in (above 1) or out (below 1); kept above zero.</summary>
    public float ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = System.Math.Max(0.01f, value); }
    }

    /// <summary>
    /// The area of the world the screen shows, centred on the camera: the screen's size in pixels
    /// divided by the zoom, e.g. 1024x768 at zoom 2 gives 512x384 from (-256, -192).
    /// </summary>
    public Rect ScreenExtents
    {
        get
        {
            float width = Screen.width / zoomFactor;
            float height = Screen.height / zoomFactor;
            return new Rect(-width * 0.5f, -height * 0.5f, width, height);
        }
    }
}
