// A small replacement of the Universal Tween Engine's C# port, which no package registry serves,
// written from this game's calls: Tween, easing equations, accessor and callback interfaces.
using System;
using System.Collections.Generic;

namespace TweenEngine
{
    // Reads and writes the animated values of one class of targets.
    public interface TweenAccessor<T>
    {
        /// <summary>
        /// The count this returns is ignored in this stub, which takes the number of values from
        /// the target call instead; the Universal Tween Engine uses the returned count as the
        /// number of values it tweens.
        /// </summary>
        int getValues(T target, int tweenType, float[] returnValues);
        void setValues(T target, int tweenType, float[] newValues);
    }

    // Called once when a started timeline completes; never for a killed one.
    public interface TweenCallback
    {
        public const int COMPLETE = 8;
        void onEvent(int type, BaseTween source);
    }

    public sealed class TweenEquation
    {
        private readonly Func<float, float> _f;
        public TweenEquation(Func<float, float> f) { _f = f; }
        public float compute(float t) { return _f(t); }
    }

    public static class TweenEquations
    {
        private const float S = 1.70158f;
        public static readonly TweenEquation easeNone = new TweenEquation(t => t);
        public static readonly TweenEquation easeInBack = new TweenEquation(t => t * t * ((S + 1) * t - S));
        public static readonly TweenEquation easeOutBack = new TweenEquation(t => { t -= 1; return t * t * ((S + 1) * t + S) + 1; });
    }

    // Common base of Tween and Timeline.
    public abstract class BaseTween
    {
        internal bool finished;
        internal TweenCallback callback;

        // Moves time on by dt seconds; once finished, returns the part of dt that was not used.
        internal abstract float advance(float dt);
        internal abstract void collectTweens(List<Tween> into);
    }

    public sealed class Tween : BaseTween
    {
        private interface IAccessor
        {
            int get(object target, int type, float[] values);
            void set(object target, int type, float[] values);
        }

        private sealed class Accessor<T> : IAccessor
        {
            private readonly TweenAccessor<T> _a;
            public Accessor(TweenAccessor<T> a) { _a = a; }
            public int get(object target, int type, float[] values) { return _a.getValues((T)target, type, values); }
            public void set(object target, int type, float[] values) { _a.setValues((T)target, type, values); }
        }

        private static readonly Dictionary<Type, IAccessor> _accessors = new Dictionary<Type, IAccessor>();

        // accessor must implement TweenAccessor<T> for a T that type can be cast to.
        public static void registerAccessor(Type type, object accessor)
        {
            foreach (Type i in accessor.GetType().GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(TweenAccessor<>)
                    && i.GetGenericArguments()[0].IsAssignableFrom(type))
                {
                    Type adapter = typeof(Accessor<>).MakeGenericType(i.GetGenericArguments()[0]);
                    _accessors[type] = (IAccessor)Activator.CreateInstance(adapter, accessor);
                    return;
                }
            }
        }

        private static IAccessor findAccessor(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (_accessors.TryGetValue(t, out IAccessor a)) return a;
            throw new InvalidOperationException("No TweenAccessor registered for " + type.Name);
        }

        internal readonly object targetObject;
        internal bool killed;
        private readonly int _type;
        private readonly float _duration;
        private readonly IAccessor _accessor;
        private readonly float[] _end = new float[4];
        private readonly float[] _start = new float[4];
        private readonly float[] _buffer = new float[4];
        private int _count;
        private TweenEquation _ease = TweenEquations.easeNone;
        private bool _began;
        private float _elapsed;

        private Tween(object target, int tweenType, float duration)
        {
            targetObject = target;
            _type = tweenType;
            _duration = duration;
            _accessor = findAccessor(target.GetType());
        }

        public static Tween to(object target, int tweenType, float duration)
        {
            return new Tween(target, tweenType, duration);
        }

        public Tween target(float v)
        {
            _end[0] = v;
            _count = 1;
            return this;
        }

        public Tween target(float v1, float v2)
        {
            _end[0] = v1;
            _end[1] = v2;
            _count = 2;
            return this;
        }

        public Tween ease(TweenEquation equation)
        {
            _ease = equation;
            return this;
        }

        internal override float advance(float dt)
        {
            if (finished) return dt;
            if (killed)
            {
                finished = true;
                return dt;
            }
            if (!_began)
            {
                _began = true;
                _accessor.get(targetObject, _type, _start);   // start values are read when the tween begins
            }
            _elapsed += dt;
            if (_elapsed >= _duration)
            {
                finished = true;
                Array.Copy(_end, _buffer, _count);            // exact end values
                _accessor.set(targetObject, _type, _buffer);
                return _elapsed - _duration;
            }
            float k = _ease.compute(_elapsed / _duration);
            for (int i = 0; i < _count; i++)
                _buffer[i] = _start[i] + (_end[i] - _start[i]) * k;
            _accessor.set(targetObject, _type, _buffer);
            return 0f;
        }

        internal override void collectTweens(List<Tween> into)
        {
            into.Add(this);
        }
    }
}
