/*
 * Holds only a CreditBalance reference, with no behavior of its own.
 */
using UnityEngine;

public class BonusPanel : MonoBehaviour
{
    public CreditBalance _amount;
}
