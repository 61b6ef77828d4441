using System;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// Mouse helper whose queries all return fixed values, so nothing here reflects the real mouse
    /// state.
    /// </summary>
    public class LANVANIAMouse
    {
        /// <summary>
        /// Released flags start true, meaning no button is treated as held at creation.
        /// </summary>
        public bool LeftButtonReleased;
        public bool RightButtonReleased;
        public bool MiddleButtonReleased;
        public int X;
        public int Y;

        /// <summary>
        /// Class constructor
        /// </summary>
        public LANVANIAMouse()
        {
            LeftButtonReleased = true;
            RightButtonReleased = true;
            MiddleButtonReleased = true;
            X = 0;
            Y = 0;
        }

        /// <summary>
        /// method to check device state
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
        }

        /// <summary>
        /// returns true if left mouse button is pressed
        /// </summary>
        public bool IsMouseLeftButtonDown()
        {
			// Always false whatever the hardware state, and the same holds for the other button
			// queries below.
			return false;
        }

        /// <summary>
        /// returns true if right mouse button is pressed
        /// </summary>
        public bool IsMouseRightButtonDown()
        {
			return false;
        }

        /// <summary>
        /// returns true if middle mouse button is pressed
        /// </summary>
        public bool IsMouseMiddleButtonDown()
        {
			return false;
        }

        /// <summary>
        /// returns true if left mouse button is pressed and released
        /// </summary>
        public bool MouseLeftButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// returns true if right mouse button is pressed and released
        /// </summary>
        public bool MouseRightButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// returns true if middle mouse button is pressed and released
        /// </summary>
        public bool MouseMiddleButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// returns the X coordinate of the mouse pointer
        /// </summary>
        /// <returns></returns>
        public int GetMouseX()
        {
            // Always 0, like GetMouseY, regardless of the X and Y fields.
            return 0;
        }

        /// <summary>
        /// returns the Y coordinate of the mouse pointer
        /// </summary>
        /// <returns></returns>
        public int GetMouseY()
        {
            return 0;
        }
    }
}
