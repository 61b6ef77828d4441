/*
 * Enumerates three light kinds (directional, point and spot); Directional is the default zero
 * value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace TalviTro
{
    public enum LightTypes
    {
        Directional,
        Point,
        Spot,
    }
}
