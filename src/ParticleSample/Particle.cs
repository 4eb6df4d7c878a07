using Microsoft.Xna.Framework;

namespace ParticleSample
{
    /// <summary>
    /// One sprite of a particle system. It is live until it has been alive for its lifetime;
    /// a particle that was never started has a lifetime of 0 and is free.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        public float Lifetime;
        public float TimeSinceStart;
        public float Scale;
        public float Rotation;
        public float RotationSpeed;

        public bool Active
        {
            get { return TimeSinceStart < Lifetime; }
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            Rotation = 0;
            TimeSinceStart = 0;
        }

        public void Update(float dt)
        {
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
        }
    }
}
