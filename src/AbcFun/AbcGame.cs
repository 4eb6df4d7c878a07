/*
 * Runs an alphabet game in which 26 textured cubes, one per letter, stand in a row 1.2 units
 * apart, and the camera slides along them as the player steps left or right. At each cube the game
 * shows a picture and plays a sound for a word starting with that letter. Input, an idle timer and
 * tweener end events drive a small state machine held in currentPlate, direction, showingFigure
 * and resetting. A step starts in moveRight or moveLeft and finishes in tweener_Ended, which picks
 * the figure. After 15 idle seconds the game steps on by itself, and on the last cube it instead
 * lays the cubes out in a grid, pops them forward one by one and then returns to the first cube.
 * While the menu component is present, Update and Draw hand over to the menu alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AbcFun.Input;
using System.Globalization;
using System.Threading;
using ParticleSample;

namespace AbcFun
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class AbcGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Seconds between particle bursts emitted by UpdateParticles.
        /// </summary>
        private const float TimeBetweenSmokePlumePuffs = 0.5f;
        // Resources for drawing.
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private Texture2D bg;
        /// <summary>
        /// Full-viewport rectangle the background is stretched over; it is rebuilt when fullscreen
        /// is toggled.
        /// </summary>
        private Rectangle clientRect;
        public Camera camera;
        /// <summary>
        /// Index into letters and plates of the cube the camera rests at, kept within 0..25.
        /// </summary>
        private int currentPlate;
        /// <summary>
        /// Set when the last cube's idle timer ends and cleared when resetTweener ends; while set,
        /// Update runs only the grid animation.
        /// </summary>
        private bool resetting;
        private Tip tip;
        private Cue backGroundCue;
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }
        /// <summary>
        /// One cube per entry in letters, in the same order, so an index means the same letter in
        /// both lists.
        /// </summary>
        private List<LetterBox> plates = new List<LetterBox>();
        /// <summary>
        /// array letters.
        /// </summary>
        string[] letters = new string[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };
        /// <summary>
        /// Suffix for culture-specific cue and figure names; the constructor narrows it to English
        /// cultures.
        /// </summary>
        string cultureString = CultureInfo.CurrentCulture.ToString();
        /// <summary>
        /// figures textures.
        /// </summary>
        Dictionary<string, Texture2D> figures = new Dictionary<string, Texture2D>();

        private Menu menu;
        /// <summary>
        /// Texture shown above the current cube, or null for the letter a.
        /// </summary>
        private Texture2D currentFigure;
        /// <summary>
        /// True while figureCue plays; it blocks movement and action input.
        /// </summary>
        private bool showingFigure;
        private Primitives3D.PlatePrimitive figurePlate;

        private Cue figureCue;

        private Avatar avatar;
        AudioEngine audioEngine;
        public SoundBank soundBank;
        WaveBank waveBank;
        /// <summary>
        /// tweener moves the camera 0..1.2 over one second for one step, timer counts idle seconds
        /// 0..15, cubeRotation spins the current cube one full turn, plateRotation flips the figure
        /// plate in, and resetTweener is the 29.8 second clock of the closing sequence.
        /// </summary>
        XNATweener.Tweener tweener;
        XNATweener.Tweener timer;
        XNATweener.Tweener cubeRotation;
        XNATweener.Tweener plateRotation;
        XNATweener.Tweener resetTweener;
        private static Random random = new Random();
        public static Random Random
        {
            get { return random; }
        }
        /// <summary>
        /// Result lies in [min, max); for example min 2, max 4 and NextDouble 0.25 give 2 + 0.25 *
        /// 2 = 2.5.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
        /// <summary>
        /// -1, 0 or 1; it is nonzero only while a step is in progress, and zero is what lets new
        /// input through.
        /// </summary>
        public int direction = 0;
        /// <summary>
        /// Countdown in seconds to the next particle burst.
        /// </summary>
        private float timeTillPuff;
        SmokePlumeParticleSystem sparkle;
        SmokePlumeParticleSystem spawners;
        SmokePlumeParticleSystem bubbles;
        FlameParticleSystem fire;
        ParticleSystem currentParticle;
        Cue particlesCue;
        GamerServicesComponent gamerService;
        public GamerServicesComponent GamerService
        {
            get { return gamerService; }
        }
        /// <summary>
        /// Previous-frame snapshots; key actions fire on release, when a key is up now but was down
        /// then.
        /// </summary>
        KeyboardState prevKeybState = Keyboard.GetState();
        GamePadState prevGamePadState = GamePad.GetState(PlayerIndex.One);
        /// <summary>
        /// Seconds on resetTweener at which each cube, by index, starts to pop forward; one entry
        /// per letter.
        /// </summary>
        float[] resetGates = new float[] { 
        0.6F,
        0.9F,
        1.4F,
        2,
        2.5F,
        3.1F,
        3.6F,
        4.6F,
        5.2F,
        5.7F,
        6.3F,
        6.8F,
        7,
        7.3F,
        7.6F,
        8.1F,
        8.9F,
        9.5F,
        10,
        11.1F,
        11.6F,
        12.3F,
        13.3F,
        14.3F,
        15.4F,
        16.5F,
        };
        /// <summary>
        /// Per-cube tweeners created by checkTweener; null means that cube has not started moving
        /// in this reset.
        /// </summary>
        XNATweener.Tweener[] resetTweeners = new XNATweener.Tweener[26];

        public AbcGame()
        {
            // Any non-English culture falls back to en-US, so names built from cultureString only
            // need English variants.
            if (!cultureString.StartsWith("en-"))
            {
                cultureString = "en-US";
            }
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1000;
            graphics.PreferredBackBufferHeight = 562;
            graphics.PreferMultiSampling = true;
            // MonoGame asks for 32 samples, which few devices offer; 4 is widely available.
            graphics.PreparingDeviceSettings += (sender, e) =>
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            graphics.SynchronizeWithVerticalRetrace = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            gamerService = new GamerServicesComponent(this);
            Components.Add(gamerService);
            inputManager = new InputManager(this);
            Components.Add(inputManager);
            camera = new Camera(this);
            camera.Position = Vector3.Zero;
            camera.LookAt = Vector3.Forward;
            camera.Fov = MathHelper.PiOver4;
            Components.Add(camera);
            // Cubes go to X = 1.2 * index at Z -2.5, so a sits at 0 and z at 30, while the camera
            // stays at Z 0 looking down -Z.
            float initPos = 0;
            LetterBox newPlate;
            foreach (var letter in letters)
            {
                newPlate = new LetterBox(this, camera);
                newPlate.position = new Vector3(initPos, 0, -2.5F);
                newPlate.Texture = Content.Load<Texture2D>("Textures/" + letter);
                Components.Add(newPlate);
                plates.Add(newPlate);
                initPos += 1.2F;
            }
            audioEngine = new AudioEngine("Content/Sound/ABC.xgs");
            waveBank = new WaveBank(audioEngine, @"Content/Sound/ABCW.xwb");
            soundBank = new SoundBank(audioEngine, @"Content/Sound/ABCS.xsb");
            // Created here so the first action button has a cue to dispose before it fetches a new
            // one.
            particlesCue = soundBank.GetCue("Bubbles");
            sparkle = new SmokePlumeParticleSystem(this, 9, "Textures/star");
            spawners = new SmokePlumeParticleSystem(this, 9, "Textures/green_star");
            bubbles = new SmokePlumeParticleSystem(this, 9, "Textures/bubble");
            fire = new FlameParticleSystem(this, 9, "Textures/explosion_blank");
            Components.Add(sparkle);
            Components.Add(spawners);
            Components.Add(fire);
            Components.Add(bubbles);
            menu = new Menu(this);
            Components.Add(menu);
            avatar = new Avatar(this);
            Components.Add(avatar);

            tip = new Tip(this);
            Components.Add(tip);
            // Initializes the components added above; the background music starts after that.
            base.Initialize();
            backGroundCue = soundBank.GetCue("Twinkle Twinkle Little Star");
            backGroundCue.Play();
            tweener = new XNATweener.Tweener(0, 1.2F, TimeSpan.FromSeconds(1), XNATweener.Linear.EaseIn);
            tweener.Stop();
            tweener.Ended += new XNATweener.Tweener.EndHandler(tweener_Ended);

            // Not stopped, unlike the others, so the idle count runs from the start; its Position
            // equals elapsed seconds.
            timer = new XNATweener.Tweener(0, 15, TimeSpan.FromSeconds(15), XNATweener.Linear.EaseIn);
            timer.Ended += new XNATweener.Tweener.EndHandler(timer_Ended);
            cubeRotation = new XNATweener.Tweener(0, MathHelper.TwoPi, TimeSpan.FromSeconds(1.5),
                                XNATweener.Exponential.EaseIn);
            cubeRotation.Stop();
            plateRotation = new XNATweener.Tweener(-1, 0, TimeSpan.FromSeconds(1),
                                XNATweener.Linear.EaseIn);
            plateRotation.Stop();
            // Position equals seconds elapsed and is compared against resetGates.
            resetTweener = new XNATweener.Tweener(0, 29.8F, TimeSpan.FromSeconds(29.8), XNATweener.Linear.EaseIn);
            resetTweener.Ended += new XNATweener.Tweener.EndHandler(resetTweener_Ended);
            resetTweener.Stop();
        }

        /// <summary>
        /// Ends the closing sequence: back to cube 0 and the camera origin, per-cube tweeners
        /// cleared so the next reset recreates them, music resumed; the cubes return to a row in
        /// the refill loop of the next Update.
        /// </summary>
        void resetTweener_Ended(XNATweener.Tweener tweener)
        {
            resetting = false;
            currentPlate = 0;
            resetTweener.Stop();
            resetTweener.Reset();
            camera.Position = Vector3.Zero;
            camera.LookAt = Vector3.Forward;
            for (int i = 0; i < resetTweeners.Length; i++)
            {
                resetTweeners[i] = null;
            }
            backGroundCue.Resume();
        }

        void timer_Ended(XNATweener.Tweener tweener)
        {
            // On the last cube an idle timeout starts the closing sequence instead of stepping on.
            if (currentPlate == letters.Length - 1)
            {//reset
                resetting = true;
                resetTweener.Start();
                // Rows of seven, 1.2 apart, each row 1.2 lower; for example cube 9 (j) goes to X
                // 2.4, Y -2.4, and the last row holds cubes 21 to 25.
                for (int i = 0; i < 7; i++)
                {
                    plates[i].position.X = i * 1.2F;
                    plates[i].position.Y = -1.2F;
                }
                for (int i = 7; i < 14; i++)
                {
                    plates[i].position.X = (i - 7) * 1.2F;
                    plates[i].position.Y = -2.4F;
                }
                for (int i = 14; i < 21; i++)
                {
                    plates[i].position.X = (i - 14) * 1.2F;
                    plates[i].position.Y = -3.6F;
                }
                for (int i = 21; i < plates.Count; i++)
                {
                    plates[i].position.X = (i - 21) * 1.2F;
                    plates[i].position.Y = -4.8F;

                }
                // Pulls the camera back and down to frame the grid; Update holds X at 3.6, the
                // middle of a row spanning 0..7.2.
                camera.Position.Y = -3;
                camera.Position.Z = 7;
                timer.Reset();
                backGroundCue.Pause();
                soundBank.PlayCue("Final " + cultureString);
                return;
            }
            // Hiding the avatar also makes Update emit particles from spawners during the
            // automatic step.
            avatar.Visible = false;
            currentParticle = spawners;
            moveRight();
            // A walk the trial refuses leaves the character where it stands, shown again.
            if (direction == 0)
                avatar.Visible = true;
            timer.Reset();
        }
        /// <summary>
        /// Runs when a one-step walk completes: moves currentPlate one place in direction, keeps it
        /// within 0..25, then shows the new cube's figure and plays its cue.
        /// </summary>
        void tweener_Ended(XNATweener.Tweener tweener)
        {
            tweener.Stop();
            tweener.Reset();
            currentPlate += Math.Sign(direction);
            // Stepping left from cube 0 yields -1, which is put back to 0; stepping right from
            // cube 25 is held the same way below.
            if (currentPlate == -1)
            {
                currentPlate = 0;
            }
            if (currentPlate == letters.Length)
            {
                currentPlate--;
            }
            // Reaching cube 0 clears resetting; otherwise, while resetting, the method returns
            // before showing anything.
            if (currentPlate == 0)
                if (resetting)
                {
                    resetting = false;
                }
            if (resetting)
                return;

            avatar.Visible = true;
            direction = 0;
            avatar.avatarXRotation = 0;
            avatar.SetAnimation("jump");

            string currLetter = letters[currentPlate];
            if (currLetter != "a")
            {
                // Gathers every figure whose name starts with the letter, e.g. c gives cactus,
                // cat, cow and crab; each letter from b to z has at least one key.
                List<string> possibleFigures = new List<string>();
                foreach (var key in figures.Keys)
                {
                    if (key.StartsWith(currLetter))
                    {
                        possibleFigures.Add(key);
                    }
                }

                // The texture may still be null if loadFigures has not reached it yet; Draw then
                // skips the plate while the cue still plays.
                string chosenFigure = possibleFigures[random.Next(possibleFigures.Count)];
                currentFigure = figures[chosenFigure];
                // The cue name equals the figure key; any exception while fetching or playing it
                // is ignored and the figure is still shown.
                try
                {
                    if (figureCue != null && !figureCue.IsDisposed)
                    {
                        figureCue.Dispose();
                    }
                    figureCue = soundBank.GetCue(chosenFigure);
                    figureCue.Play();
                }
                catch { }
                // The plate flips from -1 to 0 each time a figure appears.
                plateRotation.Reset();
                plateRotation.Start();
            }
            else
            {
                // The letter a plays the avatar cue and shows no picture.
                if (figureCue != null && !figureCue.IsDisposed)
                {
                    figureCue.Dispose();
                }
                figureCue = soundBank.GetCue("avatar");
                figureCue.Play();
                currentFigure = null;
            }
            // Stays true until Update sees figureCue stop playing.
            showingFigure = true;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            bg = Content.Load<Texture2D>("Textures/bg");
            clientRect = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            // Each key is both the cue name and the texture path under Textures/Figures; a has no
            // key because tweener_Ended handles it separately, and the z key carries the culture
            // suffix.
            figures.Add("bear", null);
            figures.Add("bee", null);
            figures.Add("bird", null);
            figures.Add("cactus", null);
            figures.Add("cat", null);
            figures.Add("cow", null);
            figures.Add("crab", null);
            figures.Add("dog", null);
            figures.Add("elephant", null);
            figures.Add("fish", null);
            figures.Add("giraffe", null);
            figures.Add("horse", null);
            figures.Add("insect", null);
            figures.Add("jelly-fish", null);
            figures.Add("jumbo", null);
            figures.Add("koala", null);
            figures.Add("lion", null);
            figures.Add("monkey", null);
            figures.Add("narwhal", null);
            figures.Add("octopus", null);
            figures.Add("owl", null);
            figures.Add("panda", null);
            figures.Add("pig", null);
            figures.Add("quail", null);
            figures.Add("rainbow", null);
            figures.Add("rinhoceros", null);
            figures.Add("shark", null);
            figures.Add("squirrel", null);
            figures.Add("star", null);
            figures.Add("tiger", null);
            figures.Add("umbrella", null);
            figures.Add("urial", null);
            figures.Add("volture", null);
            figures.Add("whale", null);
            figures.Add("wolf", null);
            figures.Add("xray-fish", null);
            figures.Add("yak", null);
            figures.Add("zebra_" + cultureString, null);
            figurePlate = new Primitives3D.PlatePrimitive(GraphicsDevice);
            // Figures load on their own thread, so LoadContent returns before all textures are in.
            new Thread(new ThreadStart(loadFigures)).Start();
        }

        /// <summary>
        /// loads figures textures.
        /// </summary>
        private void loadFigures()
        {
            // Each pass copies the keys to an array and takes the i-th, so only values change and
            // no enumeration of the dictionary stays open.
            for (int i = 0; i < figures.Keys.Count; i++)
            {
                string currImageKey = figures.Keys.ToArray()[i];
                figures[currImageKey] = Content.Load<Texture2D>("Textures/Figures/" + currImageKey);
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (var plate in plates)
            {
                plate.Dispose();
            }
            soundBank.Dispose();
            waveBank.Dispose();
            audioEngine.Dispose();
        }
        /// <summary>
        /// True once value1 is within 0.2 below value2 or past it; e.g. position 1.85 against gate
        /// 2 gives 0.15, true.
        /// </summary>
        private bool near(float value1, float value2)
        {
            return value2 - value1 <= 0.2F;
        }
        /// <summary>
        /// Starts cube index's pop-forward tweener the first time the reset clock reaches its gate;
        /// later frames find it non-null and skip, and indexes past resetGates are ignored.
        /// </summary>
        private void checkTweener(int index)
        {
            if (resetGates.Length <= index)
                return;
            if (near(resetTweener.Position, resetGates[index]) && resetTweeners[index] == null)
            {
                // Drives the cube's Z from 0 to 0.3 over one second, in front of the row's -2.5.
                resetTweeners[index] = new XNATweener.Tweener(0, 0.3F, TimeSpan.FromSeconds(1), XNATweener.Linear.EaseIn);
            }
        }
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            audioEngine.Update();
            // While resetting only this block runs, though base.Update still updates the
            // components.
            if (resetting)
            {
                resetTweener.Update(gameTime);
                camera.Position.X = 3.6F;
                for (int index = 0; index < plates.Count; index++)
                {
                    checkTweener(index);
                }
                foreach (var plateTweener in resetTweeners)
                {
                    if (plateTweener != null)
                    {
                        plateTweener.Update(gameTime);
                    }
                }
                for (int i = 0; i < plates.Count; i++)
                {
                    if (resetTweeners[i] != null)
                    {
                        plates[i].position.Z = resetTweeners[i].Position;
                    }
                }
                base.Update(gameTime);
                return;
            }

            // Puts cubes moved by a reset back in a row at Z -2.5 in index order; the loop stops
            // at the first cube already at -2.5, so in normal play it stops at once.
            float posToFill = 0;
            foreach (var plate in plates)
            {
                if (plate.position.Z == -2.5F)
                    break;
                plate.position = new Vector3(posToFill, 0, -2.5F);
                posToFill += 1.2F;
            }

            // If Guide.IsTrialMode throws, DemoMode keeps its previous value.
            try
            {
                DemoMode = Guide.IsTrialMode;
            }
            catch (Exception)
            {

            }
            // With the menu open only gamer services, menu and input are updated; base.Update is
            // skipped, so other components and the tweeners stand still, and prevKeybState is not
            // refreshed.
            if (Components.Contains(menu))
            {
                gamerService.Update(gameTime);
                menu.Update(gameTime);
                inputManager.Update(gameTime);
                return;
            }
            KeyboardState keybState = Keyboard.GetState();
            // Z toggles fullscreen on release, and clientRect is rebuilt for the new viewport
            // size.
            if (keybState.IsKeyUp(Keys.Z) && prevKeybState.IsKeyDown(Keys.Z))
            {
                graphics.ToggleFullScreen();
                clientRect = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            }
            // showingFigure is cleared only once a cue exists and has stopped playing.
            if (showingFigure)
            {
                if (figureCue != null)
                {
                    if (!figureCue.IsPlaying)
                    {
                        showingFigure = false;
                    }
                }
            }
            if ((inputManager.CheckButton(Buttons.Start)) ||
                (Keyboard.GetState().IsKeyUp(Keys.Escape) && prevKeybState.IsKeyDown(Keys.Escape)))
            {
                Components.Add(menu);
            }
            // Input is read only between steps and after the figure's sound has ended.
            if (direction == 0 && !showingFigure)
            {
                if (Keyboard.GetState().IsKeyUp(Keys.Right) && prevKeybState.IsKeyDown(Keys.Right))
                    moveRight();
                if (Keyboard.GetState().IsKeyUp(Keys.Left) && prevKeybState.IsKeyDown(Keys.Left))
                    moveLeft();
                if (inputManager.CheckButton(Buttons.LeftThumbstickRight))
                    moveRight();
                if (inputManager.CheckButton(Buttons.LeftThumbstickLeft))
                    moveLeft();
                // A or Space plays the jump and restarts the idle count.
                if (inputManager.CheckButton(Buttons.A) || (Keyboard.GetState().IsKeyUp(Keys.Space) && prevKeybState.IsKeyDown(Keys.Space)))
                {
                    timer.Reset();
                    avatar.SetAnimation("jump");
                }
                // X, Y and B each spin the current cube once and switch currentParticle: bubbles
                // with the Bubbles cue, sparkle with Sparkles, fire also with Sparkles; the old
                // particlesCue is disposed first.
                if (inputManager.CheckButton(Buttons.X) || (Keyboard.GetState().IsKeyUp(Keys.X) && prevKeybState.IsKeyDown(Keys.X)))
                {
                    timer.Reset();
                    avatar.SetAnimation("push");
                    avatar.avatarXRotation = 2;
                    cubeRotation.Reset();
                    cubeRotation.Start();
                    particlesCue.Dispose();
                    currentParticle = bubbles;
                    particlesCue = soundBank.GetCue("Bubbles");
                    particlesCue.Play();
                }
                if (inputManager.CheckButton(Buttons.Y) || (Keyboard.GetState().IsKeyUp(Keys.Y) && prevKeybState.IsKeyDown(Keys.Y)))
                {
                    timer.Reset();
                    avatar.SetAnimation("push");
                    avatar.avatarXRotation = 2;
                    cubeRotation.Reset();
                    cubeRotation.Start();
                    particlesCue.Dispose();
                    currentParticle = sparkle;
                    particlesCue = soundBank.GetCue("Sparkles");
                    particlesCue.Play();
                }
                if (inputManager.CheckButton(Buttons.B) || (Keyboard.GetState().IsKeyUp(Keys.B) && prevKeybState.IsKeyDown(Keys.B)))
                {
                    timer.Reset();
                    avatar.SetAnimation("push");
                    avatar.avatarXRotation = 2;
                    cubeRotation.Reset();
                    cubeRotation.Start();
                    particlesCue.Dispose();
                    currentParticle = fire;
                    particlesCue = soundBank.GetCue("Sparkles");
                    particlesCue.Play();
                }
            }
            // Stepping right from cube 3 with tweener at 0.6 gives 3 * 1.2 + 0.6 = 4.2; the result
            // is held within 0..30, the span from the first cube to the last.
            camera.Position.X = currentPlate * 1.2F + tweener.Position * direction;
            if (camera.Position.X > 30)
                camera.Position.X = 30;
            if (camera.Position.X < 0)
                camera.Position.X = 0;
            // Clamped before being used to index plates.
            if (currentPlate > 25)
                currentPlate = 25;
            if (currentPlate < 0)
                currentPlate = 0;
            // Only the current cube spins; LetterBox treats rotation.X as yaw.
            plates[currentPlate].rotation.X = cubeRotation.Position;
            // The tweeners advance after the camera is placed, so the camera uses the previous
            // frame's values.
            tweener.Update(gameTime);
            timer.Update(gameTime);
            cubeRotation.Update(gameTime);
            plateRotation.Update(gameTime);

            // Particles are emitted while a spin is under way (strictly between 0 and 2π) or while
            // the avatar is hidden during an automatic step.
            if ((cubeRotation.Position > 0 && cubeRotation.Position < MathHelper.TwoPi) ||
                !avatar.Visible)
            {
                float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                this.UpdateParticles(dt);
            }

            base.Update(gameTime);

            // After 10 idle seconds a random tip is shown, unless one is already showing.
            if ((int)timer.Position == 10 && !tip.Showing)
            {
                tip.ShowRandomTip();
            }
            // Refreshed last so next frame's release checks compare against this frame.
            prevKeybState = Keyboard.GetState();
            prevGamePadState = GamePad.GetState(PlayerIndex.One);
        }

        /// <summary>
        /// In demo mode a step right from e is refused with a tip and direction stays 0; otherwise
        /// it starts a one-step walk that tweener_Ended completes.
        /// </summary>
        private void moveRight()
        {
            if (DemoMode & letters[currentPlate] == "e")
            {
                tip.ShowDemoStop();
                return;
            }
            timer.Reset();
            direction = 1;
            avatar.avatarXRotation = 1;
            tweener.Start();
            avatar.PlayRandomMovingAnimation();
        }

        /// <summary>
        /// No demo limit applies leftward; a step left from cube 0 is held at 0 by tweener_Ended.
        /// </summary>
        private void moveLeft()
        {
            timer.Reset();
            direction = -1;
            avatar.avatarXRotation = -1;
            tweener.Start();
            avatar.PlayRandomMovingAnimation();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // With the menu open only the menu is drawn, over black.
            if (Components.Contains(menu))
            {
                menu.Draw(gameTime);
                return;
            }
            // The background is drawn first, then the default depth state is restored, since
            // SpriteBatch changes it, so the cubes depth-test correctly.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            spriteBatch.Draw(bg, clientRect, Color.White);
            spriteBatch.End();
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;


            base.Draw(gameTime);
            if (showingFigure && currentFigure != null)
            {
                // Pitch π * plateRotation flips the plate from -π to upright over one second;
                // scaled to 0.3 and placed at the camera's X, at Z -1.7, between the camera and
                // the cubes at -2.5.
                figurePlate.Draw(Matrix.CreateFromYawPitchRoll(0, MathHelper.Pi * plateRotation.Position, 0) * Matrix.CreateScale(0.3F) * Matrix.CreateTranslation(camera.Position.X, -0.25F, -1.7F), camera.View, camera.Projection, currentFigure);
            }
        }


        /// <summary>
        /// Counts down by dt and emits one burst per 0.5 seconds at the horizontal centre, a
        /// quarter up from the bottom; a 1000x562 viewport gives (500, 562 - 140) = (500, 422) with
        /// integer division.
        /// </summary>
        void UpdateParticles(float dt)
        {
            this.timeTillPuff -= dt;

            if (this.timeTillPuff < 0)
            {
                Vector2 particlePosition = Vector2.Zero;

                particlePosition.X = this.graphics.GraphicsDevice.Viewport.Width / 2;
                particlePosition.Y = this.graphics.GraphicsDevice.Viewport.Height -
                    this.graphics.GraphicsDevice.Viewport.Height / 4;

                this.currentParticle.AddParticles(particlePosition);
                this.timeTillPuff = TimeBetweenSmokePlumePuffs;
            }
        }
        /// <summary>
        /// Set in Initialize; used both here and by the menu path.
        /// </summary>
        public InputManager inputManager;
        /// <summary>
        /// Refreshed from Guide.IsTrialMode on each Update outside a reset.
        /// </summary>
        public bool DemoMode;
    }
}
