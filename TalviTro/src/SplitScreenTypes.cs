/*
 * Enumerates split-screen layouts: none, side by side, stacked, or four quadrants.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public enum SplitScreenTypes
    {
        None,
        LeftRight,
        UpDown,
        FourQuad,
    }
}
