using System;
using UnityEngine;

/// <summary>
/// The timed bonus: collectable again once its wait has run out.
/// </summary>
public class Bonus : MonoBehaviour
{
    public static Bonus instance;

    /// <summary>
    /// Where the bonus coins fly from.
    /// </summary>
    public GameObject _coinSource;

    void Awake()
    {
        instance = this;
    }

    public int SecondsUntilNextBonus()
    {
        throw new NotImplementedException();
    }
}
