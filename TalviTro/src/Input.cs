/*
 * Gathers four gamepads, a mouse and the keyboard into one input hub, and runs a staged prompt for
 * choosing a storage device. Update must run once per frame before any query, because it polls
 * every controller and takes the keyboard snapshot that all keyboard queries read. Each keyboard
 * Pressed method reports a key only once per key-down and is re-armed only when a later Update
 * sees the key up. The any-controller queries scan players One to Four in order and record the
 * first match in LastControllerPressed. StorageDeviceSelector is a stage machine advanced by its
 * Update and by Guide callbacks, and it reaches the input hub through
 * GameSystem.CurrentInputSystem.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// Per-player calls index Controller with (int)Which. Any-controller calls scan all four slots
    /// and stop at the first hit.
    /// </summary>
    public class LANVANIAInputSystem
    {
        /// <summary>
        /// Updated from Update every frame alongside the gamepads.
        /// </summary>
        public LANVANIAMouse MouseController = new LANVANIAMouse();
        /// <summary>
        /// A field rather than a local, so the constructor, Update, ResetControllers and the Start
        /// and Back scans all share this one loop index.
        /// </summary>
        int i;
        /// <summary>
        /// Holds one controller per player, with slot n matching PlayerIndex value n (One is 0,
        /// Four is 3). Every per-player method depends on that ordering.
        /// </summary>
        LANVANIAController[] Controller;
        KeyboardState KBState;
        /// <summary>
        /// Each Released flag is true once Update has seen its key up, so the next key-down counts
        /// as a new press. Only ESC is set true in the constructor. The rest start false, so a key
        /// held from before the first Update reports nothing until it has been let go once.
        /// </summary>
        bool Keyboard_ESC_Released;
        bool Keyboard_Space_Released;
        bool Keyboard_Enter_Released;
        bool Keyboard_Up_Released;
        bool Keyboard_Down_Released;
        bool Keyboard_Left_Released;
        bool Keyboard_Right_Released;
        bool Keyboard_Control_Released;

        public bool PauseUpdate = false;
        /// <summary>
        /// When true, StartAutoVibrate returns without touching the controller.
        /// </summary>
        public bool DisableAutoVibrate = false;

        /// <summary>
        /// Only the any-controller methods write this. It holds the Number of the first controller,
        /// in slot order, that matched, and it keeps its old value when nothing matches, which
        /// starts as PlayerIndex.One.
        /// </summary>
        public PlayerIndex LastControllerPressed;
        public LANVANIAInputSystem()
        {
            if (PauseUpdate == true) return;
            // Listed in player order so that Controller[(int)p] is player p. Reset is then called
            // on each one before first use.
            Controller = new LANVANIAController[4] { new LANVANIAController(PlayerIndex.One), new LANVANIAController(PlayerIndex.Two), new LANVANIAController(PlayerIndex.Three), new LANVANIAController(PlayerIndex.Four) };
            for (i = 0; i < Controller.Length; i++)
            {
                Controller[i].Reset();
            }
            // Arms ESC at once, so an Escape press in the first frame is reported.
            Keyboard_ESC_Released = true;
        }

        void Reset(PlayerIndex Which)
        {
            Controller[(int)Which].Reset();
        }

        /// <summary>
        /// Sends the vibrate request to the chosen player's controller unless DisableAutoVibrate is
        /// set.
        /// </summary>
        public void StartAutoVibrate(PlayerIndex Which)
        {
            if (DisableAutoVibrate == true) return;
            Controller[(int)Which].VibrateController();
        }

        /// <summary>
        /// Calls ResetButtons on all four controllers. StorageDeviceSelector calls it when the user
        /// picks "Don't Save".
        /// </summary>
        public void ResetControllers()
        {
            for (i = 0; i < Controller.Length; i++)
            {
                Controller[i].ResetButtons();
            }
        }

        public KeyboardState GetKeyboardState()
        {
            return KBState;
        }
        /// <summary>
        /// The order is all controllers, then the mouse, then the keyboard snapshot, and
        /// elapsedTime goes to each controller and the mouse. Queries made between two Update calls
        /// all see the same state.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            for (i = 0; i < Controller.Length; i++)
            {
                Controller[i].Update(elapsedTime);
            }

            MouseController.Update(elapsedTime);

            
            // The snapshot is taken once here, and every Keyboard_*_Pressed method and
            // GetKeyboardState read this copy, not live hardware.
            KBState = Keyboard.GetState();
            // Re-arms each key only when it is seen up. For example, with Escape held over frames
            // 1 to 3 and Keyboard_Escape_Pressed called each frame, frame 1 returns true and
            // clears the flag, frames 2 and 3 return false, and after the key is up at frame 4 the
            // next key-down returns true again.
            if (!KBState.IsKeyDown(Keys.Escape)) Keyboard_ESC_Released = true;
            if (!KBState.IsKeyDown(Keys.Enter)) Keyboard_Enter_Released = true;
            if (!KBState.IsKeyDown(Keys.Space)) Keyboard_Space_Released = true;
            if (!KBState.IsKeyDown(Keys.Up)) Keyboard_Up_Released = true;
            if (!KBState.IsKeyDown(Keys.Down)) Keyboard_Down_Released = true;
            if (!KBState.IsKeyDown(Keys.Left)) Keyboard_Left_Released = true;
            if (!KBState.IsKeyDown(Keys.Right)) Keyboard_Right_Released = true;
            // Control counts as released only when both left and right Control are up, so moving
            // from one Control key to the other while holding does not produce a second press.
            if (!KBState.IsKeyDown(Keys.LeftControl) && !KBState.IsKeyDown(Keys.RightControl)) Keyboard_Control_Released = true;

        }
      
        /// <summary>
        /// Passes the connection check to the chosen player's controller.
        /// </summary>
        public bool IsControllerConnected(PlayerIndex Which)
        {
            return Controller[(int)Which].IsControllerConnected();
        }
        public bool IsControllerDisconnected(PlayerIndex Which)
        {
            return Controller[(int)Which].IsControllerDisconnected();
        }
        /// <summary>
        /// Scans One to Four and returns at the first controller reporting Start. Controllers after
        /// it are not queried on that call, and LastControllerPressed names the one that matched.
        /// </summary>
        public bool HasStartBeenPressedOnAnyController()
        {
            for (i = 0; i < Controller.Length; i++)
            {
                if (Controller[i].HasStartBeenPressed())
                {
                    LastControllerPressed = Controller[i].Number;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Moves only past a small dead zone (X below -0.1), and only when this controller's
        /// LeftStickBlockTimer is exactly 0. On success the timer is set to BlockCounter. The timer
        /// is shared by all four directions, so a left move also blocks up, down and right until it
        /// is back at zero. With BlockCounter 0 the timer stays 0 and every call while the stick is
        /// held returns true.
        /// </summary>
        public bool LeftStickPressedLeft(PlayerIndex Which, double BlockCounter)
        {
            if (GetLeftStickXPosition(Which) < -0.1f && Controller[(int)Which].LeftStickBlockTimer == 0)
            {
                Controller[(int)Which].LeftStickBlockTimer = BlockCounter;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of the left check: X above 0.1, with the same shared block timer.
        /// </summary>
        public bool LeftStickPressedRight(PlayerIndex Which, double BlockCounter)
        {
            if (GetLeftStickXPosition(Which) > 0.1f && Controller[(int)Which].LeftStickBlockTimer == 0)
            {
                Controller[(int)Which].LeftStickBlockTimer = BlockCounter;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Up is positive Y here (Y above 0.1), with the same shared block timer.
        /// </summary>
        public bool LeftStickPressedUp(PlayerIndex Which, double BlockCounter)
        {
            if (GetLeftStickYPosition(Which) > 0.1f && Controller[(int)Which].LeftStickBlockTimer == 0)
            {
                Controller[(int)Which].LeftStickBlockTimer = BlockCounter;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Down is negative Y (Y below -0.1), with the same shared block timer.
        /// </summary>
        public bool LeftStickPressedDown(PlayerIndex Which, double BlockCounter)
        {
            if (GetLeftStickYPosition(Which) < -0.1f && Controller[(int)Which].LeftStickBlockTimer == 0)
            {
                Controller[(int)Which].LeftStickBlockTimer = BlockCounter;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Same first-match scan as the Start version, using the Back button.
        /// </summary>
        public bool HasBackBeenPressedOnAnyController()
        {
            for (i = 0; i < Controller.Length; i++)
            {
                if (Controller[i].HasBackBeenPressed())
                {
                    LastControllerPressed = Controller[i].Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans slots in order with foreach and stops at the first controller reporting A,
        /// recording its Number.
        /// </summary>
        public bool HasABeenPressedOnAnyController()
        {
            foreach(LANVANIAController Cont in Controller)
            {
                if (Cont.HasABeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        public bool HasXBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasXBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        public bool HasYBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasYBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// D-pad scans follow the same first-match pattern and record the matching controller.
        /// </summary>
        public bool HasDPadUpBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasDPadUpBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        public bool HasDPadDownBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasDPadDownBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        public bool HasDPadLeftBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasDPadLeftBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        public bool HasDPadRightBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasDPadRightBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bumper scans follow the same first-match pattern.
        /// </summary>
        public bool HasLeftBumperBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasLeftBumperBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }
        
        public bool HasRightBumperBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasRightBumperBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The joystick scans use a wider threshold of 0.25 and no block timer. They return true on
        /// every call while a stick is held, unlike the LeftStickPressed methods, which are
        /// throttled. Down is Y below -0.25.
        /// </summary>
        public bool IsLeftJoystickDownBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.GetLeftStickYPosition() < -0.25f)
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Up is Y above 0.25 on any controller.
        /// </summary>
        public bool IsLeftJoystickUpBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.GetLeftStickYPosition() > 0.25f)
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Left is X below -0.25 on any controller.
        /// </summary>
        public bool IsLeftJoystickLeftBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.GetLeftStickXPosition() < -0.25f)
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Right is X above 0.25 on any controller.
        /// </summary>
        public bool IsLeftJoystickRightBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.GetLeftStickXPosition() > 0.25f)
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// First-match scan for B, recording the matching controller.
        /// </summary>
        public bool HasBBeenPressedOnAnyController()
        {
            foreach (LANVANIAController Cont in Controller)
            {
                if (Cont.HasBBeenPressed())
                {
                    LastControllerPressed = Cont.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The per-player wrappers below pass straight through to slot (int)Which and change no
        /// state here. Their answers come from the controller's state as of the last Update.
        /// </summary>
        public bool StartPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasStartBeenPressed();
        }
        public bool APressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasABeenPressed();
        }
        public bool RightStickClicked(PlayerIndex Which)
        {
            return Controller[(int)Which].HasRightStickBeenClicked();
        }
        public bool HasLeftStickButtonPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasLeftStickButtonBeenPressed();
        }
        public bool BPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasBBeenPressed();
        }
        public bool XPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasXBeenPressed();
        }
        public bool YPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasYBeenPressed();
        }
        public bool LeftBumperPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasLeftBumperBeenPressed();
        }
        public bool BackPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasBackBeenPressed();
        }
        public bool RightBumperPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasRightBumperBeenPressed();
        }
        public bool DPadUpPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasDPadUpBeenPressed();
        }
        public bool DPadRightPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasDPadRightBeenPressed();
        }
        public bool DPadDownPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasDPadDownBeenPressed();
        }
        public bool DPadLeftPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasDPadLeftBeenPressed();
        }
        public bool LeftTriggerPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasLeftTriggerBeenPressed();
        }
        /// <summary>
        /// Reads the controller's JustConnected field directly rather than calling a method.
        /// </summary>
        public bool JustConnected(PlayerIndex Which)
        {
            return Controller[(int)Which].JustConnected;
        }
        public bool RightTriggerPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].HasRightTriggerBeenPressed();
        }
        /// <summary>
        /// Trigger and stick positions are returned exactly as the controller reports them, with no
        /// dead zone applied here.
        /// </summary>
        public float GetLeftTriggerPosition(PlayerIndex Which)
        {
            return Controller[(int)Which].GetLeftTriggerPosition();
        }
        public float GetRightTriggerPosition(PlayerIndex Which)
        {
            return Controller[(int)Which].GetRightTriggerPosition();
        }

        public float GetLeftStickXPosition(PlayerIndex Which)
        {
            return Controller[(int)Which].GetLeftStickXPosition();
        }
        public float GetLeftStickYPosition(PlayerIndex Which)
        {
            return Controller[(int)Which].GetLeftStickYPosition();
        }
        public float GetRightStickXPosition(PlayerIndex Which)
        {
            return Controller[(int)Which].GetRightStickXPosition();
        }
        public float GetRightStickYPosition(PlayerIndex Which)
        {
            return Controller[(int)Which].GetRightStickYPosition();
        }

        /// <summary>
        /// These Is methods call the controller's Is queries, which are separate from the
        /// Has...BeenPressed queries used above.
        /// </summary>
        public bool IsDPadRightPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsDPadRightPressed();
        }
        public bool IsDPadLeftPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsDPadLeftPressed();
        }
        public bool IsDPadUpPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsDPadUpPressed();
        }
        public bool IsDPadDownPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsDPadDownPressed();
        }
        public bool IsLeftBumperPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsLeftBumperPressed();
        }
        public bool IsRightBumperPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsRightBumperPressed();
        }
        public bool IsAPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsAPressed();
        }
        public bool IsBPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsBPressed();
        }
        public bool IsXPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsXPressed();
        }
        public bool IsYPressed(PlayerIndex Which)
        {
            return Controller[(int)Which].IsYPressed();
        }
        
        public int GetMouseX()
        {
            return 0;
        }
        public int GetMouseY()
        {
            return 0;
        }

        /// <summary>
        /// Checks to see if someone pressed ESC on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Escape_Pressed()
        {
            // Reports a press only when the key is down and the flag is armed, then clears the
            // flag. A second call in the same frame therefore returns false, so only the first
            // caller each frame sees the press.
            if (Keyboard_ESC_Released == true)
            {
                if (KBState.IsKeyDown(Keys.Escape) == true)
                {
                    Keyboard_ESC_Released = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if someone pressed the Up key on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Up_Pressed()
        {
            // The same one-shot edge check for the Up arrow, re-armed by Update.
            if (Keyboard_Up_Released == true)
            {
                if (KBState.IsKeyDown(Keys.Up) == true)
                {
                    Keyboard_Up_Released = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if someone pressed the Down key on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Down_Pressed()
        {
            // The same one-shot edge check for the Down arrow.
            if (Keyboard_Down_Released == true)
            {
                if (KBState.IsKeyDown(Keys.Down) == true)
                {
                    Keyboard_Down_Released = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if someone pressed the Left key on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Left_Pressed()
        {
            // The same one-shot edge check for the Left arrow.
            if (Keyboard_Left_Released == true)
            {
                if (KBState.IsKeyDown(Keys.Left) == true)
                {
                    Keyboard_Left_Released = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if someone pressed the Right key on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Right_Pressed()
        {
            // The same one-shot edge check for the Right arrow.
            if (Keyboard_Right_Released == true)
            {
                if (KBState.IsKeyDown(Keys.Right))
                {
                    Keyboard_Right_Released = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if someone pressed the Control key on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Control_Pressed()
        {
            // Either Control key fires it. The flag re-arms only when both are up, as set in
            // Update.
            if (Keyboard_Control_Released == true)
            {
                if (KBState.IsKeyDown(Keys.LeftControl) || KBState.IsKeyDown(Keys.RightControl))
                {
                    Keyboard_Control_Released = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if someone pressed Enter on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Enter_Pressed()
        {
            // The same one-shot edge check for Enter.
            if (Keyboard_Enter_Released == true)
            {
                if (KBState.IsKeyDown(Keys.Enter) == true)
                {
                    Keyboard_Enter_Released = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks to see if someone pressed Space on the keyboard
        /// </summary>
        /// <returns></returns>
        public bool Keyboard_Space_Pressed()
        {
            // The same one-shot edge check for Space.
            if (Keyboard_Space_Released == true)
            {
                if (KBState.IsKeyDown(Keys.Space) == true)
                {
                    Keyboard_Space_Released = false;
                    return true;
                }
            }
            return false;
        }

    }

    /// <summary>
    /// Stage values are 0 (open the selector), 1 (waiting for the selector), 2 (ask whether to go
    /// on without saving), 3 (waiting for that box) and 10 (done). Stages 1 and 3 do nothing in
    /// Update. They wait for a Guide callback to write the next stage, so Update must keep being
    /// called while IsActive is true.
    /// </summary>
    public class StorageDeviceSelector
    {
        /// <summary>
        /// True means no player owns the prompt. The selector then opens without a player, and the
        /// confirmation box goes to the first connected controller.
        /// </summary>
        private bool NoController = true;
        private PlayerIndex Controller;
        private int Stage = 0;
        /// <summary>
        /// Written by the selector callback. Null at finish means the user chose not to save, or no
        /// controller was connected to ask.
        /// </summary>
        internal StorageDevice Storage;
        internal bool IsActive = false;
        internal bool Finished = false;
        /// <summary>
        /// The default text for the confirmation box. A Start call replaces it only with a
        /// non-empty message, and the replacement persists into later Start calls.
        /// </summary>
        string Message = "You did not select a storage device. Your music and sound settings will not be saved.";
        
        public StorageDeviceSelector()
        {
            NoController = true;
            Controller = PlayerIndex.One;
            Stage = 0;
            Storage = null;
            IsActive = false;
        }
      
        /// <summary>
        /// Restarts the machine at stage 0 with no owning player. Storage keeps its old value until
        /// the selector callback overwrites it.
        /// </summary>
        internal void Start(string message)
        {
            Finished = false;
            NoController = true;
            Stage = 0;
            IsActive = true;
            // Null is treated like an empty string, so either one keeps the current Message.
            if (message == null) message = "";
            if (message != "")
                Message = message;
        }

        /// <summary>
        /// Restarts the machine so that both the selector and the confirmation box belong to player
        /// c.
        /// </summary>
        internal void Start(PlayerIndex c, string message)
        {
            Finished = false;
            Controller = c;
            Stage = 0;
            IsActive = true;
            NoController = false;
            if(message == null) message = "";
            if (message != "")
                Message = message;
        }
        /// <summary>
        /// Called by the Guide when the selector closes. The stage it writes is acted on by the
        /// next Update.
        /// </summary>
        public void FinishedSetStorageDevice(IAsyncResult result)
        {
            
            Storage = Guide.EndShowStorageDeviceSelector(result);
            if (Storage == null)
            {
                Stage = 2; //No storage was selected. Ask the user if the game should proceed.
            }
            else
            {
                Stage = 10; //A storage device was selected. Accept it
            }
        }

        /// <summary>
        /// The callback for the confirmation box.
        /// </summary>
        public void FinishedStorageMessageBox(IAsyncResult result)
        {
            //Work out which button was selected (0 or 1)
            if (Guide.EndShowMessageBox(result) == 1)
            {
                // Clears button state on every controller before the machine finishes without
                // storage.
                GameSystem.CurrentInputSystem.ResetControllers();
                Stage = 10; //Continue without a storage device
            }
            else
            {
                Stage = 0; //try again
            }
        }
        internal void Update()
        {

            if (Stage == 0) //No Storage Device selected - Prompt to select one.
            {
                if (NoController == true)
                {
                    try
                    {
                        // The stage is set to 1 before the Begin call, so Update does not reopen
                        // the selector while it is showing and does not overwrite the stage a
                        // callback writes. If the call throws, the stage returns to 0 and the next
                        // Update retries.
                        Stage = 1;
                        Guide.BeginShowStorageDeviceSelector(FinishedSetStorageDevice, null);

                    }
                    catch { Stage = 0; }
                }
                else
                {
                    try
                    {
                        Stage = 1;
                        // Same as the no-player branch, but the selector is opened for the owning
                        // player.
                        Guide.BeginShowStorageDeviceSelector(Controller, FinishedSetStorageDevice, null);
                    }
                    catch { Stage = 0; }
                }
                return;
            }
            // Buttons are "Select Storage" at index 0 and "Don't Save" at index 1. The focus
            // argument 1 puts the initial focus on "Don't Save", and the "A" state object is not
            // read by the callback.
            if (Stage == 2) //Storage Device Not Selected - Prompt for bypass, otherwise, return to stage 0
            {
                if (NoController == true)
                {
                    try
                    {
                        // Shows the box to the first connected controller, checked in the order
                        // One, Two, Three, Four. If none is connected, it jumps to 10 with Storage
                        // left null. A throw returns the stage to 2 for a retry.
                        Stage = 3;
                        if (GameSystem.CurrentInputSystem.IsControllerConnected(PlayerIndex.One) == true)
                            Guide.BeginShowMessageBox(PlayerIndex.One, "Are you sure?", Message, new string[] { "Select Storage", "Don't Save" }, 1, MessageBoxIcon.Alert, FinishedStorageMessageBox, "A");
                        else
                            if (GameSystem.CurrentInputSystem.IsControllerConnected(PlayerIndex.Two) == true)
                                Guide.BeginShowMessageBox(PlayerIndex.Two, "Are you sure?", Message, new string[] { "Select Storage", "Don't Save" }, 1, MessageBoxIcon.Alert, FinishedStorageMessageBox, "A");
                            else
                                if (GameSystem.CurrentInputSystem.IsControllerConnected(PlayerIndex.Three) == true)
                                    Guide.BeginShowMessageBox(PlayerIndex.Three, "Are you sure?", Message, new string[] { "Select Storage", "Don't Save" }, 1, MessageBoxIcon.Alert, FinishedStorageMessageBox, "A");
                                else
                                    if (GameSystem.CurrentInputSystem.IsControllerConnected(PlayerIndex.Four) == true)
                                        Guide.BeginShowMessageBox(PlayerIndex.Four, "Are you sure?", Message, new string[] { "Select Storage", "Don't Save" }, 1, MessageBoxIcon.Alert, FinishedStorageMessageBox, "A");
                                    else
                                        Stage = 10; //Somehow, there's no controller. End here.

                    }
                    catch { Stage = 2; }
                }
                else
                {
                    try
                    {
                        Stage = 3;
                        // The owning player gets the box directly, with no connection check.
                        Guide.BeginShowMessageBox(Controller, "Are you sure?", Message, new string[] { "Select Storage", "Don't Save" }, 1, MessageBoxIcon.Alert, FinishedStorageMessageBox, "A");
                    }
                    catch { Stage = 2; }
                }
                return;
            }
            // Sets Finished and clears IsActive. Further Update calls at stage 10 just apply them
            // again until Start resets the stage.
            if (Stage == 10) //We're done, get out.
            {
                Finished = true;
                IsActive = false;
            }
        }
    }
}
