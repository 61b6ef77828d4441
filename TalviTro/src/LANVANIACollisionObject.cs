using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace TalviTro
{
    /// <summary>
    /// This class represents the collision between static and dynamic objects. It must initialize the
    /// collsion object structures before any collision test. The object is done as Moving
    /// if OneObjectOnly is false and no transform matrix is provided to the collision method.
    /// </summary>
    internal class LANVANIACollisionObject
    {
        public enum CollisionType : int { Models = 0, Ray = 1, Sphere = 2 }

        /// <summary>
        /// These scratch fields are shared by every collisionAllTris call on this object, so two
        /// calls on the same object must not overlap.
        /// </summary>
        Vector3 mn = Vector3.Zero;
        Vector3 mx = Vector3.Zero;
        BoundingBox BBox = new BoundingBox();
        BoundingBox BBox2 = new BoundingBox();
        BoundingBox BBox3 = new BoundingBox();
        int i;
        int j;
        ContainmentType ReturnedContainmentType;    // Faster than the one returned

        public List<BoxedTriangle> m_Triangles;
        public BoxTreeInnerNode m_Root;
        public LANVANIACollisionMatrix3D m_Transform;     // this is the model's transform for moving objects (it  is
                                                     // the same in the model class) or the colliding model one
                                                     // for static objects (and m_Transform is used for moving objects too).
        public LANVANIACollisionMatrix3D m_InvTransform;  // This is the model's inverte transform for moving objects
                                                     // or the colliding model for static objects (same as above).
                                                     // It starts up as an identity matrix and should be constructed from
                                                     // m_Transform.Inverted if OneObjectOnly is false and no transform matrix was provided;
                                                     // if provided, the end user is the one responsible for building it
                                                     // (for the static model in the case of OneObjectOnly false or for
                                                     // the moving model if OneObjectOnly is true).

        public LANVANIA3DTriangle m_ColTri1;     // triangles: first model space and second world space
        public LANVANIA3DTriangle m_ColTri2;     // 2nd triangle is where the ray hit
        public int m_iColTri1;
        public int m_iColTri2;              // Indexes in the triangles buffers, if any
        public Vector3 m_ColPoint;         // point (only for sphere and ray)
        CollisionType m_ColType;            // type of the collision the last one

        /// <summary>
        /// Only setTriangleNumber reads this flag; addTriangle does not.
        /// </summary>
        bool m_Final;              // Is this collision finalized? Don't add/change any triangle or transform.
        bool m_Static;             // Is the other object also static?

        LANVANIACollisionObject o;
        VertexBuffer vb;
        VertexDeclaration vd;
        
        // Constructor. This takes the user-marked object as static or only one object present (other is considered dynamic).
        // In that case the user must ensure the dynamic object is positioned in world space if the static object is in world,
        // and the other way around.
        public LANVANIACollisionObject(bool Static)
        {
            m_Root = new BoxTreeInnerNode(Vector3.Zero, Vector3.Zero, 0);
            m_Transform = new LANVANIACollisionMatrix3D();
            m_Transform.MakeIdentity();
            m_InvTransform = new LANVANIACollisionMatrix3D();
            m_InvTransform.MakeIdentity();
            m_ColTri1 = new LANVANIA3DTriangle(Vector3.Zero, Vector3.Zero, Vector3.Zero);
            m_ColTri2 = new LANVANIA3DTriangle(Vector3.Zero, Vector3.Zero, Vector3.Zero);
            m_iColTri1 = 0; m_iColTri2 = 0;
            m_Final = false;
            m_Static = Static;
            m_Triangles = new List<BoxedTriangle>();
        }

        /// <summary>
        /// Sets the number for reserved for triangles. This creates a pool for triangles. The object
        /// takes only how many triangles were set, it can't take more than that. This is called
        /// to build the collision boxes.
        /// </summary>
        /// <param name="num">The number of triangles required</param>
        public void setTriangleNumber(int num)
        {
            // Capacity only preallocates; Add still grows the list past it. A value below the
            // current Count throws ArgumentOutOfRangeException.
            if (!m_Final)
                m_Triangles.Capacity = num;
        }

        // Adds a triangle to the growing collision structure.
        public void addTriangle(float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3)
        {
            addTriangle(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3));
        }

        // Adds a triangle to the growing collision structure.
        public void addTriangle(Vector3 v1, Vector3 v2, Vector3 v3)
        {
            m_Triangles.Add(new BoxedTriangle(ref v1, ref v2, ref v3));
        }

        // Finalizes the builing process: builds the box tree over the triangles
        public void finalize()
        {
            m_Final = true; // Nothing will be added after this
            m_Root.m_Boxes.AddRange(m_Triangles);
            m_Root.divide();
        }

        /// <summary>
        /// Invert the collsion model transform are the (m_InvTransform) must only if the model is static
        /// this way when doing only one instance test only this object (moving probably) transform must
        /// be multiplied per the inverted one of the static. Two static object can be tested against or
        /// a moving object against a static object in any particular order.
        /// </summary>
        /// <param name="m">The matrix to use for transforming all collision entities</param>
        public void setTransform(LANVANIACollisionMatrix3D m)
        {
            m_Transform = m;
            // Only static objects cache the inverse here. Moving objects invert m_Transform at
            // each collision and ray call.
            if (m_Static)
            {
                m_InvTransform = new LANVANIACollisionMatrix3D();
                m_InvTransform.m = Matrix.Invert(m.m);
            }
        }

        public void setTransform(Matrix m)
        {
            // This is wrong when the model is a moving object and is not a part of the static class though.
            // Keep this only for static models (or assume dynamics are particular cases needing special processing)
            if (m_Transform == null)
                m_Transform = new LANVANIACollisionMatrix3D();
            m_Transform.m = m;
            if (m_Static)
            {
                if (m_InvTransform == null)
                    m_InvTransform = new LANVANIACollisionMatrix3D();
                m_InvTransform.m = Matrix.Invert(m);
            }
        }

        /// <summary>
        /// Edges that touch give a rectangle of zero width or height, not Rectangle.Empty.
        /// (0,0,10,10) and (10,0,5,5) give (10,0,0,5); (0,0,10,10) and (5,5,10,10) give (5,5,5,5).
        /// </summary>
        public static Rectangle Intersection(Rectangle rectangle1, Rectangle rectangle2)
        {
            Int32 x1 = Math.Max(rectangle1.Left, rectangle2.Left);
            Int32 y1 = Math.Max(rectangle1.Top, rectangle2.Top);
            Int32 x2 = Math.Min(rectangle1.Right, rectangle2.Right);
            Int32 y2 = Math.Min(rectangle1.Bottom, rectangle2.Bottom);
            if ((x2 >= x1) && (y2 >= y1))
            {
                return new Rectangle(x1, y1, x2 - x1, y2 - y1);
            }
            return Rectangle.Empty;
        } //End of the intersection function//

        public bool collisionAllTris(ref LANVANIACollisionObject other,
            ref Matrix Matrix1, ref Matrix Matrix2)
        {
            o = other;
            //////////////////////////////////
            // Actual test between 2 objects    
            //////////////////////////////////
            j = 0;
            while (j < m_Triangles.Count)
            {
                // Both meshes are rewritten in place. Everything below reads TriTranslated, so
                // Matrix1 and Matrix2 must bring the two meshes into one common space.
                m_Triangles[j].Transform(ref Matrix1);
                j++;
            }
            j = 0;
            while (j < o.m_Triangles.Count)
            {
                o.m_Triangles[j].Transform(ref Matrix2);
                j++;
            }

            // These sentinels make the first vertex replace them. They are not reset before the
            // else branch, which relies on these values.
            mn.X = Single.MaxValue;
            mn.Y = Single.MaxValue;
            mn.Z = Single.MaxValue;
            mx.X = Single.MinValue;
            mx.Y = Single.MinValue;
            mx.Z = Single.MinValue;
            // The outer loop always runs over the mesh with fewer triangles, or over the other
            // mesh when the counts are equal. The two branches mirror each other, so a change to
            // one must be repeated in the other.
            if (m_Triangles.Count < o.m_Triangles.Count)
            {
                j = 0;
                while (j < o.m_Triangles.Count)
                {
                    mn.X = Math.Min(Math.Min(Math.Min(o.m_Triangles[j].TriTranslated.v1.X,
                        o.m_Triangles[j].TriTranslated.v2.X), o.m_Triangles[j].TriTranslated.v3.X), mn.X);
                    mn.Y = Math.Min(Math.Min(Math.Min(o.m_Triangles[j].TriTranslated.v1.Y,
                        o.m_Triangles[j].TriTranslated.v2.Y), o.m_Triangles[j].TriTranslated.v3.Y), mn.Y);
                    mn.Z = Math.Min(Math.Min(Math.Min(o.m_Triangles[j].TriTranslated.v1.Z,
                        o.m_Triangles[j].TriTranslated.v2.Z), o.m_Triangles[j].TriTranslated.v3.Z), mn.Z);
                    mx.X = Math.Max(Math.Max(Math.Max(o.m_Triangles[j].TriTranslated.v1.X,
                        o.m_Triangles[j].TriTranslated.v2.X), o.m_Triangles[j].TriTranslated.v3.X), mx.X);
                    mx.Y = Math.Max(Math.Max(Math.Max(o.m_Triangles[j].TriTranslated.v1.Y,
                        o.m_Triangles[j].TriTranslated.v2.Y), o.m_Triangles[j].TriTranslated.v3.Y), mx.Y);
                    mx.Z = Math.Max(Math.Max(Math.Max(o.m_Triangles[j].TriTranslated.v1.Z,
                        o.m_Triangles[j].TriTranslated.v2.Z), o.m_Triangles[j].TriTranslated.v3.Z), mx.Z);
                    j++;
                }
                BBox.Min = mn;
                BBox.Max = mx;

                mn.X = Single.MaxValue;
                mn.Y = Single.MaxValue;
                mn.Z = Single.MaxValue;
                mx.X = Single.MinValue;
                mx.Y = Single.MinValue;
                mx.Z = Single.MinValue;
                j = 0;
                while (j < m_Triangles.Count)
                {
                    mn.X = Math.Min(Math.Min(Math.Min(m_Triangles[j].TriTranslated.v1.X,
                        m_Triangles[j].TriTranslated.v2.X), m_Triangles[j].TriTranslated.v3.X), mn.X);
                    mn.Y = Math.Min(Math.Min(Math.Min(m_Triangles[j].TriTranslated.v1.Y,
                        m_Triangles[j].TriTranslated.v2.Y), m_Triangles[j].TriTranslated.v3.Y), mn.Y);
                    mn.Z = Math.Min(Math.Min(Math.Min(m_Triangles[j].TriTranslated.v1.Z,
                        m_Triangles[j].TriTranslated.v2.Z), m_Triangles[j].TriTranslated.v3.Z), mn.Z);
                    mx.X = Math.Max(Math.Max(Math.Max(m_Triangles[j].TriTranslated.v1.X,
                        m_Triangles[j].TriTranslated.v2.X), m_Triangles[j].TriTranslated.v3.X), mx.X);
                    mx.Y = Math.Max(Math.Max(Math.Max(m_Triangles[j].TriTranslated.v1.Y,
                        m_Triangles[j].TriTranslated.v2.Y), m_Triangles[j].TriTranslated.v3.Y), mx.Y);
                    mx.Z = Math.Max(Math.Max(Math.Max(m_Triangles[j].TriTranslated.v1.Z,
                        m_Triangles[j].TriTranslated.v2.Z), m_Triangles[j].TriTranslated.v3.Z), mx.Z);
                    j++;
                }
                BBox2.Min = mn;
                BBox2.Max = mx;

                // The whole-mesh boxes are compared first, so meshes far apart return without any
                // per-triangle work.
                BBox.Contains(ref BBox2, out ReturnedContainmentType);
                if (ReturnedContainmentType == ContainmentType.Disjoint)
                    return false;

                // This overlap box uses the larger minimum and the smaller maximum on each axis. X
                // ranges [0,4] and [2,6] give [2,4]. It is never empty, because disjoint boxes
                // have already returned.
                mn.X = Math.Max(BBox.Min.X, BBox2.Min.X);
                mn.Y = Math.Max(BBox.Min.Y, BBox2.Min.Y);
                mn.Z = Math.Max(BBox.Min.Z, BBox2.Min.Z);
                mx.X = Math.Min(BBox.Max.X, BBox2.Max.X);
                mx.Y = Math.Min(BBox.Max.Y, BBox2.Max.Y);
                mx.Z = Math.Min(BBox.Max.Z, BBox2.Max.Z);
                BBox3.Min = mn;
                BBox3.Max = mx;
                i = 0;
                while (i < m_Triangles.Count)
                {
                    // Meshes becomes cheaper this way
                    BBox3.Contains(ref m_Triangles[i].BBox, out ReturnedContainmentType);
                    if (ReturnedContainmentType != ContainmentType.Disjoint)
                    {
                        BBox.Contains(ref m_Triangles[i].BBox, out ReturnedContainmentType);
                        if (ReturnedContainmentType != ContainmentType.Disjoint)
                        {
                            j = 0;
                            while (j < o.m_Triangles.Count)
                            {
                                // The triangle boxes are compared before the exact test. The first
                                // pair the exact test reports returns true, and m_ColTri1,
                                // m_ColTri2 and their indices are not set.
                                m_Triangles[i].BBox.Contains(ref o.m_Triangles[j].BBox, out ReturnedContainmentType);
                                if (ReturnedContainmentType != ContainmentType.Disjoint)
                                    if (LANVANIACollisionMath.tri_tri_intersect(ref m_Triangles[i].TriTranslated,
                                        ref o.m_Triangles[j].TriTranslated) != 0)
                                        return true;
                                j++;
                            }
                        }
                    }
                    i++;
                }
            }
            else
            {
                j = 0;
                while (j < m_Triangles.Count)
                {
                    mn.X = Math.Min(Math.Min(Math.Min(m_Triangles[j].TriTranslated.v1.X,
                        m_Triangles[j].TriTranslated.v2.X), m_Triangles[j].TriTranslated.v3.X), mn.X);
                    mn.Y = Math.Min(Math.Min(Math.Min(m_Triangles[j].TriTranslated.v1.Y,
                        m_Triangles[j].TriTranslated.v2.Y), m_Triangles[j].TriTranslated.v3.Y), mn.Y);
                    mn.Z = Math.Min(Math.Min(Math.Min(m_Triangles[j].TriTranslated.v1.Z,
                        m_Triangles[j].TriTranslated.v2.Z), m_Triangles[j].TriTranslated.v3.Z), mn.Z);
                    mx.X = Math.Max(Math.Max(Math.Max(m_Triangles[j].TriTranslated.v1.X,
                        m_Triangles[j].TriTranslated.v2.X), m_Triangles[j].TriTranslated.v3.X), mx.X);
                    mx.Y = Math.Max(Math.Max(Math.Max(m_Triangles[j].TriTranslated.v1.Y,
                        m_Triangles[j].TriTranslated.v2.Y), m_Triangles[j].TriTranslated.v3.Y), mx.Y);
                    mx.Z = Math.Max(Math.Max(Math.Max(m_Triangles[j].TriTranslated.v1.Z,
                        m_Triangles[j].TriTranslated.v2.Z), m_Triangles[j].TriTranslated.v3.Z), mx.Z);
                    j++;
                }
                BBox.Min = mn;
                BBox.Max = mx;

                mn.X = Single.MaxValue;
                mn.Y = Single.MaxValue;
                mn.Z = Single.MaxValue;
                mx.X = Single.MinValue;
                mx.Y = Single.MinValue;
                mx.Z = Single.MinValue;
                j = 0;
                while (j < o.m_Triangles.Count)
                {
                    mn.X = Math.Min(Math.Min(Math.Min(o.m_Triangles[j].TriTranslated.v1.X,
                        o.m_Triangles[j].TriTranslated.v2.X), o.m_Triangles[j].TriTranslated.v3.X), mn.X);
                    mn.Y = Math.Min(Math.Min(Math.Min(o.m_Triangles[j].TriTranslated.v1.Y,
                        o.m_Triangles[j].TriTranslated.v2.Y), o.m_Triangles[j].TriTranslated.v3.Y), mn.Y);
                    mn.Z = Math.Min(Math.Min(Math.Min(o.m_Triangles[j].TriTranslated.v1.Z,
                        o.m_Triangles[j].TriTranslated.v2.Z), o.m_Triangles[j].TriTranslated.v3.Z), mn.Z);
                    mx.X = Math.Max(Math.Max(Math.Max(o.m_Triangles[j].TriTranslated.v1.X,
                        o.m_Triangles[j].TriTranslated.v2.X), o.m_Triangles[j].TriTranslated.v3.X), mx.X);
                    mx.Y = Math.Max(Math.Max(Math.Max(o.m_Triangles[j].TriTranslated.v1.Y,
                        o.m_Triangles[j].TriTranslated.v2.Y), o.m_Triangles[j].TriTranslated.v3.Y), mx.Y);
                    mx.Z = Math.Max(Math.Max(Math.Max(o.m_Triangles[j].TriTranslated.v1.Z,
                        o.m_Triangles[j].TriTranslated.v2.Z), o.m_Triangles[j].TriTranslated.v3.Z), mx.Z);
                    j++;
                }
                BBox2.Min = mn;
                BBox2.Max = mx;

                BBox.Contains(ref BBox2, out ReturnedContainmentType);
                if (ReturnedContainmentType == ContainmentType.Disjoint)
                    return false;

                mn.X = Math.Max(BBox.Min.X, BBox2.Min.X);
                mn.Y = Math.Max(BBox.Min.Y, BBox2.Min.Y);
                mn.Z = Math.Max(BBox.Min.Z, BBox2.Min.Z);
                mx.X = Math.Min(BBox.Max.X, BBox2.Max.X);
                mx.Y = Math.Min(BBox.Max.Y, BBox2.Max.Y);
                mx.Z = Math.Min(BBox.Max.Z, BBox2.Max.Z);
                BBox3.Min = mn;
                BBox3.Max = mx;
                i = 0;
                while (i < o.m_Triangles.Count)
                {
                    // Meshes becomes cheaper this way
                    BBox3.Contains(ref o.m_Triangles[i].BBox, out ReturnedContainmentType);
                    if (ReturnedContainmentType != ContainmentType.Disjoint)
                    {
                        BBox.Contains(ref o.m_Triangles[i].BBox, out ReturnedContainmentType);
                        if (ReturnedContainmentType != ContainmentType.Disjoint)
                        {
                            j = 0;
                            while (j < m_Triangles.Count)
                            {
                                o.m_Triangles[i].BBox.Contains(ref m_Triangles[j].BBox, out ReturnedContainmentType);
                                if (ReturnedContainmentType != ContainmentType.Disjoint)
                                    if (LANVANIACollisionMath.tri_tri_intersect(ref o.m_Triangles[i].TriTranslated,
                                        ref m_Triangles[j].TriTranslated) != 0)
                                        return true;
                                j++;
                            }
                        }
                    }
                    i++;
                }
            }

            // This is also reached when the outer mesh has no triangles.
            return false;
        }

        /// <summary>
        /// Test for a dynamic-static or something collision
        /// </summary>
        /// <param name="other">the other model</param>
        /// <param name="AccuracyDepth">The depth for the search</param>
        /// <param name="MaxProcessingTime">max time to spend doing collision detections to avoid slowing the entire application</param>
        /// <param name="PassedTransform">flags whether a custom transform is passed that shouldn't be the model's own transform</param>
        /// <param name="other_transform">The provided transform if Passed transform is passed</param>
        /// <returns></returns>
        public bool collision(LANVANIACollisionObject other, int AccuracyDepth, int MaxProcessingTime,
            bool PassedTransform, Matrix other_transform)
        {
            // getCollisionPoint reads this type to decide which point to return.
            m_ColType = CollisionType.Models;
            // This local shadows the field o, so the field keeps whatever collisionAllTris last
            // stored.
            LANVANIACollisionObject o = other;

            LANVANIACollisionMatrix3D matb = new LANVANIACollisionMatrix3D();
            // This maps the other model's space into this model's space: its own transform first,
            // then this object's inverse. A static object reads the inverse cached by
            // setTransform; a moving one inverts m_Transform on every call.
            matb.m = o.m_Transform.m;       // Its own transform

            if (m_Static)
                matb.m = matb.m * this.m_InvTransform.m;
            else
                matb.m = matb.m * this.m_Transform.Inverse();

            // GlobalRot drives both the box-pair tests and the move of the second mesh's
            // triangles.
            RotationState GlobalRot = new RotationState(matb);

            if (AccuracyDepth < 0)
                AccuracyDepth = 0xffffff;
            if (MaxProcessingTime == 0)
                MaxProcessingTime = 0xffffff;

            // The pool of stack entries holds at least 64, or one sixteenth of the larger triangle
            // count. With 4000 triangles it starts at 250; with 500 it stays at 64.
            int nsize = Math.Max(m_Triangles.Count, o.m_Triangles.Count);
            int blocksize = Math.Max(64, (nsize >> 4));
            List<LANVANIACollisionObjectCheck> newstack = new List<LANVANIACollisionObjectCheck>(blocksize);
            for (int i = 0; i < blocksize; i++)
                newstack.Add(new LANVANIACollisionObjectCheck());

            int iterator_stack = 0;
            LANVANIACollisionObjectCheck temp2 = newstack[iterator_stack++];
            temp2.m_first = this.m_Root;
            temp2.depth = 0;
            temp2.m_second = o.m_Root;
            while (iterator_stack > 0)
            {
                // Growing algorithm: 
                if (iterator_stack > (blocksize / 2))
                {
                    for (int i = 0; i < blocksize; i++)
                        newstack.Add(new LANVANIACollisionObjectCheck());
                    blocksize *= 2;
                }
                // The first thing is to take the value off the top of the stack
                temp2 = newstack[--iterator_stack];
                BoxTreeNode firstbox = temp2.m_first;
                // Then check whether that really collides
                BoxTreeNode secondbox = temp2.m_second;
                if (firstbox.intersect(secondbox, GlobalRot))
                {
                    int n_tris1 = 0;
                    int n_tris2 = 0;
                    // A node counts as a leaf only when it is a BoxedTriangle holding triangles.
                    // The exact triangle test runs only when both nodes are leaves.
                    BoxedTriangle btfb = firstbox as BoxedTriangle;
                    BoxedTriangle btsb = secondbox as BoxedTriangle;
                    if (btfb != null)
                        n_tris1 = btfb.getTrianglesNumber();
                    if (btsb != null)
                        n_tris2 = btsb.getTrianglesNumber();
                    if (n_tris1 > 0 && n_tris2 > 0)
                    {
                        for (int i = 0; i < n_tris2; ++i)
                        {
                            BoxedTriangle temp1 = secondbox.getTriangle(i);
                            // Only the second mesh is moved, into this model's space, so the
                            // recorded m_ColTri2 is in this model's space. The transform runs once
                            // per second triangle, outside the inner loop.
                            LANVANIA3DTriangle SecondTriangle = new LANVANIA3DTriangle(Vector3.Transform(temp1.Tri.v1,GlobalRot.t.m),
                            Vector3.Transform(temp1.Tri.v2, GlobalRot.t.m),
                            Vector3.Transform(temp1.Tri.v3, GlobalRot.t.m));

                            for (int j = 0; j < n_tris1; ++j)
                            {
                                BoxedTriangle temp = firstbox.getTriangle(j);
                                // Only the first intersecting pair is kept. The indices come from
                                // a linear search of each object's triangle list.
                                if (SecondTriangle.intersect(ref temp.Tri))
                                {
                                    this.m_ColTri1 = temp.Tri;
                                    this.m_iColTri1 = this.getTriangleIndex(temp);
                                    this.m_ColTri2 = SecondTriangle;
                                    this.m_iColTri2 = o.getTriangleIndex(temp1);
                                    return true;
                                }
                            }
                        }
                    }
                    else if (firstbox.getSonsNumber() == 0)
                    {
                        BoxTreeNode secondbox2 = secondbox.getSon(0);
                        BoxTreeNode secondbox3 = secondbox.getSon(1);
                        LANVANIACollisionObjectCheck newbb1 = newstack[iterator_stack++];
                        newbb1.m_first = firstbox;
                        newbb1.m_second = secondbox2;
                        LANVANIACollisionObjectCheck newbb2 = newstack[iterator_stack++];
                        newbb2.m_first = firstbox;
                        newbb2.m_second = secondbox3;
                    }
                    else if (secondbox.getSonsNumber() == 0)
                    {
                        BoxTreeNode firstbox1 = firstbox.getSon(0);
                        BoxTreeNode firstbox2 = firstbox.getSon(1);
                        LANVANIACollisionObjectCheck newbb1 = newstack[iterator_stack++];
                        newbb1.m_first = firstbox1;
                        newbb1.m_second = secondbox;
                        LANVANIACollisionObjectCheck newbb2 = newstack[iterator_stack++];
                        newbb2.m_first = firstbox2;
                        newbb2.m_second = secondbox;
                    }
                    else
                    {
                        // The node with the larger box volume is split, so both sides shrink at a
                        // similar rate. On equal volumes the second node is split.
                        float t0 = firstbox.getVolume();
                        float t1 = secondbox.getVolume();
                        if (t0 > t1)
                        {
                            BoxTreeNode firsta = firstbox.getSon(0);
                            LANVANIACollisionObjectCheck newbb1 = newstack[iterator_stack++];
                            newbb1.m_first = firsta;
                            newbb1.m_second = secondbox;
                            BoxTreeNode firstb = firstbox.getSon(1);
                            LANVANIACollisionObjectCheck newbb2 = newstack[iterator_stack++];
                            newbb2.m_first = firstb;
                            newbb2.m_second = secondbox;
                        }
                        else
                        {
                            BoxTreeNode secondb = secondbox.getSon(0);
                            LANVANIACollisionObjectCheck newbb11 = newstack[iterator_stack++];
                            newbb11.m_first = firstbox;
                            newbb11.m_second = secondb;
                            BoxTreeNode secondb1 = secondbox.getSon(1);
                            LANVANIACollisionObjectCheck newbb21 = newstack[iterator_stack++];
                            newbb21.m_first = firstbox;
                            newbb21.m_second = secondb1;
                        }
                    }
                }
                // else nothing: it doesn't collides, check next collision template now
            }

            return false;
        }

        /// <summary>
        /// Tests a ray against the collision tree of this object.
        /// </summary>
        /// <param name="origin">The origin of the ray</param>
        /// <param name="direction">The direction of the ray</param>
        /// <param name="closest">Whether a closest point must be found or the first one regardless</param>
        /// <param name="segmin">Must the search be closed after segmin</param>
        /// <param name="segmax">Must the search me opened until segmax</param>
        /// <returns></returns>
        public bool rayCollision(Vector3 origin, Vector3 direction,
            bool closest, float segmin, float segmax)
        {
            // The sentinel 9e9 means no hit yet. A hit counts in closest mode only if its distance
            // is below it.
            float min_distance = (float)9e9;

            ////////////////////////////////////////////
            // Model space ray for the transform object     
            ////////////////////////////////////////////
            float dist;
            Vector3 p;
            m_ColType = CollisionType.Ray;

            Matrix inv_Matrix = new Matrix();

            Vector3 model_origin;
            Vector3 model_direction;
            // Only the direction is rotated, not translated. segmin, segmax, dist and m_ColPoint
            // are all in model space.
            if (m_Static)
            {
                model_origin = Vector3.Transform(origin, m_InvTransform.m);
                model_direction = LANVANIACollisionMath.rotateVector(ref direction, ref m_InvTransform.m);
            }
            else
            {
                inv_Matrix = m_Transform.Inverse();
                model_origin = Vector3.Transform(origin, inv_Matrix);
                model_direction = LANVANIACollisionMath.rotateVector(ref direction, ref inv_Matrix);
            }

            // For model world coordinates, in model space use 0 and length,
            // for computations in the transformed BSP in world coordinates, the minmax is still required
            if (segmin != 0)
            {
                model_origin = model_origin + segmin * model_direction;
                segmax = segmax - segmin;
                segmin = 0;
            }
            // Since segmin is now 0, this catches a negative segmax. The ray is reversed, so -5
            // becomes a search of length 5 the other way.
            if (segmax < segmin)
            {
                model_direction = -model_direction;
                segmax = -segmax;
            }

            var stack = new Stack<BoxTreeNode>();
            stack.Push(m_Root);
            while (stack.Count != 0)
            {
                var node = stack.Pop();

                if (node.intersect(ref model_origin, ref model_direction, segmax))
                {
                    int son = node.getSonsNumber();
                    if (son > 0)
                    {
                        // Sons are pushed in reverse so that son 0 is popped first.
                        while (son-- > 0)
                            stack.Push(node.getSon(son));
                    }
                    else
                    {
                        int triangles_count = node.getTrianglesNumber();
                        while (triangles_count-- > 0)
                        {
                            BoxedTriangle triangle = node.getTriangle(triangles_count);
                            LANVANIA3DTriangle tri = triangle.Tri;
                            if (tri.intersect(ref model_origin, ref model_direction,
                                out p, out dist, segmax))
                            {
                                // Closest mode scans every reachable triangle. Otherwise the first
                                // hit in traversal order is returned, which need not be the
                                // nearest.
                                if (closest)
                                {
                                    if (dist < min_distance)
                                    {
                                        min_distance = dist;
                                        m_ColTri1 = triangle.Tri;
                                        m_iColTri1 = getTriangleIndex(triangle);
                                        m_ColPoint = p;
                                    }
                                }
                                else
                                {
                                    m_ColTri1 = triangle.Tri;
                                    m_iColTri1 = getTriangleIndex(triangle);
                                    m_ColPoint = p;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // On a miss, m_ColTri1 and m_ColPoint keep their values from an earlier call.
            if (closest)
                if (min_distance < (float)9e9)
                    return true;

            return false;
        }

        // Obtain the collision details/ Against other triangle even in dynamic collision
        public bool getCollidingTriangles(ref LANVANIA3DTriangle t1, ref LANVANIA3DTriangle t2)
        {
            return true;
        }

        // Get the point where the ray was found to collide if the test returned true.
        // For the other types of objects/other algorithms, returns a vertex or edge
        // where the conlision was found to occur
        public bool getCollisionPoint(out Vector3 p, bool ModelSpace)
        {
            p = Vector3.Zero;
            // For Models the point is always zero, and the method always returns true.
            switch (m_ColType)
            {
                case CollisionType.Ray:
                case CollisionType.Sphere:
                    p = m_ColPoint;
                    break;
                case CollisionType.Models:
                    {
                        p = Vector3.Zero;
                        break;
                    }
                default:
                    p = Vector3.Zero;
                    break;
            }

            if (!ModelSpace)
                p = Vector3.Transform(p, m_Transform.m);
            return true;
        }

        /// <summary>
        /// Return the index for a BoxedTriangle passed in the total triangles array
        /// </summary>
        /// <param name="bt">The BoxedTriangle</param>
        /// <returns>The BoxedTriangle index in the collision object triangle array</returns>
        public int getTriangleIndex(BoxedTriangle bt)
        {
            // This is a linear search. A triangle not in the list also yields 0.
            for (int i = 0; i < m_Triangles.Count; ++i)
                if (m_Triangles[i] == bt)
                    return i;
            return 0;
        }

        /// <summary>
        /// Draw the collision triangles for debugging
        /// </summary>
        /// <param name="gd">Device to draw in</param>
        /// <param name="Pos">World position</param>
        public void Draw(GraphicsDevice gd, Matrix Pos)
        {
        }
    }
}
