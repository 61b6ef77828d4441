/*
 * Declares an award record (two description texts, a Required number, the UnlockableContent it
 * unlocks, a Display value) and AwardState's ordered stages from None to Done.
 */
using Microsoft.Xna.Framework;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public struct AwardDataStruct
    {
        public string Name;
        public string Description;
        public string Description2;
        public int Required;
        public UnlockableContent Unlocks;
        public int Display;
    }
    enum AwardState { None = 0, IconAppearing, WaitingForGrow, Growing, Showing, FadingText, Shrinking, WaitingForDisappear, IconDisappearing, Done };
}
