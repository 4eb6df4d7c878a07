/*
 * Rebuilds the view and projection matrices from the public fields on each update, keeping the
 * camera aimed parallel to the Z axis.
 */
using Microsoft.Xna.Framework;

namespace AbcFun
{
    public class Camera: GameComponent
    {
        public Vector3 Position;
        public Vector3 LookAt;
        public Matrix View;
        public Matrix Projection;
        public float Fov;

        public Camera(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Only LookAt.Z is kept, so the target is straight ahead along Z at the camera's own X
            // and Y.
            LookAt.X = Position.X;
            LookAt.Y = Position.Y;

            View = Matrix.CreateLookAt(Position, LookAt, Vector3.Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(
                Fov, Game.GraphicsDevice.Viewport.AspectRatio, 0.1f, 10000f
            );
            
            base.Update(gameTime);
        }
    }
}
