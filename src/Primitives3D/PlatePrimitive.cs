using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// A single square facing +Z, lying in the z = 0 plane.
    /// </summary>
    public class PlatePrimitive: GeometricPrimitive
    {
        public PlatePrimitive(GraphicsDevice graphicsDevice)
            : this(graphicsDevice, 1)
        {
        }

        public PlatePrimitive(GraphicsDevice graphicsDevice, float size)
        {
            // A plate has a single face, pointing to the front.
            Vector3[] normals =
            {
                new Vector3(0, 0, 1),//front
            };

            // Create each face in turn.
            foreach (Vector3 normal in normals)
            {
                // Get two vectors perpendicular to the face normal and to each other.
                Vector3 side1 = new Vector3(normal.Y, normal.Z, normal.X);
                // For the normal (0,0,1), side1 is (0,1,0) and side2 is (-1,0,0).
                Vector3 side2 = Vector3.Cross(normal, side1);

                // Six indices (two triangles) per face.
                AddIndex(CurrentVertex + 0);
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 2);

                // The second triangle reuses vertices 2 and 1, so both triangles keep the same
                // winding.
                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 3);

                // Four vertices per face.
                AddVertex((normal - side1 - side2)*new Vector3(1,1,0)*size, normal, new Vector2(1f, 1f));
                AddVertex((normal - side1 + side2)*new Vector3(1,1,0)*size, normal, new Vector2(0f, 1f));
                AddVertex((normal + side1 - side2)*new Vector3(1,1,0)*size, normal, new Vector2(1f, 0f));
                AddVertex((normal + side1 + side2)*new Vector3(1,1,0)*size, normal, new Vector2(0f, 0f));
            }

            // Create the primitive object.
            InitializePrimitive(graphicsDevice);
        }
    }
}
