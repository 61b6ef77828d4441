/*
 * Extends the multilight wrapper with one extra handle for a terrain detail texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class LANVANIA3DShader_TerrainMultilight : LANVANIA3DShader_Multilight
    {
        public EffectParameter TerrainDetailTexture;   // detail texture for terrain

        public LANVANIA3DShader_TerrainMultilight(Effect e)
        {
            this.effect = e;
            Reload();
            // Reload has already run the overridden GetParameters, which sets this same handle, so
            // this line repeats the lookup.
            TerrainDetailTexture = effect.Parameters["TerrainDetailTexture"];
        }

        protected override void GetParameters()
        {
            base.GetParameters();
            this.TerrainDetailTexture = effect.Parameters["TerrainDetailTexture"];
        }
    }
}
