/*
 * Full-screen 1280×720 purchase prompt made of a background image and a text image. Open shows it
 * and clears RequestBuy. Update then closes it on Back or B, or on A after setting RequestBuy,
 * listening to any controller. Other code can poll IsOpen and RequestBuy to act on the answer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class BuyNowWindow
    {
        public LANVANIAFrameWindow Instructions_Window;
        public bool IsOpen;
        protected LANVANIAPictureWindow Background;
        protected LANVANIAPictureWindow Text;
        /// <summary>
        /// Cleared by Open and set to true only by an A press, so it stays true after the window
        /// closes until the next Open.
        /// </summary>
        public bool RequestBuy;

        public BuyNowWindow()
        {
            IsOpen = false;
            Instructions_Window = new LANVANIAFrameWindow();

            Instructions_Window.CreateNoTitle(0, 0, 1280, 720, "");

            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "GameArt\\BuyNow\\Background");

            Text = new LANVANIAPictureWindow();
            Text.SetUp(0, 0, "GameArt\\BuyNow\\Thank");

            Instructions_Window.SetChild(1, Background);
            Instructions_Window.SetChild(2, Text);

            // Registered in window slot 35 and kept hidden until Open.
            GameSystem.CurrentBobSystem.SetWindow(35, Instructions_Window);
            Instructions_Window.SetVisible(false);
            Instructions_Window.DimBefore = true;
        }
        public void Close()
        {
            IsOpen = false;
            Instructions_Window.SetVisible(false);
            System.GC.Collect();
        }
        public void Open()
        {
            IsOpen = true;
            Instructions_Window.SetVisible(true);
            RequestBuy = false;
        }
        /// <summary>
        /// Replaces the text image. Open does not load "Thank" again, so the replacement stays for
        /// later openings.
        /// </summary>
        public void SetAsRankType()
        {
            Text.SetUp(0, 0, "GameArt\\BuyNow\\NewRank");
        }
        public void Update()
        {
            // The close check does not return. If A is also pressed in the same update, RequestBuy
            // is still set and Close runs a second time.
            if ((GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.HasBBeenPressedOnAnyController() == true))
            {
                this.Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
            }
            if (GameSystem.CurrentInputSystem.HasABeenPressedOnAnyController() == true)
            {
                RequestBuy = true;
                this.Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
            }
        }
    }
}
