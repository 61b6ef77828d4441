/*
 * Builds a scoreboard panel of stacked name plates and fills it with the players currently playing
 * when it is opened. The constructor creates every plate, icon and text element once and registers
 * the panel, hidden, in slot 2 of CurrentBobSystem. Open hides all plates, then shows and fills
 * one plate per playing player in order. The contents are a snapshot taken at Open; Update only
 * closes the panel once GamePlay.ScoresVisible is false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class OnlineScores
    {
        public LANVANIAFrameWindow MainWindow;

        public bool IsOpen;

        LANVANIAFrameWindow[] Plates = new LANVANIAFrameWindow[8];
        LANVANIAPictureWindow[] Icons = new LANVANIAPictureWindow[8];
        LANVANIAPictureWindow Background = new LANVANIAPictureWindow();
        LANVANIAWindow_Text[] Names = new LANVANIAWindow_Text[8];
        LANVANIAWindow_Text[] Money = new LANVANIAWindow_Text[8];
        LANVANIAPictureWindow[] ChatIcons = new LANVANIAPictureWindow[8];
        protected int Timer;

        /// <summary>
        /// Next plate to fill during Open. Playing players are packed into consecutive plates, so
        /// gaps in PlayersInfo leave no empty plates between them.
        /// </summary>
        private int CurrentPlate;

        public OnlineScores()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();
            // The panel has a fixed position and size, not derived from the screen size.
            MainWindow.CreateNoTitle(787, 66, 800, 720, "");

            Background.SetUp(0, 0, "Windows\\ScoresBackground");
            MainWindow.SetChild(0, Background);

            // Plates are children 1 to 7, with the background as child 0. Each plate sits 66
            // pixels below the previous one, so plate 3 is at y 198.
            for (int i = 0; i < 7; i++)
            {
                Plates[i] = new LANVANIAFrameWindow();
                Plates[i].CreateNoTitle(0, 66 * i, 720, 720, "");
                MainWindow.SetChild(1 + i, Plates[i]);
            }

            for (int i = 0; i < 7; i++)
            {
                Icons[i] = new LANVANIAPictureWindow();
                Icons[i].SetUp(20, 16, "Windows\\UI_NamePlate");
                Plates[i].SetChild(1, Icons[i]);

                // The chat icon is a child of the name-plate icon, so its 44,44 offset is relative
                // to that icon rather than to the plate.
                ChatIcons[i] = new LANVANIAPictureWindow();
                ChatIcons[i].SetUp(44, 44, "Windows\\UI_ChatOff");
                Icons[i].SetChild(1, ChatIcons[i]);

                Names[i] = new LANVANIAWindow_Text();
                Names[i].SetUp(92, 16, "Name", 8, Color.White);
                Plates[i].SetChild(2, Names[i]);

                Money[i] = new LANVANIAWindow_Text();
                Money[i].SetUp(92, 41, "Chips: 0", 8, Color.White);
                Plates[i].SetChild(3, Money[i]);

            }


            GameSystem.CurrentBobSystem.SetWindow(2, MainWindow);
            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;
            this.Timer = 0;
        }

        public void Close()
        {
            this.IsOpen = false;
            this.MainWindow.SetVisible(false);
        }

        public void Open()
        {
            this.IsOpen = true;
            this.MainWindow.SetVisible(true);
            

            CurrentPlate = 0;

            // All plates are hidden first, so plates filled for an earlier, larger player list do
            // not stay visible.
            for (int i = 0; i < 7; i++)
            {
                Plates[i].SetVisible(false);
            }

            for (int i = 0; i < 7; i ++)
            {
                // For example, if only players 0 and 3 are playing, they fill plates 0 and 1, and
                // plates 2 to 6 stay hidden.
                if (GamePlay.PlayersInfo[i].IsPlaying)
                {
                    Plates[CurrentPlate].SetVisible(true);



                    // A favourite icon is preferred over the gamertag icon. Any exception while
                    // setting either picture falls back to the Awards\\Award5 picture.
                    try
                    {
                        if (GamePlay.PlayersInfo[i].FavoriteIcon == null)
                        {
                            Icons[CurrentPlate].SetPicture(GamePlay.PlayersInfo[i].GamertagIcon);
                        }
                        else
                        {
                            Icons[CurrentPlate].SetPicture(GamePlay.PlayersInfo[i].FavoriteIcon);
                        }
                    }
                    catch
                    {
                        Icons[CurrentPlate].SetPicture("Awards\\Award5");
                    }
                    Names[CurrentPlate].SetText(GamePlay.PlayersInfo[i].Name);

                    Money[CurrentPlate].SetText("Chips: " + GamePlay.PlayersInfo[i].Money.ToString());

                    // The chat icon is shown only for players with voice, and its picture switches
                    // on IsTalking. Any exception while reading voice state hides the icon.
                    try
                    {
                        if (GamePlay.PlayersInfo[i].GamerInfo.HasVoice == true)
                        {
                            ChatIcons[CurrentPlate].Visible = true;
                            if (GamePlay.PlayersInfo[i].GamerInfo.IsTalking == true)
                            {
                                ChatIcons[CurrentPlate].SetPicture("Windows\\UI_ChatOn");
                            }
                            else
                            {
                                ChatIcons[CurrentPlate].SetPicture("Windows\\UI_ChatOff");
                            }
                        }
                        else
                        {
                            ChatIcons[CurrentPlate].Visible = false;
                        }
                    }
                    catch
                    {
                        ChatIcons[CurrentPlate].Visible = false;
                    }

                    CurrentPlate += 1;
                }
            }


        }

        /// <summary>
        /// Called each frame while open. It does not refresh the plates; it only closes the panel
        /// once GamePlay.ScoresVisible turns false.
        /// </summary>
        public void Update()
        {
            if (GamePlay.ScoresVisible == false)
            {
                this.Close();
            }
        }
    }
}
