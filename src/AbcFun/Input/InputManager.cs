/*
 * Detects gamepad button releases for up to four players by comparing each controller's live state
 * with the snapshot stored at the last Update. CheckButton reads live state on every call, so it
 * must run before this component's Update in a frame; after Update the snapshot equals the live
 * state and no release is seen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AbcFun.Input
{
    public class InputManager : GameComponent
    {
        // compare against these before checking
        private GamePadState playerOne = GamePad.GetState(PlayerIndex.One);
        private GamePadState playerTwo = GamePad.GetState(PlayerIndex.Two);
        private GamePadState playerThree = GamePad.GetState(PlayerIndex.Three);
        private GamePadState playerFour = GamePad.GetState(PlayerIndex.Four);

        public InputManager(Game game) 
            : base(game) { }

        /// <summary>
        /// True when the button was down at the last snapshot and is up now, testing players one to
        /// four in order and stopping at the first match. Repeated calls in one frame give the same
        /// answer, since snapshots change only in Update.
        /// </summary>
        public bool CheckButton(Buttons button)
        {
            GamePadState currentStateOne = GamePad.GetState(PlayerIndex.One);
            if (currentStateOne.IsButtonUp(button) && playerOne.IsButtonDown(button))
            {
                return true;
            }

            GamePadState currentStateTwo = GamePad.GetState(PlayerIndex.Two);
            if (currentStateTwo.IsButtonUp(button) && playerTwo.IsButtonDown(button))
            {
                return true;
            }

            GamePadState currentStateThree = GamePad.GetState(PlayerIndex.Three);
            if (currentStateThree.IsButtonUp(button) && playerThree.IsButtonDown(button))
            {
                return true;
            }

            GamePadState currentStateFour = GamePad.GetState(PlayerIndex.Four);
            if (currentStateFour.IsButtonUp(button) && playerFour.IsButtonDown(button))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same release test as the other overload, and also reports which player released the
        /// button; the first match in player order wins.
        /// </summary>
        public bool CheckButton(Buttons button, out PlayerIndex playerActor)
        {
            GamePadState currentStateOne = GamePad.GetState(PlayerIndex.One);
            if (currentStateOne.IsButtonUp(button) && playerOne.IsButtonDown(button))
            {
                playerActor = PlayerIndex.One;
                return true;
            }

            GamePadState currentStateTwo = GamePad.GetState(PlayerIndex.Two);
            if (currentStateTwo.IsButtonUp(button) && playerTwo.IsButtonDown(button))
            {
                playerActor = PlayerIndex.Two;
                return true;
            }

            GamePadState currentStateThree = GamePad.GetState(PlayerIndex.Three);
            if (currentStateThree.IsButtonUp(button) && playerThree.IsButtonDown(button))
            {
                playerActor = PlayerIndex.Three;
                return true;
            }

            GamePadState currentStateFour = GamePad.GetState(PlayerIndex.Four);
            if (currentStateFour.IsButtonUp(button) && playerFour.IsButtonDown(button))
            {
                playerActor = PlayerIndex.Four;
                return true;
            }

            // With no release, playerActor is -1, which is outside the named PlayerIndex values,
            // so callers should check the return value first.
            playerActor = (PlayerIndex)(-1);
            return false;
        }

        public override void Update(GameTime gameTime)
        {
            // Next frame's checks compare against the states stored here.
            base.Update(gameTime);

            // remember the new state
            playerOne = GamePad.GetState(PlayerIndex.One);
            playerTwo = GamePad.GetState(PlayerIndex.Two);
            playerThree = GamePad.GetState(PlayerIndex.Three);
            playerFour = GamePad.GetState(PlayerIndex.Four);
        }
    }
}
