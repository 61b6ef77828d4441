using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <summary>
    /// One light for the multilight shaders. A point light shines from Position4 with Range and
    /// FallOff; with IsDirectional at 1 the shader takes the position as a direction instead. Spot
    /// lights also use Direction, Theta and Phi. Callers pass the fields by ref, so they stay fields.
    /// </summary>
    public class LANVANIA3DLight
    {
        internal int Number;
        public bool Enabled;
        public LightTypes Type;

        public Vector3 Position;
        public Vector4 Position4;
        public Vector3 Direction;
        public Vector4 DiffuseColor;

        public float FallOff;
        public float Range;
        public float IsDirectional;
        public float Theta;
        public float Phi;

        /// <summary>
        /// A new light is disabled, black and directional until CreatePointLight sets it.
        /// </summary>
        public LANVANIA3DLight(int Number)
        {
            this.Number = Number;
        }

        public void SetEnabled(bool Enable)
        {
            Enabled = Enable;
        }

        public bool GetEnabled()
        {
            return Enabled;
        }

        /// <summary>
        /// Makes this a point light with linear falloff over its range. It leaves Enabled as it is.
        /// </summary>
        public void CreatePointLight(Vector3 position, Vector4 diffusecolor, float range)
        {
            Type = LightTypes.Point;
            Position = position;
            Position4 = new Vector4(position, 1.0f);
            DiffuseColor = diffusecolor;
            Range = range;
            FallOff = 1.0f;
            IsDirectional = 0.0f;
        }
    }
}
