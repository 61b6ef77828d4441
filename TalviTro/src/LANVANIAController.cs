/*
 * Wraps one gamepad slot, keeping the current and previous polled state. Callers can query held
 * buttons, button releases, trigger pulls, stick and trigger positions, and connection changes.
 * Update must run once per frame before any query. It shifts the state, tracks the connection,
 * re-arms the trigger latches, counts down the left stick block timer and steps the vibration
 * pattern that VibrateController starts. The button queries named Has...BeenPressed report the
 * frame a button goes from pressed to released. The trigger queries instead fire on the pull and
 * stay latched until the trigger returns to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public class LANVANIAController
    {
        /// <summary>
        /// Latest polled state. LastState holds the state from the Update before, and the edge
        /// queries compare the two.
        /// </summary>
        private GamePadState State;
        private GamePadState LastState;
        private bool Connected;
        private bool Disconnected;
        /// <summary>
        /// Trigger latches: true means the trigger has been at zero since it last reported a press,
        /// so the next pull can report again.
        /// </summary>
        private bool LeftTriggerReleased = true;
        private bool RightTriggerReleased = true;
        public PlayerIndex Number;
        /// <summary>
        /// Counts down to zero in Update and is only set from outside this class.
        /// </summary>
        internal double LeftStickBlockTimer;
        /// <summary>
        /// Vibration pattern state: AutoVibrateSide picks the motor, AutoVibrateStep counts
        /// switches and AutoVibrateTimer holds the seconds until the next switch.
        /// </summary>
        private bool AutoVibrate;
        private bool AutoVibrateSide;
        private int AutoVibrateStep;
        private double AutoVibrateTimer;

        /// <summary>
        /// True only for the Update in which the pad went from not connected to connected.
        /// </summary>
        internal bool JustConnected;

        public LANVANIAController(PlayerIndex WhichController)
        {
            Number = WhichController;
            // Reset clears Connected, so if a pad is already attached the first Update reports
            // JustConnected.
            this.Reset();
            // Both states start equal, so no release edge is reported before the first Update.
            LastState = GamePad.GetState(WhichController);
            State = GamePad.GetState(WhichController);
            JustConnected = false;
        }

        public void Reset()
        {
            Connected = false;
            Disconnected = false;
            LeftTriggerReleased = true;
            RightTriggerReleased = true;
            LeftStickBlockTimer = 0.0f;
            JustConnected = false;
        }

        public void ResetButtons()
        {
            // The latches are disarmed, so a trigger held during the reset must drop to zero
            // before it reports again. Both states are re-read, so the edge queries see no change
            // until the next Update.
            LeftTriggerReleased = false;
            RightTriggerReleased = false;

            LastState = GamePad.GetState(Number);
            State = GamePad.GetState(Number);
        }

        public void Update(TimeSpan elapsedTime)
        {
            // The old current state becomes the last state before polling, which is what the edge
            // queries compare against.
            LastState = State;
            State = GamePad.GetState(Number);

            UpdateConnection();

            // Re-arms the latch only at exactly zero; any partial pull keeps it disarmed.
            if (State.Triggers.Left == 0)
                LeftTriggerReleased = true;

            if (State.Triggers.Right == 0)
                RightTriggerReleased = true;

            if (LeftStickBlockTimer > 0.0f)
            {
                LeftStickBlockTimer -= elapsedTime.TotalSeconds;
                // Clamped so the timer never goes negative when a frame overshoots.
                if (LeftStickBlockTimer < 0.0f)
                    LeftStickBlockTimer = 0.0f;
            }

            if (AutoVibrate == true)
            {
                AutoVibrateTimer -= elapsedTime.TotalSeconds;
                // VibrateController sets the timer to 0, so the first switch happens in the next
                // Update.
                if (AutoVibrateTimer <= 0.0f)
                {
                    AutoVibrateTimer = 0.25;
                    // The side flips before use, starting from false, so steps 1 and 3 drive the
                    // first motor and steps 2 and 4 the second. Step 5 stops both. At 0.25 s per
                    // step that is four pulses over about one second.
                    AutoVibrateSide = !AutoVibrateSide;
                    AutoVibrateStep++;
                    if (AutoVibrateStep < 5)
                    {
                        if (AutoVibrateSide == true)
                            GamePad.SetVibration(Number, 1.0f, 0.0f);
                        else
                            GamePad.SetVibration(Number, 0.0f, 1.0f);
                    }
                    else
                    {
                        AutoVibrate = false;
                        GamePad.SetVibration(Number, 0.0f, 0.0f);
                    }
                }
            }
        }

        public void VibrateController()
        {
            // turn it off first to restart the cycle.
            GamePad.SetVibration(Number, 0.0f, 0.0f);

            // A timer of 0 makes the next Update start the pattern at once. Calling this again
            // during a pattern restarts it from step 0.
            AutoVibrate = true;
            AutoVibrateSide = false;
            AutoVibrateStep = 0;
            AutoVibrateTimer = 0;

        }

        private void UpdateConnection()
        {
            // Cleared on every update, so JustConnected lasts one frame.
            JustConnected = false;
            if (Connected == false)
                if (State.IsConnected == true)
                    JustConnected = true;

            if (State.IsConnected == true)
            {
                Connected = true; Disconnected = false; return;
            }

            // Disconnected is set only on the transition from connected. It stays true until the
            // pad reconnects or Reset runs.
            if (Connected == true)
                Disconnected = true;
            Connected = false;
        }

        public bool IsControllerConnected()
        {
            return Connected;
        }

        public bool IsControllerDisconnected()
        {
            return Disconnected;
        }

        public bool HasLeftStickButtonBeenPressed()
        {
            // True only on the frame the button goes from pressed to released, so holding it does
            // not repeat. The other button and DPad queries named Has...BeenPressed follow the
            // same rule.
            if (State.Buttons.LeftStick == ButtonState.Released)
                if (LastState.Buttons.LeftStick == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasStartBeenPressed()
        {
            if (State.Buttons.Start == ButtonState.Released)
                if (LastState.Buttons.Start == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasABeenPressed()
        {
            if (State.Buttons.A == ButtonState.Released)
                if (LastState.Buttons.A == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasRightStickBeenClicked()
        {
            if (State.Buttons.RightStick == ButtonState.Released)
                if (LastState.Buttons.RightStick == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasBBeenPressed()
        {
            if (State.Buttons.B == ButtonState.Released)
                if (LastState.Buttons.B == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasXBeenPressed()
        {
            if (State.Buttons.X == ButtonState.Released)
                if (LastState.Buttons.X == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasYBeenPressed()
        {
            if (State.Buttons.Y == ButtonState.Released)
                if (LastState.Buttons.Y == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasBackBeenPressed()
        {
            if (State.Buttons.Back == ButtonState.Released)
                if (LastState.Buttons.Back == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasRightBumperBeenPressed()
        {
            if (State.Buttons.RightShoulder == ButtonState.Released)
                if (LastState.Buttons.RightShoulder == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasLeftBumperBeenPressed()
        {
            if (State.Buttons.LeftShoulder == ButtonState.Released)
                if (LastState.Buttons.LeftShoulder == ButtonState.Pressed)
                    return true;
            return false;
        }

        /// <summary>
        /// Reports the button held in the current state, with no edge detection, like the other
        /// Is...Pressed queries.
        /// </summary>
        public bool IsLeftBumperPressed()
        {
            if (State.Buttons.LeftShoulder == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsRightBumperPressed()
        {
            if (State.Buttons.RightShoulder == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool HasDPadUpBeenPressed()
        {
            if (State.DPad.Up == ButtonState.Released)
                if (LastState.DPad.Up == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasDPadDownBeenPressed()
        {
            if (State.DPad.Down == ButtonState.Released)
                if (LastState.DPad.Down == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasDPadLeftBeenPressed()
        {
            if (State.DPad.Left == ButtonState.Released)
                if (LastState.DPad.Left == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool HasDPadRightBeenPressed()
        {
            if (State.DPad.Right == ButtonState.Released)
                if (LastState.DPad.Right == ButtonState.Pressed)
                    return true;
            return false;
        }

        public bool IsDPadLeftPressed()
        {
            if (State.DPad.Left == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsDPadRightPressed()
        {
            if (State.DPad.Right == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsDPadUpPressed()
        {
            if (State.DPad.Up == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsDPadDownPressed()
        {
            if (State.DPad.Down == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsAPressed()
        {
            if (State.Buttons.A == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsBPressed()
        {
            if (State.Buttons.B == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsXPressed()
        {
            if (State.Buttons.X == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool IsYPressed()
        {
            if (State.Buttons.Y == ButtonState.Pressed)
                return true;
            return false;
        }

        public bool HasLeftTriggerBeenPressed()
        {
            // Unlike the buttons, this fires on the pull. The first nonzero reading while armed
            // returns true and disarms the latch, so repeated calls in the same frame return
            // false.
            if (State.Triggers.Left != 0)
                if (LeftTriggerReleased == true)
                {
                    LeftTriggerReleased = false;
                    return true;
                }

            return false;
        }

        public bool HasRightTriggerBeenPressed()
        {
            if (State.Triggers.Right != 0)
                if (RightTriggerReleased == true)
                {
                    RightTriggerReleased = false;
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Raw trigger value from the current state, with no latch or threshold.
        /// </summary>
        public float GetRightTriggerPosition()
        {
            return State.Triggers.Right;
        }

        public float GetLeftTriggerPosition()
        {
            return State.Triggers.Left;
        }

        /// <summary>
        /// Raw stick axis from the current state.
        /// </summary>
        public float GetLeftStickXPosition()
        {
            return State.ThumbSticks.Left.X;
        }

        public float GetLeftStickYPosition()
        {
            return State.ThumbSticks.Left.Y;
        }

        public float GetRightStickXPosition()
        {
            return State.ThumbSticks.Right.X;
        }

        public float GetRightStickYPosition()
        {
            return State.ThumbSticks.Right.Y;
        }
    }
}
