// Stand-in for DOTween's Sequence (DOTween is not part of this project).
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline of tweens and callbacks. Nested tweens leave the tween list and are played by
    /// the sequence at their place on its timeline: each reads its start value when the sequence
    /// reaches it, and a nested tween's delay moves its place later.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal float position;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool callbackFired;
        }

        readonly List<Item> _items = new List<Item>();
        float _lastInsertPosition;
        float _lastTimelineTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void DoInsert(float position, Tween tween)
        {
            if (tween == null || !tween.active || tween.sequenceParent != null || tween == this)
            {
                return;
            }
            tween.sequenceParent = this;
            position += tween.delay;
            tween.delay = 0f;
            tween.delayComplete = true;
            tween.autoKill = false;
            if (tween.loops < 0)
            {
                tween.loops = 1;
            }
            AddItem(new Item { position = position, tween = tween });
            _lastInsertPosition = position;
            float end = position + tween.FullDuration;
            if (end > duration)
            {
                duration = end;
            }
        }

        internal void DoInsertCallback(float position, TweenCallback callback)
        {
            AddItem(new Item { position = position, callback = callback });
            if (position > duration)
            {
                duration = position;
            }
        }

        internal float LastInsertPosition
        {
            get { return _lastInsertPosition; }
        }

        /// <summary>Keeps the items ordered by their place; items at the same place keep their order.</summary>
        void AddItem(Item item)
        {
            int index = _items.Count;
            while (index > 0 && _items[index - 1].position > item.position)
            {
                index--;
            }
            _items.Insert(index, item);
        }

        internal override void Startup()
        {
            startupDone = true;
        }

        internal override void ApplyEased(float easedFraction, int loopIndex, bool fireNestedCallbacks)
        {
            GotoTimeline(easedFraction * duration, fireNestedCallbacks);
        }

        void GotoTimeline(float time, bool fireCallbacks)
        {
            // Going back (a new loop) lets the callbacks and tweens after that point play again.
            if (time < _lastTimelineTime)
            {
                foreach (Item item in _items)
                {
                    if (item.callback != null && item.position > time)
                    {
                        item.callbackFired = false;
                    }
                }
            }
            _lastTimelineTime = time;

            Item[] items = _items.ToArray();
            foreach (Item item in items)
            {
                if (!active)
                {
                    return;
                }
                if (item.callback != null)
                {
                    if (!item.callbackFired && time >= item.position)
                    {
                        item.callbackFired = true;
                        if (fireCallbacks)
                        {
                            Fire(item.callback);
                        }
                    }
                    continue;
                }

                float localTime = time - item.position;
                if (localTime < 0f)
                {
                    if (!item.tween.playedOnce)
                    {
                        continue;
                    }
                    localTime = 0f;
                }
                item.tween.GotoNested(localTime, fireCallbacks);
            }
        }

        internal override void OnKilled()
        {
            foreach (Item item in _items)
            {
                if (item.tween != null)
                {
                    item.tween.Discard();
                }
            }
        }
    }
}
