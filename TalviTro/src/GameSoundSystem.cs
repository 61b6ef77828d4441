/*
 * Plays numbered XACT cues through an XNA audio engine, wave bank and sound bank. Callers register
 * a cue name per slot, then play, pause, resume and stop by slot number, with one slot optionally
 * held as background music and a separate table of positional 3D cues. SetSoundSystemStartValues
 * must run first, since it loads the banks and sizes the slot arrays, and most methods return
 * early until it has. Update, called each frame, re-applies 3D positions, disposes finished cues
 * and pumps the engine; because the music cue is the same object as its slot's last cue, Update
 * can dispose it once it ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class GameSoundSystem
    {
        private SoundData[] Sounds;
        private SoundData3D[] Sounds3D;
        private bool SoundSystemReady;
        private int MaxCues, Max3DCues;
        private int BackgroundMusicNumber;

        /// <summary>
        /// These are static, so every instance shares them, and Shutdown on any instance disposes
        /// them for all.
        /// </summary>
        static AudioEngine engine;
        static WaveBank wavebank;
        static SoundBank soundbank;

        
        /// <summary>
        /// Up is fixed at startup; position and forward come only from Set3DListenerPosition.
        /// </summary>
        private AudioListener listener = new AudioListener();
        /// <summary>
        /// When true, Update re-applies every live 3D cue against the listener, which needs the
        /// three-argument setup so that Sounds3D exists.
        /// </summary>
        public bool Enabled3D;

        

        /// <summary>
        /// Holds the same Cue object as Sounds[BackgroundMusicNumber].LastPlayedCue, so it may
        /// already be disposed; readers check IsDisposed or catch for that reason.
        /// </summary>
        private Cue BackgroundMusic;

        
        
        
        /// <summary>
        /// A music number of -1 matches no slot, so the all-sounds loops skip nothing until music
        /// has been started.
        /// </summary>
        public void Initialize()
        {
            SoundSystemReady = false;
            MaxCues = 0;
            BackgroundMusic = null;
            BackgroundMusicNumber = -1;
        }

        /// <summary>
        /// The banks are disposed before the engine they were created on, the reverse of their
        /// creation order.
        /// </summary>
        public void Shutdown()
        {
            SoundSystemReady = false;
            MaxCues = 0;
            soundbank.Dispose();
            wavebank.Dispose();
            engine.Dispose();
            
        }

        public void SetSoundSystemStartValues(int MaxSounds, string SoundPath)
        {
            // The engine is created first because both banks take it; each file name is the shared
            // base path plus an extension, so a base of "Sounds" loads Sounds.xgs, Sounds.xwb and
            // Sounds.xsb.
            engine = new AudioEngine(SoundPath+".xgs");
            wavebank = new WaveBank(engine, SoundPath+".xwb");
            soundbank = new SoundBank(engine, SoundPath+".xsb");
            SoundSystemReady = true;
            MaxCues = MaxSounds;
            Sounds = new SoundData[MaxSounds];
            listener.Up = Vector3.Up;
        }

        /// <summary>
        /// Only this overload allocates Sounds3D, so only it supports the 3D functions and
        /// Enabled3D.
        /// </summary>
        public void SetSoundSystemStartValues(int MaxSounds, string SoundPath,int Max3DSounds)
        {
            engine = new AudioEngine(SoundPath + ".xgs");
            wavebank = new WaveBank(engine, SoundPath + ".xwb");
            soundbank = new SoundBank(engine, SoundPath + ".xsb");
            SoundSystemReady = true;
            MaxCues = MaxSounds;
            Max3DCues = Max3DSounds;
            Sounds = new SoundData[MaxSounds];
            Sounds3D = new SoundData3D[Max3DSounds];
            listener.Up = Vector3.Up;
        }


        /// <summary>
        /// Number must be below MaxSounds; nulling LastPlayedCue drops the reference without
        /// stopping a cue that is still sounding.
        /// </summary>
        public void RegisterSound(int Number, string Name)
        {
            Sounds[Number].CueName = Name;
            Sounds[Number].LastPlayedCue = null;
        }

        public Cue PlaySound(int Which)
        {
            if (!SoundSystemReady) return null;
            // GetCue returns a fresh cue on each call, so repeated plays of a slot overlap and
            // only the newest is tracked for StopSound, PauseSound and the cleanup in Update.
            Sounds[Which].LastPlayedCue = soundbank.GetCue(Sounds[Which].CueName);
            if (Sounds[Which].LastPlayedCue == null) return null;
            else
            {
                Sounds[Which].LastPlayedCue.Play();
                return Sounds[Which].LastPlayedCue;
            }
        }

        public Cue PlaySoundWithPitch(int Which,float Pitch)
        {
            if (!SoundSystemReady) return null;
            Sounds[Which].LastPlayedCue = soundbank.GetCue(Sounds[Which].CueName);
            if (Sounds[Which].LastPlayedCue == null) return null;
            else
            {
                Sounds[Which].LastPlayedCue.Play();
                // The pitch is set after Play, and the name has to match a variable defined for
                // the cue in the sound bank.
                Sounds[Which].LastPlayedCue.SetVariable("Pitch", Pitch);
                return Sounds[Which].LastPlayedCue;
            }

        }

        public bool IsMusicPlaying()
        {
            if (!SoundSystemReady) return false;
            if (BackgroundMusic == null) return false;

            
            // IsPlaying can throw once Update has disposed the finished music cue, which is
            // reported as not playing.
            try
            {
                return BackgroundMusic.IsPlaying;
            }
            catch
            {
                return false;
            }
           
        }

        public void PlayBackgroundMusic(int Which)
        {

            if (!SoundSystemReady) return;
            // A request made while music is playing is ignored rather than switching tracks, so
            // callers stop the music first to change it.
            if (BackgroundMusic!=null)
                if (!BackgroundMusic.IsDisposed)
                    if (BackgroundMusic.IsPlaying) return;

            if (Sounds[Which].CueName == null) return;



            Sounds[Which].LastPlayedCue = soundbank.GetCue(Sounds[Which].CueName);
            BackgroundMusic = Sounds[Which].LastPlayedCue;
            BackgroundMusicNumber = Which;

            BackgroundMusic.Play();
        }

        public void StopSound(int Which)
        {
            if (!SoundSystemReady) return;
            // AsAuthored lets the cue's authored fade or release run, and the cue is disposed
            // right after.
            if (Sounds[Which].LastPlayedCue!=null) { Sounds[Which].LastPlayedCue.Stop(AudioStopOptions.AsAuthored); Sounds[Which].LastPlayedCue.Dispose(); }
            Sounds[Which].LastPlayedCue = null;
        }

        public bool IsSoundPlaying(int Which)
        {
            if (!SoundSystemReady) return false;
            if (Sounds[Which].LastPlayedCue == null) return false;
            if (Sounds[Which].LastPlayedCue != null) return (Sounds[Which].LastPlayedCue.IsPlaying);
            return false;
        }

        public void StopBackgroundMusic()
        {
            if (!SoundSystemReady) return;
            if (BackgroundMusic == null) return;

            // Stop can throw if the cue was already disposed; the references are cleared either
            // way.
            try
            {
                BackgroundMusic.Stop(AudioStopOptions.AsAuthored);
            }
            catch
            { }
                BackgroundMusic = null;
                Sounds[BackgroundMusicNumber].LastPlayedCue = null;

        }

        /// <summary>
        /// This overload also disposes the music cue and then plays slot EndSoundNumber as an
        /// ordinary sound once the music has been cleared.
        /// </summary>
        public void StopBackgroundMusic(int EndSoundNumber)
        {
            if (!SoundSystemReady) return;
            if (BackgroundMusic == null) return;
            if (!BackgroundMusic.IsDisposed)
            {
                BackgroundMusic.Stop(AudioStopOptions.AsAuthored);
                BackgroundMusic.Dispose();
            }
            BackgroundMusic = null;
            Sounds[BackgroundMusicNumber].LastPlayedCue = null;
            this.PlaySound(EndSoundNumber);

        }

        public void Update(TimeSpan time, TimeSpan elapsedTime)
        {
            if (!SoundSystemReady) return;

            int i;

            // Emitters moved since the last frame only take effect through this pass, which runs
            // before engine.Update.
            if (Enabled3D)
            {
                for (i = 0;i < Sounds3D.Length; i++)
                {
                    if (Sounds3D[i].PlayCue != null)
                    {
                        Sounds3D[i].PlayCue.Apply3D(listener, Sounds3D[i].Emitter);
                    }
                }
            }

            // A cue that is neither paused nor playing has ended or been stopped, so it is
            // disposed. Paused cues are kept so they can resume. The music slot is included, and
            // exceptions from already-disposed cues are swallowed.
            for (i= 0; i < MaxCues;i++)
            {
                try
                {
                if (Sounds[i].LastPlayedCue != null)
                {
                    if (!Sounds[i].LastPlayedCue.IsPaused)
                    {
                        if (!Sounds[i].LastPlayedCue.IsPlaying)
                        {
                            Sounds[i].LastPlayedCue.Dispose();
                            Sounds[i].LastPlayedCue = null;
                        }
                    }
                }
                }
                catch (Exception) { }

            }


            // XACT only advances playback and cue state when the engine is updated regularly.
            engine.Update();
        }

        /// <summary>
        /// The name must be a category in the loaded project, and setup must already have created
        /// the engine, because this method does not check SoundSystemReady.
        /// </summary>
        public void SetVolume(string Category, float Amount)
        {
            AudioCategory cat = engine.GetCategory(Category);
            cat.SetVolume(Amount);
        }

        public void PauseSound(int Which)
        {
            if (!SoundSystemReady) return;
            if (Sounds[Which].LastPlayedCue == null) return;
            if (Sounds[Which].LastPlayedCue.IsPaused) return;
            if (!Sounds[Which].LastPlayedCue.IsPlaying) return;
            Sounds[Which].LastPlayedCue.Pause();
        }

        public bool IsPaused(int Which)
        {
            if (!SoundSystemReady) return false;
            if (Sounds[Which].LastPlayedCue==null) return false;
            return Sounds[Which].LastPlayedCue.IsPaused;
        }

        public void ContinueSound(int Which)
        {
            if (!SoundSystemReady) return;
            if (Sounds[Which].LastPlayedCue == null) return;
            if (!Sounds[Which].LastPlayedCue.IsPaused) return;
            Sounds[Which].LastPlayedCue.Resume();
        }

        /// <summary>
        /// The music slot is skipped in the loop so that IncludeMusic alone decides whether music
        /// pauses; 3D cues pause whenever their table exists.
        /// </summary>
        public void PauseAllSounds(bool IncludeMusic)
        {
            if (!SoundSystemReady) return;

            if (Sounds3D != null) this.PauseAll3DSounds();

            if (IncludeMusic)
                if (BackgroundMusic != null)
                    if (!BackgroundMusic.IsDisposed && BackgroundMusic.IsPlaying)
                        BackgroundMusic.Pause();

            for (int i = 0; i < MaxCues; i++)
            {
                if (BackgroundMusicNumber != i)
                    if (Sounds[i].LastPlayedCue != null)
                        if (Sounds[i].LastPlayedCue.IsPlaying)
                            if (Sounds[i].LastPlayedCue.IsStopped == false)
                                Sounds[i].LastPlayedCue.Pause();
            }
         }

        /// <summary>
        /// Mirrors PauseAllSounds and resumes only cues that are currently paused.
        /// </summary>
        public void ContinueAllSounds(bool IncludeMusic)
        {
            if (!SoundSystemReady) return;

            if (Sounds3D != null) this.ResumeAll3DSounds();

            if (IncludeMusic)
                if (BackgroundMusic != null)
                    if (!BackgroundMusic.IsDisposed && BackgroundMusic.IsPaused)
                        BackgroundMusic.Resume();

            for (int i = 0; i < MaxCues; i++)
            {
                if (BackgroundMusicNumber != i)
                    if (Sounds[i].LastPlayedCue != null)
                        if (Sounds[i].LastPlayedCue.IsPaused)
                            Sounds[i].LastPlayedCue.Resume();
            }
        }

        /// <summary>
        /// Music is cleared only if it is playing, so paused music survives. Every other slot loses
        /// its reference, but only playing cues are stopped and disposed.
        /// </summary>
        public void StopAllSounds(bool IncludeMusic)
        {
            if (!SoundSystemReady) return;
            if (IncludeMusic)
                if (BackgroundMusic != null)
                    if (!BackgroundMusic.IsDisposed)
                        if (BackgroundMusic.IsPlaying)
                        {
                            BackgroundMusic.Stop(AudioStopOptions.AsAuthored);
                            BackgroundMusic = null;
                            Sounds[BackgroundMusicNumber].LastPlayedCue = null;
                        }

            if (Sounds3D != null) this.StopAll3DSounds();

            for (int i = 0; i < MaxCues; i++)
            {
                if (BackgroundMusicNumber != i)
                {
                    if (Sounds[i].LastPlayedCue != null)
                        if (Sounds[i].LastPlayedCue.IsPlaying)
                        {
                            Sounds[i].LastPlayedCue.Stop(AudioStopOptions.AsAuthored);
                            Sounds[i].LastPlayedCue.Dispose();
                        }
                    Sounds[i].LastPlayedCue = null;
                }
            }
        }
  

#region 3D Sound functions

        /// <summary>
        /// The listener takes these values at once, and they reach the cues on the next Apply3D
        /// pass in Update.
        /// </summary>
        public void Set3DListenerPosition(ref Vector3 Position, ref Vector3 Forward)
        {
            listener.Position = Position;
            listener.Forward = Forward;
        }


        public void Create3DSound(int Which, int CueNumber, Vector3 Position)
        {
            this.Create3DSound(Which, CueNumber, ref Position);
        }

        /// <summary>
        /// Which indexes the 3D table, while CueNumber indexes the registered 2D names. The slot's
        /// previous cue is cut off immediately, and its emitter is created once and then reused.
        /// </summary>
        public void Create3DSound(int Which, int CueNumber, ref Vector3 Position)
        {
            if (Sounds3D[Which].PlayCue != null)
            {
                if (Sounds3D[Which].PlayCue.IsPlaying)
                    Sounds3D[Which].PlayCue.Stop(AudioStopOptions.Immediate);
                Sounds3D[Which].PlayCue = null;
            }

            Sounds3D[Which].PlayCue = soundbank.GetCue(Sounds[CueNumber].CueName);

            if (Sounds3D[Which].Emitter == null)
                Sounds3D[Which].Emitter = new AudioEmitter();
            Sounds3D[Which].Emitter.Position = Position;
            
            
            // XNA requires Apply3D before Play for a cue to be positioned in 3D.
            Sounds3D[Which].PlayCue.Apply3D(listener, Sounds3D[Which].Emitter);
            Sounds3D[Which].PlayCue.Play();
            
        }


        /// <summary>
        /// Stops immediately and drops the reference, which leaves the slot free for Create3DSound.
        /// </summary>
        public void Stop3DSound(int Which)
        {
            if (Sounds3D[Which].PlayCue != null)
            {
                if (Sounds3D[Which].PlayCue.IsPlaying)
                    Sounds3D[Which].PlayCue.Stop(AudioStopOptions.Immediate);
                Sounds3D[Which].PlayCue = null;
            }
        }

        public void StopAll3DSounds()
        {
            for (int i=0;i<Sounds3D.Length;i++)
            {
                this.Stop3DSound(i);
            }
        }

        public void PauseAll3DSounds()
        {
            for (int i = 0; i < Sounds3D.Length; i++)
            {
                if (Sounds3D[i].PlayCue != null)
                if (Sounds3D[i].PlayCue.IsPlaying)
                    Sounds3D[i].PlayCue.Pause();
            }
        }
        public void ResumeAll3DSounds()
        {
            for (int i = 0; i < Sounds3D.Length; i++)
            {
                if (Sounds3D[i].PlayCue != null)
                    if (Sounds3D[i].PlayCue.IsPaused)
                        Sounds3D[i].PlayCue.Resume();
            }
        }

        /// <summary>
        /// Emitter is null until Create3DSound has run for this slot; the new position is heard
        /// after Update re-applies it with Enabled3D set.
        /// </summary>
        public void Set3DSoundPosition(int Which, ref Vector3 Position)
        {
            Sounds3D[Which].Emitter.Position = Position;
        }

        /// <summary>
        /// Pitch changes only while the 3D cue is playing.
        /// </summary>
        public void Set3DPitch(int Which, float Pitch)
        {
            if (Sounds3D[Which].PlayCue!=null)
                if (Sounds3D[Which].PlayCue.IsPlaying)
                    Sounds3D[Which].PlayCue.SetVariable("Pitch", Pitch);
        }

#endregion


    }
}
