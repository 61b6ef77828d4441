/*
 * Wraps a collision triangle together with two coordinate indices chosen from its plane's normal.
 * It tests whether a point lies inside the triangle by solving for edge coefficients in just those
 * two coordinates.
 */
using System;
using Microsoft.Xna.Framework;

namespace TalviTro
{
    public class TriangleDesc : LANVANIA3DTriangle
    {
        private int i1, i2;
        /// <summary>
        /// The chosen indices are the two not belonging to the normal's largest absolute component.
        /// For a normal of (0,1,0), n.X &gt; n.Y fails and n.Y &gt; n.Z holds, so i1 = 0 and i2 =
        /// 2. On ties, the later else branch wins.
        /// </summary>
        public TriangleDesc(ref LANVANIA3DTriangle t, ref LANVANIACollisionPlane p) : base(t.v1, t.v2, t.v3)
        {
            Vector3 na = p.normal;
            Vector3 n = new Vector3(Math.Abs(na.X), Math.Abs(na.Y), Math.Abs(na.Z));

            if (n.X > n.Y) { if (n.X > n.Z) { i1 = 1; i2 = 2; } else { i1 = 0; i2 = 1; } }
            else { if (n.Y > n.Z) { i1 = 0; i2 = 2; } else { i1 = 0; i2 = 1; } }
        }

        public TriangleDesc(LANVANIA3DTriangle t, LANVANIACollisionPlane p)
            : base(t.v1, t.v2, t.v3)
        {
            Vector3 na = p.normal;
            Vector3 n = new Vector3(Math.Abs(na.X), Math.Abs(na.Y), Math.Abs(na.Z));

            if (n.X > n.Y) { if (n.X > n.Z) { i1 = 1; i2 = 2; } else { i1 = 0; i2 = 1; } }
            else { if (n.Y > n.Z) { i1 = 0; i2 = 2; } else { i1 = 0; i2 = 1; } }
        }

        /// <summary>
        /// Solves P - v1 = a(v2 - v1) + b(v3 - v1) in the two chosen coordinates: each vector's X
        /// is the point's offset and Y and Z are the edge offsets. The point is inside, edges
        /// included, when a &gt;= 0, 0 &lt;= b &lt;= 1 and a + b &lt;= 1.
        /// </summary>
        public bool pointInTri(ref Vector3 P)
        {
            Vector3 u = new Vector3(LANVANIACollisionMath.GetVectorIndex(ref P, i1) - LANVANIACollisionMath.GetVectorIndex(ref this.v1, i1), LANVANIACollisionMath.GetVectorIndex(ref this.v2, i1) - LANVANIACollisionMath.GetVectorIndex(ref this.v1, i1), LANVANIACollisionMath.GetVectorIndex(ref this.v3, i1) - LANVANIACollisionMath.GetVectorIndex(ref this.v1, i1));
            Vector3 v = new Vector3(LANVANIACollisionMath.GetVectorIndex(ref P, i2) - LANVANIACollisionMath.GetVectorIndex(ref this.v1, i2), LANVANIACollisionMath.GetVectorIndex(ref this.v2, i2) - LANVANIACollisionMath.GetVectorIndex(ref this.v1, i2), LANVANIACollisionMath.GetVectorIndex(ref this.v3, i2) - LANVANIACollisionMath.GetVectorIndex(ref this.v1, i2));
            float a, b;

            // With u.Y zero, the first equation gives b directly as u.X / u.Z, and a then comes
            // from the second equation.
            if (u.Y == 0.0f)
            {
                b = u.X / u.Z;
                if (b >= 0 && b <= 1) { a = (v.X - b * v.Z) / v.Y; }
                else { return false; }
            }
            else
            {
                // This is Cramer's rule. For v1 (0,0,0), v2 (1,0,0), v3 (0,0,1), indices 0 and 2,
                // and P (0.25,0,0.25): u = (0.25,1,0) and v = (0.25,0,1), so b = 0.25 and a =
                // 0.25, and a + b = 0.5 gives true.
                b = (v.X * u.Y - u.X * v.Y) / (v.Z * u.Y - u.Z * v.Y);
                if (b >= 0 && b <= 1) { a = (u.X - (b * u.Z)) / u.Y; }
                else { return false; }
            }

            return (a >= 0 && (a + b <= 1));
        }

        /// <summary>
        /// Index 3 wraps to v1, and 4, like any other value outside 0 to 3, returns v2.
        /// </summary>
        public Vector3 GetAt(int index)
        {
            switch(index)
            {
                case 0:
                    return this.v1;
                    
                case 1:
                    return this.v2;
                  

                case 2:
                    return this.v3;
                    

                case 3:
                    return this.v1;
                   

                default:
                    return this.v2;
                  
            }
        }
      
    }


}
