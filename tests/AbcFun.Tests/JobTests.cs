/*
 * Plays each job of the game as a test on a fresh AbcGame driven by Player, which runs real frames
 * in real time and presses keys through MonoGame's keyboard state. Assertions read the game's
 * private fields by name through Player.Get. Each test holds its Player in a using, so disposal
 * resets MonoGame's sound before the next test's game starts. The static Guide.SimulateTrialMode
 * is shared by every test: J8 alone switches it off, and it restores it in finally so later tests
 * see the trial again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ParticleSample;
using Xunit;

namespace AbcFun.Tests
{
    /// <summary>
    /// One test a job of the game, each played on the real game from its start.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// With no name this returns the avatar's current player. With a name it looks the player
        /// up in the avatar's animations dictionary, and an unknown name throws
        /// KeyNotFoundException. Tests compare results with Assert.Same, so "playing jump" means
        /// the current player is the very jump instance.
        /// </summary>
        private static CustomAvatarAnimationPlayer Animation(Avatar avatar, string name = null)
        {
            return name == null
                ? Player.Get<CustomAvatarAnimationPlayer>(avatar, "currentAnimation")
                : Player.Get<Dictionary<string, CustomAvatarAnimationPlayer>>(avatar, "animations")[name];
        }

        [Fact]
        public void J1_StartShowsTheTrialMenuPlaysTheTuneAndLoadsTheFigures()
        {
            using var player = new Player();
            // The game's back buffer is expected to be 1000 by 562.
            Assert.Equal(1000, player.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(562, player.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.Contains(player.Menu, player.Game.Components);
            Assert.True(player.Game.DemoMode);
            // The menu opens on its first entry, index 0.
            Assert.Equal(0, Player.Get<int>(player.Menu, "selectedIndex"));
            Assert.Equal("Twinkle Twinkle Little Star", Player.Get<Cue>(player.Game, "backGroundCue").Name);
            Assert.True(Player.Get<Cue>(player.Game, "backGroundCue").IsPlaying);
            // Player's constructor has already waited for every figure, so the count and the null
            // check here only hold if loading finished within its 10 s limit.
            Assert.Equal(38, player.Figures.Count);
            Assert.DoesNotContain(null, player.Figures.Values);
        }

        [Fact]
        public void J2_MenuWrapsShowsTheScreensAndQuits()
        {
            using var player = new Player();
            Menu menu = player.Menu;
            // Five Downs from index 0 give 1, 2, 3, 4 and then 0, so the menu has five entries and
            // wraps past the last.
            foreach (int expected in new[] { 1, 2, 3, 4, 0 })
            {
                player.Press(Keys.Down);
                Assert.Equal(expected, Player.Get<int>(menu, "selectedIndex"));
            }
            // Up from 0 wraps to 4, and two more Ups reach 2, whose Enter sets menuMode 2.
            player.Press(Keys.Up);
            Assert.Equal(4, Player.Get<int>(menu, "selectedIndex"));
            player.Press(Keys.Up);
            player.Press(Keys.Up);
            player.Press(Keys.Enter);
            Assert.Equal(2, Player.Get<int>(menu, "menuMode"));
            player.Press(Keys.Back);
            Assert.Equal(0, Player.Get<int>(menu, "menuMode"));
            // Up from 2 reaches 1, which opens menuMode 1. Back returns both screens to mode 0.
            player.Press(Keys.Up);
            player.Press(Keys.Enter);
            Assert.Equal(1, Player.Get<int>(menu, "menuMode"));
            player.Press(Keys.Back);
            Assert.Equal(0, Player.Get<int>(menu, "menuMode"));

            bool exiting = false;
            // The handler is attached before the presses, so the Exiting raised by entry 4 is
            // seen. Up twice from 1 passes 0 and wraps to 4.
            player.Game.Exiting += (sender, e) => exiting = true;
            player.Press(Keys.Up);
            player.Press(Keys.Up);
            player.Press(Keys.Enter);
            Assert.True(exiting);
        }

        [Fact]
        public void J3_BuyWithNobodySignedInShowsTheSignInBanner()
        {
            using var player = new Player();
            // Three Downs select entry 3. The Guide stub has nobody signed in, so the test expects
            // tip 6, the sign-in banner, instead of a purchase.
            for (int i = 0; i < 3; i++)
                player.Press(Keys.Down);
            player.Press(Keys.Enter);
            Tip banner = Player.Get<Tip>(player.Menu, "loginTip");
            Assert.True(banner.Showing);
            Assert.Equal(6, Player.Get<int>(banner, "tipIndex"));
            // The banner is expected to be gone within 3.2 s while the menu stays.
            player.Run(3.2);
            Assert.False(banner.Showing);
            Assert.Contains(player.Menu, player.Game.Components);
        }

        [Fact]
        public void J4_WalkMovesOneCubeThenShowsTheFigureAndSaysItsWord()
        {
            using var player = new Player();
            player.StartPlay();
            Camera camera = player.Game.camera;
            Avatar avatar = player.Avatar;
            // Footsteps follow once the avatar has come, 3 s after the start, and its cue has ended.
            player.RunUntil(() => Player.Get<AvatarRenderer>(avatar, "avatarRenderer") != null, 4);
            player.RunUntil(() => !Player.Get<Cue>(avatar, "avatarCue").IsPlaying, 1);

            player.Press(Keys.Right);
            // Press already ran 0.05 s after the key was let go, so the camera is checked
            // mid-move, short of the 1.2 a full step reaches.
            player.Run(0.3);
            Assert.InRange(camera.Position.X, 0.1f, 1.1f);
            Assert.Equal(1, avatar.avatarXRotation);
            CustomAvatarAnimationPlayer moving = Animation(avatar);
            // The moving animation is one of three. Only the two that are not swimming are
            // expected to have started the Footsteps cue.
            Assert.Contains(moving, new[] { "walk", "swimFreestyle", "crawl" }.Select(name => Animation(avatar, name)));
            if (moving != Animation(avatar, "swimFreestyle"))
                Assert.Equal("Footsteps", Player.Get<Cue>(avatar, "avatarCue").Name);
            // A second Right during the move must not add a step: the test still expects plate 1
            // afterwards.
            player.Press(Keys.Right);

            player.RunUntil(() => player.Game.direction == 0, 2);
            player.Run(0.05);
            Assert.Equal(1, player.CurrentPlate);
            Assert.Equal(1.2f, camera.Position.X, 3);
            Assert.Same(Animation(avatar, "jump"), Animation(avatar));
            Cue word = Player.Get<Cue>(player.Game, "figureCue");
            // Plate 1 is the letter b, so its word cue starts with "b" and the figure shown is the
            // texture stored under that cue's name.
            Assert.StartsWith("b", word.Name);
            Assert.Same(player.Figures[word.Name], Player.Get<object>(player.Game, "currentFigure"));
            Assert.True(Player.Get<bool>(player.Game, "showingFigure"));
            // While the figure is showing, Right must leave direction at 0, and the plate is still
            // 1 once the figure goes.
            player.Press(Keys.Right);
            Assert.Equal(0, player.Game.direction);
            player.RunUntil(() => !Player.Get<bool>(player.Game, "showingFigure"), 3);
            Assert.Equal(1, player.CurrentPlate);

            player.Walk(Keys.Left);
            Assert.Equal(0, player.CurrentPlate);
            // The audio engine lets go of the word once it has ended.
            Assert.DoesNotContain(word, player.ActiveCues);
            Assert.Equal("avatar", Player.Get<Cue>(player.Game, "figureCue").Name);
            Assert.Null(Player.Get<object>(player.Game, "currentFigure"));
            // At plate 0 a further Left moves nothing, and the camera stays at 0.
            player.Walk(Keys.Left);
            Assert.Equal(0, player.CurrentPlate);
            Assert.Equal(0, camera.Position.X);
        }

        [Fact]
        public void J5_TrialStopsTheWalkOnE()
        {
            using var player = new Player();
            player.StartPlay();
            // Four steps reach plate 4, the letter e.
            for (int i = 0; i < 4; i++)
                player.Walk(Keys.Right);
            Assert.Equal(4, player.CurrentPlate);

            // In the trial a fifth Right shows tip 5 instead of moving. Plate and camera stay at 4
            // and 4 × 1.2 = 4.8.
            player.Press(Keys.Right);
            Assert.True(player.Tip.Showing);
            Assert.Equal(5, Player.Get<int>(player.Tip, "tipIndex"));
            player.Run(1.2);
            Assert.Equal(4, player.CurrentPlate);
            Assert.Equal(4.8f, player.Game.camera.Position.X, 3);
            player.Run(2);
            Assert.False(player.Tip.Showing);
        }

        [Fact]
        public void J6_CubeActionsSpinTheCubeWithParticlesAndTheAvatarJumps()
        {
            using var player = new Player();
            player.StartPlay();
            LetterBox cube = Player.Get<List<LetterBox>>(player.Game, "plates")[0];
            Avatar avatar = player.Avatar;

            player.Press(Keys.X);
            Assert.Same(Animation(avatar, "push"), Animation(avatar));
            Assert.Equal("Bubbles", Player.Get<Cue>(player.Game, "particlesCue").Name);
            player.Run(0.6);
            // The spin is checked mid-turn, strictly between 0 and a full turn.
            Assert.InRange(cube.rotation.X, 0.001f, MathHelper.TwoPi - 0.001f);
            Assert.True(Player.LiveParticles(Player.Get<ParticleSystem>(player.Game, "bubbles")) > 0);
            // The spin is compared with exact equality, so it must end on exactly TwoPi.
            player.RunUntil(() => cube.rotation.X == MathHelper.TwoPi, 1.5);

            // Y and B both start the Sparkles cue but make their own particle system current.
            // LiveParticles counts particles whose age is still under their lifetime.
            foreach (var (key, system) in new[] { (Keys.Y, "sparkle"), (Keys.B, "fire") })
            {
                player.Press(key);
                Assert.Equal("Sparkles", Player.Get<Cue>(player.Game, "particlesCue").Name);
                player.Run(0.3);
                Assert.Same(Player.Get<ParticleSystem>(player.Game, system), Player.Get<ParticleSystem>(player.Game, "currentParticle"));
                Assert.True(Player.LiveParticles(Player.Get<ParticleSystem>(player.Game, system)) > 0);
            }

            player.Press(Keys.Space);
            Assert.Same(Animation(avatar, "jump"), Animation(avatar));
        }

        [Fact]
        public void J7_IdleShowsATipThenWalksOnAndChangesTheIdleAnimation()
        {
            using var player = new Player();
            player.StartPlay();
            Avatar avatar = player.Avatar;
            // The query is lazy, so each Contains looks the named players up again at that moment.
            var idle = new[] { "sitIdle", "jump", "push", "swingClub", "swingHammer", "throw" }.Select(name => Animation(avatar, name));

            // The first animation, Swing Club, would be 0.8 s in by now without a change at 5 s.
            player.Run(5.3);
            Assert.Contains(Animation(avatar), idle);
            // A position under 0.55 s at 5.3 s shows the idle animation was changed at about 5 s.
            Assert.True(Animation(avatar).CurrentPosition < TimeSpan.FromSeconds(0.55));

            // At about 10.3 s idle, one of tips 0 to 2 is expected.
            player.Run(5);
            Assert.True(player.Tip.Showing);
            Assert.InRange(Player.Get<int>(player.Tip, "tipIndex"), 0, 2);

            // At about 15.3 s the game is expected to walk on by itself, with the avatar hidden
            // and the spawners system throwing stars. The avatar is visible again once the step
            // ends on plate 1.
            player.Run(5);
            Assert.False(avatar.Visible);
            Assert.Equal(1, player.Game.direction);
            ParticleSystem stars = Player.Get<ParticleSystem>(player.Game, "spawners");
            Assert.Same(stars, Player.Get<ParticleSystem>(player.Game, "currentParticle"));
            Assert.True(Player.LiveParticles(stars) > 0);
            player.RunUntil(() => player.Game.direction == 0, 2);
            Assert.Equal(1, player.CurrentPlate);
            Assert.True(avatar.Visible);
        }

        [Fact]
        public void J8_IdleOnZPlaysTheClosingSongAndStartsAgainFromA()
        {
            // Full mode lets the walk pass e, and the finally restores the trial for the tests
            // after this one.
            Guide.SimulateTrialMode = false;
            try
            {
                using var player = new Player();
                player.StartPlay();
                for (int i = 0; i < 25; i++)
                    player.Walk(Keys.Right);
                // The 26th step finds no plate past z, so the plate stays 25 and the camera at 25
                // × 1.2 = 30.
                player.Walk(Keys.Right);
                Assert.Equal(25, player.CurrentPlate);
                Assert.Equal(30f, player.Game.camera.Position.X, 3);

                List<LetterBox> cubes = Player.Get<List<LetterBox>>(player.Game, "plates");
                player.RunUntil(() => Player.Get<bool>(player.Game, "resetting"), 16);
                // When resetting begins, cube 9 is expected at (2.4, -2.4, -2.5), cube 25 at (4.8,
                // -4.8, -2.5), and the closing song among the live cues.
                Assert.Equal(new Vector3(2.4f, -2.4f, -2.5f), cubes[9].position);
                Assert.Equal(new Vector3(4 * 1.2f, -4.8f, -2.5f), cubes[25].position);
                Assert.Contains("Final en-US", player.ActiveCues.Select(cue => cue.Name));

                player.Run(1.2);
                Assert.Equal(new Vector3(3.6f, -3, 7), player.Game.camera.Position);
                // After 1.2 s cube 0 has come forward while cube 25 is still back. After 16 s
                // more, every cube has come forward.
                Assert.True(cubes[0].position.Z > -2.5f);
                Assert.Equal(-2.5f, cubes[25].position.Z);
                player.Run(16);
                Assert.All(cubes, cube => Assert.True(cube.position.Z > -2.5f));

                player.RunUntil(() => !Player.Get<bool>(player.Game, "resetting"), 14);
                player.Run(0.1);
                Assert.Equal(0, player.CurrentPlate);
                Assert.Equal(Vector3.Zero, player.Game.camera.Position);
                // After the reset, cube 9 is back in the row at 9 × 1.2 = 10.8 with y 0, and the
                // camera is at the origin.
                Assert.Equal(10.8f, cubes[9].position.X, 3);
                Assert.Equal(0, cubes[9].position.Y);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void J9_EscapeBringsTheMenuBackAndZTogglesFullScreen()
        {
            using var player = new Player();
            player.StartPlay();
            // Escape toggles the menu, adding it and then removing it.
            player.Press(Keys.Escape);
            Assert.Contains(player.Menu, player.Game.Components);
            player.Press(Keys.Escape);
            Assert.DoesNotContain(player.Menu, player.Game.Components);

            GraphicsDeviceManager graphics = Player.Get<GraphicsDeviceManager>(player.Game, "graphics");
            // Z toggles full screen on the graphics manager.
            player.Press(Keys.Z);
            Assert.True(graphics.IsFullScreen);
            player.Press(Keys.Z);
            Assert.False(graphics.IsFullScreen);
        }

        [Fact]
        public void J10_ARandomAvatarIsDrawnWithTheAnimationAfterThreeSeconds()
        {
            using var player = new Player();
            player.StartPlay();
            Avatar avatar = player.Avatar;
            Assert.Null(Player.Get<AvatarRenderer>(avatar, "avatarRenderer"));
            // The avatar's greeting waits for the avatar.
            Assert.False(Player.Get<Cue>(avatar, "avatarCue").IsPlaying);

            player.Run(3);
            AvatarRenderer renderer = Player.Get<AvatarRenderer>(avatar, "avatarRenderer");
            Assert.NotNull(renderer);
            Assert.Equal("avatar", Player.Get<Cue>(avatar, "avatarCue").Name);
            // The renderer's world is expected 0.5 to the left of the camera.
            Assert.Equal(player.Game.camera.Position.X - 0.5f, renderer.World.Translation.X, 3);
            // BoneTransforms hands out the live array, so ToArray copies it. Without the copy the
            // snapshot would change with the animation and the comparison would always find the
            // two equal.
            Matrix[] bones = Animation(avatar).BoneTransforms.ToArray();
            player.Run(0.5);
            Assert.NotEqual(bones, Animation(avatar).BoneTransforms);
        }
    }
}
