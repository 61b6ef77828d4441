/*
 * Shows a two-row choice between a public and a private online room and reports it in
 * MenuItemSelected: 0 for public, 1 for private, -2 for backing out, and -1 while still open. The
 * caller opens it, polls Update each frame, and reads MenuItemSelected after IsOpen turns false.
 * Input comes from MainGame.ActiveController rather than from a controller passed to Open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using TalviTro;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Avatar_Blackjack_Deluxe
{
    public class MP_GetRoomType
    {
        private LANVANIAFrameWindow MainWindow;
        public bool IsOpen;
        private LANVANIAMenu MainMenu;

        /// <summary>
        /// -1 while undecided, -2 when backed out, otherwise the chosen row's OptionData code.
        /// </summary>
        public int MenuItemSelected;

        private int SelectedItem;
        /// <summary>
        /// Updates remaining before the highlight may move again; 0 accepts movement.
        /// </summary>
        private int SelectionTimer;

        int NumberOfMenuItems;
        /// <summary>
        /// Room-type code per row. Only the first two of the ten slots are filled: 0 for public, 1
        /// for private.
        /// </summary>
        int[] OptionData = new int[10];

        public MP_GetRoomType()
        {
            IsOpen = false;

            MainWindow = new LANVANIAFrameWindow();
            MainMenu = new LANVANIAMenu(20, 20, 7, 2, 3, false);
            MainMenu.UseMarker("Windows\\Config\\Marker");
            MainMenu.SetMarkerOffset(0, 5);

            NumberOfMenuItems = 0;


            MainMenu.AddTextItem(NumberOfMenuItems, "Public - Anyone can Join", false);
            OptionData[NumberOfMenuItems] = 0;
            NumberOfMenuItems += 1;

            MainMenu.AddTextItem(NumberOfMenuItems, "Private - Friend and Invites", false);
            OptionData[NumberOfMenuItems] = 1;
            NumberOfMenuItems += 1;

            MainMenu.HighlightColor = new Color(117, 117, 3);
            MainMenu.HighlightColor2 = new Color(235, 235, 7);
            MainMenu.StrobeSelected = true;
            MainMenu.StrobeAmount = 4.0f;
            MainMenu.DisabledColor = new Color(74, 74, 74);

            // The window wraps the menu box with 40 extra pixels in each dimension and is centred.
            // For a 600-wide box on a 1280-wide screen, the window is 640 wide and starts at x
            // 320.
            int ContinueWidth = 40 + (int)MainMenu.SizeBox.X;
            int ContinueHeight = 40 + (int)MainMenu.SizeBox.Y;

            int ContinueLeft = (GameSystem.WindowInfo.ScreenWidth - ContinueWidth) / 2;
            int ContinueTop = (GameSystem.WindowInfo.ScreenHeight - ContinueHeight) / 2;
            MainWindow.CreateNoTitle(ContinueLeft, ContinueTop, ContinueWidth, ContinueHeight, "Windows\\PurpleGrid");
            MainWindow.DimBefore = true;
            MainWindow.SetChild(1, MainMenu);


            // Registers the window in slot 6 of CurrentBobSystem. Open repeats this, so that slot
            // holds this window whenever the menu is shown.
            GameSystem.CurrentBobSystem.SetWindow(6, MainWindow);

            MenuItemSelected = -1;
        }

        public void Close()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);
        }

        /// <summary>
        /// Resets the highlight to Public, the result to -1 and the repeat timer to 0, so a
        /// reopened menu behaves like a new one.
        /// </summary>
        public void Open()
        {
            GameSystem.CurrentBobSystem.SetWindow(6, MainWindow);
            IsOpen = true;
            MainWindow.SetVisible(true);
            SelectedItem = 0;
            MainMenu.SetItemSelected(SelectedItem);

            MenuItemSelected = -1;

            SelectionTimer = 0;


        }

        public void Update(float SecondsPassed)
        {
            // While the Guide is visible no input is read.
            if (Guide.IsVisible)
            {
                return;
            }

            // Back or B gives -2, hides the window and plays the Blip sound.
            if ((GameSystem.CurrentInputSystem.BackPressed(MainGame.ActiveController)) || (GameSystem.CurrentInputSystem.BPressed(MainGame.ActiveController)))
            {
                MenuItemSelected = -2;
                this.Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
            }

            if ((GameSystem.CurrentInputSystem.APressed(MainGame.ActiveController)) || (GameSystem.CurrentInputSystem.StartPressed(MainGame.ActiveController)))
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);


                // Each code returns its own OptionData entry, so the result equals the code. For
                // example, Private gives OptionData[1], which is 1.
                if (OptionData[SelectedItem] == 0)
                {
                    MenuItemSelected = OptionData[0];
                    this.Close();
                    return;
                }

                if (OptionData[SelectedItem] == 1)
                {
                    MenuItemSelected = OptionData[1];
                    this.Close();
                    return;
                }


       
            }

            //Move up and down buttons
            SelectionTimer -= 1;
            // Clamped at 0 so the timer rests at zero while idle. A move sets it to 15, which
            // spaces repeated moves 15 updates apart.
            if (SelectionTimer < 0)
            {
                SelectionTimer = 0;
            }

            if (SelectionTimer == 0)
            {
                if ((GameSystem.CurrentInputSystem.IsDPadDownPressed(MainGame.ActiveController)) || (GameSystem.CurrentInputSystem.GetLeftStickYPosition(MainGame.ActiveController) < 0))
                {
                    // With two rows, Down from row 1 goes to 2, is clamped back to 1, and still
                    // plays Blip. Disabled rows are then stepped over.
                    if (SelectedItem < NumberOfMenuItems)
                    {
                        SelectedItem += 1;
                        if (SelectedItem > NumberOfMenuItems - 1)
                        {
                            SelectedItem = NumberOfMenuItems - 1;
                        }
                        while (MainMenu.Items[SelectedItem].Disabled == true)
                        {
                            SelectedItem += 1;
                        }
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;
                }
                if ((GameSystem.CurrentInputSystem.IsDPadUpPressed(MainGame.ActiveController)) || (GameSystem.CurrentInputSystem.GetLeftStickYPosition(MainGame.ActiveController) > 0))
                {
                    // Up acts only above row 0, then steps back over any disabled rows.
                    if (SelectedItem > 0)
                    {
                        SelectedItem -= 1;
                        if (SelectedItem < 0)
                        {
                            SelectedItem = 0;
                        }
                        while (MainMenu.Items[SelectedItem].Disabled == true)
                        {
                            SelectedItem -= 1;
                        }
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;
                }

                // Keeps the menu's highlight in step with SelectedItem on every update where
                // movement is allowed.
                MainMenu.SetItemSelected(SelectedItem);


            }
        }
    }
}
