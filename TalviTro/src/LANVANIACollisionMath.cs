/*
 * Static collision helpers: component access to Vector3 and Matrix by index, affine and
 * rotation-only transforms, dot products, and a triangle-triangle intersection test.
 * tri_tri_intersect copies both triangles into scratch arrays and computes each triangle's plane.
 * It returns 0 when one triangle lies entirely on one side of the other's plane. Otherwise it
 * projects both triangles onto the dominant axis of the planes' intersection line, computes an
 * interval for each with TriCOMPUTE_INTERVALS and reports overlap of the two intervals. Coplanar
 * triangles instead go to a 2D edge-crossing and containment test. All working values live in
 * private static fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace TalviTro
{
	public static class LANVANIACollisionMath
	{
		#region Variables
		/// <summary>
		/// Scratch storage shared by every call; each call overwrites it, so calls must not
		/// overlap, for example from two threads.
		/// </summary>
		private static float[] A = new float[3];
		private static float[] V0 = new float[3];
        private static float[] V1 = new float[3];
        private static float[] V2 = new float[3];
        private static float[] U0 = new float[3];
        private static float[] U1 = new float[3];
        private static float[] U2 = new float[3];
        private static float[] E1 = new float[3];
        private static float[] E2 = new float[3];
        private static float[] N1 = new float[3];
        private static float[] N2 = new float[3];
        private static float[] D = new float[3];
        private static float[] isect1 = new float[2];
        private static float[] isect2 = new float[2];
        private static float   Ax;
        private static float    Ay;
        private static float    Bx;
        private static float   By;
        private static float    Cx;
        private static float    Cy;
        private static float    e;
        private static float    d;
        private static float    f;
        private static short i0;
        private static short i1;
        private static float    a;
        private static float d0;
        private static float d1;
        private static float d2;
        private static float  du0;
        private static float du1;
        private static float    du2;
        private static float    dv0;
        private static float    dv1;
        private static float    dv2;
        private static float    du0du1;
        private static float    du0du2;
        private static float    dv0dv1;
        private static float    dv0dv2;
        private static short    index;
        private static float    vp0;
        private static float    vp1;
        private static float    vp2;
        private static float    up0;
        private static float    up1;
        private static float    up2;
        private static float    b;
        private static float    c;
        private static float    max;
        private static float    ccc;
        /// <summary>
        /// Absolute tolerance used only by IsZero.
        /// </summary>
        private const    float epsilon=0.00000001f;


        #endregion
		#region Vector Indexing 

		/// <summary>
		/// Index 0, 1 and 2 select X, Y and Z; any other index leaves v unchanged.
		/// </summary>
		public static void SetVectorIndex(int index, ref Vector3 v, float Value)
		{
			if (index == 0)
				v.X = Value;
			if (index == 1)
				v.Y = Value;
			if (index == 2)
				v.Z = Value;
		}


		/// <summary>
		/// Covers only the upper-left 3x3 block; any other row or column, including the translation
		/// row, returns 0.
		/// </summary>
		public static float GetMatrixRowColumn(int Row, int Column, ref Matrix m)
		{
			if (Row == 0)
			{
				if (Column == 0)
					return m.M11;
				if (Column == 1)
					return m.M12;
				if (Column == 2)
					return m.M13;
			}

			if (Row == 1)
			{
				if (Column == 0)
					return m.M21;
				if (Column == 1)
					return m.M22;
				if (Column == 2)
					return m.M23;
			}

			if (Row == 2)
			{
				if (Column == 0)
					return m.M31;
				if (Column == 1)
					return m.M32;
				if (Column == 2)
					return m.M33;
			}

			return 0.0f;
		}


        /// <summary>
        /// Writes only within the upper-left 3x3 block; out-of-range row or column values are
        /// ignored.
        /// </summary>
        public static void SetMatrixRowColumn(int Row, int Column, ref Matrix m, float Value)
		{
			if (Row == 0)
			{
				if (Column == 0)
					m.M11 = Value;
				if (Column == 1)
					m.M12 = Value;
				if (Column == 2)
					m.M13 = Value;
			}

			if (Row == 1)
			{
				if (Column == 0)
					m.M21 = Value;
				if (Column == 1)
					m.M22 = Value;
				if (Column == 2)
					m.M23 = Value;
			}

			if (Row == 2)
			{
				if (Column == 0)
					m.M31 = Value;
				if (Column == 1)
					m.M32 = Value;
				if (Column == 2)
					m.M33 = Value;
			}
		}


		/// <summary>
		/// Any index other than 0 or 1 yields Z, so for example index 5 returns v.Z.
		/// </summary>
		public static float GetVectorIndex(ref Vector3 v, int index)
		{
			if (index == 0)
				return v.X;
			if (index == 1)
				return v.Y;
			return v.Z;
		}


        public static float GetVectorIndex(Vector3 v, int index)
        {
            if (index == 0)
                return v.X;
            if (index == 1)
                return v.Y;
            return v.Z;
        }


        /// <summary>
        /// Treats v as the row vector (x, y, z, 1), so row 4 adds the translation, matching
        /// Vector3.Transform in the other overload; for example, identity with M41 = 2 maps (1,0,0)
        /// to (3,0,0).
        /// </summary>
        public static Vector3 Transform(ref Vector3 v, ref LANVANIACollisionMatrix3D m)
        {
		    return new Vector3(
			  v.X * m.m.M11 + v.Y*m.m.M21 + v.Z*m.m.M31 + m.m.M41,
              v.X * m.m.M12 + v.Y*m.m.M22 + v.Z*m.m.M32 + m.m.M42,
              v.X * m.m.M13 + v.Y*m.m.M23 + v.Z*m.m.M33 + m.m.M43);
        }

        public static Vector3 Transform(Vector3 v, LANVANIACollisionMatrix3D m)
        {
            return Vector3.Transform(v, m.m);
        }


		public static float MultiplyVectorsToFloat(ref Vector3 v1, ref Vector3 v2)
		{
			return (v1.X * v2.X) + (v1.Y * v2.Y) + (v1.Z*v2.Z);
		}

        public static float MultiplyVectorsToFloat(Vector3 v1, Vector3 v2)
        {
            return (v1.X * v2.X) + (v1.Y * v2.Y) + (v1.Z * v2.Z);
        }

        /// <summary>
        /// Dot product of v with column col of the first three rows of m.m; the fourth row is not
        /// used.
        /// </summary>
        public static float DotWithCol(ref Vector3 v, ref LANVANIACollisionMatrix m, int col)
        {
		    return v.X * m.m[0, col] + v.Y * m.m[1, col] + v.Z*m.m[2, col];
        }



		#endregion




        #region Tritritest (point in tri)

private static void TriSUB(ref float[] dest, ref float[] v1, ref float[] v2)
{
	dest[0]=v1[0]-v2[0];
	dest[1]=v1[1]-v2[1];
	dest[2]=v1[2]-v2[2];
}

private static void TriCROSS(ref float[] dest, ref float[] v1, ref float[] v2)
{
dest[0]=v1[1]*v2[2]-v1[2]*v2[1];
dest[1]=v1[2]*v2[0]-v1[0]*v2[2];
dest[2]=v1[0]*v2[1]-v1[1]*v2[0];
}
private static float TriDOT(ref float[] v1, ref float[] v2)
{
return (v1[0]*v2[0]+v1[1]*v2[1]+v1[2]*v2[2]);
}

/// <summary>
/// VV0 is the projection of the vertex lying alone on its side of the other plane, and D0..D2 are
/// signed distances; each result interpolates along an edge from that vertex to where the distance
/// reaches zero; for example VV0=0, VV1=4, D0=1, D1=-1 gives isect0 = 0+4*1/2 = 2.
/// </summary>
private static void TriISECT(float VV0,float VV1,float VV2,float D0,float D1,float D2,out float isect0,out float isect1)
{

isect0=VV0+(VV1-VV0)*D0/(D0-D1);
isect1=VV0+(VV2-VV0)*D0/(D0-D2);
}

private static int TriCOMPUTE_INTERVALS(float VV0, float VV1, float VV2, float D0, float D1, float D2,
								float D0D1, float D0D2, out float isect0, out float isect1,
								ref float[] N1, ref float[] V0, ref float[] V1, ref float[] V2, ref float[] U0, ref float[] U1, ref float[] U2)
{
  isect0 = 0;
  isect1 = 0;

// Picks the vertex alone on its side: D0D1>0 means V0 and V1 share a side, so V2 is alone; D0D2>0
// leaves V1 alone; otherwise V0 is alone or on the plane; when all distances are zero the
// triangles are coplanar.
if(D0D1>0.0f){ TriISECT(VV2,VV0,VV1,D2,D0,D1,out isect0,out isect1);}
else if(D0D2>0.0f){ TriISECT(VV1,VV0,VV2,D1,D0,D2,out isect0,out isect1);}
else if( D1*D2>0.0f || D0 != 0.0f) {TriISECT(VV0,VV1,VV2,D0,D1,D2,out isect0,out isect1);}
else if(D1!=0.0f) TriISECT(VV1,VV0,VV2,D1,D0,D2,out isect0,out isect1);
else if(D2!=0.0f) TriISECT(VV2,VV0,VV1,D2,D0,D1,out isect0,out isect1);
else return coplanar_tri_tri(ref N1,ref V0,ref V1,ref V2,ref U0,ref U1,ref U2);

// -1 means an interval was computed. Otherwise the triangles are coplanar and the result is the
// coplanar test's: 1 on overlap, 0 apart.
return -1;
}



/// <summary>
/// Drops the axis where the normal is largest, keeping axes i0 and i1, tests every edge of V
/// against every edge of U for a 2D crossing and then tests containment.
/// </summary>
private static int coplanar_tri_tri(ref float[] N, ref float[] V0, ref float[] V1, ref float[] V2, ref float[] U0, ref float[] U1, ref float[] U2)
{

   /* first project onto an axis-aligned plane, that maximizes the area */
   /* of the triangles, compute indices: i0,i1. */
    A[0]=System.Math.Abs(N[0]);
    A[1]=System.Math.Abs(N[1]);
    A[2]=System.Math.Abs(N[2]);
    // Ties go to the else branch; for example N=(0,0,5) gives A[0]>A[1] false and A[2]>A[1] true,
    // so i0=0 and i1=1 and z is dropped.
    if(A[0]>A[1])
    {
	  if(A[0]>A[2])
	  {
	      i0=1;      /* A[0] is greatest */
	      i1=2;
	  }
	  else
	  {
	      i0=0;      /* A[2] is greatest */
	      i1=1;
	  }
    }
    else   /* A[0]<=A[1] */
    {
	   if(A[2]>A[1])
	   {
	       i0=0;      /* A[2] is greatest */
	       i1=1;
	   }
	   else
	   {
	       i0=0;      /* A[1] is greatest */
	       i1=2;
	   }
    }
   
/* test all edges of triangle 1 against the edges of triangle 2 */
   
    Ax=V1[(int)i0]-V0[(int)i0];
    Ay=V1[(int)i1]-V0[(int)i1];
    Bx=U0[(int)i0]-U1[(int)i0];
    By=U0[(int)i1]-U1[(int)i1];
    Cx=V0[(int)i0]-U0[(int)i0];
    Cy=V0[(int)i1]-U0[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
	    e=Ax*Cy-Ay*Cx;
	    if(f>0)
	    {
	       if(e>=0.0f && e<=f) return 1;
	    }
	    else
	    {
	       if(e<=0.0f && e>=f) return 1;
	    }
    }
    

    // Same edge V0V1 tested against edge U1U2.
    Bx=U1[(int)i0]-U2[(int)i0];
    By=U1[(int)i1]-U2[(int)i1];
    Cx=V0[(int)i0]-U1[(int)i0];
    Cy=V0[(int)i1]-U1[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
	    e=Ax*Cy-Ay*Cx;
 	    if(f>0)
	    {
	       if(e>=0.0f && e<=f) return 1;
	    }
	    else
	    {
	       if(e<=0.0f && e>=f) return 1;
	    }
    }


    // Same edge V0V1 tested against edge U2U0.
    Bx=U2[(int)i0]-U0[(int)i0];
    By=U2[(int)i1]-U0[(int)i1];
    Cx=V0[(int)i0]-U2[(int)i0];
    Cy=V0[(int)i1]-U2[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
	    e=Ax*Cy-Ay*Cx;
	    if(f>0)
	    {
	       if(e>=0.0f && e<=f) return 1;
	    }
	    else
	    {
	       if(e<=0.0f && e>=f) return 1;
	    }
    }

    // Edge V1V2 tested against the three U edges in the same order.
    Ax=V2[(int)i0]-V1[(int)i0];
    Ay=V2[(int)i1]-V1[(int)i1];
    Bx=U0[(int)i0]-U1[(int)i0];
    By=U0[(int)i1]-U1[(int)i1];
    Cx=V1[(int)i0]-U0[(int)i0];
    Cy=V1[(int)i1]-U0[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
      e=Ax*Cy-Ay*Cx;
      if(f>0)
      {
	    if(e>=0.0f && e<=f) return 1;
      }
      else
      {
	    if(e<=0.0f && e>=f) return 1;
      }
    }

    Bx=U1[(int)i0]-U2[(int)i0];
    By=U1[(int)i1]-U2[(int)i1];
    Cx=V1[(int)i0]-U1[(int)i0];
    Cy=V1[(int)i1]-U1[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
      e=Ax*Cy-Ay*Cx;
      if(f>0)
      {
	    if(e>=0.0f && e<=f) return 1;
      }
      else
      {
	    if(e<=0.0f && e>=f) return 1;
      }
    }

    Bx=U2[(int)i0]-U0[(int)i0];
    By=U2[(int)i1]-U0[(int)i1];
    Cx=V1[(int)i0]-U2[(int)i0];
    Cy=V1[(int)i1]-U2[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
      e=Ax*Cy-Ay*Cx;
      if(f>0)
      {
	    if(e>=0.0f && e<=f) return 1;
      }
      else
      {
            if(e<=0.0f && e>=f) return 1;
      }
    }

    // Edge V0V2 tested against the three U edges, which completes all nine edge pairs.
    Ax=V2[(int)i0]-V0[(int)i0];
    Ay=V2[(int)i1]-V0[(int)i1];
    Bx=U0[(int)i0]-U1[(int)i0];
    By=U0[(int)i1]-U1[(int)i1];
    Cx=V0[(int)i0]-U0[(int)i0];
    Cy=V0[(int)i1]-U0[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
      e=Ax*Cy-Ay*Cx;
      if(f>0)
      {
	    if(e>=0.0f && e<=f) return 1;
      }
      else
      {
	    if(e<=0.0f && e>=f) return 1;
      }
    }


    Bx=U1[(int)i0]-U2[(int)i0];
    By=U1[(int)i1]-U2[(int)i1];
    Cx=V0[(int)i0]-U1[(int)i0];
    Cy=V0[(int)i1]-U1[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
      e=Ax*Cy-Ay*Cx;
      if(f>0)
      {
	    if(e>=0.0f && e<=f) return 1;
      }
      else
      {
	    if(e<=0.0f && e>=f) return 1;
      }
    }

    Bx=U2[(int)i0]-U0[(int)i0];
    By=U2[(int)i1]-U0[(int)i1];
    Cx=V0[(int)i0]-U2[(int)i0];
    Cy=V0[(int)i1]-U2[(int)i1];
    f=Ay*Bx-Ax*By;
    d=By*Cx-Bx*Cy;       
    if((f>0.0f && d>=0.0f && d<=f) || (f<0.0f && d<=0.0f && d>=f))
    {
      e=Ax*Cy-Ay*Cx;
      if(f>0)
      {
	    if(e>=0.0f && e<=f) return 1;
      }
      else
      {
	    if(e<=0.0f && e>=f) return 1;
      }
    }


/* finally, test if tri1 is totally contained in tri2 or vice versa */
    if(POINT_IN_TRI(ref V2,ref U0,ref U1,ref U2,i0,i1)==1) return 1;
    // With no edge crossings the triangles are either nested or apart, so one vertex of each
    // triangle decides the result.
    if(POINT_IN_TRI(ref U0,ref V0,ref V1,ref V2,i0,i1)==1) return 1;
return 0;
}


/// <summary>
/// For each edge of U, builds the 2D line a*x+b*y+c=0 through its endpoints and evaluates it at V0;
/// the point is inside only when all three values share a strict sign, so either winding works but
/// a point on an edge counts as outside; for U=(0,0),(1,0),(0,1) and V0=(0.25,0.25) the values are
/// -0.25, -0.5 and -0.25, so the result is 1. It also overwrites the shared statics a, b, c and
/// d0..d2.
/// </summary>
public static int POINT_IN_TRI(ref float[] V0, ref float[] U0, ref float[] U1, ref float[] U2,short i0, short i1)
{
    /* is t1 completely inside t2? */
    /* check if V0 is inside tri(U0,U1,U2) */
    a=U1[(int)i1]-U0[(int)i1];
    b=-(U1[(int)i0]-U0[(int)i0]);
    c=-a*U0[(int)i0]-b*U0[(int)i1];
    d0=a*V0[(int)i0]+b*V0[(int)i1]+c;

    a=U2[(int)i1]-U1[(int)i1];
    b=-(U2[(int)i0]-U1[(int)i0]);
    c=-a*U1[(int)i0]-b*U1[(int)i1];
    d1=a*V0[(int)i0]+b*V0[(int)i1]+c;

    a=U0[(int)i1]-U2[(int)i1];
    b=-(U0[(int)i0]-U2[(int)i0]);
    c=-a*U2[(int)i0]-b*U2[(int)i1];
    d2=a*V0[(int)i0]+b*V0[(int)i1]+c;
    if(d0*d1>0.0 && d0*d2>0.0) return 1;
    return 0;
}


public static int tri_tri_intersect(LANVANIA3DTriangle Tri1, LANVANIA3DTriangle Tri2)
{
    return tri_tri_intersect(ref Tri1, ref Tri2);
}

/// <summary>
/// Returns 1 when the triangles (vertices v1, v2, v3) intersect or touch and 0 otherwise.
/// </summary>
public static int tri_tri_intersect( ref LANVANIA3DTriangle Tri1, ref LANVANIA3DTriangle Tri2)
{
// First assign all the vertices to their respective arrays

   V0[0]=Tri1.v1.X;
   V0[1]=Tri1.v1.Y;
   V0[2]=Tri1.v1.Z;

   V1[0]=Tri1.v2.X;
   V1[1]=Tri1.v2.Y;
   V1[2]=Tri1.v2.Z;

   V2[0]=Tri1.v3.X;
   V2[1]=Tri1.v3.Y;
   V2[2]=Tri1.v3.Z;

   U0[0]=Tri2.v1.X;
   U0[1]=Tri2.v1.Y;
   U0[2]=Tri2.v1.Z;

   U1[0]=Tri2.v2.X;
   U1[1]=Tri2.v2.Y;
   U1[2]=Tri2.v2.Z;

   U2[0]=Tri2.v3.X;
   U2[1]=Tri2.v3.Y;
   U2[2]=Tri2.v3.Z;



   /* compute plane equation of triangle(V0,V1,V2) */
   TriSUB(ref E1,ref V1,ref V0);
   TriSUB(ref E2,ref V2,ref V0);
   TriCROSS(ref N1,ref E1,ref E2);
   d1=-TriDOT(ref N1,ref V0);
   /* plane equation 1: N1.X+d1=0 */

   /* put U0,U1,U2 into plane equation 1 to compute signed distances to the plane*/
   du0=TriDOT(ref N1,ref U0)+d1;
   du1=TriDOT(ref N1,ref U1)+d1;
   du2=TriDOT(ref N1,ref U2)+d1;

   /* coplanarity robustness check */
   if(System.Math.Abs(du0)<0.000001f) du0=0.0f;
   if(System.Math.Abs(du1)<0.000001f) du1=0.0f;
   if(System.Math.Abs(du2)<0.000001f) du2=0.0f;
   du0du1=du0*du1;
   du0du2=du0*du2;

   if(du0du1>0.0f && du0du2>0.0f) /* same sign on all of them + not equal 0 ? */
    return 0;                    /* no intersection occurs */

   /* compute plane of triangle (U0,U1,U2) */
   TriSUB(ref E1,ref U1,ref U0);
   TriSUB(ref E2,ref U2,ref U0);
   TriCROSS(ref N2,ref E1,ref E2);
   d2=-TriDOT(ref N2,ref U0);
   /* plane equation 2: N2.X+d2=0 */

   /* put V0,V1,V2 into plane equation 2 */
   dv0=TriDOT(ref N2,ref V0)+d2;
   dv1=TriDOT(ref N2,ref V1)+d2;
   dv2=TriDOT(ref N2,ref V2)+d2;

   if(System.Math.Abs(dv0)<0.000001f) dv0=0.0f;
   if(System.Math.Abs(dv1)<0.000001f) dv1=0.0f;
   if(System.Math.Abs(dv2)<0.000001f) dv2=0.0f;

   dv0dv1=dv0*dv1;
   dv0dv2=dv0*dv2;

   if(dv0dv1>0.0f && dv0dv2>0.0f) /* same sign on all of them + not equal 0 ? */
    return 0;                    /* no intersection occurs */

   /* compute direction of intersection line */
   TriCROSS(ref D,ref N1,ref N2);

   /* compute and index to the largest component of D */
   max=System.Math.Abs(D[0]);
   index=0;
   b=System.Math.Abs(D[1]);
   c=System.Math.Abs(D[2]);
   if(b>max) { max=b; index=1; }
   if(c>max) { max=c; index=2; }


   /* this is the simplified projection onto L*/
   vp0=V0[(int)index];
   vp1=V1[(int)index];
   vp2=V2[(int)index];

   up0=U0[(int)index];
   up1=U1[(int)index];
   up2=U2[(int)index];


    /* compute interval for triangle 1 */
    int returnValue;
    // Uses V's distances to U's plane; when all of them are zero the coplanar result is returned
    // here.
    returnValue = TriCOMPUTE_INTERVALS(vp0, vp1, vp2, dv0, dv1, dv2, dv0dv1, dv0dv2, out isect1[0], out isect1[1], 
        ref N1, ref V0, ref V1, ref V2, ref U0, ref U1, ref U2);

    // Coplanar triangles are decided by the coplanar test alone.
    if(returnValue>=0) return returnValue;

   /* compute interval for triangle 2 */
    returnValue =TriCOMPUTE_INTERVALS(up0,up1,up2,du0,du1,du2,du0du1,du0du2,out isect2[0],out isect2[1],
        ref N1,ref V0,ref V1,ref V2,ref U0,ref U1,ref U2);

    if (returnValue >= 0) return returnValue;

    // Orders each interval so that [0] is no greater than [1] before the overlap check.
    TriSORT(ref isect1[0],ref isect1[1]);
    TriSORT(ref isect2[0],ref isect2[1]);

   // The strict comparisons let touching intervals count as an intersection; for example [0,2] and
   // [2,3] return 1.
   if(isect1[1]<isect2[0] || isect2[1]<isect1[0])
   {
        return 0;
   }
   return 1;
}

private static void TriSORT(ref float a, ref float b)
{       
    // Swaps through the shared static ccc.
    if(a>b)
    {
        ccc=a;
        a=b;
        b=ccc;
    }
}


#endregion Tritritest (point in tri)

#region Function for the Controlcolider

        public static bool IsZero(float f)
        {
            // Uses the absolute tolerance 1e-8, which is far below float precision for values near
            // 1.
            return System.Math.Abs(f) < LANVANIACollisionMath.epsilon;
        }

        //	Rotate a Vector with a given Matrix
        public static Vector3 rotateVector(ref Vector3 v, ref Matrix m)
        {
            // Uses only the upper 3x3 block and ignores the translation row, unlike Transform, so
            // directions are rotated and scaled but not moved.
            return new Vector3(
		        (v.X * m.M11 + v.Y*m.M21 + v.Z*m.M31),
                (v.X * m.M12 + v.Y*m.M22 + v.Z*m.M32),
                (v.X * m.M13 + v.Y*m.M23 + v.Z*m.M33));
        }


        #endregion Function for the Controlcolider
    }
}
