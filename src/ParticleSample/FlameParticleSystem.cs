using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AbcFun;

namespace ParticleSample
{

    /// <summary>
    /// Custom particle system for creating a flame effect.
    /// </summary>
    public class FlameParticleSystem : ParticleSystem
    {
        string texture;
        /// <summary>
        /// Initializes a new instance of the FlameParticleSystem class.
        /// </summary>
        /// <param name="game">Game object</param>
        /// <param name="howManyEffects">Number of effects</param>
        public FlameParticleSystem(AbcGame game, int howManyEffects, string texture)
            : base(game, howManyEffects)
        {
            this.texture = texture;
        }

        /// <summary>
        /// Sets the particle system constants to specific values.
        /// </summary>
        protected override void InitializeConstants()
        {
            textureFilename = texture;

            minInitialSpeed = 40;
            maxInitialSpeed = 500;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 0.5f;
            maxLifetime = 1.0f;

            minScale = 0.3f;
            maxScale = 1.0f;

            minNumParticles = 20;
            maxNumParticles = 25;

            // Each particle spins at up to 45 degrees per second, in either direction.
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // Use additive blending.
            spriteBlendMode = BlendState.Additive;

            DrawOrder = 100;
        }

        /// <summary>
        /// Picks an angle between 80 and 100 degrees and negates Y because screen Y grows downward.
        /// So 90 degrees gives (0, -1): flames rise, spread at most 10 degrees either side.
        /// </summary>
        protected override Vector2 PickRandomDirection()
        {
            double angle = AbcGame.RandomBetween(
                MathHelper.ToRadians(80),
                MathHelper.ToRadians(100));

            Vector2 direction = Vector2.Zero;
            direction.X = (float)Math.Cos(angle);
            direction.Y = -(float)Math.Sin(angle);

            return direction;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // Adds a random 10 to 50 on top of whatever acceleration the base class set. With min
            // and max acceleration at 0, this gives every particle a rightward drift.
            p.Acceleration.X += AbcGame.RandomBetween(10, 50);
        }
    }
}
