/*
 * Shows a player's avatar that tracks the camera horizontally, plays one of nine keyframe
 * animations and switches sound cues. Update first makes sure a renderer exists. It then advances
 * the current animation and restarts footsteps during walk or crawl while the game's direction is
 * non-zero. Only while direction is zero does it run a five-second timer whose end picks a random
 * still animation. LoadContent must run before Update, which reads currentAnimation, the cue and
 * the walk and crawl entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XNATweener;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework.Audio;

namespace AbcFun
{
    class Avatar : DrawableGameComponent
    {
        AvatarDescription avatarDescription;
        /// <summary>
        /// Null until LoadAvatar succeeds and after UnloadAvatar; Draw skips the avatar while it is
        /// null, and Update retries loading on each such frame.
        /// </summary>
        AvatarRenderer avatarRenderer;

        /// <summary>
        /// SetAnimation is the only place this changes, and Update and Draw assume it is already
        /// set.
        /// </summary>
        CustomAvatarAnimationPlayer currentAnimation;

        // animations
        Dictionary<string, CustomAvatarAnimationPlayer> animations = new Dictionary<string, CustomAvatarAnimationPlayer>();

        // sounds
        Cue avatarCue;


        /// <summary>
        /// Facial expression used when drawing the avatar.
        /// </summary>
        AvatarExpression customExpression = new AvatarExpression();

        /// <summary>
        /// The avatar's animation transforms for current key-frame.
        /// </summary>
        List<Matrix> finalBoneTransforms = new List<Matrix>(CustomAvatarAnimationPlayer.BoneCount);

        // random animation responsible for avatar!
        Random random;
        /// <summary>
        /// Counts from 0 to 1 over five seconds, but is advanced only while direction is zero and
        /// is not reset on movement, so Ended fires after five seconds of accumulated still time.
        /// </summary>
        Tweener animationRandomizer;
        /// <summary>
        /// Yaw steps of 45 degrees added to a half turn in Draw, so 2 gives 180 + 90 = 270 degrees;
        /// reset to 0 whenever the timer picks an animation.
        /// </summary>
        public int avatarXRotation;
        public Avatar(Game game)
            : base(game)
        {
            random= new Random();
            animationRandomizer = new Tweener(0, 1, TimeSpan.FromSeconds(5), Linear.EaseIn);
            animationRandomizer.Ended += new Tweener.EndHandler(animationRandomizer_Ended);
        }

        void animationRandomizer_Ended(Tweener tweener)
        {
            // With nine clips Count-3 is 6, so Next returns 0 to 5 and one of the first six keys
            // plays; in insertion order this excludes crawl, swimFreestyle and walk, which
            // PlayRandomMovingAnimation uses instead.
            SetAnimation(animations.Keys.ToArray()[random.Next(animations.Count-3)]);
            avatarXRotation =0;

            // Rewinds the timer, so another five seconds of stillness are needed before the next
            // pick.
            animationRandomizer.Reset();
        }

        protected override void LoadContent()
        {
            // load avatar animations
            CustomAvatarAnimationData animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Sit Idle");
            // The random pickers choose by key position, so adding or reordering entries changes
            // which clips each of them can play.
            animations.Add("sitIdle", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length,
               animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Jump");
            animations.Add("jump", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Push");
            animations.Add("push", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Swing Club");
            animations.Add("swingClub", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Swing Hammer");
            animations.Add("swingHammer", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Throw");
            animations.Add("throw", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Crawl");
            animations.Add("crawl", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Swim Freestyle");
            animations.Add("swimFreestyle", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            animationData = Game.Content.Load<CustomAvatarAnimationData>("Animations/Walk");
            animations.Add("walk", new CustomAvatarAnimationPlayer(animationData.Name, animationData.Length, animationData.Keyframes));

            SetAnimation("swingClub");

            base.LoadContent();

            // get sound cue from bank.
            avatarCue = (Game as AbcGame).soundBank.GetCue("Footsteps");
        }

        public override void Update(GameTime gameTime)
        {



            // A renderer may not exist yet. LoadAvatar leaves it null until a gamer is signed in
            // or 3 seconds have passed, so this block runs again on each such frame; the cue
            // plays only on the frame the renderer arrives.
            if (avatarRenderer == null)
            {
                LoadAvatar(gameTime);

                // Each retry frame fetches a new avatar cue, so the previous one is disposed
                // before it is replaced.
                if (avatarCue != null && !avatarCue.IsDisposed)
                    avatarCue.Dispose();

                // get sound cue from bank.
                avatarCue = (Game as AbcGame).soundBank.GetCue("avatar");

                // The cue plays only on the frame a renderer first appears, and only if the
                // component is visible.
                if (Visible && avatarRenderer != null)
                    avatarCue.Play();
            }
            currentAnimation.Update(gameTime.ElapsedGameTime, true);

            if (currentAnimation == animations["walk"] || currentAnimation == animations["crawl"])
            {
                // A cue that ended or never played, such as the avatar cue while hidden, is
                // replaced by a new footsteps cue while the game reports movement.
                if (!avatarCue.IsPlaying && (Game as AbcGame).direction != 0)
                {
                    avatarCue.Dispose();
                    avatarCue = (Game as AbcGame).soundBank.GetCue("Footsteps");
                    avatarCue.Play();
                }
            }

            // if avatar is still, allow the animations to be played randomly.
            if ((Game as AbcGame).direction == 0)
            {
                animationRandomizer.Update(gameTime);
            }
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            // Yaw is applied first, then a 0.3 scale, then a move to 0.5 left of the camera's X,
            // 0.5 down and 1.7 along negative Z, so the avatar stays beside the camera as it pans.
            if (avatarRenderer != null)
            {
                // Draw the avatar.
                avatarRenderer.World = Matrix.CreateFromYawPitchRoll(MathHelper.Pi + MathHelper.ToRadians(45) * avatarXRotation, 0, 0) * Matrix.CreateScale(0.3f) * Matrix.CreateTranslation((Game as AbcGame).camera.Position.X - 0.5f, -0.5f, -1.7f);
                avatarRenderer.View = (Game as AbcGame).camera.View;
                avatarRenderer.Projection = (Game as AbcGame).camera.Projection;
                avatarRenderer.Draw(currentAnimation.BoneTransforms, customExpression);
            }
            base.Draw(gameTime);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
            UnloadAvatar();
        }

        // play a random animation which suits the avatar animation when person walks...
        public void PlayRandomMovingAnimation()
        {
            // Count-1-Next(3) yields 8, 7 or 6 with nine clips: the last three keys, which the
            // idle timer never picks.
            SetAnimation(animations.Keys.ToArray()[animations.Count-1-random.Next(3)]);
        }

        private void LoadAvatar(GameTime gameTime)
        {
            // False means no gamer in slot one; after three seconds of total game time a random
            // avatar is used, and before that nothing is drawn.
            if (!TryToLoadUserAvatar())
            {                
                if (gameTime.TotalGameTime.TotalSeconds > 3)
                {
                    LoadRandomAvatar();
                }
            }
        }

        private bool TryToLoadUserAvatar()
        {
            UnloadAvatar();
            if (Gamer.SignedInGamers[PlayerIndex.One] != null)
            {
                avatarDescription = Gamer.SignedInGamers[PlayerIndex.One].Avatar;
                if (avatarDescription.IsValid)
                {
                    avatarRenderer = new AvatarRenderer(avatarDescription);                    
                }
                else
                {
                    // The method still returns true here, so LoadAvatar does not build a second
                    // random avatar.
                    LoadRandomAvatar();
                }
                Gamer.SignedInGamers[PlayerIndex.One].Presence.PresenceMode = GamerPresenceMode.InGame;
                Gamer.SignedInGamers[PlayerIndex.One].Presence.PresenceValue = 1;
                return true;
            }
            return false;
        }

        private void UnloadAvatar()
        {
            if (avatarRenderer != null)
            {
                avatarRenderer.Dispose();
                avatarRenderer = null;
            }
        }
        private void LoadRandomAvatar()
        {
            UnloadAvatar();
            avatarDescription = AvatarDescription.CreateRandom();
            avatarRenderer = new AvatarRenderer(avatarDescription);
        }
        public void SetAnimation(string name)
        {
            currentAnimation = animations[name];
            // Rewinding means that setting the clip already playing restarts it; an unknown name
            // throws KeyNotFoundException from the dictionary indexer.
            currentAnimation.CurrentPosition = TimeSpan.Zero;
        }
    }
}
