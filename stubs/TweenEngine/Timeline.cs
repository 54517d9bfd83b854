// A small replacement of the Universal Tween Engine's C# port, which no package registry serves,
// written from this game's calls: Timeline (sequences, parallel groups, delay) and TweenManager.
using System;
using System.Collections.Generic;

namespace TweenEngine
{
    public sealed class Timeline : BaseTween
    {
        private readonly List<BaseTween> _children = new List<BaseTween>();
        private readonly bool _parallel;
        private readonly Timeline _parent;
        private Timeline _current;   // group that push() adds to while building (root only)
        private float _delay;
        private float _delayed;
        private int _index;          // running child of a sequence

        private Timeline(bool parallel, Timeline parent)
        {
            _parallel = parallel;
            _parent = parent;
            _current = this;
        }

        public static Timeline createSequence()
        {
            return new Timeline(false, null);
        }

        public Timeline beginSequence()
        {
            return begin(false);
        }

        public Timeline beginParallel()
        {
            return begin(true);
        }

        private Timeline begin(bool parallel)
        {
            Timeline group = new Timeline(parallel, _current);
            _current._children.Add(group);
            _current = group;
            return this;
        }

        public Timeline push(Tween tween)
        {
            _current._children.Add(tween);
            return this;
        }

        public Timeline end()
        {
            _current = _current._parent;
            return this;
        }

        // Delays the start of the whole timeline.
        public Timeline Delay(float seconds)
        {
            _delay += seconds;
            return this;
        }

        public Timeline start(TweenManager manager)
        {
            manager.add(this);
            return this;
        }

        public Timeline setCallback(TweenCallback cb)
        {
            callback = cb;
            return this;
        }

        internal override float advance(float dt)
        {
            if (finished) return dt;
            if (_delayed < _delay)
            {
                float need = _delay - _delayed;
                if (dt < need)
                {
                    _delayed += dt;
                    return 0f;
                }
                _delayed = _delay;
                dt -= need;
            }
            if (_parallel)
            {
                bool all = true;
                float left = dt;   // leftover of the child that finished last
                foreach (BaseTween child in _children)
                {
                    if (child.finished) continue;
                    float l = child.advance(dt);
                    if (child.finished) left = Math.Min(left, l);
                    else all = false;
                }
                if (!all) return 0f;
                finished = true;
                return left;
            }
            while (_index < _children.Count)
            {
                dt = _children[_index].advance(dt);
                if (!_children[_index].finished) return 0f;
                _index++;
            }
            finished = true;
            return dt;
        }

        internal override void collectTweens(List<Tween> into)
        {
            foreach (BaseTween child in _children) child.collectTweens(into);
        }
    }

    public sealed class TweenManager
    {
        private readonly List<BaseTween> _running = new List<BaseTween>();
        private readonly List<Tween> _scratch = new List<Tween>();

        internal void add(BaseTween tween)
        {
            if (!_running.Contains(tween)) _running.Add(tween);
        }

        // Called once per frame with the elapsed seconds. A tween that finished is reported to its
        // callback on the next update, once the game has seen the end values it set.
        public void update(float seconds)
        {
            foreach (BaseTween t in _running.ToArray())
            {
                if (!_running.Contains(t)) continue;   // killed by an earlier callback
                if (!t.finished)
                {
                    t.advance(seconds);
                    continue;
                }
                _running.Remove(t);
                t.callback?.onEvent(TweenCallback.COMPLETE, t);
            }
        }

        // Stops every tween that moves obj, also inside running timelines; a timeline left
        // with only killed tweens is dropped without its callback.
        public void killTarget(object obj)
        {
            for (int i = _running.Count - 1; i >= 0; i--)
            {
                _scratch.Clear();
                _running[i].collectTweens(_scratch);
                bool any = false, allKilled = true;
                foreach (Tween tw in _scratch)
                {
                    if (ReferenceEquals(tw.targetObject, obj)) { tw.killed = true; any = true; }
                    if (!tw.killed) allKilled = false;
                }
                if (any && allKilled) _running.RemoveAt(i);
            }
        }
    }
}
