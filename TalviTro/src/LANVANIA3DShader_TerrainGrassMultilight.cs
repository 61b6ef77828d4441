/*
 * Wraps a grass terrain effect on top of the multilight shader wrapper and keeps handles to its
 * wind and billboard parameters. The constructor stores the effect and then calls Reload.
 * GetParameters extends the base lookup with eight more handles, each fetched from the effect by
 * name, and does nothing further while the effect is null.
 */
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

        public LANVANIA3DShader_TerrainGrassMultilight(Effect e)
        {
            // The effect has to be stored before Reload, because GetParameters returns early while
            // effect is still null.
            this.effect = e;
            Reload();
        }

        /// <summary>
        /// Keeps the wind and billboard parameters in step with the effect whenever Reload is
        /// called later.
        /// </summary>
        protected override void GetParameters()
        {
            // The base lookup runs before the null check, so it happens even when this class has
            // no effect to read from.
            base.GetParameters();
            if (effect == null)
                return;
            // Each handle is fetched by its name in the effect, so these strings have to match the
            // names the effect declares.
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
