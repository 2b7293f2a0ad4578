/*
 * Spawns a camera rig under the camera root and exposes two camera moves: a timed Y-axis turn and
 * a side-to-side animator trigger. While the object exists, it also adds scene-specific buttons to
 * the first page of the options screen's debug buttons. It subscribes to that page in Awake and
 * unsubscribes in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;

public class TaxiController : MonoBehaviour
{
    public Transform _t;
    public Transform _cameraRoot;

    public StreetBlockController _streetBlockController;
    public EnvironmentalStreetObstacle _trashCanPrefab;
    public MultiplierStreetObstacle _trashCanMultiplierPrefab;

    public Transform _cameras;
    private Animator _cameraAnimator;
    public float _trashcanZStartPos;

    public static TaxiController instance;

    private void Awake()
    {
        // The static points to whichever instance ran Awake last.
        TaxiController.instance = this;
        Transform cameras = FCUtils.InstantiateAsChild(_cameras, _cameraRoot, false);
        // The Animator is read from the root of the spawned copy; SideToSide depends on it.
        _cameraAnimator = cameras.GetComponent<Animator>();

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
    }

    private void OnDestroy()
    {
        // Removing the handler stops the static event from calling into a destroyed object.
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    public float Turn(float degrees)
    {
        // The target is relative to the current angles: a turn of 90 from a yaw of 30 ends at 120
        // after one second.
        _cameraRoot.DORotate(_cameraRoot.eulerAngles + new Vector3(0, degrees, 0), 1f);
        // The returned value matches the tween's one-second duration.
        return 1f;
    }

    public void SideToSide()
    {
        _cameraAnimator.SetTrigger("SideMovement");
    }

    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, System.Collections.Generic.List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Free Spins", h.ForceScatters));
        // The bool selects a right turn (true) or a left turn (false).
        buttons.Add(debug.AddButton("Turn Right", () => { this._streetBlockController.AddTurnBlock(true); }));
        buttons.Add(debug.AddButton("Turn Left", () => { this._streetBlockController.AddTurnBlock(false); }));
        buttons.Add(debug.AddButton("Side To Side", this.SideToSide));
        buttons.Add(debug.AddButton("Full Reels Respin", () => { h.ForceSpinSequence("CTFullReelsRespin"); }));
    }
}
