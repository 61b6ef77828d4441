using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// Emitter Shapes for the Standard Particle Emitter
    /// </summary>
    public enum StandardParticleEmitterShape
    {
        /// <summary>
        /// This will emit particles in a circle.
        /// </summary>
        Circle,
        /// <summary>
        /// This will emit particles from a point in the direction of the emitter.
        /// </summary>
        Hose,
        /// <summary>
        /// This will emit particles from a single point in all directions.
        /// </summary>
        Point,
        /// <summary>
        /// This will emit particles randomly in width and height inside a rectangle.
        /// </summary>
        Rectangle,
    }
}
