/*
 * Builds a lookup from prize type to prize. Entries come first from the serialized
 * _prizeDefinitions array, then from TreasurePrize components under this object, inactive ones
 * included, for types not yet present. This means array entries win over child components. The
 * static instance is set only when LoadPrizes runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = FC.Debug;

public class TreasurePrizeDefinitions : MonoBehaviour
{
    public static TreasurePrizeDefinitions instance;

    public TreasurePrize[] _prizeDefinitions;

    public Dictionary<TreasurePrizeType, TreasurePrize> _prizeDict =
        new Dictionary<TreasurePrizeType, TreasurePrize>();

    public void LoadPrizes()
    {
        instance = this;
        for (int i = 0, n = _prizeDefinitions.Length; i < n; i++)
        {
            TreasurePrize prize = _prizeDefinitions[i];
            // Dictionary.Add throws on a duplicate key, so each type may appear only once in the
            // array. The dictionary is not cleared between calls.
            _prizeDict.Add(prize._type, prize);
        }

        // Passing true includes components on inactive children.
        TreasurePrize[] components = GetComponentsInChildren<TreasurePrize>(true);
        for (int i = 0, n = components.Length; i < n; i++)
        {
            TreasurePrize prize = components[i];
            if (_prizeDict.ContainsKey(prize._type) == false) _prizeDict.Add(prize._type, prize);
        }

        Debug.Log("loaded " + _prizeDict.Count + " prizes");
    }
}
