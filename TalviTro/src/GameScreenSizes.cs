/*
 * Enumerates four named screen-size choices; Low is the default zero value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public enum GameScreenSizes
    {
        Low,
        Middle,
        HighDef,
        HighDef720,
    }
}
