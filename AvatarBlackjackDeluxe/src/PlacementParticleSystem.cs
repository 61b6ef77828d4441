/*
 * Drives a particle effect that marks where something is placed on the table. The constructor
 * creates the emitter with the given id and default orange settings. Start resets the emitter with
 * the given colour, records start and end points, and leaves the object in its splash state at the
 * end point, moved sideways by slot number. Update then counts the splash down and stops particle
 * generation when it runs out. When not splashing, Update instead moves the emitter from start to
 * end and switches to the splash when it arrives.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class PlacementParticleSystem
    {
        LANVANIAParticleSystem PlacementParticles;
        int Number;

        float StartAtX;
        float StartAtY;

        float EndAtX;
        float EndAtY;

        bool IsSplashing;
        /// <summary>
        /// Timer falls from 1 to 0 in the splash state and rises from 0 to 1 while moving.
        /// </summary>
        float Timer;

        /// <summary>
        /// Active is set by Start and cleared when the splash timer runs out; Update does nothing
        /// while it is false.
        /// </summary>
        public Boolean Active;

        public PlacementParticleSystem(int Which)
        {
            Number = Which;

            PlacementParticles = MainGame.GameSystem.Graphics3DSystem.CreateParticleSystem(1, Number, 0.0f, 0.0f, 0.0f, 5000, "Effects\\Billboard", "Particles\\particles1");
            PlacementParticles.SetEmitterToCircle(1.5f, Vector3.Forward);
            PlacementParticles.SetParticleSize(0.1f, 0.1f, 0.3f, 0.3f, 0.1f, 0.1f);
            PlacementParticles.SetEmissionFrequency(0.005f);
            PlacementParticles.SetGravity(Vector3.Down);
            PlacementParticles.SetParticleSpeed(50.0f, 150.0f, 0.5f);
            PlacementParticles.SetParticleAge(1.5f, 2.5f);

            PlacementParticles.SetParticleStartColor(1.0f, 0.75f, 0.0f, 2.0f);
            PlacementParticles.SetParticleEndColor(0.5f, 0.05f, 0.0f, 0);

            PlacementParticles.UseRandomQuad = true;

            PlacementParticles.SetTotalToMake(true, 20000);
            PlacementParticles.RandomFlipX = true;
            PlacementParticles.RandomFlipY = true;

            PlacementParticles.RandomBetween2Color = true;
        }

        public void Start(float BeginX, float BeginY, float EndX, float EndY, Color c, int SlotNumber)
        {
            PlacementParticles.Stop();
            PlacementParticles.SetEmitterToCircle(1.0f, Vector3.Zero);
            PlacementParticles.SetParticleSize(0.2f, 0.2f, 0.3f, 0.3f, 0.05f, 0.05f);
            PlacementParticles.SetEmissionFrequency(0.002f);
            PlacementParticles.SetPosition(BeginX, BeginY, 10);
            PlacementParticles.SetGravity(Vector3.Down);
            PlacementParticles.SetParticleSpeed(20.0f, 50.0f, 1.5f);
            PlacementParticles.SetParticleAge(0.5f, 1.5f);

            // Purple picks the same orange-to-red two-colour mix as the constructor rather than
            // purple particles; any other colour uses its own RGB, at 0.75 alpha fading to 0.
            if (c == Color.Purple)
            {
                PlacementParticles.SetParticleStartColor(1.0f, 0.75f, 0.0f, 0.75f);
                PlacementParticles.SetParticleEndColor(0.5f, 0.05f, 0.0f, 0);

                PlacementParticles.RandomBetween2Color = true;
            }
            else
            {
                PlacementParticles.SetParticleStartColor(c.ToVector4().X, c.ToVector4().Y, c.ToVector4().Z, 0.75f);
                PlacementParticles.SetParticleEndColor(c.ToVector4().X / 1.0f, c.ToVector4().Y / 1.0f, c.ToVector4().Z / 1.0f, 0);

                PlacementParticles.RandomBetween2Color = false;
            }


            PlacementParticles.UseRandomQuad = true;

            PlacementParticles.AutoDirection = false;

            PlacementParticles.SetTotalToMake(true, 5000);
            PlacementParticles.RandomFlipX = true;
            PlacementParticles.RandomFlipY = true;

            PlacementParticles.Reset();
            PlacementParticles.Start();

            StartAtX = BeginX;
            StartAtY = BeginY;

            EndAtX = EndX;
            EndAtY = EndY;

            Active = true;

            IsSplashing = false;

            Timer = 0.0f;

            // Start ends in the splash state with Timer at 1, so Update counts down from there at
            // three times TimePassed and the splash lasts 1/3 of elapsed time.
            Timer = 1.0f;
            IsSplashing = true;

            PlacementParticles.SetEmitterToCircle(0.5f, Vector3.Forward);
            PlacementParticles.SetParticleSpeed(1.0f, 5.0f, 1.5f);
            PlacementParticles.SetParticleAge(1.0f, 3.0f);

            PlacementParticles.AutoDirection = true;
            // Slots 0 to 4 shift X by −3.25, −1.9, 0, +1.9 and +3.25; any other slot number stays
            // at EndX. Y is always 1.5 below EndY and Z is 16.
            PlacementParticles.SetPosition(EndAtX, EndAtY - 1.5f, 16);

            if (SlotNumber == 0)
            {
                PlacementParticles.SetPosition(EndAtX - 3.25f, EndAtY - 1.5f, 16);
            }

            if (SlotNumber == 1)
            {
                PlacementParticles.SetPosition(EndAtX - 1.9f, EndAtY - 1.5f, 16);
            }

            if (SlotNumber == 2)
            {
                PlacementParticles.SetPosition(EndAtX + 0.0f, EndAtY - 1.5f, 16);
            }

            if (SlotNumber == 3)
            {
                PlacementParticles.SetPosition(EndAtX + 1.9f, EndAtY - 1.5f, 16);
            }

            if (SlotNumber == 4)
            {
                PlacementParticles.SetPosition(EndAtX + 3.25f, EndAtY - 1.5f, 16);
            }
        }

        public void Update(float TimePassed)
        {
            if (!Active)
                return;

            if (IsSplashing)
            {
                Timer -= TimePassed * 3.0f;

                // When the splash ends, Active goes false and the emitter stops making new
                // particles; Start must be called again to reuse this object.
                if (Timer < 0.0f)
                {
                    Timer = 0.0f;
                    IsSplashing = false;
                    Active = false;
                    PlacementParticles.CanGenerateParticles = false;
                }
            }
            else
            {
                Timer += TimePassed * 2.0f;

                if (Timer >= 1.0f)
                {
                    Timer = 1.0f;
                    IsSplashing = true;
                    PlacementParticles.SetEmitterToCircle(0.5f, Vector3.Forward);
                    PlacementParticles.SetParticleSpeed(1.0f, 5.0f, 1.5f);
                    PlacementParticles.SetParticleAge(0.5f, 1.5f);

                    PlacementParticles.AutoDirection = true;
                }
                else
                {
                    // While moving, the emitter goes in a straight line, for example Timer 0.5
                    // puts it halfway between the start and end points.
                    PlacementParticles.SetPosition(MathHelper.Lerp(StartAtX, EndAtX, Timer), MathHelper.Lerp(StartAtY, EndAtY, Timer), 15);
                }
            }
        }
    }
}
