/*
 * Copies the first three rows of the upper-left 3x3 block of t.m into N once, at construction. N
 * is not refreshed if that matrix changes later.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class RotationState
    {
        public LANVANIACollisionMatrix3D t;
        public Vector3[] N = new Vector3[3];

        public RotationState(LANVANIACollisionMatrix3D transform)
        {
            t = transform;
            N[0] = new Vector3(t.m.M11, t.m.M12, t.m.M13);
            N[1] = new Vector3(t.m.M21, t.m.M22, t.m.M23);
            N[2] = new Vector3(t.m.M31, t.m.M32, t.m.M33);
        }
    }
}
