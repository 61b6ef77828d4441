using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <summary>
    /// A triangle of a collision model, with its overlap test against another triangle and its
    /// ray test.
    /// </summary>
    public class LANVANIA3DTriangle
    {
        public Vector3 v1, v2, v3;

        public LANVANIA3DTriangle(Vector3 a, Vector3 b, Vector3 c)
        {
            v1 = a;
            v2 = b;
            v3 = c;
        }

        /// <summary>
        /// True when the two triangles intersect or touch.
        /// </summary>
        public bool intersect(ref LANVANIA3DTriangle t)
        {
            return LANVANIACollisionMath.tri_tri_intersect(this, t) != 0;
        }

        /// <summary>
        /// Ray test from either side. dist is the hit's distance along dir in units of dir's length,
        /// and a hit counts only between 0 and segmax.
        /// </summary>
        public bool intersect(ref Vector3 origin, ref Vector3 dir, out Vector3 point, out float dist, float segmax)
        {
            point = Vector3.Zero;
            dist = 0;
            Vector3 e1 = v2 - v1;
            Vector3 e2 = v3 - v1;
            Vector3 p = Vector3.Cross(dir, e2);
            float det = Vector3.Dot(e1, p);
            // A ray parallel to the triangle's plane never hits it.
            if (LANVANIACollisionMath.IsZero(det))
                return false;

            // Barycentric coordinates u and v of the hit on the plane, then its distance.
            Vector3 s = origin - v1;
            float u = Vector3.Dot(s, p) / det;
            if (u < 0 || u > 1)
                return false;
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(dir, q) / det;
            if (v < 0 || u + v > 1)
                return false;
            dist = Vector3.Dot(e2, q) / det;
            if (dist < 0 || dist > segmax)
                return false;
            point = origin + dist * dir;
            return true;
        }
    }
}
