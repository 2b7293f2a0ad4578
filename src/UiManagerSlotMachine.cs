using System;
using UnityEngine;

/// <summary>
/// The slot machine's UI: bet buttons, win display and the next reward slider.
/// </summary>
public class UiManagerSlotMachine : MonoBehaviour
{
    public NextRewardSlider _nextRewardSlider;

    public void SetUIAlpha(float alpha, float time = 0f)
    {
        throw new NotImplementedException();
    }

    public void ShowNewBetUnlocked()
    {
        throw new NotImplementedException();
    }
}
