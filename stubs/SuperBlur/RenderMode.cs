// Stand-in for the SuperBlur asset's RenderMode (the asset is not part of this project).
namespace SuperBlur
{
    /// <summary>
    /// Standard: the camera shows the blurred picture. UI: the camera shows the sharp picture and the
    /// blurred one goes to the UI material. OnlyUI: the blurred picture goes to the UI material only.
    /// </summary>
    public enum RenderMode
    {
        Standard,
        UI,
        OnlyUI
    }
}
