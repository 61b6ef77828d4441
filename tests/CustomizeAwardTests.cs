using System.Collections.Generic;
using System.Linq;
using Avatar_Blackjack_Deluxe;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalviTro;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Customize the room, and earn and view awards: from Select Players or the pause menu, with the pad.
    /// </summary>
    [Collection("Game")]
    public class CustomizeAwardTests
    {
        readonly GameFixture game;

        public CustomizeAwardTests(GameFixture game)
        {
            this.game = game;
            game.ToTitle();
            // A new player's awards: a player still signed in from another test keeps the save it joined with.
            MainGame.ControllerData[0].SaveData = new PlayerSaveData();
        }

        static PlayerSaveData SaveData => MainGame.ControllerData[0].SaveData;
        static CustomizeRoom Customize => GamePlay.CustomizeWindow;

        /// <summary>The texture a part of the room or the table (a private static of GamePlay) is drawn with.</summary>
        static string PartTexture(string model, int part)
        {
            LANVANIA3DObject shown = GameFixture.Field<LANVANIA3DObject>(typeof(GamePlay), model);
            object data = GameFixture.Field<System.Array>(shown, "PartData").GetValue(part);
            return GameFixture.Field<Texture2D>(data, "TextureOverride").Name;
        }

        /// <summary>Title → Play Game → Play Offline → A to join → Start: the Customize window, its marker (kept from
        /// the last time) moved up to the dealer.</summary>
        void ToCustomize()
        {
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            game.Press(Buttons.Start);
            Assert.True(Customize.IsOpen);
            MarkerToDealer();
        }

        void MarkerToDealer()
        {
            for (int i = 0; i < 6; i++)
                game.Press(Buttons.DPadUp);
        }

        /// <summary>Presses in the pause menu, which reads held buttons and then waits 15 updates.</summary>
        void MenuPress(Buttons button, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                game.Press(button);
                game.Frames(12);
            }
        }

        [Fact]
        public void CustomizeChoicesReachTheTableAndALockedRoomIsRefused()
        {
            // A table of seven as it comes first, then back to the title to customize the next one.
            ToCustomize();
            game.Press(Buttons.Start);
            Assert.True(game.Until(() => !GamePlay.IsOnTitleScreen, 5), "Start in Customize never reached the table");
            game.ToTitle();

            ToCustomize();
            int dealer = (GamePlay.GR_DealerType + 1) % DealerAvatarBuilder.Total;
            game.Press(Buttons.A);                              // next dealer
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);                              // 4 seats
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);                              // the Temple, locked for a new player
            Assert.Equal(0, GamePlay.GR_RoomType);
            game.Press(Buttons.Start);
            Assert.True(game.Until(() => !GamePlay.IsOnTitleScreen, 5), "Start in Customize never reached the table");

            Assert.Equal(dealer, GamePlay.GR_DealerType);
            Assert.Equal(GamePlay.AvatarDealers.GetDealerAvatarDescription(dealer).Description,
                GameFixture.Field<AvatarDescription>(GamePlay.DealerAvatar, "DescriptionOfAvatar").Description);
            Assert.Equal(new[] { false, true, true, true, false, false, false },
                Enumerable.Range(0, 7).Select(seat => GamePlay.PlayersInfo[seat].IsComputerPlayer && GamePlay.PlayersInfo[seat].IsPlaying));
        }

        [Fact]
        public void ABlackjackEarnsItsAwardsUnlocksItsRoomAndCanBeTheFavourite()
        {
            ToCustomize();
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);                              // no robots: the dealer and the player share the cards
            game.Press(Buttons.Start);
            Assert.True(game.Until(() => GameFixture.Field<BettingWindow[]>(GameFixture.Play, "BettingWindows")[0].IsOpen, 10), "the round never opened betting");

            // The shoe's next cards: the player's ace, the dealer's 9, the player's King of Diamonds (In the Green), the dealer's 8.
            int next = GamePlay.TheCardDeck.CurrentCard;
            new[] { 101, 109, 213, 208 }.CopyTo(GamePlay.TheCardDeck.Deck, next);
            game.Press(Buttons.A);
            Assert.True(game.Until(() => SaveData.IsAwardCompleted(5), 20), "the blackjack never earned its award");

            // Blackjack! and In the Green achieved, with their room and table unlocked; a win and a blackjack counted.
            Assert.True(SaveData.IsAwardCompleted(2));
            Assert.True(SaveData.IsContentUnlocked((int)UnlockableContent.Room_Standard2));
            Assert.True(SaveData.IsContentUnlocked((int)UnlockableContent.Table_Brown));
            Assert.Equal(1, SaveData.GetAwardProgress(1));
            Assert.Equal(1, SaveData.GetAwardProgress(7));
            Assert.Equal(2, GamePlay.PlayersInfo[0].FavoriteAward);
            List<AwardItem> popups = GameFixture.Field<List<AwardItem>>(typeof(AwardScreenClass), "AwardQueue");
            Assert.Contains(popups, popup => popup.Number == 5 && popup.Progress == MainGame.AwardData[5].Required);
            Assert.Contains(popups, popup => popup.IsMessage && popup.Line2 == "unlocked a new Game Room!");

            // Pause → My Awards: Blackjack! (the fifth) becomes the favourite on the name plate.
            game.Press(Buttons.Start);
            Assert.True(GamePlay.PauseMenu.IsOpen);
            MenuPress(Buttons.DPadUp, 4);
            MenuPress(Buttons.A);
            Assert.True(GamePlay.AwardsWindow.IsOpen);
            for (int i = 0; i < 4; i++)
                game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            Assert.Equal(5, SaveData.FavoriteAward);
            Assert.Equal(5, GamePlay.PlayersInfo[0].FavoriteAward);
            Assert.Same(AwardScreenClass.AwardImages[5], GamePlay.PlayersInfo[0].FavoriteIcon);
            game.Press(Buttons.B);

            // Pause → Customize Room: the unlocked room (second row, middle) is taken, and stays at the table though
            // the marker is left previewing the locked room beside it.
            MenuPress(Buttons.DPadUp);
            MenuPress(Buttons.A);
            Assert.True(Customize.IsOpen);
            MarkerToDealer();
            for (int i = 0; i < 4; i++)
                game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.Start);
            Assert.False(Customize.IsOpen);
            MenuPress(Buttons.B);
            Assert.False(GamePlay.PauseMenu.IsOpen);
            Assert.Equal(4, GamePlay.GR_RoomType);
            Assert.Equal("Models\\Rooms\\Default\\brick05", PartTexture("Room", 2));
        }
    }
}
