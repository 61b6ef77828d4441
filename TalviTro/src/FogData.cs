/*
 * Value type bundling fog settings: a four-component colour, near and far distances, an altitude
 * scale, thinning and an on/off flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public struct FogData
    {
        public Vector4 FogColor4;
        public float FogNear;
        public float FogFar;
        public float FogAltitudeScale;
        public float FogThinning;
        public bool FogEnable;
    }
}
