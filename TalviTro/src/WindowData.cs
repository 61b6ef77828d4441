/*
 * Value type holding two width and height pairs, one for the window and one for the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public struct WindowData
    {
        public int WindowWidth;
        public int WindowHeight;
        public int ScreenWidth;
        public int ScreenHeight;
    }
}
