/*
 * Draws one cube with a letter texture, placed by public position and rotation fields that the
 * game writes each frame, as seen through the shared camera.
 */
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace AbcFun
{
    class LetterBox: DrawableGameComponent
    {
        Primitives3D.CubePrimitive cube;
        Camera camera;
        public Vector3 position;
        public Vector3 rotation;
        public Texture2D Texture;
        /// <summary>
        /// Rotation comes before translation, so the cube spins in place; rotation.X is yaw about
        /// the vertical axis.
        /// </summary>
        private Matrix World
        {
            get
            {
                return Matrix.CreateFromYawPitchRoll(rotation.X, rotation.Y, rotation.Z) * Matrix.CreateTranslation(position);
            }
        }
        public LetterBox(Game game, Camera camera)
            : base(game)
        {
            this.camera = camera;
        }
        public override void Initialize()
        {
            base.Initialize();
            // The cube is built once the graphics device is available, so Draw and Dispose rely on
            // Initialize having run.
            cube = new Primitives3D.CubePrimitive(GraphicsDevice);
        }
        public override void Draw(GameTime gameTime)
        {
            // Without a texture the cube is drawn in flat PowderBlue.
            if (Texture != null)
            {
                cube.Draw(World, camera.View, camera.Projection, Texture);
            }
            else
            {
                cube.Draw(World, camera.View, camera.Projection, Color.PowderBlue);
            }
            base.Draw(gameTime);
        }
        protected override void Dispose(bool disposing)
        {
            cube.Dispose();
            base.Dispose(disposing);
        }
    }
}
