/*
 * Value type pairing a cue name with the last cue played, a 3D flag and an audio emitter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public struct SoundData
    {
        public string CueName;
        public Cue LastPlayedCue;
        public bool Is3D;
        public AudioEmitter Emitter;
    }
}
