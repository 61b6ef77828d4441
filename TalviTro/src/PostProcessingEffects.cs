using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// Different Post Processing Effects
    /// </summary>
    public enum PostProcessingEffects
    {
        /// <summary>
        /// None is 0, so an unset effect field means no post effect is running. The one-time
        /// effects fall back to the effect that is running beneath them.
        /// </summary>
        None,
        /// <summary>
        /// This PostEffect is for something similar to what is going on in the 1080 Skiing intro.
        /// </summary>
        SinX,
        /// <summary>
        /// Similar to the above except that the effect is a one time effect and once it is done
        /// it will be cleared off into the above PostEffect that is running.
        /// </summary>
        SinX_KillWhenDone,
        /// <summary>
        /// This is a ShockWave effect that is a one time effect that is played similarly to when
        /// an explosion occurs.  This Effect will be cleared off into the above PostEffect that is
        /// running.
        /// </summary>
        Shockwave_KillWhenDone,
    }
}
