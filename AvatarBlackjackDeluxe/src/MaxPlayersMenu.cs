/*
 * Centred modal menu in which one controller picks the largest number of players from 4, 8, 16, 24
 * and 31. Open starts it on the last entry. The caller runs Update each frame and then reads
 * MenuItemSelected: -1 while still open, -2 when cancelled by Back, B or the gamer signing out, or
 * the chosen player count after A or Start. The highlighted row is kept in SelectedItem and copied
 * to the menu widget, and OptionData maps that row to its count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class MaxPlayersMenu
    {
        private LANVANIAFrameWindow MainWindow;
        public bool IsOpen;
        private LANVANIAMenu MainMenu;
        /// <summary>
        /// Result for the caller: -1 pending, -2 cancelled, otherwise a value taken from
        /// OptionData.
        /// </summary>
        public int MenuItemSelected;
        public PlayerIndex ActiveController;
        private int SelectionTimer;
        private int NumberOfMenuItems;
        private LANVANIAWindow_Text Title;
        /// <summary>
        /// Player count for each menu row, filled in the order the rows are added.
        /// </summary>
        private int[] OptionData = new int[10];
        /// <summary>
        /// Highlighted row; Open resets it to 4.
        /// </summary>
        private int SelectedItem = 6;
        

        public MaxPlayersMenu()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();
           

            Title = new LANVANIAWindow_Text();
            Title.SetUp(19, 5, LocalizedStrings.MaxPlayers + ":", 7, Color.Yellow);

            MainMenu = new LANVANIAMenu(130, 60, 7, 5, 3, false);
            
            // Each row's index is NumberOfMenuItems at the moment it is added, so the row text and
            // OptionData stay in step.
            NumberOfMenuItems = 0;
            MainMenu.AddTextItem(NumberOfMenuItems, "4", false);
            OptionData[NumberOfMenuItems] = 4;
            NumberOfMenuItems ++;
            
            MainMenu.AddTextItem(NumberOfMenuItems, "8", false);
            OptionData[NumberOfMenuItems] = 8;
            NumberOfMenuItems ++;

            MainMenu.AddTextItem(NumberOfMenuItems, "16", false);
            OptionData[NumberOfMenuItems] = 16;
            NumberOfMenuItems ++;

            MainMenu.AddTextItem(NumberOfMenuItems, "24", false);
            OptionData[NumberOfMenuItems] = 24;
            NumberOfMenuItems ++;

            MainMenu.AddTextItem(NumberOfMenuItems, "31", false);
            OptionData[NumberOfMenuItems] = 31;
            NumberOfMenuItems ++;
            
            
            
            MainMenu.HighlightColor = new Color(117, 117, 3);
            MainMenu.HighlightColor2 = new Color(235, 235, 7);

            MainMenu.StrobeSelected = true;
            MainMenu.StrobeAmount = 4.0F;
            MainMenu.DisabledColor = new Color(74, 74, 74);
            // The size adds a 40 margin to the title width and to the menu height, plus 50 more in
            // height, and the position values centre that size on the screen.
            int Width = 40 + (int) Title.SizeBox.X;
            int Height = 40 + (int) MainMenu.SizeBox.Y + 50;
            int PositionX = (GameSystem.WindowInfo.ScreenWidth - Width) / 2;
            int PositionY = (GameSystem.WindowInfo.ScreenHeight - Height) / 2;
            MainWindow.CreateNoTitle(PositionX, PositionY, Width, Height, "Windows\\PurpleGrid");
            MainWindow.DimBefore = true;

            MainWindow.SetChild(1, Title);
            MainWindow.SetChild(2, MainMenu);
            // Registered once in Bob slot 27; Open and Close only change its visibility.
            GameSystem.CurrentBobSystem.SetWindow(27, MainWindow);
            MenuItemSelected = -1;
        }

        public void Close()
        {
           IsOpen = false;
           MainWindow.SetVisible(false);
           GameSystem.CurrentInputSystem.ResetControllers();
          
        }

        public void Open(PlayerIndex pi)
        {
            IsOpen = true;
            MainWindow.SetVisible(true);
            // Row 4 is the last entry, 31 players.
            SelectedItem = 4;
            MainMenu.SetItemSelected(SelectedItem);
            
            
            MenuItemSelected = -1;
            ActiveController = pi;
            SelectionTimer = 0;

            // Only a gamer signed in on that controller gets a presence update.
            SignedInGamer myself = Gamer.SignedInGamers[pi];
            if (myself != null)
            {
                myself.Presence.PresenceMode = (GamerPresenceMode) 46;
            }
        }

        public void Update(float SecondsPassed)
        {
            // Signing out counts as a cancel, the same as Back or B.
            if (Gamer.SignedInGamers[ActiveController] == null)
            {
                MenuItemSelected = -2;
                Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                MainGame.GameSystem.InputSystem.ResetControllers();
            }
            if (GameSystem.CurrentInputSystem.BackPressed(ActiveController) ||
                GameSystem.CurrentInputSystem.BPressed(ActiveController))
            {
                MenuItemSelected = -2;
                Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                MainGame.GameSystem.InputSystem.ResetControllers();
            }
            if (GameSystem.CurrentInputSystem.APressed(ActiveController) ||
                GameSystem.CurrentInputSystem.StartPressed(ActiveController))
            {
                // The return below skips navigation, so the count used is the one for the row
                // shown when A or Start was pressed.
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                Close();
                MenuItemSelected = OptionData[SelectedItem];
                return;
            }



            // While the D-pad or stick is held, it moves the selection at most once every 15
            // Update calls.
            SelectionTimer--;
            if (SelectionTimer < 0)
            {
                SelectionTimer = 0;
            }
            if (SelectionTimer == 0)
            {
                if (GameSystem.CurrentInputSystem.IsDPadDownPressed(ActiveController) == true ||
                    GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) < 0.0F)
                {
                    // Moves down only when there is a row below; at the last row nothing changes.
                    if (SelectedItem < NumberOfMenuItems - 1)
                    {
                        SelectedItem ++;
                        if (SelectedItem > NumberOfMenuItems)
                        {
                            SelectedItem = NumberOfMenuItems;
                        }
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;
                }
                if (GameSystem.CurrentInputSystem.IsDPadUpPressed(ActiveController) == true ||
                    GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) > 0.0F)
                {
                    // Moves up only when there is a row above; at row 0 nothing changes.
                    if (SelectedItem > 0)
                    {
                        SelectedItem --;
                        if (SelectedItem < 0)
                        {
                            SelectedItem = 0;
                        }
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;
                }
                // The widget highlight is refreshed only when the repeat timer is at zero.
                MainMenu.SetItemSelected(SelectedItem);
                
            }
        }
    }
}
