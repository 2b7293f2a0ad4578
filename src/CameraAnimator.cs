using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CameraAnimator : MonoBehaviour
{
	Animator _anim;

	/// <summary>
	/// Only the most recent onComplete is kept, and it runs once at most.
	/// </summary>
	System.Action OnCameraTransistionComplete;

	void Awake()
	{
		_anim = GetComponent<Animator>();
	}

	/// <summary>
	/// Runs the pending callback and clears it, so the next transition event won't run it again.
	/// </summary>
	public void CameraTransitionComplete()
	{
		if (OnCameraTransistionComplete != null)
		{
			// Cleared before it runs, so a callback that chains another Animate keeps its own.
			System.Action onComplete = OnCameraTransistionComplete;
			OnCameraTransistionComplete = null;
			onComplete();
		}
	}

	public void Animate(string animTrigger, System.Action onComplete = null)
	{
		OnCameraTransistionComplete = onComplete;
		_anim.SetTrigger(animTrigger);
	}

	public void SetAnimatorActive(bool active)
	{
		_anim.enabled = active;
	}
}
