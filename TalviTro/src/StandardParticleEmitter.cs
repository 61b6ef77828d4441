using System;
using Microsoft.Xna.Framework;

namespace  TalviTro
{
    /// <summary>
    /// Specifies the typical emitter shape and behavior. The behaviors are as follows:
    ///     Point - Particles are emitted in all directions from the emitter's position.
    ///     Circle - The emitter is a circle with the specified radius and the particles
    ///         are emitted away from the center of the circle, originating in the
    ///         plane that's defined by the emitter direction (which is used as the
    ///         circle normal).
    ///     Hose - The emitter is a spherical arc using the specified radius and cone-angle.
    ///         The particles are emitted towards the emitter direction.
    ///     Rectangle - The emitter is a rectangle using the specified width and height.
    ///         The particles are emitted towards the emitter direction.
    /// </summary>
    public enum StandardParticleEmitterShape
    {
        /// <summary>Emitter is a point emitting towards all directions</summary>
        Point,
        /// <summary>Emitter is a circle originating in the plane of the emitter's direction</summary>
        Circle,
        /// <summary>Emitter is a spherical arc cone emitting towards the emitter's direction</summary>
        Hose,
        /// <summary>Emitter is a rectangle emitting towards the emitter's direction</summary>
        Rectangle
    };

    /// <summary>
    /// Defines a particle emitter with a standard shape and behavior
    /// </summary>
    public class StandardParticleEmitter : IParticleEmitter
    {
        public StandardParticleEmitterShape Shape; //The shape of the particle emitter

        //The following fields are the shape-specific parameters
        //CircleRadius, HoseConeAngle, RectangleXAxis, RectangleYAxis, RectangleWidth, RectangleHeight

        /// <summary>
        /// Radius value of the emitter's circular shape
        /// </summary>
        public float CircleRadius;
        /// <summary>
        /// Cone angle (in Radians) of the emitter's spherical arc
        /// </summary>
        public float HoseConeAngle;
        /// <summary>
        /// First axis of the patch vector composed of the emitter's rectangle
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 RectangleXAxis = Microsoft.Xna.Framework.Vector3.UnitX;
        /// <summary>
        /// Second axis of the patch vector composed of the emitter's rectangle
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 RectangleYAxis = Microsoft.Xna.Framework.Vector3.UnitY;
        /// <summary>
        /// Width of the emitter's rectangle shape
        /// </summary>
        public float RectangleWidth;
        /// <summary>
        /// Height of the emitter's rectangle shape
        /// </summary>
        public float RectangleHeight;

        //Emitter direction
        /// <summary>
        /// Direction of emitter for the circle, rectangle, and hose shapes.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 EmitDirection = Microsoft.Xna.Framework.Vector3.UnitZ;

        /// <summary>
        /// Constructs a new StandardParticleEmitter and sets the default values for the emitter's parameters.
        /// </summary>
        public StandardParticleEmitter()
        {
            this.CircleRadius = 5;
            // This is pi/2. The hose uses half of it, so the cone half-angle is pi/4.
            this.HoseConeAngle = 1.57079637f;

            RectangleXAxis = Microsoft.Xna.Framework.Vector3.UnitX;
            RectangleYAxis = Microsoft.Xna.Framework.Vector3.UnitY;
            this.RectangleWidth = 5;
            this.RectangleHeight = 5;

            this.Shape = StandardParticleEmitterShape.Hose;
        }

        /// <summary>
        /// Gets a relative position and emit direction
        /// </summary>
        public void GenerateRay(out Microsoft.Xna.Framework.Vector3 position, out Microsoft.Xna.Framework.Vector3 direction)
        {
            switch (this.Shape)
            {
                case StandardParticleEmitterShape.Circle:
                    // The radius falls in [-R/2, R/2), so a negative value lands on the opposite
                    // side. With R = 5, points lie within 2.5 of the centre. The point is made in
                    // the local XY plane and turned into the plane whose normal is EmitDirection;
                    // the direction points away from the centre with the length of EmitDirection.
                    float _angle = RandomFloat() * MathHelper.TwoPi;
                    float _radius = RandomFloat() * CircleRadius - CircleRadius / 2.0f;
                    float _sin, _cos;
                    LANVANIAMathUtilities.SinCos(_angle, out _sin, out _cos);
                    position = new Microsoft.Xna.Framework.Vector3(_radius * _cos, _radius * _sin, 0);
                    float _length = this.EmitDirection.Length();
                    direction = new Microsoft.Xna.Framework.Vector3(_cos, _sin, 0) * Math.Sign(_radius) * _length;
                    if (_length != 0)
                    {
                        Microsoft.Xna.Framework.Vector3 _normal = this.EmitDirection / _length;
                        Matrix _rotation;
                        LANVANIAMathUtilities.CreateMatrixFromNormal(ref _normal, out _rotation);
                        position = Microsoft.Xna.Framework.Vector3.TransformNormal(position, _rotation);
                        direction = Microsoft.Xna.Framework.Vector3.TransformNormal(direction, _rotation);
                    }
                    break;


                case StandardParticleEmitterShape.Hose:
                    // The polar angle spans half the cone angle around EmitDirection. With the default
                    // pi/2 the angle is in [0, pi/4), so the component along EmitDirection stays at or
                    // above about 0.707 of its length. The vector has the length of EmitDirection.
                    float angle = RandomFloat() * this.HoseConeAngle * 0.5f;
                    float parallelAngle = RandomFloat() * MathHelper.TwoPi;
                    float sinAngle, cosAngle;
                    LANVANIAMathUtilities.SinCos(angle, out sinAngle, out cosAngle);
                    float sinParallelAngle, cosParallelAngle;
                    LANVANIAMathUtilities.SinCos(parallelAngle, out sinParallelAngle, out cosParallelAngle);

                    position = Microsoft.Xna.Framework.Vector3.Zero;
                    direction = new Microsoft.Xna.Framework.Vector3(sinAngle * cosParallelAngle, sinAngle * sinParallelAngle, cosAngle);
                    float length = this.EmitDirection.Length();
                    if (length != 0)
                    {
                        Microsoft.Xna.Framework.Vector3 normal = this.EmitDirection / length;
                        Matrix rotation;
                        LANVANIAMathUtilities.CreateMatrixFromNormal(ref normal, out rotation);
                        direction = Microsoft.Xna.Framework.Vector3.TransformNormal(direction, rotation) * length;
                    }
                    break;

                case StandardParticleEmitterShape.Point:
                    float angle1 = RandomFloat() * MathHelper.TwoPi;
                    float angle2 = RandomFloat() * MathHelper.TwoPi;
                    float sinAngle1, cosAngle1;
                    LANVANIAMathUtilities.SinCos(angle1, out sinAngle1, out cosAngle1);
                    float sinAngle2, cosAngle2;
                    LANVANIAMathUtilities.SinCos(angle2, out sinAngle2, out cosAngle2);

                    position = Microsoft.Xna.Framework.Vector3.Zero;
                    // sin^2(cos^2 + sin^2) + cos^2 = 1, so the direction always has unit length.
                    direction = new Microsoft.Xna.Framework.Vector3(sinAngle1 * cosAngle2, sinAngle1 * sinAngle2, cosAngle1);
                    break;

                case StandardParticleEmitterShape.Rectangle:
                    // The offset is in [-W/2, W/2); with W = 5 that is [-2.5, 2.5). The axes are
                    // not normalised, so their lengths scale the rectangle.
                    float offsetX = RandomFloat2() * 0.5f * RectangleWidth;
                    float offsetY = RandomFloat2() * 0.5f * RectangleHeight;

                    position = (RectangleXAxis * offsetX) + (RectangleYAxis * offsetY);
                    direction = EmitDirection;
                    break;

                default:
                    position = Microsoft.Xna.Framework.Vector3.Zero;
                    direction = EmitDirection;
                    break;
            }
        }

        /// <summary>
        /// This Random is shared by every emitter. System.Random is not thread-safe, so GenerateRay
        /// must not run on several threads at once.
        /// </summary>
        static System.Random random = new Random();

        //Compresses all functions into one common function, all calls to is redirected to this method
        static float RandomFloat()
        {
            return (float)random.NextDouble();
        }

        static float RandomFloat2()
        {
            // This maps [0,1) from NextDouble onto [-1,1).
            return (RandomFloat() - 0.5f) * 2.0f;
        }
    }
}
