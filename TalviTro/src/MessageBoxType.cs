/*
 * Two enums: one names the button sets a message box can show, the other names the result it can
 * report; None is the default zero in both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public enum MessageBoxStatus
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Next,
        Back,
        Closed,
        Retry,
    }

    public enum MessageBoxType
    {
        None,
        OK,
        OKCancel,
        YesNo,
        NextBack,
        RetryCancel,
    }
}
