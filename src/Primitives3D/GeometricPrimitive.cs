using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// Base class of the shapes: a subclass adds its vertices and indices, then calls
    /// InitializePrimitive to put them into buffers on the graphics device. Drawn with a
    /// BasicEffect under the default lighting, either textured or in one colour.
    /// </summary>
    public abstract class GeometricPrimitive : IDisposable
    {
        private List<VertexPositionNormalTexture> vertices = new List<VertexPositionNormalTexture>();
        private List<ushort> indices = new List<ushort>();
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private BasicEffect basicEffect;

        protected void AddVertex(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            vertices.Add(new VertexPositionNormalTexture(position, normal, textureCoordinate));
        }

        protected void AddIndex(int index)
        {
            indices.Add((ushort)index);
        }

        /// <summary>
        /// The index the next added vertex will have.
        /// </summary>
        protected int CurrentVertex
        {
            get { return vertices.Count; }
        }

        protected void InitializePrimitive(GraphicsDevice graphicsDevice)
        {
            vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalTexture),
                vertices.Count, BufferUsage.None);
            vertexBuffer.SetData(vertices.ToArray());
            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Count, BufferUsage.None);
            indexBuffer.SetData(indices.ToArray());
            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.EnableDefaultLighting();
        }

        public void Draw(Matrix world, Matrix view, Matrix projection, Texture2D texture)
        {
            basicEffect.TextureEnabled = true;
            basicEffect.Texture = texture;
            basicEffect.DiffuseColor = Vector3.One;
            Draw(world, view, projection);
        }

        public void Draw(Matrix world, Matrix view, Matrix projection, Color color)
        {
            basicEffect.TextureEnabled = false;
            basicEffect.DiffuseColor = color.ToVector3();
            Draw(world, view, projection);
        }

        private void Draw(Matrix world, Matrix view, Matrix projection)
        {
            basicEffect.World = world;
            basicEffect.View = view;
            basicEffect.Projection = projection;
            GraphicsDevice device = basicEffect.GraphicsDevice;
            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indices.Count / 3);
            }
        }

        /// <summary>
        /// Frees the buffers and the effect; a second call does nothing more.
        /// </summary>
        public void Dispose()
        {
            if (vertexBuffer != null)
                vertexBuffer.Dispose();
            if (indexBuffer != null)
                indexBuffer.Dispose();
            if (basicEffect != null)
                basicEffect.Dispose();
        }
    }
}
