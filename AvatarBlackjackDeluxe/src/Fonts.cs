/*
 * Font indices; the final MaxFonts equals the count of fonts before it.
 */
namespace Avatar_Blackjack_Deluxe
{
    public enum Fonts
    {
        LANVANIADefault_23, LANVANIAArial_8, Credits, Nameplate, NameplateSmall, Menu16, Menu24, Menu36, Boulder20, BritannicWhite36,BritannicGold36, Rosewood26, MaxFonts
    };
}
