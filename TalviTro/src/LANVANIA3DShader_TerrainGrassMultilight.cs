using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class LANVANIA3DShader_TerrainGrassMultilight : LANVANIA3DShader_Multilight
    {
        // Wind System Parameters
        public EffectParameter WindDirection, WindWaveSize, WindRandomness, WindSpeed, WindAmount;
        public EffectParameter WindTime;

        // Billboard Parameters
        public EffectParameter BillboardWidth;
        public EffectParameter BillboardHeight;

        /// <summary>
        /// The wind and billboard parameters are fetched only here and not in GetParameters, so a
        /// later Reload leaves them pointing at the effect given at construction.
        /// </summary>
        public LANVANIA3DShader_TerrainGrassMultilight(Effect e)
        {
            this.effect = e;
            Reload();
            WindDirection = effect.Parameters["WindDirection"];
            WindWaveSize = effect.Parameters["WindWaveSize"];
            WindRandomness = effect.Parameters["WindRandomness"];
            WindSpeed = effect.Parameters["WindSpeed"];
            WindAmount = effect.Parameters["WindAmount"];
            WindTime = effect.Parameters["WindTime"];
            BillboardWidth = effect.Parameters["BillboardWidth"];
            BillboardHeight = effect.Parameters["BillboardHeight"];
        }
    }
}
