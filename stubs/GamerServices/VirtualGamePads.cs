// Stand-in for the console's game controllers: this machine has no gamepad, so SDL virtual game controllers
// are attached and driven from the keyboard of the game window (see README "Stand-ins").
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Keyboard-driven virtual controllers that MonoGame's GamePad reads as Xbox-style pads, attached on the
    /// first update when no real controller is present.
    /// </summary>
    public static class VirtualGamePads
    {
        private const string SdlLibrary = "libSDL2-2.0.so.0";

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SDL_NumJoysticks();

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SDL_JoystickUpdate();

        // SDL's virtual game controller buttons, in SDL's order.
        private static readonly Buttons[] SdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private static readonly (Keys Key, Buttons Button)[] KeyMap =
        {
            (Keys.Enter, Buttons.A), (Keys.A, Buttons.A), (Keys.Back, Buttons.B), (Keys.B, Buttons.B),
            (Keys.X, Buttons.X), (Keys.Y, Buttons.Y), (Keys.Space, Buttons.Start), (Keys.Escape, Buttons.Back),
            (Keys.Up, Buttons.DPadUp), (Keys.Down, Buttons.DPadDown), (Keys.Left, Buttons.DPadLeft),
            (Keys.Right, Buttons.DPadRight), (Keys.Q, Buttons.LeftShoulder), (Keys.E, Buttons.RightShoulder),
            (Keys.Z, Buttons.LeftTrigger), (Keys.C, Buttons.RightTrigger)
        };

        private static IntPtr[] pads;
        private static readonly Buttons[] held = new Buttons[4];
        private static int keyboardPad;

        /// <summary>Holds buttons on a pad until released, as if pressed on its keyboard (triggers held full).</summary>
        public static void Hold(PlayerIndex pad, Buttons buttons)
        {
            held[(int)pad] |= buttons;
        }

        public static void Release(PlayerIndex pad, Buttons buttons)
        {
            held[(int)pad] &= ~buttons;
        }

        public static void Update(Game game)
        {
            if (pads == null)
                Attach();

            KeyboardState keyboard = Keyboard.GetState();
            for (int i = 0; i < pads.Length; i++)
                if (keyboard.IsKeyDown(Keys.F1 + i))
                    keyboardPad = i;

            for (int i = 0; i < pads.Length; i++)
            {
                Buttons buttons = held[i];
                if (i == keyboardPad)
                    foreach (var (key, button) in KeyMap)
                        if (keyboard.IsKeyDown(key))
                            buttons |= button;

                for (int b = 0; b < SdlButtons.Length; b++)
                    SDL_JoystickSetVirtualButton(pads[i], b, (byte)((buttons & SdlButtons[b]) != 0 ? 1 : 0));
                SDL_JoystickSetVirtualAxis(pads[i], 0, Axis(buttons, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight));
                SDL_JoystickSetVirtualAxis(pads[i], 1, Axis(buttons, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown));
                SDL_JoystickSetVirtualAxis(pads[i], 2, Axis(buttons, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight));
                SDL_JoystickSetVirtualAxis(pads[i], 3, Axis(buttons, Buttons.RightThumbstickUp, Buttons.RightThumbstickDown));
                SDL_JoystickSetVirtualAxis(pads[i], 4, (buttons & Buttons.LeftTrigger) != 0 ? short.MaxValue : short.MinValue);
                SDL_JoystickSetVirtualAxis(pads[i], 5, (buttons & Buttons.RightTrigger) != 0 ? short.MaxValue : short.MinValue);
            }
            SDL_JoystickUpdate();
        }

        // How many pads: XNA_STUB_PADS (default 1, at most 4); none when a real controller is present.
        private static void Attach()
        {
            int count = 0;
            if (SDL_NumJoysticks() == 0)
                count = Math.Clamp(int.TryParse(Environment.GetEnvironmentVariable("XNA_STUB_PADS"), out int n) ? n : 1, 0, 4);

            pads = new IntPtr[count];
            for (int i = 0; i < count; i++)
                pads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));

            // MonoGame enumerates pads only on SDL's joystick-added event, which its own loop polls but
            // Game.RunOneFrame does not: enumerate now (it skips joysticks it already knows).
            typeof(Joystick).GetMethod("AddDevices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        // A stick axis from its two directions; SDL's Y axis points down.
        private static short Axis(Buttons buttons, Buttons negative, Buttons positive)
        {
            if ((buttons & negative) != 0)
                return short.MinValue;
            return (buttons & positive) != 0 ? short.MaxValue : (short)0;
        }
    }
}
