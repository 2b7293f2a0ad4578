/*
 * On each payout, spawns a random entry's prefab on a random side of the reels, at a random height
 * and tilt. When the next spin starts, every spawned instance shrinks away and is destroyed. Init
 * and Unload add and remove the two slot-machine subscriptions.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class WinExclamations : CustomMechanicsView
{
    [System.Serializable]
    public class Entry
    {
        public Transform _prefab;
        public float _xOffset = 100f;
    }

    [System.Serializable]
    public class Spawn
    {
        public FloatRange _y = new FloatRange(100f, 700f);
        public int _xOffset = 450;
        public FloatRange _zRotation = new FloatRange(-25f, 25f);
    }

    private SlotMachine _sm;

    [SerializeField] private List<Entry> _entries = new List<Entry>();
    [SerializeField] private Spawn _spawn = new Spawn();

    private List<Transform> _instances = new List<Transform>();

    protected override void Init()
    {
        _sm = SlotMachine.instance;

        _sm.OnPayout += OnPayout;
        _sm.OnSpinStart += OnSpinStart;
    }
    protected override void Unload()
    {
        _sm.OnPayout -= OnPayout;
        _sm.OnSpinStart -= OnSpinStart;
    }

    private void OnPayout()
    {
        var entry = GetRandom();

        var instance = Instantiate(entry._prefab);
        // The random sign picks the left or right side with equal odds.
        var mult = (Random.value > 0.5f ? 1 : -1);
        // With the defaults, 450 plus an entry offset of 100 places the instance 550 units left or
        // right of the reels' x; y comes from the 100 to 700 range and z is 0.
        instance.position = new Vector3(_sm._reelsHolder.position.x + mult * (_spawn._xOffset + entry._xOffset), _spawn._y.GetRandomValue(), 0f);
        instance.eulerAngles = new Vector3(0, 0, _spawn._zRotation.GetRandomValue());

        _instances.Add(instance);
    }

    private void OnSpinStart()
    {
        for (int i = 0; i < _instances.Count; i++)
        {
            var inst = _instances[i];

            if (inst != null)
            {
                // Each lambda captures its own loop variable, and it checks again because the
                // object may be destroyed during the 0.3-second shrink.
                inst.DOScale(0, 0.3f).OnComplete(() =>
                {
                    if (inst != null)
                    {
                        Destroy(inst.gameObject);
                    }

                });
            }
        }
        // The list is emptied at once; the running tweens keep their own references.
        _instances.Clear();
    }

    private Entry GetRandom()
    {
        // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can be
        // picked; at least one entry is required.
        return _entries[Random.Range(0, _entries.Count)];
    }
}
