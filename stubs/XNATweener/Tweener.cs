// Stand-in for the XNATweener library, which no package registry serves: a value that runs
// from one number to another over a given time, with the easing functions the game passes.
using System;
using Microsoft.Xna.Framework;

namespace XNATweener
{
    /// <summary>
    /// Eases from start to start + change as elapsed goes from 0 to duration.
    /// </summary>
    public delegate float TweeningFunction(float elapsed, float start, float change, float duration);

    public class Tweener
    {
        public delegate void EndHandler(Tweener sender);

        /// <summary>
        /// Fires once when the position reaches its end; Reset lets it run and fire again.
        /// </summary>
        public event EndHandler Ended;

        private readonly float from;
        private readonly float change;
        private readonly float duration;
        private readonly TweeningFunction tweeningFunction;
        private float elapsed;
        private bool running = true;

        public float Position { get; private set; }

        /// <summary>
        /// The tweener runs from construction; Stop holds it until Start.
        /// </summary>
        public Tweener(float from, float to, TimeSpan duration, TweeningFunction tweeningFunction)
        {
            this.from = from;
            change = to - from;
            this.duration = (float)duration.TotalSeconds;
            this.tweeningFunction = tweeningFunction;
            Position = from;
        }

        public void Start()
        {
            running = true;
        }

        public void Stop()
        {
            running = false;
        }

        /// <summary>
        /// Back to the start; running or stopped as before.
        /// </summary>
        public void Reset()
        {
            elapsed = 0;
            Position = from;
        }

        public void Update(GameTime gameTime)
        {
            if (!running || elapsed >= duration)
                return;
            elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (elapsed < duration)
            {
                Position = tweeningFunction(elapsed, from, change, duration);
                return;
            }
            elapsed = duration;
            Position = from + change;
            if (Ended != null)
                Ended(this);
        }
    }

    public static class Linear
    {
        public static float EaseIn(float elapsed, float start, float change, float duration)
        {
            return start + change * elapsed / duration;
        }
    }

    public static class Exponential
    {
        /// <summary>
        /// Starts slowly and speeds up: exactly start at 0, then 2^(10 (t - 1)) of the way.
        /// </summary>
        public static float EaseIn(float elapsed, float start, float change, float duration)
        {
            if (elapsed == 0)
                return start;
            return start + change * (float)Math.Pow(2, 10 * (elapsed / duration - 1));
        }
    }
}
