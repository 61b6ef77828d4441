/*
 * Static helpers for XNA vector, matrix, plane and bounding-box math, in XNA's row-vector
 * convention: a point multiplies a matrix from the left, and translation sits in M41..M43. Many
 * operations come in pairs: a by-value overload that returns the result, and a ref/out overload.
 * Several by-value forms forward to the ref form, while others repeat its formula. Builders chain
 * the smaller pieces: CreatePlane uses CreateNormal; CreateZUpCameraMatrix uses
 * MatrixFromRowVectors and OrthonormalizeRotations, which in turn uses GetRowVector3,
 * ProjectionOntoVector and SetRowVector3. The ray and sweep tests rest on DistanceToPoint.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;

#endregion

namespace TalviTro
{
    /// <summary>
    /// Math functions and utilities.
    /// </summary>
    public static class LANVANIAMathUtilities
    {
        /// <summary>
        /// These values are passed as lightType to CreateShadowMatrix, where they act as the
        /// light's w component: 0 makes the light vector a direction, and 1 makes it a position.
        /// </summary>
        public const float DirectShadowLightType = 0.0f;
        public const float OmniShadowLightType = 1.0f;
        /// <summary>
        /// Under row-vector multiplication this maps a vector (x, y, z) to (x, -z, y). The fourth
        /// column and M44 are all 0, so a full 4D transform always yields w = 0.
        /// </summary>
        public static readonly Matrix ZUpCameraMatrix = new Matrix(1, 0, 0, 0,
                                                                   0, 0, 1, 0,
                                                                   0, -1, 0, 0,
                                                                   0, 0, 0, 0);

        /// <summary>
        /// These fields are mutable rather than readonly, which lets them be passed by ref
        /// (CreateZUpCameraMatrix passes UnitZ that way). Any write through such a ref changes the
        /// value for every later caller.
        /// </summary>
        public static Matrix IdentityMatrix = Matrix.Identity;
        public static Vector3 UnitX = Vector3.UnitX;
        public static Vector3 UnitY = Vector3.UnitY;
        public static Vector3 UnitZ = Vector3.UnitZ;


        #region Commonly Used XNA/HLSL Properties

        /// <summary>
        /// These are float wrappers over System.Math, which works in double; each result is cast
        /// back to float.
        /// </summary>
        public static float Sqrt(float value)
        {
            return (float)Math.Sqrt(value);
        }

        public static float Sin(float value)
        {
            return (float)Math.Sin(value);
        }

        public static float Cos(float value)
        {
            return (float)Math.Cos(value);
        }

        /// <summary>
        /// Computes the sine and cosine of the same angle, in radians, through two separate Math
        /// calls.
        /// </summary>
        public static void SinCos(float value, out float sin, out float cos)
        {
            sin = (float)Math.Sin(value);
            cos = (float)Math.Cos(value);
        }
        #endregion
        #region Sign

        /// <summary>
        /// Zero, negative zero and NaN all fail the &lt; 0 test, so they return 1. The result is
        /// never 0.
        /// </summary>
        public static float Sign(float value)
        {
            if (value < 0.0f)
            {
                return -1.0f;
            }
            else
            {
                return 1.0f;
            }
        }

        /// <summary>
        /// As with the float version, 0 maps to 1, so the result is only ever -1 or 1.
        /// </summary>
        public static int Sign(int value)
        {
            if (value < 0)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
        #endregion

        #region AlmostZero

        /// <summary>
        /// Uses a fixed absolute threshold of 1e-7, whatever the magnitude of the inputs.
        /// IntersectThreePlanes and IntersectRayWithBoundingBox use it to reject near-zero
        /// divisors.
        /// </summary>
        public static bool AlmostZero(float f)
        {
            return (Math.Abs(f) < 0.0000001f);
        }

        #endregion

        #region Dot

        /// <summary>
        /// Plain three-term dot product, used throughout the class for projections, plane distances
        /// and reflections.
        /// </summary>
        public static float Dot(ref Vector3 v0, ref Vector3 v1)
        {
            return v0.X * v1.X + v0.Y * v1.Y + v0.Z * v1.Z;
        }
        #endregion

        #region Max

        /// <summary>
        /// Returns the largest component, not the largest magnitude: for (-3, -1, -2) the result is
        /// -1.
        /// </summary>
        public static float Max(ref Vector3 v)
        {
            return Math.Max(v.X, Math.Max(v.Y, v.Z));
        }
        #endregion

        #region CreateNormal

        /// <summary>
        /// The normal follows the winding p0→p1→p2. With p0 = (0,0,0), p1 = (1,0,0) and p2 =
        /// (1,1,0), the edges are (1,0,0) and (0,1,0), and their cross product gives (0,0,1).
        /// Swapping any two points flips the normal. CreatePlane builds on this.
        /// </summary>
        public static void CreateNormal(ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, out Vector3 result)
        {
            Vector3 e0;
            Vector3.Subtract(ref p1, ref p0, out e0);

            Vector3 e1;
            Vector3.Subtract(ref p2, ref p1, out e1);

            Vector3.Cross(ref e0, ref e1, out result);
            result.Normalize();
        }

        #endregion

        #region Reflected

        /// <summary>
        /// Mirrors v about the line of the normal, giving 2(v·n)n - v, which assumes n has unit
        /// length. For example, v = (1,1,0) with n = (0,1,0) gives (-1,1,0). This is the negation
        /// of a reflection off the plane that has that normal.
        /// </summary>
        public static Vector3 Reflected(Vector3 v, Vector3 normal)
        {
            return normal * (2 * Dot(ref v, ref normal)) - v;
        }

        public static void Reflected(ref Vector3 v, ref Vector3 normal, out Vector3 result)
        {
            result = normal * (2 * Dot(ref v, ref normal)) - v;
        }

        #endregion

        #region ProjectionOntoNormal

        /// <summary>
        /// Scales normal by its dot with v; the result lies along the normal, which must be unit
        /// length.
        /// </summary>
        public static Vector3 ProjectionOntoNormal(Vector3 v, Vector3 normal)
        {
            // For example, v = (3,4,0) with n = (0,1,0) gives (0,4,0); v's component perpendicular
            // to n is dropped.
            return normal * Dot(ref v, ref normal);
        }

        public static void ProjectionOntoNormal(ref Vector3 v, ref Vector3 normal, out Vector3 result)
        {
            result = normal * Dot(ref v, ref normal);
        }
        #endregion

        #region ProjectionOntoVector

        public static Vector3 ProjectionOntoVector(Vector3 v0, Vector3 v1)
        {
            Vector3 result;
            ProjectionOntoVector(ref v0, ref v1, out result);
            return result;
        }

        /// <summary>
        /// Unlike ProjectionOntoNormal, this divides by v1·v1, so v1 need not be unit length. For
        /// v0 = (3,4,0) and v1 = (2,0,0), the factor is 6/4 = 1.5, giving (3,0,0).
        /// OrthonormalizeRotations relies on this to project onto rows it has not yet normalized.
        /// </summary>
        public static void ProjectionOntoVector(ref Vector3 v0, ref Vector3 v1, out Vector3 result)
        {
            result = v1 * (Dot(ref v0, ref v1) / Dot(ref v1, ref v1));
        }
        #endregion

        #region TransformArray

        /// <summary>
        /// Replaces each element in place with its transform as a point, so the translation row of
        /// m is applied.
        /// </summary>
        public static void TransformArray(Vector3[] v, ref Matrix m)
        {
            Vector3 transVec3;
            for (int i = 0; i < v.Length; i++)
            {
                Vector3.Transform(ref v[i], ref m, out transVec3);
                v[i] = transVec3;
            }
        }

        #endregion

        #region TransformRotation

        //rotate and truncate
        public static void TransformRotation(ref Vector3 v, ref Matrix m, out Vector3 result)
        {
            // Uses only the upper 3×3 of m: no translation, no fourth column and no divide. This
            // suits directions and normals under a rotation.
            result = new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        #endregion 

        #region ProjectVector3

        /// <summary>
        /// Treats v as a point with w = 1, applies the full 4×4 matrix, then divides x, y and z by
        /// the resulting fourth component.
        /// </summary>
        public static void ProjectVector3(ref Vector3 v, ref Matrix m, out Vector3 result)
        {
            result = new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43);

            // With a CreatePerspectiveFovLH matrix, this fourth component is the input z, so the
            // multiply below is the perspective divide.
            float w = 1.0f / (m.M14 * v.X + m.M24 * v.Y + m.M34 * v.Z + m.M44);
            result.X = result.X * w;
            result.Y = result.Y * w;
            result.Z = result.Z * w;
        }

        #endregion

        #region SquaredDistance

        /// <summary>
        /// Returns the squared length of p0 - p1, skipping the square root; compare it against
        /// squared thresholds.
        /// </summary>
        public static float SquaredDistance(ref Vector3 p0, ref Vector3 p1)
        {
            Vector3 temp;
            Vector3.Subtract(ref p0, ref p1, out temp);
            return temp.LengthSquared();
        }

        #endregion

        #region MatrixFromRowVectors

        /// <summary>
        /// m0, m1 and m2 become the three basis rows and m3 the translation row. The fourth column
        /// is fixed at (0,0,0,1), so the result is always affine.
        /// </summary>
        public static Matrix MatrixFromRowVectors(Vector3 m0, Vector3 m1, Vector3 m2, Vector3 m3)
        {
            return new Matrix(m0.X, m0.Y, m0.Z, 0.0f,
                              m1.X, m1.Y, m1.Z, 0.0f,
                              m2.X, m2.Y, m2.Z, 0.0f,
                              m3.X, m3.Y, m3.Z, 1.0f);
        }

        public static void MatrixFromRowVectors(ref Vector3 m0, ref Vector3 m1, ref Vector3 m2, ref Vector3 m3, out Matrix result)
        {
            result = new Matrix(m0.X, m0.Y, m0.Z, 0.0f,
                                m1.X, m1.Y, m1.Z, 0.0f,
                                m2.X, m2.Y, m2.Z, 0.0f,
                                m3.X, m3.Y, m3.Z, 1.0f);
        }

        #endregion

        #region GetRotationMatrix

        /// <summary>
        /// Keeps the upper 3×3 as it is, scale included, and resets translation and the fourth
        /// column to those of the identity.
        /// </summary>
        public static Matrix GetRotationMatrix(Matrix m)
        {
            return new Matrix(m.M11, m.M12, m.M13, 0.0f,
                              m.M21, m.M22, m.M23, 0.0f,
                              m.M31, m.M32, m.M33, 0.0f,
                              0.0f, 0.0f, 0.0f, 1.0f);
        }

        public static void GetRotationMatrix(ref Matrix m, out Matrix result)
        {
            result = new Matrix(m.M11, m.M12, m.M13, 0.0f,
                                m.M21, m.M22, m.M23, 0.0f,
                                m.M31, m.M32, m.M33, 0.0f,
                                0.0f, 0.0f, 0.0f, 1.0f);
        }
        #endregion

        #region GetRowVectors

        /// <summary>
        /// Row 3 is the translation row (M41..M43). Any index outside 0..3 throws
        /// ArgumentException.
        /// </summary>
        public static void GetRowVector3(ref Matrix m, int row, out Vector3 result)
        {
            switch (row)
            {
                case 0:
                    result = new Vector3(m.M11, m.M12, m.M13);
                    break;
                case 1:
                    result = new Vector3(m.M21, m.M22, m.M23);
                    break;
                case 2:
                    result = new Vector3(m.M31, m.M32, m.M33);
                    break;
                case 3:
                    result = new Vector3(m.M41, m.M42, m.M43);
                    break;
                default:
                    throw new ArgumentException("Invalid row index: " + row);
            }
        }

        /// <summary>
        /// Writes three entries of the chosen row in place. The fourth column is left as it was, so
        /// row 3 sets only the translation.
        /// </summary>
        public static void SetRowVector3(ref Matrix m, int row, ref Vector3 v)
        {
            switch (row)
            {
                case 0:
                    m.M11 = v.X;
                    m.M12 = v.Y;
                    m.M13 = v.Z;
                    break;
                case 1:
                    m.M21 = v.X;
                    m.M22 = v.Y;
                    m.M23 = v.Z;
                    break;
                case 2:
                    m.M31 = v.X;
                    m.M32 = v.Y;
                    m.M33 = v.Z;
                    break;
                case 3:
                    m.M41 = v.X;
                    m.M42 = v.Y;
                    m.M43 = v.Z;
                    break;
                default:
                    throw new ArgumentException("Invalid row index: " + row);
            }
        }
        #endregion

        #region GetColumnVectors

        /// <summary>
        /// The parameter named row selects a column here. Column 3 returns M14, M24 and M34, the
        /// projective column. Indices outside 0..3 throw.
        /// </summary>
        public static void GetColumnVector3(ref Matrix m, int row, out Vector3 result)
        {
            switch (row)
            {
                case 0:
                    result = new Vector3(m.M11, m.M21, m.M31);
                    break;
                case 1:
                    result = new Vector3(m.M12, m.M22, m.M32);
                    break;
                case 2:
                    result = new Vector3(m.M13, m.M23, m.M33);
                    break;
                case 3:
                    result = new Vector3(m.M14, m.M24, m.M34);
                    break;
                default:
                    throw new ArgumentException("Invalid column index: " + row);
            }
        }
        #endregion

        #region TransposedRotation

        /// <summary>
        /// Transposes the upper 3×3 and resets translation and the fourth column to identity. For
        /// an orthonormal rotation, the transpose is its inverse.
        /// </summary>
        public static Matrix TransposedRotation(Matrix m)
        {
            return new Matrix(m.M11, m.M21, m.M31, 0.0f,
                              m.M12, m.M22, m.M32, 0.0f,
                              m.M13, m.M23, m.M33, 0.0f,
                              0.0f, 0.0f, 0.0f, 1.0f);
        }

        public static void TransposedRotation(ref Matrix m, out Matrix result)
        {
            result = new Matrix(m.M11, m.M21, m.M31, 0.0f,
                                m.M12, m.M22, m.M32, 0.0f,
                                m.M13, m.M23, m.M33, 0.0f,
                                0.0f, 0.0f, 0.0f, 1.0f);
        }
        #endregion

        #region InvertRotationTranslationMatrix

        public static Matrix InvertRotationTranslationMatrix(Matrix m)
        {
            Matrix result;
            InvertRotationTranslationMatrix(ref m, out result);
            return result;
        }

        /// <summary>
        /// Valid only when the upper 3×3 is an orthonormal rotation, with no scale or shear. The
        /// inverse of [R 0; t 1] is then [Rᵀ 0; -t·Rᵀ 1], so each new translation component is
        /// minus the dot of t with one row of R. With R the identity and t = (1,2,3), the result's
        /// translation is (-1,-2,-3).
        /// </summary>
        public static void InvertRotationTranslationMatrix(ref Matrix m, out Matrix result)
        {
            TransposedRotation(ref m, out result);
            result.M41 = -(m.M41 * m.M11 + m.M42 * m.M12 + m.M43 * m.M13);
            result.M42 = -(m.M41 * m.M21 + m.M42 * m.M22 + m.M43 * m.M23);
            result.M43 = -(m.M41 * m.M31 + m.M42 * m.M32 + m.M43 * m.M33);
        }
        #endregion

        #region InvertRotationTranslationMatrixTranslations

        /// <summary>
        /// Computes only the translation part of that inverse, without building the rotation.
        /// </summary>
        public static void InvertRotationTranslationMatrixTranslations(ref Matrix m, out Vector3 result)
        {
            result = new Vector3(-(m.M41 * m.M11 + m.M42 * m.M12 + m.M43 * m.M13),
                                 -(m.M41 * m.M21 + m.M42 * m.M22 + m.M43 * m.M23),
                                 -(m.M41 * m.M31 + m.M42 * m.M32 + m.M43 * m.M33));
        }

        /// <summary>
        /// Writes only M41..M43 of result and leaves its other twelve entries as they were. The
        /// caller must already have set the rotation part, for example with TransposedRotation.
        /// </summary>
        public static void InvertRotationTranslationMatrixTranslations(ref Matrix m, ref Matrix result)
        {
            result.M41 = -(m.M41 * m.M11 + m.M42 * m.M12 + m.M43 * m.M13);
            result.M42 = -(m.M41 * m.M21 + m.M42 * m.M22 + m.M43 * m.M23);
            result.M43 = -(m.M41 * m.M31 + m.M42 * m.M32 + m.M43 * m.M33);
        }
        #endregion

        #region InverseTranspose

        public static Matrix InverseTranspose(Matrix m)
        {
            Matrix result;
            InverseTranspose(ref m, out result);
            return result;
        }

        /// <summary>
        /// A full general inverse followed by a transpose, so unlike
        /// InvertRotationTranslationMatrix it handles scale and shear. Passed to
        /// TransformPlaneAsVector4, the result carries a plane through the transform that m applies
        /// to points.
        /// </summary>
        public static void InverseTranspose(ref Matrix m, out Matrix result)
        {
            Matrix temp;
            Matrix.Invert(ref m, out temp);
            Matrix.Transpose(ref temp, out result);
        }

        #endregion

        #region Normalize

        /// <summary>
        /// Rescales each of the first three rows to unit length, which removes per-axis scale; the
        /// row (0,3,4) becomes (0,0.6,0.8). The translation row and fourth column are untouched,
        /// and the rows are not made perpendicular.
        /// </summary>
        public static void Normalize(ref Matrix m)
        {
            float x = 1.0f / LANVANIAMathUtilities.Sqrt(m.M11 * m.M11 + m.M12 * m.M12 + m.M13 * m.M13);
            m.M11 = m.M11 * x;
            m.M12 = m.M12 * x;
            m.M13 = m.M13 * x;
            float y = 1.0f / LANVANIAMathUtilities.Sqrt(m.M21 * m.M21 + m.M22 * m.M22 + m.M23 * m.M23);
            m.M21 = m.M21 * y;
            m.M22 = m.M22 * y;
            m.M23 = m.M23 * y;
            float z = 1.0f / LANVANIAMathUtilities.Sqrt(m.M31 * m.M31 + m.M32 * m.M32 + m.M33 * m.M33);
            m.M31 = m.M31 * z;
            m.M32 = m.M32 * z;
            m.M33 = m.M33 * z;
        }

        /// <summary>
        /// m is a struct copy, so the caller's matrix stays unchanged and the normalized copy is
        /// returned.
        /// </summary>
        public static Matrix Normalized(Matrix m)
        {
            Normalize(ref m);
            return m;
        }

        #endregion

        #region Orthonormalize

        /// <summary>
        /// Gram-Schmidt on the three basis rows. Row startRow keeps its direction, and the next two
        /// rows, taken cyclically so their indices stay in 0..2, are made perpendicular to it and
        /// to each other. For startRow 2, row 2 is kept, row 0 loses its component along row 2, and
        /// row 1 loses its components along both.
        /// </summary>
        public static void OrthonormalizeRotations(ref Matrix m, int startRow)
        {
            Vector3 n0, n1, n2;

            int row1 = (startRow + 1) % 3;
            int row2 = (startRow + 2) % 3;

            Vector3 v0, v1, v2;
            GetRowVector3(ref m, startRow, out v0);
            GetRowVector3(ref m, row1, out v1);
            GetRowVector3(ref m, row2, out v2);

            n0 = v0;

            Vector3 temp;
            ProjectionOntoVector(ref v1, ref n0, out temp);
            n1 = v1 - temp;

            // Because n0 and n1 are already perpendicular, subtracting v2's projection onto each
            // removes all of v2 that lies in their plane. ProjectionOntoVector divides by squared
            // length, so n0 and n1 need not be unit length yet.
            Vector3 temp0, temp1;
            ProjectionOntoVector(ref v2, ref n0, out temp0);
            ProjectionOntoVector(ref v2, ref n1, out temp1);
            n2 = v2 - (temp0 + temp1);

            // Lengths are fixed only now; the projections above do not depend on them.
            n0.Normalize();
            n1.Normalize();
            n2.Normalize();

            SetRowVector3(ref m, startRow, ref n0);
            SetRowVector3(ref m, row1, ref n1);
            SetRowVector3(ref m, row2, ref n2);
        }

        /// <summary>
        /// Works on a copy and returns it, leaving the caller's matrix unchanged.
        /// </summary>
        public static Matrix OrthonormalizedRotations(Matrix m, int startRow)
        {
            OrthonormalizeRotations(ref m, startRow);
            return m;
        }
        #endregion

        #region CreateMatrixFromNormal

        /// <summary>
        /// Builds a rotation whose row 2 is the normal and whose rows 0 and 1 are perpendicular
        /// axes; when the normal lies on the Z axis, axis0 falls back to (1,0,0). For normal
        /// (1,0,0): axis0 = (0,-1,0) and axis1 = axis0 × normal = (0,0,1), so the rows are (0,0,1),
        /// (0,-1,0), (1,0,0). Normalize then brings every row, the normal's included, to unit
        /// length.
        /// </summary>
        public static void CreateMatrixFromNormal(ref Vector3 normal, out Matrix result)
        {
            bool pickedUnitX = false;
            Vector3 axis0 = new Vector3(normal.Y, -normal.X, 0);	//cross with UnitZ
            if (axis0.X == 0 && axis0.Y == 0)	//can't cross with UnitZ
            {
                pickedUnitX = true;
                axis0.X = 1; // cross with UnitY
            }
            Vector3 axis1;
            Vector3.Cross(ref axis0, ref normal, out axis1);

            Vector3 translation = Vector3.Zero;
            // Which of the two axes goes into row 0 depends on which branch was taken.
            if (pickedUnitX)
            {
                MatrixFromRowVectors(ref axis0, ref axis1, ref normal, ref translation, out result);
            }
            else
            {
                MatrixFromRowVectors(ref axis1, ref axis0, ref normal, ref translation, out result);
            }
            Normalize(ref result);
        }
        #endregion

        #region CreateShadowMatrix

        /// <summary>
        /// Points multiplied by the result land on the plane once divided by w, for example through
        /// ProjectVector3. With the plane z = 0 (normal (0,0,1), D = 0) and a directional light
        /// (0,0,1), dotProduct is 1. The matrix rows are then (1,0,0,0), (0,1,0,0), (0,0,0,0),
        /// (0,0,0,1), which send (x,y,z) to (x,y,0).
        /// </summary>
        public static void CreateShadowMatrix(ref Plane plane, ref Vector3 light, float lightType, out Matrix result)
        {
            float dotProduct = Dot(ref plane.Normal, ref light) + plane.D * lightType;
            float planeX = plane.Normal.X;
            float planeY = plane.Normal.Y;
            float planeZ = plane.Normal.Z;

            // This is (P·L)I - outer(plane, L) with the plane taken as the 4-vector (n, d) and the
            // light as the 4-vector (L, lightType).
            result = new Matrix(dotProduct - planeX * light.X, -planeX * light.Y, -planeX * light.Z, -planeX * lightType,
                                -planeY * light.X, dotProduct - planeY * light.Y, -planeY * light.Z, -planeY * lightType,
                                -planeZ * light.X, -planeZ * light.Y, dotProduct - planeZ * light.Z, -planeZ * lightType,
                                -plane.D * light.X, -plane.D * light.Y, -plane.D * light.Z, dotProduct - plane.D * lightType);
        }
        #endregion

        #region CreateZUpCameraMatrix

        /// <summary>
        /// Builds a camera-to-world matrix. Row 2 is forward, pointing from target back to
        /// position, and row 3 is position. Rows 0 and 1 are the horizontal and vertical axes,
        /// rolled by roll radians about forward.
        /// </summary>
        public static void CreateZUpCameraMatrix(ref Vector3 position, ref Vector3 target, float roll, out Matrix result)
        {
            Vector3 forward;
            Vector3.Subtract(ref position, ref target, out forward);
            forward.Normalize();

            Vector3 vertical, horizontal;
            // When forward is within about 8 degrees of ±Z (|cos| > 0.99), UnitZ is too close to
            // it for a stable cross product, so UnitX seeds the horizontal axis instead.
            if (Math.Abs(Dot(ref forward, ref  UnitZ)) > 0.99f)
            {
                horizontal = Vector3.UnitX;
                Vector3.Cross(ref forward, ref horizontal, out vertical);
            }
            else
            {
                // Here vertical is plain UnitZ, not yet perpendicular to forward; the final
                // orthonormalization corrects it.
                vertical = Vector3.UnitZ;
                Vector3.Cross(ref vertical, ref forward, out horizontal);
            }

            Matrix viewMatrix;
            Vector3 translation = Vector3.Zero;
            MatrixFromRowVectors(ref horizontal, ref vertical, ref forward, ref translation, out viewMatrix);

            Matrix rollMatrix;
            // forward is the rotation axis, so multiplying by this matrix leaves row 2 unchanged
            // and turns rows 0 and 1 about it.
            Matrix.CreateFromAxisAngle(ref forward, roll, out rollMatrix);

            Matrix.Multiply(ref viewMatrix, ref rollMatrix, out result);

            // Translation is set after the multiply so that roll does not rotate it.
            result.Translation = position;

            // Keeps row 2 (forward) and rebuilds rows 0 and 1 perpendicular to it at unit length;
            // row 3 is not touched.
            OrthonormalizeRotations(ref result, 2);
        }
        #endregion

        #region CreatePerspectiveLH

        //fovY in radians
        public static Matrix CreatePerspectiveFovLH(float fovY, float aspect, float zn, float zf)
        {
            //[ 1/(h*aspect) 0   0                 0 ]
            //[ 0            1/h 0                 0 ]
            //[ 0            0   zf/(zf-zn)        1 ]
            //[ 0            0   -zn*zf/(zf-zn)    0 ]

            Matrix result = Matrix.Identity;
            // h is cot(fovY / 2), and w divides it by aspect. For fovY = π/2, h = 1, and with
            // aspect 2, w = 0.5.
            float h = 1.0f / Convert.ToSingle(Math.Tan(fovY / 2));
            float w = h / aspect;

            result.M11 = w;
            result.M22 = h;
            // With M34 = 1 and M44 = 0, the output w equals view-space z. After the divide, depth
            // runs from 0 at z = zn to 1 at z = zf.
            result.M33 = zf / (zf - zn);
            result.M34 = 1;
            result.M43 = (-zn * zf) / (zf - zn);
            result.M44 = 0;

            return result;
        }
        #endregion

        #region CreatePerspectiveLH

        /// <summary>
        /// w and h are the view volume's width and height at the near plane, so 2·zn/w maps its
        /// edges to -1 and 1. With w = h = 2·zn, M11 and M22 are 1, as with a 90° field of view.
        /// M43 equals -zn·zf/(zf - zn), as in CreatePerspectiveFovLH, so depth maps the same way.
        /// </summary>
        public static Matrix CreatePerspectiveLH(float w, float h, float zn, float zf)
        {
            //[ 2*zn/w  0    0              0 ]
            //[ 0       2*zn/h  0              0 ]
            //[ 0       0    zf/(zf-zn)    1 ]
            //[ 0       0    zn*zf/(zn-zf)    0 ]

            Matrix result = Matrix.Identity;

            result.M11 = 2 * zn / w;
            result.M22 = 2 * zn / h;
            result.M33 = zf / (zf - zn);
            result.M34 = 1;
            result.M43 = zn * zf / (zn - zf);
            result.M44 = 0;

            return result;
        }
        #endregion

        #region CreateOrthoLH

        /// <summary>
        /// Centred orthographic projection: x in [-w/2, w/2] and y in [-h/2, h/2] map to [-1, 1],
        /// and depth maps as (z - zn)/(zf - zn). With zn = 1 and zf = 11, z = 6 gives 0.5. M44
        /// stays 1, so no divide is needed.
        /// </summary>
        public static Matrix CreateOrthoLH(float w, float h, float zn, float zf)
        {
            //[ 2/w  0    0           0 ]
            //[ 0    2/h  0           0 ]
            //[ 0    0    1/(zf-zn)    0 ]
            //[ 0    0    zn/(zn-zf)   1 ]

            Matrix ret = Matrix.Identity;

            ret.M11 = 2 / w;
            ret.M22 = 2 / h;
            ret.M33 = 1 / (zf - zn);
            ret.M43 = zn / (zn - zf);

            return ret;
        }
        #endregion

        #region CreateLookAtLH

        /// <summary>
        /// The rows are the camera's basis and the last row is eye itself, so the result maps
        /// camera-space points into world space. The matrix that maps world into camera space is
        /// its inverse, which InvertRotationTranslationMatrix gives because the rows are
        /// orthonormal.
        /// </summary>
        public static Matrix CreateLookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            // Get the z basis vector, which points straight ahead. This is the
            // difference from the eyepoint to the lookat point.
            Vector3 zaxis = at - eye;
            zaxis.Normalize();

            // Get the x basis vector by crossing the up vector with the z basis vector
            Vector3 xaxis = Vector3.Cross(up, zaxis);
            // xaxis is perpendicular to both up and the forward axis. Its length depends on the
            // angle between them, hence the normalize.
            xaxis.Normalize();

            // Get the y basis vector by crossing the z basis with the x basis vector
            Vector3 yaxis = Vector3.Cross(zaxis, xaxis);
            // Crossing two perpendicular unit vectors already gives unit length; this normalize
            // only trims rounding.
            yaxis.Normalize();

            return new Matrix(xaxis.X, xaxis.Y, xaxis.Z, 0,
                              yaxis.X, yaxis.Y, yaxis.Z, 0,
                              zaxis.X, zaxis.Y, zaxis.Z, 0,
                              eye.X, eye.Y, eye.Z, 1);
        }

        #endregion

        #region CreateOrthoOffCenterLH

        /// <summary>
        /// Maps x from l..r and y from b..t to -1..1, and z from zn..zf to 0..1. With l = 0 and r =
        /// 100, M11 = 0.02 and M41 = -1, so x = 50 maps to 0.
        /// </summary>
        public static Matrix CreateOrthoOffCenterLH(float l, float r, float b, float t,
                                                    float zn, float zf)
        {
            Matrix result = Matrix.Identity;

            result.M11 = 2 / (r - l);
            result.M22 = 2 / (t - b);
            result.M33 = 1 / (zf - zn);
            result.M41 = (l + r) / (l - r);
            result.M42 = (t + b) / (b - t);
            result.M43 = zn / (zn - zf);

            return result;
        }

        #endregion

        #region OuterProduct

        public static Matrix OuterProduct(Vector3 v)
        {
            Matrix result;
            OuterProduct(ref v, out result);
            return result;
        }

        /// <summary>
        /// Fills the upper 3×3 with the symmetric v·vᵀ, with M44 = 1; v = (1,2,0) gives rows
        /// (1,2,0), (2,4,0), (0,0,0). For a unit v, multiplying a vector by this matrix gives that
        /// vector's projection onto v.
        /// </summary>
        public static void OuterProduct(ref Vector3 v, out Matrix result)
        {
            float tmp0 = v.X * v.Y;
            float tmp1 = v.X * v.Z;
            float tmp2 = v.Y * v.Z;

            result = new Matrix(v.X * v.X, tmp0, tmp1, 0.0f,
                                tmp0, v.Y * v.Y, tmp2, 0.0f,
                                tmp1, tmp2, v.Z * v.Z, 0.0f,
                                0.0f, 0.0f, 0.0f, 1.0f);
        }
        #endregion

        #region OuterProduct

        public static Matrix CreateDirectionScaleMatrix(Vector3 direction, float scale)
        {
            Matrix result;
            CreateDirectionScaleMatrix(ref direction, scale, out result);
            return result;
        }

        /// <summary>
        /// Uniform scale along direction: all three scale factors are equal.
        /// </summary>
        public static void CreateDirectionScaleMatrix(ref Vector3 direction, float scale, out Matrix result)
        {
            CreateDirectionScaleMatrix(ref direction, scale, scale, scale, out result);
        }

        public static Matrix CreateDirectionScaleMatrix(Vector3 direction, float scaleX, float scaleY, float scaleZ)
        {
            Matrix result;
            CreateDirectionScaleMatrix(ref direction, scaleX, scaleY, scaleZ, out result);
            return result;
        }

        /// <summary>
        /// For a row vector v, each output component j is v_j + (s_j - 1)·d_j·(v·d), where s_j is
        /// the scale for axis j. With a single scale s and a unit direction d, components along d
        /// are multiplied by s and perpendicular ones are unchanged; d = (0,0,1) with s = -1 gives
        /// diag(1,1,-1). With three different scales, the factor is picked by output axis, not
        /// along d.
        /// </summary>
        public static void CreateDirectionScaleMatrix(ref Vector3 direction, float scaleX, float scaleY, float scaleZ, out Matrix result)
        {
            float tmp0 = direction.X * direction.Y;
            float tmp1 = direction.X * direction.Z;
            float tmp2 = direction.Y * direction.Z;

            result = new Matrix(1 + (scaleX - 1) * direction.X * direction.X, (scaleY - 1) * tmp0, (scaleZ - 1) * tmp1, 0.0f,
                                (scaleX - 1) * tmp0, 1 + (scaleY - 1) * direction.Y * direction.Y, (scaleZ - 1) * tmp2, 0.0f,
                                (scaleX - 1) * tmp1, (scaleY - 1) * tmp2, 1 + (scaleZ - 1) * direction.Z * direction.Z, 0.0f,
                                0.0f, 0.0f, 0.0f, 1.0f);
        }
        #endregion

        #region CreateReflectionMatrix

        public static Matrix CreateReflectionMatrix(Plane plane)
        {
            Matrix result;
            CreateReflectionMatrix(ref plane, out result);
            return result;
        }

        /// <summary>
        /// Scaling by -1 along a unit normal n turns v into v - 2(v·n)n, and the translation -2D·n
        /// completes the reflection of a point p to p - 2(n·p + D)n. For the plane z = 5, written
        /// (0,0,1,-5), the point (0,0,7) maps to (0,0,-7) + (0,0,10) = (0,0,3). The normal must be
        /// unit length, which Normalize(ref Plane) provides.
        /// </summary>
        public static void CreateReflectionMatrix(ref Plane plane, out Matrix result)
        {
            CreateDirectionScaleMatrix(ref plane.Normal, -1, out result);
            result.Translation = plane.Normal * (-2 * plane.D);
        }
        #endregion

        #region Sum
        public static float Sum(ref Matrix m)
        {
            return m.M11 + m.M12 + m.M13 + m.M14 +
                m.M21 + m.M22 + m.M23 + m.M24 +
                m.M31 + m.M32 + m.M33 + m.M34 +
                m.M41 + m.M42 + m.M43 + m.M44;
        }
        #endregion

        #region ToAxisAngle

        /// <summary>
        /// Converts a Quaternion into an axis and an angle
        /// </summary>
        /// <param name="q">Input Quaternion</param>
        /// <param name="axis">Axis of rotation</param>
        /// <param name="angle">Rotation Angle</param>
        public static void ToAxisAngle(ref Quaternion q, out Vector3 axis, out float angle)
        {
            // Expects a unit quaternion, whose W is the cosine of half the rotation angle, so Acos
            // returns that half angle. For a 90° turn about Z, q = (0, 0, 0.7071, 0.7071): the
            // half angle is π/4, and its sine 0.7071 divides the vector part to give (0,0,1).
            angle = (float)Math.Acos(q.W);

            float oneOverSin = 1.0f / Sin(angle);

            // The doubling comes after the sine is taken, because the vector part is scaled by the
            // sine of the half angle; the example above ends at π/2.
            angle = angle * 2.0f;
            // The axis is the quaternion's vector part scaled to unit length.
            axis = new Vector3(q.X * oneOverSin, q.Y * oneOverSin, q.Z * oneOverSin);
        }
        #endregion

        #region DistanceToPoint

        /// <summary>
        /// Calculated the distance from the plane to a point
        /// </summary>
        /// <param name="plane">plane to measure from </param>
        /// <param name="point">point to measure to</param>
        public static float DistanceToPoint(ref Plane plane, ref Vector3 point)
        {
            // Signed result: positive on the side the normal points to, negative behind, zero on
            // the plane. For (0,0,1,-5), the plane z = 5, the point (0,0,7) gives 2.
            return (plane.Normal.X * point.X) + (plane.Normal.Y * point.Y) + (plane.Normal.Z * point.Z) + plane.D;
        }
        #endregion

        #region Normalize

        /// <summary>
        /// Divides all four components by the normal's length, so the result is a unit-normal
        /// plane and DistanceToPoint gives true distances.
        /// </summary>
        public static void Normalize(ref Plane plane)
        {
            // magnitude holds the reciprocal of the normal's length, so each component needs one
            // multiply. For example, (0,0,2,-10) becomes (0,0,1,-5), the same plane.
            float magnitude = 1.0f / Sqrt((plane.Normal.X * plane.Normal.X)
                                                 + (plane.Normal.Y * plane.Normal.Y)
                                                 + (plane.Normal.Z * plane.Normal.Z));
            plane.Normal.X = plane.Normal.X * magnitude;
            plane.Normal.Y = plane.Normal.Y * magnitude;
            plane.Normal.Z = plane.Normal.Z * magnitude;
            plane.D = plane.D * magnitude;
        }

        #endregion

        #region Negate

        /// <summary>
        /// The set of points is unchanged, but the normal flips, so DistanceToPoint changes sign
        /// for every point.
        /// </summary>
        public static void Negate(ref Plane plane)
        {
            plane.Normal.X = -plane.Normal.X;
            plane.Normal.Y = -plane.Normal.Y;
            plane.Normal.Z = -plane.Normal.Z;
            plane.D = -plane.D;
        }

        #endregion

        #region TransformPlaneAsVector4

        /// <summary>
        /// Transform a vector so that it can be thought of a plane.
        /// </summary>
        /// <param name="plane">Plane</param>
        /// <param name="m">Matrix</param>
        public static void TransformPlaneAsVector4(ref Plane plane, ref Matrix m, out Plane result)
        {
            // Multiplies the row vector (n, D) by m. Planes move differently from points: to carry
            // a plane along with a transform M applied to points, pass the inverse transpose of M
            // (see InverseTranspose). The result's normal is not rescaled to unit length.
            result = new Plane(plane.Normal.X * m.M11 + plane.Normal.Y * m.M21 + plane.Normal.Z * m.M31 + plane.D * m.M41,
                               plane.Normal.X * m.M12 + plane.Normal.Y * m.M22 + plane.Normal.Z * m.M32 + plane.D * m.M42,
                               plane.Normal.X * m.M13 + plane.Normal.Y * m.M23 + plane.Normal.Z * m.M33 + plane.D * m.M43,
                               plane.Normal.X * m.M14 + plane.Normal.Y * m.M24 + plane.Normal.Z * m.M34 + plane.D * m.M44);
        }
        #endregion

        #region Subtract

        public static void Subtract(ref Plane p0, ref Plane p1, out Plane result)
        {

            // Works component-wise over all four values; the resulting normal is generally not
            // unit length.
            result = new Plane(p0.Normal.X - p1.Normal.X,
                               p0.Normal.Y - p1.Normal.Y,
                               p0.Normal.Z - p1.Normal.Z,
                               p0.D - p1.D);
        }

        #endregion

        #region Add

        /// <summary>
        /// Component-wise sum of all four values, with no renormalizing.
        /// </summary>
        public static void Add(ref Plane p0, ref Plane p1, out Plane result)
        {
            result = new Plane(p0.Normal.X + p1.Normal.X,
                               p0.Normal.Y + p1.Normal.Y,
                               p0.Normal.Z + p1.Normal.Z,
                               p0.D + p1.D);
        }

        #endregion

        #region CreatePlane

        /// <summary>
        /// D is set to -n·p0 so that p0 satisfies n·p + D = 0, and p1 and p2 lie on the plane as
        /// well. The points (0,0,5), (1,0,5), (1,1,5) give normal (0,0,1) and D = -5.
        /// </summary>
        public static void CreatePlane(ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, out Plane result)
        {
            Vector3 normal;
            CreateNormal(ref p0, ref p1, ref p2, out normal);
            result = new Plane(normal, -Dot(ref normal, ref p0));
        }
        #endregion

        #region IntersectThreePlanes

        /// <summary>
        /// Solves n_i·p + D_i = 0 for all three planes as point = -(D0(n1×n2) + D1(n2×n0) +
        /// D2(n0×n1)) / (n0·(n1×n2)). For x = 1, y = 2, z = 3, written (1,0,0,-1), (0,1,0,-2),
        /// (0,0,1,-3), the cross products are the three unit axes, the divisor is 1 and the point
        /// is (1,2,3).
        /// </summary>
        public static bool IntersectThreePlanes(ref Plane p0, ref Plane p1, ref Plane p2, out Vector3 point)
        {
            Vector3 k0, k1, k2;
            Vector3.Cross(ref p1.Normal, ref p2.Normal, out k0);
            Vector3.Cross(ref p2.Normal, ref p0.Normal, out k1);
            Vector3.Cross(ref p0.Normal, ref p1.Normal, out k2);

            // divisor is the scalar triple product of the three normals. It is near zero when two
            // normals are parallel or all three lie in one plane, and then no single point exists.
            float divisor = Dot(ref p0.Normal, ref k0);

            if (AlmostZero(divisor) || float.IsInfinity(divisor))
            {
                // On false, point is set to zero only so the out parameter is assigned.
                point = Vector3.Zero;
                return false;
            }

            float invD = 1.0f / divisor;

            k0 *= p0.D;
            k1 *= p1.D;
            k2 *= p2.D;

            point = (k0 + k1 + k2) * -invD;

            return true;
        }

        #endregion

        #region GetBoundingBoxCenter

        /// <summary>
        /// Midpoint of Min and Max on each axis.
        /// </summary>
        public static void GetBoundingBoxCenter(ref BoundingBox box, out Vector3 center)
        {
            Vector3.Add(ref box.Min, ref box.Max, out center);
            center.X = center.X / 2;
            center.Y = center.Y / 2;
            center.Z = center.Z / 2;
        }

        #endregion

        #region GetBoundingBoxSize

        /// <summary>
        /// Full extent along each axis, Max - Min, not half of it.
        /// </summary>
        public static void GetBoundingBoxSize(ref BoundingBox box, out Vector3 size)
        {
            Vector3.Subtract(ref box.Max, ref box.Min, out size);
        }
        #endregion

        #region TransformedBoundingBox

        /// <summary>
        /// Transforms all eight corners as points and bounds them again. Under rotation, the new
        /// axis-aligned box encloses the rotated box and is generally larger than it.
        /// </summary>
        public static void TransformedBoundingBox(ref Matrix matrix, ref BoundingBox box, out BoundingBox result)
        {
            Vector3[] corners = box.GetCorners();

            TransformArray(corners, ref matrix);

            result = BoundingBox.CreateFromPoints(corners);
        }

        #endregion

        #region BoundingBoxFromPoints

        /// <summary>
        /// The emptiness test uses its own enumerator, so CreateFromPoints enumerates points a
        /// second time. An empty sequence gives a default box with Min and Max both at the origin.
        /// </summary>
        public static void BoundingBoxFromPoints(System.Collections.Generic.IEnumerable<Vector3> points, out BoundingBox result)
        {
            if (points.GetEnumerator().MoveNext())
            {
                result = BoundingBox.CreateFromPoints(points);
            }
            else
            {
                result = new BoundingBox();
            }
        }

        /// <summary>
        /// Uses the first length entries. points[0] is read whatever length is, so the array must
        /// not be empty, and with length 0 or 1 the result is the single point points[0].
        /// </summary>
        public static void BoundingBoxFromPoints(Vector3[] points, int length, out BoundingBox result)
        {
            result = new BoundingBox();
            result.Min = points[0];
            result.Max = points[0];

            for (int i = 1; i < length; i++)
            {
                result.Min.X = Math.Min(result.Min.X, points[i].X);
                result.Min.Y = Math.Min(result.Min.Y, points[i].Y);
                result.Min.Z = Math.Min(result.Min.Z, points[i].Z);
                result.Max.X = Math.Max(result.Max.X, points[i].X);
                result.Max.Y = Math.Max(result.Max.Y, points[i].Y);
                result.Max.Z = Math.Max(result.Max.Z, points[i].Z);
            }
        }
        #endregion

        #region MergedBoundingBoxes

        public static void MergedBoundingBoxes(System.Collections.Generic.IEnumerable<BoundingBox> boxes, out BoundingBox result)
        {
            System.Collections.Generic.IEnumerator<BoundingBox> enumerator = boxes.GetEnumerator();

            if (enumerator.MoveNext())
            {
                // Seeding with the first real box, not a default one, keeps the origin from being
                // forced inside the result.
                result = enumerator.Current;

                while (enumerator.MoveNext())
                {
                    result = BoundingBox.CreateMerged(result, enumerator.Current);
                }
            }
            else
            {
                result = new BoundingBox();
            }
        }

        /// <summary>
        /// Uses only the first length boxes; a length of 0 or less gives a default box at the
        /// origin.
        /// </summary>
        public static void MergedBoundingBoxes(BoundingBox[] boxes, int length, out BoundingBox result)
        {
            if (length > 0)
            {
                result = boxes[0];

                for (int i = 1; i < length; i++)
                {
                    result = BoundingBox.CreateMerged(result, boxes[i]);
                }
            }
            else
            {
                result = new BoundingBox();
            }
        }
        #endregion

        #region MergeBoundingBoxPoint

        /// <summary>
        /// Grows box in place so that it contains point. A default box already spans the origin, so
        /// growing one from new BoundingBox() always keeps (0,0,0) inside; seed it from a real
        /// point instead, as the array overload of BoundingBoxFromPoints does.
        /// </summary>
        public static void MergeBoundingBoxPoint(ref BoundingBox box, ref Vector3 point)
        {
            box.Min.X = Math.Min(box.Min.X, point.X);
            box.Min.Y = Math.Min(box.Min.Y, point.Y);
            box.Min.Z = Math.Min(box.Min.Z, point.Z);
            box.Max.X = Math.Max(box.Max.X, point.X);
            box.Max.Y = Math.Max(box.Max.Y, point.Y);
            box.Max.Z = Math.Max(box.Max.Z, point.Z);
        }

        #endregion

        #region IntersectRayWithBoundingBox

        /// <summary>
        /// The six planes face inward, so DistanceToPoint is positive inside the box. Each face is
        /// tried in array order. The ray's crossing with that face's plane counts when it lies at
        /// or ahead of origin and inside the other five planes, within 0.00015. The loop ends at
        /// the first such face. hitDistance is in multiples of direction's length, so it is a true
        /// distance only for a unit direction.
        /// </summary>
        public static bool IntersectRayWithBoundingBox(BoundingBox box, out float hitDistance,
                                                       Vector3 origin, Vector3 direction)
        {
            Plane[] planes = new Plane[]{
                new Plane(1, 0, 0, -box.Min.X),
                new Plane(-1, 0, 0, box.Max.X),
                new Plane(0, 1, 0, -box.Min.Y),
                new Plane(0, -1, 0, box.Max.Y),
                new Plane(0, 0, 1, -box.Min.Z),
                new Plane(0, 0, -1, box.Max.Z),
            };

            hitDistance = 0;
            Vector3 hitPosition = origin;
            bool hit = false;
            for (int i = 0; i < 6 && !hit; i++)
            {
                float dot = Dot(ref planes[i].Normal, ref direction);
                float distOrigin = DistanceToPoint(ref planes[i], ref origin);
                // An origin lying on any face plane within the box returns true at once with
                // hitDistance left at 0.
                if (AlmostZero(distOrigin) && box.Contains(origin) != ContainmentType.Disjoint)
                {
                    return true;
                }
                // A ray parallel to this face never crosses its plane.
                if (!AlmostZero(dot))
                {
                    // Box (0,0,0)..(10,10,10), origin (-5,5,5), direction (1,0,0): for the x-min
                    // plane, distOrigin = -5 and dot = 1, so hitDistance = 5 and the crossing
                    // (0,5,5) passes the other five planes.
                    hitDistance = -distOrigin / dot;
                    if (hitDistance >= 0)
                    {
                        hitPosition = hitDistance * direction + origin;
                        hit = true;
                        for (int j = 0; j < 6 && hit != false; j++)
                        {
                            if (j != i)
                            {
                                float d = DistanceToPoint(ref planes[j], ref hitPosition);
                                // The tolerance lets crossings on an edge or corner count even
                                // when rounding leaves d slightly negative.
                                hit = (d + 0.00015f >= 0);
                            }
                        }
                    }
                }
            }
            return hit;
        }

        #endregion

        #region SweptSpherePlaneIntersect

        /// <summary>
        /// Finds the sweep parameters t, in multiples of sweepDirection, where the sphere's signed
        /// distance to the plane equals +radius (t_0) and -radius (t_1), returned in increasing
        /// order. With the plane z = 0, centre at z = 5, radius 1 and direction (0,0,-1): dist = 5
        /// and denominator = -1, so t_0 = 4 and t_1 = 6.
        /// </summary>
        public static bool SweptSpherePlaneIntersect(ref Plane plane, ref Vector3 sphereCenter,
                                                     float sphereRadius, ref Vector3 sweepDirection,
                                                     out float t0, out float t1)
        {
            float dist = DistanceToPoint(ref plane, ref sphereCenter);
            float denominator = Dot(ref plane.Normal, ref sweepDirection);
            // A sweep nearly parallel to the plane keeps dist constant. If dist ≤ radius, contact
            // holds for the whole sweep, reported as t0 = 0 and t1 = 1e32; otherwise there is no
            // contact.
            if (Math.Abs(denominator) < 0.0001f)
            {
                if (dist <= sphereRadius)
                {
                    t0 = 0;
                    t1 = 1e+32f;
                    return true;
                }
                else
                {
                    t0 = 0;
                    t1 = 0;
                    return false;
                }
            }
            float numerator = sphereRadius - dist;
            float t_0 = numerator / denominator;
            float t_1 = (-sphereRadius - dist) / denominator;

            t0 = Math.Min(t_0, t_1);
            t1 = Math.Max(t_0, t_1);
            // Returns true whenever the sweep is not parallel, even when both times are negative
            // or large. Whether contact happens within a given stretch of the sweep rests on the t
            // values alone.
            return true;
        }

        #endregion
    }
}
