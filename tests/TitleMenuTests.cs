/*
 * Drives the trial game's title menu through the virtual pad. Each fact starts on the Play item,
 * steps to a menu item, and checks which window opens, what it shows, and how B, A or X answers
 * it. TitleMenuTests share one GameFixture in the "Game" collection. NobodySignedIn empties the
 * signed-in gamer list for the length of a using block. Exit → Yes raises the game's Exiting
 * event, so it runs in its own ExitGameFixture collection. The start-up test builds a fresh
 * MainGame and ticks it itself.
 */
using System;
using System.Collections.Generic;
using Avatar_Blackjack_Deluxe;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalviTro;
using Xunit;
using GameMessageBox = Avatar_Blackjack_Deluxe.MessageBox;

namespace Tests
{
    /// <summary>The title menu's jobs in the trial game, each from the menu's Play item through the pad.</summary>
    [Collection("Game")]
    public class TitleMenuTests
    {
        readonly GameFixture game;

        public TitleMenuTests(GameFixture game)
        {
            this.game = game;
            // Each fact starts from the title menu, wherever the previous fact left the shared
            // game.
            game.ToTitle();
        }

        // Presses the D-pad buttons in turn, then A on the item reached.
        void Choose(params Buttons[] moves)
        {
            foreach (Buttons move in moves)
                game.Press(move);
            game.Press(Buttons.A);
        }

        /// <summary>
        /// Nobody signed in while it lasts: sign-ins other tests make last for the whole process and the console
        /// stand-in has no sign-out, so the signed-in list is emptied here and put back on Dispose.
        /// </summary>
        sealed class NobodySignedIn : IDisposable
        {
            /// <summary>
            /// The field's list object is read by reflection, so clearing and refilling it changes
            /// the state Gamer keeps for the whole process.
            /// </summary>
            readonly List<SignedInGamer> gamers = GameFixture.Field<List<SignedInGamer>>(typeof(Gamer), "signedIn");
            readonly SignedInGamer[] saved;

            public NobodySignedIn()
            {
                // The copy is taken before Clear, because the list itself is the only other place
                // the gamers are held.
                saved = gamers.ToArray();
                gamers.Clear();
            }

            public void Dispose()
            {
                // AddRange appends, so a gamer signed in while the block ran stays alongside the
                // restored ones.
                gamers.AddRange(saved);
            }
        }

        [Fact]
        public void InstructionsTurnTheNinePagesBothWaysAndBCloses()
        {
            Choose(Buttons.DPadRight);
            InstructionsWindow instructions = GamePlay.Instructions;
            LANVANIAPictureWindow page = GameFixture.Field<LANVANIAPictureWindow>(instructions, "Background");
            Assert.True(instructions.IsOpen);
            // There are nine presses for n = 2..10. The last press wraps past page 9 to Page1, and
            // the DPadLeft below wraps back to Page9, so paging is checked in both directions.
            for (int n = 2; n <= 10; n++)
            {
                game.Press(Buttons.DPadRight);
                // The page change gets 15 frames before the picture's texture name is read.
                game.Frames(15);
                // For example, n = 5 expects a name ending in "Page5", and n = 10 maps to 1 and
                // expects "Page1".
                Assert.EndsWith("Page" + (n > 9 ? 1 : n), GameFixture.Field<Texture2D>(page, "PictureBuffer").Name);
            }
            game.Press(Buttons.DPadLeft);
            Assert.EndsWith("Page9", GameFixture.Field<Texture2D>(page, "PictureBuffer").Name);

            game.Press(Buttons.B);
            Assert.False(instructions.IsOpen);
            Assert.True(GameFixture.TitleMenu.IsOpen);
        }

        [Fact]
        public void ControllerShowsThePictureAndBCloses()
        {
            // One right from Play reaches Instructions, so two rights reach Controller.
            Choose(Buttons.DPadRight, Buttons.DPadRight);
            Help_ControllerWindow window = GamePlay.ControllerWindow;
            Assert.True(window.IsOpen && window.Instructions_Window.Visible);
            Assert.EndsWith("ControllerHelp", GameFixture.Field<Texture2D>(GameFixture.Field<LANVANIAPictureWindow>(window, "Background"), "PictureBuffer").Name);

            game.Press(Buttons.B);
            // The window and its inner Instructions_Window must both be closed for the assertion
            // to pass.
            Assert.False(window.IsOpen || window.Instructions_Window.Visible);
        }

        [Fact]
        public void TellAFriendWithNobodySignedInSaysSo()
        {
            // The using block restores the signed-in list even when an assertion throws.
            using (new NobodySignedIn())
            {
                Choose(Buttons.DPadDown);
                GameMessageBox box = GameFixture.Field<GameMessageBox>(GamePlay.TellAFriend, "MessageWindow");
                Assert.True(box.IsOpen);
                Assert.Equal("You must be signed into a GamerTag to use this feature.", GameFixture.Shown(box));

                game.Press(Buttons.B);
                Assert.False(GamePlay.TellAFriend.IsOpen);
            }
        }

        [Fact]
        public void AwardsInTrialSayTheyAreInTheFullVersionOnly()
        {
            Choose(Buttons.DPadDown, Buttons.DPadRight);
            GameMessageBox box = GameFixture.TitleMenu.AdwardsMessageWindow;
            Assert.True(box.IsOpen);
            Assert.Equal("Awards are only available in the full version of the game.", GameFixture.Shown(box));
            Assert.False(GamePlay.AwardsWindow.IsOpen);

            game.Press(Buttons.B);
            Assert.False(box.IsOpen);
        }

        [Fact]
        public void UnlockShowsTheBuyScreenAndXAnswers()
        {
            using (new NobodySignedIn())
            {
                // Unlock sits one step below the Awards item, which is reached by down and then
                // right.
                Choose(Buttons.DPadDown, Buttons.DPadRight, Buttons.DPadDown);
                Assert.True(GamePlay.BuyMeScreen.IsOpen);

                game.Press(Buttons.X);
                GameMessageBox box = GameFixture.Field<GameMessageBox>(GamePlay.BuyMeScreen, "MessageBoxWindow");
                Assert.True(box.IsOpen);
                Assert.Equal("You need to be signed into Xbox LIVE to Unlock games.", GameFixture.Shown(box));
                // The game is still in trial mode, because X answered with the sign-in message
                // instead of unlocking.
                Assert.True(Guide.IsTrialMode);

                game.Press(Buttons.B);
                Assert.False(box.IsOpen || GamePlay.BuyMeScreen.IsOpen);
            }
        }

        [Fact]
        public void ExitInTrialShowsTheBuyScreenThenTheQuitPromptAndNoReturnsToTheMenu()
        {
            Choose(Buttons.DPadDown, Buttons.DPadRight, Buttons.DPadRight);
            Assert.True(GamePlay.BuyMeScreen.IsOpen);

            // B declines the buy screen and moves on to the quit prompt. B on the quit prompt then
            // means No and returns to the title menu.
            game.Press(Buttons.B);
            Assert.False(GamePlay.BuyMeScreen.IsOpen);
            Assert.True(GamePlay.QuitWindow.IsOpen);

            game.Press(Buttons.B);
            Assert.False(GamePlay.QuitWindow.IsOpen);
            Assert.True(GameFixture.TitleMenu.IsOpen);
        }
    }

    /// <summary>A trial game of its own for Exit → Yes, which ends it.</summary>
    public class ExitGameFixture : GameFixture
    {
    }

    [CollectionDefinition("ExitGame")]
    public class ExitGameCollection : ICollectionFixture<ExitGameFixture>
    {
    }

    [Collection("ExitGame")]
    public class TitleExitTests
    {
        /// <summary>
        /// The field is typed as the base GameFixture. Only the constructor's parameter type ties
        /// this class to ExitGameFixture.
        /// </summary>
        readonly GameFixture game;

        public TitleExitTests(ExitGameFixture game)
        {
            this.game = game;
            game.ToTitle();
        }

        [Fact]
        public void ExitYesEndsTheProgram()
        {
            bool exiting = false;
            // The flag becomes true only when the game raises Exiting.
            game.Game.Exiting += (sender, args) => exiting = true;
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            Assert.True(GamePlay.BuyMeScreen.IsOpen);
            // A on the buy screen also leads to the quit prompt. Exiting must not have been raised
            // before the prompt's Yes.
            game.Press(Buttons.A);
            Assert.True(GamePlay.QuitWindow.IsOpen);
            Assert.False(exiting);

            game.Press(Buttons.A);
            Assert.True(exiting);
        }
    }

    /// <summary>The start as the README command makes it, in a game of its own stepped from its first frame.</summary>
    public class StartUpTests
    {
        [Fact]
        public void StartShowsTheSplashThenPleaseWaitThenTheTitleMenuWithTheTitleMusic()
        {
            // A picture-in-picture an earlier game of this test process left open at its table is not this game's.
            GameSystem.PIPActive = false;
            // This MainGame is separate from the fixtures' games. RunOneFrame runs only its first
            // frame, so the splash state and the TitleStart music can be checked before anything
            // moves on.
            MainGame game = new MainGame();
            game.RunOneFrame();
            GameSoundSystem sound = MainGame.GameSystem.SoundSystem;
            Assert.Equal(GameState.LANVANIAShowingTitleScreen, MainGame.GameState);
            Assert.True(MainGame.GameSystem.ShowingLANVANIATitle);
            Assert.Equal("TitleStart", GameFixture.Field<Cue>(sound, "BackgroundMusic").Name);

            // The loop is capped at 600 ticks, so a start that never reaches GamePlay fails the
            // assertion below instead of hanging.
            for (int i = 0; i < 600 && !(GameFixture.CurrentScreen is GamePlay); i++)
                game.Tick();
            Assert.Equal(GameState.GameRunning, MainGame.GameState);
            // Three updates on the please-wait screen came between the splash and the game.
            Assert.Equal(3, GameFixture.Field<int>(game, "PleaseWaitCounter"));
            Assert.True(GamePlay.IsOnTitleScreen && GameFixture.TitleMenu.IsOpen);
            // The loop gives the music up to 60 ticks to move from TitleStart to TitleLoop.
            // Afterwards only IsMusicPlaying is asserted, not the cue's name.
            for (int i = 0; i < 60 && GameFixture.Field<Cue>(sound, "BackgroundMusic").Name != "TitleLoop"; i++)
                game.Tick();
            Assert.True(sound.IsMusicPlaying());
        }
    }
}
