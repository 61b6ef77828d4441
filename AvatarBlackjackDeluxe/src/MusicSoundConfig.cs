/*
 * Runs a small dialog where the player moves a marker between a music row and a sound row and
 * nudges the chosen volume in 0.1 steps between 0 and 3. The constructor builds the frame window
 * with its background, marker and two bars and registers it hidden in slot 21; Open shows it and
 * redraws both bars and the marker from the current MainGame volumes. Update, called each frame
 * while open, applies each change at once through the sound system, and Back or B closes the
 * dialog, copies the volumes into MainGame.ConfigData and saves settings only if something
 * changed. Timer spaces actions 20 updates apart, so a held direction repeats slowly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class MusicSoundConfig
    {
        public bool IsOpen;
        public LANVANIAFrameWindow MusicSoundConfigWindow;
        private LANVANIAPictureWindow Background;
        private LANVANIAPictureWindow Marker;
        private LANVANIAPictureWindow MusicBar;
        private LANVANIAPictureWindow SoundBar;
        /// <summary>
        /// Counts down once per Update; while above zero every move and adjustment is ignored, and
        /// each accepted action sets it to 20.
        /// </summary>
        private int Timer;
        /// <summary>
        /// Set to 15 by any left or right press; while nonzero, up and down are not read.
        /// </summary>
        private int UpDownLockoutTimer;
        private float SavedMusicVolume;
        private float SavedSoundVolume;
        private int CurrentMode; //0 - music 1 - sound
        /// <summary>
        /// Set by any left or right press since Open; decides whether closing writes settings to
        /// storage.
        /// </summary>
        private bool Changed;

        public MusicSoundConfig()
        {
            IsOpen = false;
            MusicSoundConfigWindow = new LANVANIAFrameWindow();
            MusicSoundConfigWindow.CreateNoTitle(303, 257, 673, 206, "");

            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\Config\\ConfigWindow");
            MusicSoundConfigWindow.SetChild(1, Background);

            Marker = new LANVANIAPictureWindow();
            Marker.SetUp(20, 20, "Windows\\Config\\Marker");
            MusicSoundConfigWindow.SetChild(2, Marker);

            MusicBar = new LANVANIAPictureWindow();
            MusicBar.SetUp(245, 32, "Windows\\Config\\MusicSoundBar");
            // Bar width is volume divided by the 3.0 maximum, e.g. a volume of 1.5 draws the bar
            // at half scale.
            MusicBar.ScaleX = MainGame.MusicVolume / 3f;
            MusicSoundConfigWindow.SetChild(3, MusicBar);

            SoundBar = new LANVANIAPictureWindow();
            SoundBar.SetUp(245, 89, "Windows\\Config\\MusicSoundBar");
            SoundBar.ScaleX = MainGame.SoundVolume / 3f;
            MusicSoundConfigWindow.SetChild(4, SoundBar);

            GameSystem.CurrentBobSystem.SetWindow(21, MusicSoundConfigWindow);
            MusicSoundConfigWindow.SetVisible(false);
            MusicSoundConfigWindow.DimBefore = true;

            Timer = 0;
        }

        public void Close()
        {
            IsOpen = false;
            MusicSoundConfigWindow.SetVisible(false);
            // Closing also forces a full garbage collection.
            System.GC.Collect();
        }

        public void Open()
        {
            IsOpen = true;
            Changed = false;
            MusicSoundConfigWindow.SetVisible(true);
            UpDownLockoutTimer = 0;
            SavedMusicVolume = MainGame.MusicVolume;
            SavedSoundVolume = MainGame.SoundVolume;
            SoundBar.ScaleX = MainGame.SoundVolume / 3f;
            MusicBar.ScaleX = MainGame.MusicVolume / 3f;

            // CurrentMode is not reset on Open, so the marker reappears on whichever row was
            // selected last time.
            if (CurrentMode == 0)
                Marker.SetPosition(18, 20);
            if (CurrentMode == 1)
                Marker.SetPosition(18, 78);

            TalviTro.GameSystem.CurrentBobSystem.SetWindow(21, MusicSoundConfigWindow);
        }

        public void Update()
        {
            // This check comes before the Timer test, so the dialog can be closed even while other
            // input is throttled.
            if ((TalviTro.GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController())
                || (TalviTro.GameSystem.CurrentInputSystem.HasBBeenPressedOnAnyController()))
            {
                Close();
                TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                MainGame.ConfigData.MusicVolume = MainGame.MusicVolume;
                MainGame.ConfigData.SoundVolume = MainGame.SoundVolume;
                // ConfigData receives the volumes on every close, but SaveSettings runs only when
                // Changed was set during this opening.
                if (Changed == true)
                    GamePlay.SaveSettings();
            }

            if (UpDownLockoutTimer > 0)
                UpDownLockoutTimer--;

            if (Timer > 0)
            {
                Timer--;
                if (Timer < 0)
                    Timer = 0;
            }
            else
            {
                //Controlling marker up and down
                if (UpDownLockoutTimer == 0)
                {
                    if ((TalviTro.GameSystem.CurrentInputSystem.HasDPadUpBeenPressedOnAnyController())
                        || (TalviTro.GameSystem.CurrentInputSystem.IsLeftJoystickUpBeenPressedOnAnyController()))
                    {
                        // Pressing up on the top row returns from Update at once, so the left and
                        // right checks are skipped for that call and Timer stays 0.
                        if (CurrentMode == 0)
                            return;

                        CurrentMode--;
                        TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);

                        if (CurrentMode == 0)
                            Marker.SetPosition(18, 20);
                        if (CurrentMode == 1)
                            Marker.SetPosition(18, 78);

                        Timer = 20;
                    }
                    if ((TalviTro.GameSystem.CurrentInputSystem.HasDPadDownBeenPressedOnAnyController())
                        || (TalviTro.GameSystem.CurrentInputSystem.IsLeftJoystickDownBeenPressedOnAnyController()))
                    {
                        // Likewise down on the bottom row ends this Update call with nothing
                        // changed.
                        if (CurrentMode == 1)
                            return;

                        CurrentMode++;
                        TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);

                        if (CurrentMode == 0)
                            Marker.SetPosition(18, 20);
                        if (CurrentMode == 1)
                            Marker.SetPosition(18, 78);

                        Timer = 20;
                    }
                }

                //Controling Bar Increases
                if ((TalviTro.GameSystem.CurrentInputSystem.HasDPadRightBeenPressedOnAnyController())
                    || (TalviTro.GameSystem.CurrentInputSystem.IsLeftJoystickRightBeenPressedOnAnyController()))
                {
                    UpDownLockoutTimer = 15;
                    if (CurrentMode == 1)
                    {
                        Changed = true;
                        // Float steps of 0.1 are not exact, so a value can pass 3.0 slightly; e.g.
                        // 2.95 plus 0.1 gives 3.05, which is clamped to 3.0 here, and that branch
                        // redraws the bar without calling SetVolume or playing the blip.
                        MainGame.SoundVolume += .1f;
                        if (MainGame.SoundVolume > 3.0f)
                        {
                            MainGame.SoundVolume = 3.0f;
                            SoundBar.ScaleX = MainGame.SoundVolume / 3f;
                        }
                        else
                        {
                            //Sound Control
                            SoundBar.ScaleX = MainGame.SoundVolume / 3f;
                            TalviTro.GameSystem.CurrentSoundSystem.SetVolume("Default", MainGame.SoundVolume);
                            TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                        }
                    }
                    else if (CurrentMode == 0)
                    {
                        Changed = true;
                        // Music changes play no blip; the raised or clamped value is always sent
                        // to the Music volume group and the bar redrawn.
                        MainGame.MusicVolume += .1f;
                        if (MainGame.MusicVolume > 3.0f)
                        {
                            MainGame.MusicVolume = 3.0f;
                        }
                        TalviTro.GameSystem.CurrentSoundSystem.SetVolume("Music", MainGame.MusicVolume);
                        MusicBar.ScaleX = MainGame.MusicVolume / 3f;
                    }
                    // Timer is reset even when the volume was already at its limit, so a held
                    // right at the maximum still waits 20 updates between checks.
                    Timer = 20;
                }

                //Controling Bar Decreases
                if ((TalviTro.GameSystem.CurrentInputSystem.HasDPadLeftBeenPressedOnAnyController())
                    || (TalviTro.GameSystem.CurrentInputSystem.IsLeftJoystickLeftBeenPressedOnAnyController()))
                {
                    UpDownLockoutTimer = 15;
                    if (CurrentMode == 1)
                    {
                        Changed = true;
                        MainGame.SoundVolume -= .1f;
                        // Going below zero clamps to zero and applies it, with no click.
                        if (MainGame.SoundVolume < 0)
                        {
                            MainGame.SoundVolume = 0f;
                            TalviTro.GameSystem.CurrentSoundSystem.SetVolume("Default", MainGame.SoundVolume);
                            SoundBar.ScaleX = MainGame.SoundVolume / 3f;
                        }
                        else
                        {
                            //Sound Control
                            TalviTro.GameSystem.CurrentSoundSystem.SetVolume("Default", MainGame.SoundVolume);
                            TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);

                            SoundBar.ScaleX = MainGame.SoundVolume / 3f;
                        }
                    }
                    else if (CurrentMode == 0)
                    {
                        Changed = true;
                        // Music decreases mirror the increase: clamp at 0, then redraw the bar and
                        // send the value to the Music group.
                        MainGame.MusicVolume -= .1f;

                        if (MainGame.MusicVolume < 0)
                        {
                            MainGame.MusicVolume = 0f;
                        }
                        MusicBar.ScaleX = MainGame.MusicVolume / 3f;
                        TalviTro.GameSystem.CurrentSoundSystem.SetVolume("Music", MainGame.MusicVolume);
                    }

                    Timer = 20;
                }



            }
        }

    }
}
