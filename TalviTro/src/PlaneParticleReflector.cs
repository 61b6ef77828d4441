/*
 * Reports when a particle's step crosses a fixed plane, and gives the crossing fraction t and the
 * plane normal.
 */
using Microsoft.Xna.Framework;

namespace TalviTro
 {
    public class PlaneParticleReflector : IParticleReflector
     {
        public Plane Plane;

        public PlaneParticleReflector()
        {
        }

        public PlaneParticleReflector(Plane plane)
        {
            Plane = plane;
        }

        public bool CollideParticle(ref Vector3 previousPosition, ref Vector3 position,
            ref float t, ref Vector3 normal)
        {
            bool hit;
            // Signed distances of both ends of the step. Opposite signs mean the step crosses the
            // plane, while a zero at either end counts as no hit.
            float distanceFrom = LANVANIAMathUtilities.DistanceToPoint(ref Plane, ref previousPosition);
            float distanceTo = LANVANIAMathUtilities.DistanceToPoint(ref Plane, ref position);

            // if both are in front or behind the plane, no hit
            if (distanceFrom * distanceTo >= 0)
            {
                hit= false;
            }
            else
            {
                // Fraction of the step at which the crossing happens. For example, distances 3 and
                // -1 give 3 / 4 = 0.75. On a miss, t and normal are left untouched.
                t = distanceFrom / (distanceFrom - distanceTo);
                normal = Plane.Normal;
                hit= true;
            }
                return hit;
        }
        }
    }
