/*
 * Tests three behaviours the jobs rely on. The animation player must turn keyframes into per-bone
 * transforms, wrap or clamp its position, and rebuild the transforms when rewound. The bubble
 * particle system must take particles from a fixed pool and return them when they expire. The cube
 * and plate primitives must build buffers of the expected sizes. The particle and primitive tests
 * read private members through Player.Get, a Player instance supplying the game and its graphics
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ParticleSample;
using Primitives3D;
using Xunit;

namespace AbcFun.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void AnimationPlayerTurnsKeyframesIntoBoneTransformsWrapsAndRestarts()
        {
            Matrix first = Matrix.CreateRotationX(0.5f);
            Matrix second = Matrix.CreateRotationY(0.5f);
            Matrix third = Matrix.CreateRotationZ(0.5f);
            var player = new CustomAvatarAnimationPlayer("test", TimeSpan.FromSeconds(1), new List<Keyframe>
            {
                new Keyframe { Bone = 3, Time = TimeSpan.Zero, Transform = first },
                new Keyframe { Bone = 3, Time = TimeSpan.FromSeconds(0.5), Transform = second },
                new Keyframe { Bone = 70, Time = TimeSpan.FromSeconds(0.5), Transform = third },
            });
            // The highest bone index is 70, so the list holds 71 transforms.
            Assert.Equal(71, player.BoneTransforms.Count);

            // At 0.25 s the latest keyframe for bone 3 is the one at zero. Bone 70's first
            // keyframe is at 0.5 s, so it keeps the identity.
            player.Update(TimeSpan.FromSeconds(0.25), true);
            Assert.Equal(first, player.BoneTransforms[3]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[70]);

            // The position is now 0.75 s, past both 0.5 s keyframes.
            player.Update(TimeSpan.FromSeconds(0.5), true);
            Assert.Equal(second, player.BoneTransforms[3]);
            Assert.Equal(third, player.BoneTransforms[70]);

            // 0.75 + 0.5 wraps round to 0.25 of a one-second animation.
            player.Update(TimeSpan.FromSeconds(0.5), true);
            Assert.Equal(TimeSpan.FromSeconds(0.25), player.CurrentPosition);
            Assert.Equal(first, player.BoneTransforms[3]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[70]);

            // Without looping, 0.25 + 2 s is clamped to the one-second duration instead of
            // wrapping.
            player.Update(TimeSpan.FromSeconds(2), false);
            Assert.Equal(TimeSpan.FromSeconds(1), player.CurrentPosition);
            Assert.Equal(third, player.BoneTransforms[70]);

            // Setting the position back to zero must also reset bone 70 to the identity, not just
            // replay bone 3.
            player.CurrentPosition = TimeSpan.Zero;
            Assert.Equal(first, player.BoneTransforms[3]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[70]);
        }

        [Fact]
        public void ParticlesComeFromThePoolAndReturnAfterTheirLifetime()
        {
            using var game = new Player();
            ParticleSystem bubbles = Player.Get<ParticleSystem>(game.Game, "bubbles");
            Queue<Particle> pool = Player.Get<Queue<Particle>>(bubbles, "freeParticles");
            // The pool starts full with 225 particles.
            Assert.Equal(9 * 25, pool.Count);

            bubbles.AddParticles(new Vector2(500, 400));
            // Each burst takes 17 to 25 particles. Pool plus live particles must still total 225.
            Assert.InRange(Player.LiveParticles(bubbles), 17, 25);
            Assert.Equal(9 * 25, pool.Count + Player.LiveParticles(bubbles));

            // Bubbles live 5 to 7 seconds.
            var second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));
            for (int i = 0; i < 4; i++)
                bubbles.Update(second);
            Assert.InRange(Player.LiveParticles(bubbles), 17, 25);
            for (int i = 0; i < 4; i++)
                bubbles.Update(second);
            // After 8 seconds every particle has passed its 7-second maximum and gone back to the
            // pool.
            Assert.Equal(0, Player.LiveParticles(bubbles));
            Assert.Equal(9 * 25, pool.Count);

            for (int i = 0; i < 20; i++)
                bubbles.AddParticles(new Vector2(500, 400));
            // Twenty bursts of at least 17 ask for at least 340 particles, so the live count is
            // capped at the pool size of 225.
            Assert.Equal(9 * 25, Player.LiveParticles(bubbles));
            Assert.Empty(pool);
        }

        [Fact]
        public void CubeAndPlateHaveTheirVerticesAndIndices()
        {
            using var game = new Player();
            foreach (var (primitive, vertices, indices) in new (GeometricPrimitive, int, int)[]
            {
                (new CubePrimitive(game.Game.GraphicsDevice), 24, 36),
                (new PlatePrimitive(game.Game.GraphicsDevice), 4, 6),
            })
            {
                // For the cube, 36 indices are 12 triangles of three. For the plate, 6 indices are
                // two triangles over its 4 vertices.
                Assert.Equal(vertices, Player.Get<VertexBuffer>(primitive, "vertexBuffer").VertexCount);
                Assert.Equal(indices, Player.Get<IndexBuffer>(primitive, "indexBuffer").IndexCount);
                primitive.Dispose();
            }
        }
    }
}
