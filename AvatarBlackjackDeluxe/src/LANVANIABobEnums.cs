/*
 * Index enums for drawable objects and the shapes they use; each ends with MAX, which as the last
 * default-numbered member equals the count of members before it.
 */
namespace Avatar_Blackjack_Deluxe
{
    public enum GameBobs { Background, TitleBackground, ForeGround,Copyright1, Copyright2, NamePlates,DealerPIPTextBackground, DealerPIPText, TutorialOverlay, UI_NamePlate, GamerTag, NamePlateIcon, NameplateMoney, NameplateSplitHand, NameplateMainHand, UI_Saving, AwardBox, TitleSafe,  MAX }
    /// <summary>
    /// Names shared with GameBobs have different numbers here (TitleBackground is 1 in GameBobs and
    /// 2 in GameShapes), so values from the two enums are not interchangeable.
    /// </summary>
    public enum GameShapes { Reserved, Reserved2, TitleBackground, ForeGround, Copyright1, Copyright2, DealerPIPTextBackground, TutorialOverlay, UI_Saving, UI_NamePlate, NamePlateIcon, TitleSafe, 
                            /// <summary>
                            /// CardShapesStart through CardShapesStart52 are 52 consecutive values,
                            /// so CardShapesStart + n for n from 0 to 51 reaches each of them.
                            /// </summary>
                            CardShapesStart,CardShapesStart2,CardShapesStart3,CardShapesStart4,CardShapesStart5,CardShapesStart6,CardShapesStart7,CardShapesStart8,CardShapesStart9,CardShapesStart10,
                            CardShapesStart11, CardShapesStart12,CardShapesStart13,CardShapesStart14,CardShapesStart15,CardShapesStart16,CardShapesStart17,CardShapesStart18,CardShapesStart19,CardShapesStart20,
                            CardShapesStart21,CardShapesStart22,CardShapesStart23,CardShapesStart24,CardShapesStart25,CardShapesStart26,CardShapesStart27,CardShapesStart28,CardShapesStart29,CardShapesStart30,
                            CardShapesStart31,CardShapesStart32,CardShapesStart33,CardShapesStart34,CardShapesStart35,CardShapesStart36,CardShapesStart37,CardShapesStart38,CardShapesStart39,CardShapesStart40,
                            CardShapesStart41,CardShapesStart42,CardShapesStart43,CardShapesStart44,CardShapesStart45,CardShapesStart46,CardShapesStart47,CardShapesStart48,CardShapesStart49,CardShapesStart50,
                            CardShapesStart51,CardShapesStart52,MAX }
}
