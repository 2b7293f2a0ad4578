using System;
using UnityEngine;

/// <summary>
/// Picks how the reels spin and stop for a spin: the loaded theme's sequences, suspense and
/// conditions. Brain makes the one instance from the prefab in scene 1.
/// </summary>
public class ReelSpinManager : MonoBehaviour
{
    public static ReelSpinManager instance;

    public ReelSpinList _reelSpinList;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// True when the spin meets every condition of the block; reel -1 checks the whole board.
    /// </summary>
    public bool CheckSingleConditionBlock(ReelSpinConditionBlock block, FullSpinData spinData, int[] scatterCount, int reel)
    {
        throw new NotImplementedException();
    }
}
