using System;
using UnityEngine;

/// <summary>
/// The floating win amount shown for ordinary wins (the footprint's winNotifications).
/// </summary>
public class RegularWinMessages : MonoBehaviour
{
    public static RegularWinMessages instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowWinAmount(double amount, float duration, int style)
    {
        throw new NotImplementedException();
    }
}
