// Replacement for the GoKitLite tween library, written from the game's calls: tweens run in GoKitLite's Update.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Prime31.GoKitLite
{
    public interface ITweenable
    {
        void prepareForUse();
        void tick(float easedTime);
    }

    public class GoKitLite : MonoBehaviour
    {
        public class Tween
        {
            internal int id;
            internal Transform target;
            internal float duration, elapsed;
            internal Action<float> apply;
            internal Func<float, float> ease = t => t;
            internal Action<Transform> completion;

            public Tween setEaseFunction(Func<float, float> easeFunction)
            {
                ease = easeFunction;
                return this;
            }

            public Tween setCompletionHandler(Action<Transform> handler)
            {
                completion = handler;
                return this;
            }

            public int getId() => id;
        }

        private static GoKitLite inst;
        private static int lastId;
        private readonly List<Tween> tweens = new List<Tween>();

        public static bool HasInstance => inst;

        public static GoKitLite instance
        {
            get
            {
                if (!inst)
                {
                    var go = new GameObject("GoKitLite");
                    DontDestroyOnLoad(go);
                    inst = go.AddComponent<GoKitLite>();
                }
                return inst;
            }
        }

        private void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                t.elapsed += Time.deltaTime;
                float done = Math.Min(t.elapsed / t.duration, 1);
                t.apply(t.ease(done));
                if (done < 1) continue;
                tweens.Remove(t);
                t.completion?.Invoke(t.target);
            }
        }

        public void stopTween(int id) => tweens.RemoveAll(t => t.id == id);

        private Tween Add(Transform target, float duration, Action<float> apply)
        {
            var tween = new Tween { id = ++lastId, target = target, duration = duration, apply = apply };
            apply(0);
            tweens.Add(tween);
            return tween;
        }

        private Tween Move(Transform t, float duration, Vector3 from, Vector3 to, bool scale) => Add(t, duration, e =>
        {
            var v = Vector3.LerpUnclamped(from, to, e);
            if (scale) t.localScale = v;
            else t.position = v;
        });

        public Tween scaleTo(Transform t, float duration, Vector3 end) => Move(t, duration, t.localScale, end, true);
        public Tween scaleFrom(Transform t, float duration, Vector3 start) => Move(t, duration, start, t.localScale, true);
        public Tween positionTo(Transform t, float duration, Vector3 end) => Move(t, duration, t.position, end, false);
        public Tween positionFrom(Transform t, float duration, Vector3 start) => Move(t, duration, start, t.position, false);

        public Tween propertyTween(ITweenable property, float duration)
        {
            property.prepareForUse();
            return Add(null, duration, property.tick);
        }
    }

    public static class GoKitLiteEasing
    {
        public static class Back
        {
            public static float EaseOut(float t)
            {
                t -= 1;
                return t * t * (2.70158f * t + 1.70158f) + 1;
            }
        }

        public static class Cubic
        {
            public static float EaseOut(float t)
            {
                t -= 1;
                return t * t * t + 1;
            }
        }
    }

    // Tweens a float field of any object, found by name.
    public class FloatTweenProperty : ITweenable
    {
        private readonly object target;
        private readonly FieldInfo field;
        private readonly float endValue;
        private readonly bool isRelative;
        private float start, diff;

        public FloatTweenProperty(object target, string propertyName, float endValue, bool isRelative)
        {
            this.target = target;
            field = target.GetType().GetField(propertyName);
            this.endValue = endValue;
            this.isRelative = isRelative;
        }

        public void prepareForUse()
        {
            start = (float)field.GetValue(target);
            diff = isRelative ? endValue : endValue - start;
        }

        public void tick(float easedTime) => field.SetValue(target, start + diff * easedTime);
    }
}
