using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ParticleSample;
using Xunit;

// Each game owns the one window and GL context, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AbcFun.Tests
{
    /// <summary>
    /// Starts the real game and plays it frame by frame in real time, pressing keys through
    /// MonoGame's keyboard state.
    /// </summary>
    sealed class Player : IDisposable
    {
        // MonoGame's own loop runs the work other threads hand to the game thread after each frame.
        private static readonly MethodInfo runThreadWork = typeof(Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        public readonly AbcGame Game;
        private readonly List<Keys> keys;

        public Player()
        {
            // The sounds of a closed game are finalized before this game's sound starts, whose
            // sources would otherwise share their numbers.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Game = new AbcGame();
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Frame();
            // The figures load on a background thread, whose textures are made in the game's frames;
            // the game is not disposed under it.
            RunUntil(() => !Figures.ContainsValue(null), 10);
        }

        public Menu Menu => Get<Menu>(Game, "menu");
        public Avatar Avatar => Get<Avatar>(Game, "avatar");
        public Tip Tip => Get<Tip>(Game, "tip");
        public int CurrentPlate => Get<int>(Game, "currentPlate");
        public Dictionary<string, Texture2D> Figures => Get<Dictionary<string, Texture2D>>(Game, "figures");
        /// <summary>
        /// The cues the game's audio engine still holds as playing.
        /// </summary>
        public List<Cue> ActiveCues => Get<List<Cue>>(Get<AudioEngine>(Game, "audioEngine"), "ActiveCues");

        public static T Get<T>(object owner, string field)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                    return (T)info.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public static int LiveParticles(ParticleSystem system)
        {
            return Get<Particle[]>(system, "particles").Count(p => p.Active);
        }

        private void Frame()
        {
            Game.RunOneFrame();
            runThreadWork.Invoke(null, null);
        }

        public void Run(double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
                Frame();
        }

        public void RunUntil(Func<bool> done, double timeoutSeconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < timeoutSeconds)
                Frame();
            Assert.True(done(), "not reached in " + timeoutSeconds + " s");
        }

        /// <summary>
        /// The game acts when a key is let go.
        /// </summary>
        public void Press(Keys key)
        {
            keys.Add(key);
            Run(0.05);
            keys.Remove(key);
            Run(0.05);
        }

        public void StartPlay()
        {
            Press(Keys.Enter);
            Assert.DoesNotContain(Menu, Game.Components);
        }

        /// <summary>
        /// One step along the row, until the move and the word have ended.
        /// </summary>
        public void Walk(Keys key)
        {
            Press(key);
            RunUntil(() => Game.direction == 0 && !Get<bool>(Game, "showingFigure"), 5);
        }

        /// <summary>
        /// Closing a game shuts MonoGame's sound down but leaves it marked as started, with the
        /// dead sounds in its pool; cleared, the next game starts sound afresh, as a new process would.
        /// </summary>
        public void Dispose()
        {
            Game.Dispose();
            FieldInfo state = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            state.SetValue(null, Enum.ToObject(state.FieldType, 0));
            Type pool = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool");
            foreach (string list in new[] { "_playingInstances", "_pooledInstances" })
                ((IList)pool.GetField(list, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }
    }
}
