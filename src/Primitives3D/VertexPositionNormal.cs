using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// Sequential layout with Pack = 1 puts Position at byte 0 and Normal at byte 12, matching the
    /// offsets in VertexElements. SizeInBytes is 24 because each Vector3 is three floats (12
    /// bytes). Reordering or adding fields means updating all three.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionNormal
    {
        /// <summary>
        /// Describes the size of the structure.
        /// </summary>
        public const int SizeInBytes = 24;

        /// <summary>
        /// Defines the vertex 3D position.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Defines the vertex normal.
        /// </summary>
        public Vector3 Normal;

        public VertexPositionNormal(Vector3 position, Vector3 normal)
        {
            Position = position;
            Normal = normal;
        }

        /// <summary>
        /// Defines the vertex declaration which consists of 2 elements: position and normal.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new[]
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)
        };
    }
}
