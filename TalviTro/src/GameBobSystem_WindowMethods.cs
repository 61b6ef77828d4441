/*
 * Manages GameBobSystem's window list: placing a window at an index, emptying the list, and hiding
 * every window.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public partial class GameBobSystem
    {
        public void SetWindow(int Which, LANVANIAWindow Window)
        {
            // Pads with new windows until Which exists, then replaces that slot; with 1 window and
            // Which 3, three are added before slot 3 is overwritten.
            while (Which >= Windows.Count)
            {
                Windows.Add(new LANVANIAWindow());
            }
            Windows[Which] = Window;
        }

        public void ResetWindows()
        {
            Windows.Clear();
        }

        public void RemoveAllWindows()
        {
            int Count = 0;
            while (Count < Windows.Count)
            {
                Windows[Count++] = null;
            }
            Windows.Clear();
        }

        public void CloseAllWindows()
        {
            int Count = 0;
            while (Count < Windows.Count)
            {
                // Every slot must be non-null here, unlike in the render and update loops, which
                // skip nulls.
                Windows[Count++].SetVisible(false);
            }
        }
    }
}
