// Replacement for the box collider library's CollisionBox (BoxCollider), which no package registry serves;
// written from the engine's calls (see README "Stand-ins").
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BoxCollider
{
    /// <summary>An axis-aligned box given by its corners, relative to the position it is tested at.</summary>
    public class CollisionBox
    {
        public Vector3 min, max;

        public CollisionBox(Vector3 min, Vector3 max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>A debug drawing of the box; it draws nothing here.</summary>
        public void Draw(GraphicsDevice gd)
        {
        }
    }
}
