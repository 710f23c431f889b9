// Stand-in for DOTween (DG.Tweening): fades and sequences, played in the player's game time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Plays from the frame after it is made, unless a sequence plays it in its turn.
    /// </summary>
    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal readonly int startFrame = Player.frame + 1;
        private bool begun;

        protected Tween()
        {
            Player.tweens.Add(this);
        }

        /// <summary>
        /// Advances the tween; true once it has ended and its callback has run.
        /// </summary>
        internal bool Tick(float deltaTime)
        {
            if (!begun)
            {
                begun = true;
                Begin();
            }
            if (!Advance(deltaTime))
            {
                return false;
            }
            onComplete?.Invoke();
            return true;
        }

        protected virtual void Begin()
        {
        }

        protected abstract bool Advance(float deltaTime);
    }

    /// <summary>
    /// A fade of a graphic's alpha, or a plain wait when it has no target.
    /// </summary>
    public class Tweener : Tween
    {
        private readonly Graphic target;
        private readonly float endValue, duration;
        private float startValue, elapsed;

        internal Tweener(Graphic target, float endValue, float duration)
        {
            this.target = target;
            this.endValue = endValue;
            this.duration = duration;
        }

        protected override void Begin()
        {
            startValue = target ? target.color.a : 0f;
        }

        protected override bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            float progress = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
            if (target)
            {
                Color color = target.color;
                color.a = startValue + (endValue - startValue) * progress;
                target.color = color;
            }
            return progress >= 1f;
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();
        private int current;

        public Sequence Append(Tween tween)
        {
            Player.tweens.Remove(tween);
            tweens.Add(tween);
            return this;
        }

        public Sequence AppendInterval(float interval) => Append(new Tweener(null, 0f, interval));

        protected override bool Advance(float deltaTime)
        {
            for (; current < tweens.Count; current++, deltaTime = 0f)
            {
                if (!tweens[current].Tick(deltaTime))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class TweenExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration) => new Tweener(target, endValue, duration);
    }
}
