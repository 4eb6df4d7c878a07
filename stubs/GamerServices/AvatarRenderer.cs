// Stand-in for the Xbox avatar system (Microsoft.Xna.Framework.GamerServices): avatar
// descriptions and their renderer. The renderer takes the world, view, projection and bone
// transforms the game hands it and draws nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        public bool IsValid
        {
            get { return true; }
        }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }
    }

    public class AvatarRenderer : IDisposable
    {
        public AvatarRenderer(AvatarDescription description)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        public void Dispose()
        {
        }
    }
}
