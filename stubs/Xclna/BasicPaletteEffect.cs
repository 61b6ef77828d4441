// Replacement for the XCLNA animation library's BasicPaletteEffect (Xclna.Xna.Animation), which no package
// registry serves; the engine only casts a model part's effect to it and reads its texture.
using Microsoft.Xna.Framework.Graphics;

namespace Xclna.Xna.Animation
{
    public class BasicPaletteEffect : Effect
    {
        public BasicPaletteEffect(Effect cloneSource)
            : base(cloneSource)
        {
        }

        public Texture2D Texture { get; set; }
    }
}
