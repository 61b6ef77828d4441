// Replacement for the box collider library's CollisionMesh (BoxCollider), which no package registry serves;
// written from the engine's calls (see README "Stand-ins").
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BoxCollider
{
    /// <summary>
    /// The triangles of a model, in model space, tested against a segment (a point or a box moving from
    /// start to end). Every test gives the first triangle hit: its distance along the segment, the point
    /// reached and the face normal there.
    /// </summary>
    public class CollisionMesh
    {
        private readonly List<Vector3> vertices = new List<Vector3>();

        /// <summary>Reads every part's triangles; all are tested, so subdivLevel is not needed.</summary>
        public CollisionMesh(Model model, uint subdivLevel)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    VertexDeclaration declaration = part.VertexBuffer.VertexDeclaration;
                    int offset = 0;
                    foreach (VertexElement element in declaration.GetVertexElements())
                        if (element.VertexElementUsage == VertexElementUsage.Position)
                            offset = element.Offset;
                    byte[] data = new byte[part.VertexBuffer.VertexCount * declaration.VertexStride];
                    part.VertexBuffer.GetData(data);

                    int[] indices = new int[part.PrimitiveCount * 3];
                    if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                    {
                        ushort[] shortIndices = new ushort[indices.Length];
                        part.IndexBuffer.GetData(part.StartIndex * 2, shortIndices, 0, shortIndices.Length);
                        for (int i = 0; i < indices.Length; i++)
                            indices[i] = shortIndices[i];
                    }
                    else
                        part.IndexBuffer.GetData(part.StartIndex * 4, indices, 0, indices.Length);

                    foreach (int index in indices)
                    {
                        int at = (part.VertexOffset + index) * declaration.VertexStride + offset;
                        Vector3 position = new Vector3(BitConverter.ToSingle(data, at),
                            BitConverter.ToSingle(data, at + 4), BitConverter.ToSingle(data, at + 8));
                        vertices.Add(Vector3.Transform(position, transforms[mesh.ParentBone.Index]));
                    }
                }
            }
        }

        /// <summary>The first triangle the segment from start to end crosses (either side); the normal faces start.</summary>
        public bool PointIntersect(ref Vector3 start, ref Vector3 end, ref float distance, ref Vector3 position, ref Vector3 normal)
        {
            Vector3 direction = end - start;
            float nearest = float.MaxValue;
            for (int i = 0; i < vertices.Count; i += 3)
            {
                // Moller-Trumbore: the segment's fraction t and the barycentric u, v of the crossing.
                Vector3 edge1 = vertices[i + 1] - vertices[i];
                Vector3 edge2 = vertices[i + 2] - vertices[i];
                Vector3 p = Vector3.Cross(direction, edge2);
                float det = Vector3.Dot(edge1, p);
                if (Math.Abs(det) < 1e-12f)
                    continue;
                Vector3 s = start - vertices[i];
                float u = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, edge1);
                float v = Vector3.Dot(direction, q) / det;
                float t = Vector3.Dot(edge2, q) / det;
                if (u < 0 || v < 0 || u + v > 1 || t < 0 || t > 1 || t >= nearest)
                    continue;
                nearest = t;
                normal = Vector3.Normalize(Vector3.Cross(edge1, edge2));
                if (det < 0)
                    normal = -normal;
            }
            return Hit(nearest, ref start, ref direction, ref distance, ref position);
        }

        /// <summary>The first triangle the box touches while moving from start to end.</summary>
        public bool BoxIntersect(ref CollisionBox box, ref Vector3 start, ref Vector3 end, ref float distance, ref Vector3 position, ref Vector3 normal)
        {
            Vector3 direction = end - start;
            Vector3 center = start + (box.min + box.max) / 2;
            Vector3 half = (box.max - box.min) / 2;
            Vector3[] axes = new Vector3[13];
            float nearest = float.MaxValue;
            for (int i = 0; i < vertices.Count; i += 3)
            {
                // Separating axes: the box's three, the face normal and the nine edge cross products.
                // Along each, the moving box overlaps the triangle during one span of t; all spans must meet.
                Vector3 a = vertices[i], b = vertices[i + 1], c = vertices[i + 2];
                axes[0] = Vector3.UnitX;
                axes[1] = Vector3.UnitY;
                axes[2] = Vector3.UnitZ;
                axes[3] = Vector3.Cross(b - a, c - a);
                for (int k = 0; k < 3; k++)
                {
                    axes[4 + k * 3] = Vector3.Cross(axes[k], b - a);
                    axes[5 + k * 3] = Vector3.Cross(axes[k], c - b);
                    axes[6 + k * 3] = Vector3.Cross(axes[k], a - c);
                }
                float enter = float.MinValue, exit = float.MaxValue;
                Vector3 enterAxis = axes[3];
                foreach (Vector3 axis in axes)
                {
                    if (axis.LengthSquared() < 1e-12f)
                        continue;
                    float da = Vector3.Dot(a, axis), db = Vector3.Dot(b, axis), dc = Vector3.Dot(c, axis);
                    float centerAt = Vector3.Dot(center, axis);
                    float radius = Math.Abs(axis.X) * half.X + Math.Abs(axis.Y) * half.Y + Math.Abs(axis.Z) * half.Z;
                    float low = Math.Min(da, Math.Min(db, dc)) - radius - centerAt;
                    float high = Math.Max(da, Math.Max(db, dc)) + radius - centerAt;
                    float speed = Vector3.Dot(direction, axis);
                    if (Math.Abs(speed) < 1e-12f)
                    {
                        if (low > 0 || high < 0)
                        {
                            exit = float.MinValue;
                            break;
                        }
                        continue;
                    }
                    float t0 = low / speed, t1 = high / speed;
                    if (t0 > t1)
                    {
                        float swap = t0;
                        t0 = t1;
                        t1 = swap;
                    }
                    if (t0 > enter)
                    {
                        enter = t0;
                        enterAxis = axis;
                    }
                    exit = Math.Min(exit, t1);
                    if (enter > exit)
                        break;
                }
                if (enter > exit || enter > 1 || exit < 0 || Math.Max(enter, 0) >= nearest)
                    continue;
                nearest = Math.Max(enter, 0);
                normal = Vector3.Normalize(enterAxis);
                if (Vector3.Dot(normal, direction) > 0)
                    normal = -normal;
            }
            return Hit(nearest, ref start, ref direction, ref distance, ref position);
        }

        private static bool Hit(float t, ref Vector3 start, ref Vector3 direction, ref float distance, ref Vector3 position)
        {
            if (t == float.MaxValue)
                return false;
            distance = t * direction.Length();
            position = start + t * direction;
            return true;
        }
    }
}
