/*
 * Shows a spin prompt when a machine loads on the player's first session with no spins, and fades
 * it out on the next spin start or load.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotMachineTutorial : MonoBehaviour
{
	[SerializeField]
	private Image _spinTutorial;
	private bool _spinTutorialActive;

	private void Awake()
	{
		SlotMachine.instance.OnSpinStart += OnSpinStart;
		SlotMachine.instance.OnLoad += OnLoad;
	}

	private void OnDestroy()
	{
		SlotMachine.instance.OnSpinStart -= OnSpinStart;
		SlotMachine.instance.OnLoad -= OnLoad;
	}

	public void ShowSpinTutorial()
	{
		FCUtils.SafeSetStatus(_spinTutorial, true);
		_spinTutorialActive = true;
	}

	public void HideSpinTutorial()
	{
		// The flag is cleared at once, so further calls during the 0.3 s fade do nothing.
		if (_spinTutorialActive)
		{
			_spinTutorial.DOFade(0, 0.3f).OnComplete(() =>
			{
				FCUtils.SafeSetStatus(_spinTutorial, false);
			});

			_spinTutorialActive = false;
		}
	}

	private void OnSpinStart()
	{
		HideSpinTutorial();
	}

	private void OnLoad(SlotMachineThemeConfig theme)
	{
		PersistedData data = Brain.instance._pd;
		// Only the first session with zero spins shows the prompt; any other load hides it if it
		// is showing.
		if (data.numSessions == 1 && data.numSpins == 0)
		{
			ShowSpinTutorial();
		}
		else
		{
			HideSpinTutorial();
		}
	}
}
