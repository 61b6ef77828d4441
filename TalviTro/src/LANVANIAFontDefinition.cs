/*
 * Holds the settings of a bitmap font: the image file name, the character set, and a fixed cell
 * width, height and spacing. Optional per-character width and start arrays serve proportional
 * fonts.
 */
namespace TalviTro
{
    public class LANVANIAFontDefinition
    {
        public string Filename;
        public string Characters;

        public int CharacterSpacing;
        public int CharacterWidth;
        public int CharacterHeight;

        public bool Proportional;

        public int[] ProportionalCharacterWidth;
        public int[] ProportionalCharacterStart;

        public LANVANIAFontDefinition()
        {

        }

        public LANVANIAFontDefinition(string fileName, string characters, int characterSpacing, int characterWidth, int characterHeight)
        {
            Filename = fileName;
            Characters = characters;
            CharacterHeight = characterHeight;
            CharacterSpacing = characterSpacing;
            CharacterWidth = characterWidth;
            Proportional = false;
        }

        /// <summary>
        /// Create lets an instance made with the empty constructor be filled in later. Like the
        /// parameterized constructor, it sets only the fixed-width fields and clears Proportional,
        /// leaving the two proportional arrays as they were.
        /// </summary>
        public void Create(string fileName, string characters, int characterSpacing, int characterWidth, int characterHeight)
        {
            Filename = fileName;
            Characters = characters;
            CharacterHeight = characterHeight;
            CharacterSpacing = characterSpacing;
            CharacterWidth = characterWidth;
            Proportional = false;
        }
    }
}
