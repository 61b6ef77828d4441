/*
 * Enumerates six screen map render modes: each single colour channel, full RGBA, or an alpha
 * stretch mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public enum ScreenMapRenderMode
    {
        RenderRedChannel,
        RenderGreenChannel,
        RenderBlueChannel,
        RenderAlphaChannel,
        RenderRGBA,
        RenderAlphaStretch,
    }
}
