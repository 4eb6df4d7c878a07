/*
 * Shows one banner from a fixed list near the bottom of the title-safe area for three seconds.
 * Each Show method picks a banner index, restarts the hide timer and sets Showing. Update advances
 * the timer, and its Ended event clears Showing. Draw renders the banner at 80 percent alpha only
 * while Showing is true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using XNATweener;

namespace AbcFun
{

    class Tip : DrawableGameComponent
    {

        /// <summary>
        /// Order matters: indices 0 to 2 are random tips, 5 is demo stop and 6 is sign-in, as the
        /// Show methods use them.
        /// </summary>
        List<Texture2D> tips;
        public bool Showing;
       
        Color semiWhite = new Color(1, 1, 1, 0.8f);

        Tweener hideTweener;

        private int tipIndex;
        private Rectangle drawRect;

        public Tip(Game game)
            : base(game)
        {
            tips = new List<Texture2D>();
            // Create the tweener
            hideTweener = new Tweener(0, 1, TimeSpan.FromSeconds(3), Linear.EaseIn);
            // Stopped at construction, so nothing hides until a Show method starts it.
            hideTweener.Stop();
            hideTweener.Ended += new Tweener.EndHandler(hideTweener_Ended);
        }

        void hideTweener_Ended(Tweener tweener)
        {
            Showing = false;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            tips.Add(Game.Content.Load<Texture2D>("Banners/a"));
            tips.Add(Game.Content.Load<Texture2D>("Banners/b"));
            tips.Add(Game.Content.Load<Texture2D>("Banners/x"));
            tips.Add(Game.Content.Load<Texture2D>("Banners/y"));
            tips.Add(Game.Content.Load<Texture2D>("Banners/lts"));
            tips.Add(Game.Content.Load<Texture2D>("Banners/demo_stop"));
            tips.Add(Game.Content.Load<Texture2D>("Banners/signIn"));

            int titleSafeWidth, bannerHeight;
            titleSafeWidth = GraphicsDevice.Viewport.TitleSafeArea.Width;
            // Height is 14.7 percent of the safe width, e.g. 1152 wide gives 169; the top edge is
            // at the safe area's height minus that.
            bannerHeight = (int)(0.147f * titleSafeWidth);
            drawRect = new Rectangle(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Height - bannerHeight, GraphicsDevice.Viewport.TitleSafeArea.Width, bannerHeight);

        }

        public void ShowRandomTip()
        {
            hideTweener.Reset();
            hideTweener.Start();
            // Next(3) returns 0 to 2, so only the first three banners appear here and lts at index
            // 4 is never chosen.
            tipIndex = AbcGame.Random.Next(3);
            Showing = true;
        }
        public void ShowDemoStop()
        {
            hideTweener.Reset();
            hideTweener.Start();
            tipIndex = 5;
            Showing = true;
        }
        public void ShowBuyWarning()
        {
            hideTweener.Reset();
            hideTweener.Start();
            tipIndex = 6;
            Showing = true;
        }
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            hideTweener.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (!Showing)
                return;

            (Game as AbcGame).SpriteBatch.Begin();

            (Game as AbcGame).SpriteBatch.Draw(tips[tipIndex], drawRect, semiWhite);

            (Game as AbcGame).SpriteBatch.End();
        }
    }
}
