/*
 * Value type grouping a shape's size, position, optional texture and boolean collision array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// Assigning a BobShape copies its fields, but the texture and collision array stay shared
    /// references.
    /// </summary>
    public struct BobShape
    {
        public int Width;
        public int Height;
        public int X;
        public int Y;
        public bool IsCustom;
        public Texture2D CustomShape;
        public bool[] CollisionData;
    }
}
