#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AbcFun;
#endregion

namespace ParticleSample
{
    /// <summary>
    /// Custom particle system for creating a giant plume of long lasting
    /// smoke particles drifting into the sky.
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        string texture;
        public SmokePlumeParticleSystem(AbcGame game, int howManyEffects, string texture)
            : base(game, howManyEffects)
        {
            this.texture = texture;
        }

        protected override void InitializeConstants()
        {
            // The texture name comes from the constructor, so one class serves different smoke
            // images.
            textureFilename = texture;

            minInitialSpeed = 40;
            maxInitialSpeed = 200;

            minAcceleration = 0;
            maxAcceleration = 0;

            // Each particle lives 5 to 7 seconds.
            minLifetime = 5.0f;
            maxLifetime = 7.0f;

            minScale = 0.1f;
            maxScale = 0.3f;

            // Each emission creates between 17 and 25 particles.
            minNumParticles = 17;
            maxNumParticles = 25;

            // The spin is at most PiOver4/2 (an eighth of Pi) in either direction.
            minRotationSpeed = -MathHelper.PiOver4 / 2.0f;
            maxRotationSpeed = MathHelper.PiOver4 / 2.0f;

            // Set the SpriteBlendMode to AlphaBlend
            spriteBlendMode = BlendState.AlphaBlend;

            // Set the DrawOrder to 100
            DrawOrder = 100;
        }

        protected override Vector2 PickRandomDirection()
        {
            // The angle lies 10 degrees either side of 90. Y is negated, so 90 degrees gives (0,
            // -1), straight up the screen.
            float angle = AbcGame.RandomBetween(MathHelper.ToRadians(80),
                MathHelper.ToRadians(100));

            Vector2 direction = Vector2.Zero;
            direction.X = (float)Math.Cos(angle);
            direction.Y = -(float)Math.Sin(angle);
            return direction;
        }

        // Custom particle initialization for the smoke plume particle system.
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            // The base sets the acceleration first. The wind, 10 to 50 added to X, builds on that
            // value, which is 0 here, so the plume drifts toward positive X.
            base.InitializeParticle(p, where);

            // Modify the particle's acceleration to include the wind.
            p.Acceleration.X += AbcGame.RandomBetween(10.0f, 50.0f);
        }

    }
}
