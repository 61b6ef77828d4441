/*
 * Value type pairing a cue with an audio emitter for 3D placement.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public struct SoundData3D
    {
        public Cue PlayCue;
        public AudioEmitter Emitter;
    }
}
