/*
 * Runs the title menu: a five-entry list of start, controls, credits, buy and quit, driven by
 * gamepad or keyboard, plus controls and credits screens. On confirm, Update switches menuMode,
 * shows the marketplace, exits the game or removes this component from Game.Components, which ends
 * the menu. Update also moves the selection and the star marker. Draw renders the screen for
 * menuMode and then the Tip this menu owns. Keyboard actions fire on key release, found by
 * comparing with the previous frame's state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace AbcFun
{
    class Menu: DrawableGameComponent
    {
        Texture2D main, main_demo, star, credits, controls;
        /// <summary>
        /// A key counts as pressed on the frame it is up now but was down in this state.
        /// </summary>
        KeyboardState prevKeybState = Keyboard.GetState();

        Rectangle clientRect, starRect;
        Tip loginTip;
        int selectedIndex; // 0:start, 1:controls, 2:credits, 3:buy, 4:quit


        // 0: main menu, 1: controls, 2: credits
        int menuMode; 
        public Menu(Game game)
            : base(game)
        {
            loginTip = new Tip(Game);
            Game.Components.Add(loginTip);
            // Registered as a component and also drawn and updated directly by this menu.
            loginTip.DrawOrder = DrawOrder+1; // draw over the menu
        }

        protected override void LoadContent()
        {            
            main = Game.Content.Load<Texture2D>("Menu/main");
            main_demo = Game.Content.Load<Texture2D>("Menu/main_demo");
            credits = Game.Content.Load<Texture2D>("Menu/credits");
            controls = Game.Content.Load<Texture2D>("Menu/controls");
            star = Game.Content.Load<Texture2D>("Menu/star");
            clientRect = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            // Update recomputes the star's position from selectedIndex on every main-menu frame.
            starRect = new Rectangle(clientRect.Width / 3, clientRect.Height / 8, 128, 128);
            base.LoadContent();
        }        
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            (Game as AbcGame).SpriteBatch.Begin();

            switch (menuMode)
            {
                case 0:
                    if ((Game as AbcGame).DemoMode)
                    {
                        (Game as AbcGame).SpriteBatch.Draw(main_demo, clientRect, Color.White);
                    }
                    else
                    {
                        (Game as AbcGame).SpriteBatch.Draw(main, clientRect, Color.White);
                    }
                    (Game as AbcGame).SpriteBatch.Draw(star, starRect, Color.White);
                    break;
                case 1:
                    (Game as AbcGame).SpriteBatch.Draw(controls, clientRect, Color.White);
                    break;
                case 2:
                    (Game as AbcGame).SpriteBatch.Draw(credits, clientRect, Color.White);
                    break;
            }
          
            (Game as AbcGame).SpriteBatch.End();
            // Drawn after End so the banner covers the menu; Tip opens its own sprite batch.
            loginTip.Draw(gameTime);
        }
        public override void Update(GameTime gameTime)
        {
            KeyboardState keybState = Keyboard.GetState();
            PlayerIndex playerIndex = PlayerIndex.One;
            // B or a Backspace release returns to the main menu from any screen.
            if ((Game as AbcGame).inputManager.CheckButton(Buttons.B) || (keybState.IsKeyUp(Keys.Back) && prevKeybState.IsKeyDown(Keys.Back)))
            {
                menuMode = 0;
            }
            if (menuMode == 0)
            {
                if ((Game as AbcGame).inputManager.CheckButton(Buttons.A, out playerIndex) || (keybState.IsKeyUp(Keys.Enter) && prevKeybState.IsKeyDown(Keys.Enter)))
                {
                    selectItem(playerIndex);
                }
                if ((Game as AbcGame).inputManager.CheckButton(Buttons.Start) || (keybState.IsKeyUp(Keys.Escape) && prevKeybState.IsKeyDown(Keys.Escape)))
                {
                    // Start or Escape leaves the menu just like the start entry does.
                    Game.Components.Remove(this);
                }
                if ((Game as AbcGame).inputManager.CheckButton(Buttons.LeftThumbstickDown) || (Game as AbcGame).inputManager.CheckButton(Buttons.DPadDown) || (keybState.IsKeyUp(Keys.Down) && prevKeybState.IsKeyDown(Keys.Down)))
                {
                    // Down wraps 4 to 0 and, outside demo mode, skips buy: from 2 it goes to 3,
                    // then to 4.
                    selectedIndex++;
                    if (selectedIndex == 5)
                        selectedIndex = 0;
                    if (!(Game as AbcGame).DemoMode && selectedIndex == 3)
                        selectedIndex = 4;
                }
                if ((Game as AbcGame).inputManager.CheckButton(Buttons.LeftThumbstickUp) || (Game as AbcGame).inputManager.CheckButton(Buttons.DPadUp) || (keybState.IsKeyUp(Keys.Up) && prevKeybState.IsKeyDown(Keys.Up)))
                {
                    // Up wraps 0 to 4 and, outside demo mode, moves from 3 back to 2, so buy can't
                    // be reached.
                    selectedIndex--;
                    if (selectedIndex == -1)
                        selectedIndex = 4;
                    if (!(Game as AbcGame).DemoMode && selectedIndex == 3)
                        selectedIndex = 2;
                }
                // Entries are a sixth of the height apart; at 720 pixels high, index 0 gives 120 +
                // 0 - 72 = 48 and index 4 gives 120 + 480 - 72 = 528.
                starRect.Y = clientRect.Height / 6 + (selectedIndex * (clientRect.Height/6)) - clientRect.Height/10;

                // The credits entry is shifted right by a quarter of the width, e.g. 426 + 320 =
                // 746 at 1280 wide.
                if (selectedIndex == 2) // credits
                    starRect.X = clientRect.Width / 3 + clientRect.Width / 4;
                else
                    starRect.X = clientRect.Width / 3;

            }
            loginTip.Update(gameTime);
            base.Update(gameTime);
            // Stored for the release checks on the next frame.
            prevKeybState = Keyboard.GetState();
        }

        private void selectItem(PlayerIndex playerIndex)
        {
            switch(selectedIndex)
            {
                case 0: // start
                    Game.Components.Remove(this);
                    break;
                case 1: // controls
                    menuMode = 1;
                    break;
                case 2: // credits
                    menuMode = 2;
                    break;
                case 3: // buy
                    // Outside demo mode, navigation never reaches this case.
                    try
                    {
                        Guide.ShowMarketplace(playerIndex);
                    }
                    catch (GamerPrivilegeException)
                    {
                        // Shows banner index 6 for three seconds when the marketplace throws
                        // GamerPrivilegeException.
                        loginTip.ShowBuyWarning();
                    }
                    break;
                case 4: // exit
                    Game.Exit();
                    break;

            }
        }
        protected override void UnloadContent()
        {
            main.Dispose();
            star.Dispose();
            controls.Dispose();
            credits.Dispose();
            base.UnloadContent();
        }
    }
}
