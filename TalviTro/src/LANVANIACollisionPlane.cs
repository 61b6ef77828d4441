using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <summary>
    /// The plane of a collision triangle, by its normal.
    /// </summary>
    public class LANVANIACollisionPlane
    {
        public Vector3 normal;
    }
}
