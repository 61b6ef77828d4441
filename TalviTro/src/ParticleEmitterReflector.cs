using Microsoft.Xna.Framework;


namespace TalviTro
{
    /// <summary>
    /// Every implementation must assign both out values before returning, because the language
    /// requires it. The length of direction carries the starting speed, so it should not be
    /// normalized.
    /// </summary>
    public interface IParticleEmitter
    {
        /// <summary>
        /// Provides a Ray starting at the position the particle should start at.
        /// The magnitude of the direction should be equivalent to the Velocity that you want
        /// this paticle to start at.
        /// </summary>
        /// <param name="position">The start position to emit a particle.</param>
        /// <param name="direction">The direction of the Velocity.</param>
        void GenerateRay(out Vector3 position, out Vector3 direction);
    }

    /// <summary>
    /// All arguments are passed by ref, so an implementation may write t and normal straight into
    /// the caller's variables. The positions can also be written back this way.
    /// </summary>
    public interface IParticleReflector
    {
        /// <summary>
        /// Used for collision detection for the Particle System.
        /// </summary>
        /// <param name="previousPosition">The Position of the Particle during the last Update.</param>
        /// <param name="position">The current Position of the Particle.</param>
        /// <param name="t">Set to the point along the movement where the Particle collided.</param>
        /// <param name="normal">Used for setting where the Particle hit an object.</param>
        /// <returns>True if the Particle collides, False if it doesn't.</returns>
        bool CollideParticle(ref Vector3 previousPosition,
            ref Vector3 position, ref float t, ref Vector3 normal);

    }
}
