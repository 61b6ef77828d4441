/*
 * Models a flat rectangular reflector that particles bounce off. It keeps a plane for the side
 * test, a world matrix and an inverse matrix. The world matrix scales a unit square to the
 * rectangle's dimensions, rotates it to the normal and moves it to the center. The constructor,
 * the Center and Normal setters and SetCenterAndNormal rebuild all three together, so they stay
 * consistent. CollideParticle reads them to find where a movement step crosses the plane and
 * whether that point falls inside the rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class BeamReflector : IParticleReflector
    {
        private Plane plane;
        public Matrix worldMatrix;
        public Matrix inverseWorldMatrix;
        private Vector2 dimensions;

        public BeamReflector()
        {
        }
        public BeamReflector(Vector2 dimensions, Vector3 center, Vector3 normal)
        {
            Matrix rot;
            LANVANIAMathUtilities.CreateMatrixFromNormal(ref normal, out rot);
            worldMatrix = Matrix.CreateScale(dimensions.X, dimensions.Y, 1) *
                rot *
                Matrix.CreateTranslation(center);
            // The inverse applies the steps in reverse order with reciprocal scales. It maps a
            // world point to local coordinates where the rectangle spans -0.5 to 0.5 on X and Y.
            inverseWorldMatrix =
                Matrix.CreateTranslation(-center)
                * LANVANIAMathUtilities.TransposedRotation(rot)
                * Matrix.CreateScale(1 / dimensions.X, 1 / dimensions.Y, 1);
            // The plane distance is the negated dot of normal and center, so the center lies on
            // the plane.
            plane = new Plane(normal, -Vector3.Dot(normal, center));
            this.dimensions = dimensions;
        }
        public Vector3 Center
        {
            // Translation is applied last, so the translation row of worldMatrix is the center.
            get { return worldMatrix.Translation; }
            set
            {
                Vector3 normal = plane.Normal;
                Matrix rot;
                LANVANIAMathUtilities.CreateMatrixFromNormal(ref normal, out rot);
                worldMatrix = Matrix.CreateScale(dimensions.X, dimensions.Y, 1) *
                    rot *
                    Matrix.CreateTranslation(value);
                inverseWorldMatrix =
                    Matrix.CreateTranslation(-value)
                    * LANVANIAMathUtilities.TransposedRotation(rot)
                    * Matrix.CreateScale(1 / dimensions.X, 1 / dimensions.Y, 1);
                plane = new Plane(normal, -Vector3.Dot(normal, value));
            }
        }
        public Vector3 Normal
        {
            get { return plane.Normal; }
            set
            {
                // Keeps the current center and rebuilds the orientation around the new normal.
                Vector3 center = worldMatrix.Translation;
                Matrix rot;
                LANVANIAMathUtilities.CreateMatrixFromNormal(ref value, out rot);
                worldMatrix = Matrix.CreateScale(dimensions.X, dimensions.Y, 1) *
                    rot *
                    Matrix.CreateTranslation(center);
                inverseWorldMatrix =
                    Matrix.CreateTranslation(-center)
                    * LANVANIAMathUtilities.TransposedRotation(rot)
                    * Matrix.CreateScale(1 / dimensions.X, 1 / dimensions.Y, 1);
                plane = new Plane(value, -Vector3.Dot(value, center));
            }
        }

        public void SetCenterAndNormal(Vector3 center, Vector3 normal)
        {
            Matrix rot;
            LANVANIAMathUtilities.CreateMatrixFromNormal(ref normal, out rot);
            worldMatrix = Matrix.CreateScale(dimensions.X, dimensions.Y, 1) *
                rot *
                Matrix.CreateTranslation(center);
            inverseWorldMatrix =
                Matrix.CreateTranslation(-center)
                * LANVANIAMathUtilities.TransposedRotation(rot)
                * Matrix.CreateScale(1 / dimensions.X, 1 / dimensions.Y, 1);
            plane = new Plane(normal, -Vector3.Dot(normal, center));

        }

        #region IParticleReflector Members

        public bool CollideParticle(ref Vector3 previousPosition, ref Vector3 position, ref float t, ref Vector3 normal)
        {
            float dPrev = LANVANIAMathUtilities.DistanceToPoint(ref plane, ref previousPosition);
            float dPos = LANVANIAMathUtilities.DistanceToPoint(ref plane, ref position);
            // A step crosses the plane only when its end points give distances of opposite sign. A
            // zero at either end also counts as no crossing.
            if (dPrev * dPos >= 0)
            {
                return false;
            }
            // This is the fraction of the step at the crossing, e.g. dPrev 2 and dPos -1 give t =
            // 2/3.
            t = dPrev / (dPrev - dPos);
            Vector3 hitPos = previousPosition + t * (position - previousPosition);
            Vector3 localHit = Vector3.Transform(hitPos, inverseWorldMatrix);
            // The hit is inside the rectangle only if it lies within half a unit on local X and Y.
            // The ref t has already been written even when this test misses.
            if (Math.Abs(localHit.X) < 0.5f && Math.Abs(localHit.Y) < 0.5f)
            {
                normal = plane.Normal;
                return true;
            }
            return false;
        }

        #endregion
    }
}
