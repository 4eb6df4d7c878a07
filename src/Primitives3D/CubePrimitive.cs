using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// Geometric primitive class for drawing cuboids.
    /// This derives from the GeometricPrimitive base class, which
    /// provides a platform-independent understanding of what vertices
    /// and indices are. In particular, this subclass provides a Box()
    /// method that allows cuboids to be easily created with any size and
    /// level of tessellation.
    /// </summary>
    public class CubePrimitive : GeometricPrimitive
    {
        /// <summary>
        /// Constructs a new cube primitive, using default settings.
        /// </summary>
        public CubePrimitive(GraphicsDevice graphicsDevice)
            : this(graphicsDevice, 1)
        { }

        /// <summary>
        /// Constructs a new cube primitive, with the specified size.
        /// </summary>
        public CubePrimitive(GraphicsDevice graphicsDevice, float size)
        {
            Vector3[] normals =
            {
                new Vector3(0, 0, 1),
                new Vector3(0, 0, -1),
                new Vector3(1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, -1, 0),
            };

            // Rotating the normal's components gives a perpendicular axis. For (0,0,1), side1 is
            // (0,1,0) and side2 is (-1,0,0).
            foreach (Vector3 normal in normals)
            {
                // Get two vectors perpendicular to the face normal and to each other.
                Vector3 side1 = new Vector3(normal.Y, normal.Z, normal.X);
                Vector3 side2 = Vector3.Cross(normal, side1);

                // Six indices (two triangles) per face.
                AddIndex(CurrentVertex + 0);
                // The indices are relative to CurrentVertex before this face's vertices are added,
                // so they must come before AddVertex. The two triangles share the edge between
                // vertices 1 and 2.
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 2);

                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 3);

                // Four vertices per face.
                AddVertex((normal - side1 - side2) * size / 2, normal, new Vector2(1, 1));
                // The corners are normal ± side1 ± side2 scaled by size/2, so size 1 puts every
                // coordinate at ±0.5.
                AddVertex((normal - side1 + side2) * size / 2, normal, new Vector2(0, 1));
                AddVertex((normal + side1 - side2) * size / 2, normal, new Vector2(1, 0));
                AddVertex((normal + side1 + side2) * size / 2, normal, new Vector2(0, 0));
            }

            // This runs once all six faces are added: 24 vertices and 36 indices.
            InitializePrimitive(graphicsDevice);
        }
    }
}
