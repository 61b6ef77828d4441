/*
 * Two enums for a splash sequence: states declared in order from None and Started, through
 * fade-in, showing and fade-out for each of two logos, to Finished, and the two shapes the splash
 * draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public enum LANVANIASplashStates
    {
        None,
        Started,
        LANVANIALogoFadeInStart,
        LANVANIALogoFadeIn,
        LANVANIALogoShowing,
        LANVANIALogoFadeOutStart,
        LANVANIALogoFadeOut,
        ClubLANVANIALogoFadeInStart,
        ClubLANVANIALogoFadeIn,
        ClubLANVANIALogoShowing,
        ClubLANVANIALogoFadeOutStart,
        ClubLANVANIALogoFadeOut,
        Finished,
    }

    public enum LANVANIASplashBobs
    {
        BackgroundShape,
        ClubLANVANIASplashShape,
    }
}
