using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AbcFun;

namespace ParticleSample
{
    /// <summary>
    /// A pool of sprites thrown out from a point, moved every frame and drawn until their
    /// lifetime runs out. Subclasses set the protected constants in InitializeConstants; the
    /// pool holds howManyEffects emissions of the largest size at once.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        private AbcGame game;
        private int howManyEffects;
        private Texture2D texture;
        private Vector2 origin;
        private Particle[] particles;
        private Queue<Particle> freeParticles;

        protected string textureFilename;
        protected float minInitialSpeed;
        protected float maxInitialSpeed;
        protected float minAcceleration;
        protected float maxAcceleration;
        protected float minRotationSpeed;
        protected float maxRotationSpeed;
        protected float minLifetime;
        protected float maxLifetime;
        protected float minScale;
        protected float maxScale;
        protected int minNumParticles;
        protected int maxNumParticles;
        protected BlendState spriteBlendMode;

        protected ParticleSystem(AbcGame game, int howManyEffects)
            : base(game)
        {
            this.game = game;
            this.howManyEffects = howManyEffects;
        }

        public override void Initialize()
        {
            InitializeConstants();
            particles = new Particle[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle>(particles.Length);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
            base.Initialize();
        }

        protected abstract void InitializeConstants();

        protected override void LoadContent()
        {
            texture = game.Content.Load<Texture2D>(textureFilename);
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            base.LoadContent();
        }

        /// <summary>
        /// Starts between minNumParticles and maxNumParticles free particles at where; fewer
        /// when the pool runs out.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            int numParticles = AbcGame.Random.Next(minNumParticles, maxNumParticles + 1);
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                InitializeParticle(freeParticles.Dequeue(), where);
            }
        }

        /// <summary>
        /// The direction to throw a particle in, any way round by default.
        /// </summary>
        protected virtual Vector2 PickRandomDirection()
        {
            float angle = AbcGame.RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Speed and acceleration both point along the random direction.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            Vector2 direction = PickRandomDirection();
            p.Initialize(where,
                direction * AbcGame.RandomBetween(minInitialSpeed, maxInitialSpeed),
                direction * AbcGame.RandomBetween(minAcceleration, maxAcceleration),
                AbcGame.RandomBetween(minLifetime, maxLifetime),
                AbcGame.RandomBetween(minScale, maxScale),
                AbcGame.RandomBetween(minRotationSpeed, maxRotationSpeed));
        }

        /// <summary>
        /// Moves the live particles and returns those past their lifetime to the pool.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (Particle p in particles)
            {
                if (!p.Active)
                    continue;
                p.Update(dt);
                if (!p.Active)
                    freeParticles.Enqueue(p);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Each particle fades in and out over its life and grows a quarter as it ages.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            game.SpriteBatch.Begin(SpriteSortMode.Deferred, spriteBlendMode);
            foreach (Particle p in particles)
            {
                if (!p.Active)
                    continue;
                float age = p.TimeSinceStart / p.Lifetime;
                Color color = Color.White * (4 * age * (1 - age));
                game.SpriteBatch.Draw(texture, p.Position, null, color, p.Rotation, origin,
                    p.Scale * (0.75f + 0.25f * age), SpriteEffects.None, 0);
            }
            game.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
