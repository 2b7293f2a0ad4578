/*
 * Hides the reel divider objects while this intro exists and shows them again when it is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SMB3FreeSpinsIntro : MonoBehaviour
{
    private List<GameObject> dividers = new List<GameObject>();

    private void Awake()
    {
        SetDividers(false);
    }

    private void OnDestroy()
    {
        SetDividers(true);
    }

    private void SetDividers(bool active)
    {
        // Dividers are the objects under the reels holder whose CustomTag is "divider". They are
        // collected once, but if none are found the search runs again on the next call.
        if (dividers.Count == 0)
        {
            CustomTag[] children = SlotMachine.instance._reelsHolder.GetComponentsInChildren<CustomTag>();

            foreach (CustomTag tag in children)
            {
                if (tag._tag == "divider")
                {
                    dividers.Add(tag.gameObject);
                }
            }
        }

        foreach (GameObject div in dividers)
        {
            FCUtils.SafeSetStatus(div, active);
        }
    }
}
