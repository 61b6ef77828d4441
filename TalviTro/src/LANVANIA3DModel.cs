/*
 * Internal value type bundling a display model with a separate collision model, a BoxCollider
 * collision mesh, two collision objects, flags for alpha, animation and basic effect, and default
 * textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CollisionMesh=BoxCollider.CollisionMesh;

namespace TalviTro
{
    internal struct LANVANIA3DModel
    {
        internal bool IsAlpha;
        internal Model Mesh;
        internal Model CollisionMesh;
        internal bool Animated;
        internal CollisionMesh collision_mesh;
        public LANVANIACollisionObject CollisionObject;
        public LANVANIACollisionObject CollisionObject2;
        public bool HasBasicEffect;
        public Texture2D[] DefaultTextures;
    }
}
