using System;
using System.IO;
using System.Reflection;
using Avatar_Blackjack_Deluxe;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using TalviTro;
using Xunit;

namespace Tests
{
    [Collection("FullGame")]
    public class SignInSaveOnlineTests
    {
        readonly GameFixture game;

        const string Gamertag = "Tester";

        public SignInSaveOnlineTests(FullGameFixture game)
        {
            this.game = game;
            game.ToTitle();
            // Controller One's player signs in from the console's Guide, under the gamertag the setting names.
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
            {
                Environment.SetEnvironmentVariable("XNA_STUB_GAMERTAG", Gamertag);
                Guide.ShowSignIn(1, false);
                Assert.True(game.Until(() => MainGame.ControllerData[0].GamerTag == Gamertag, 1));
            }
        }

        static GameTypeSelect TypeMenu { get { return GameFixture.Field<GameTypeSelect>(GameFixture.TitleMenu, "GameTypeSelectMenu"); } }
        static MultiplayerSelectMenu OnlineMenu { get { return GameFixture.Field<MultiplayerSelectMenu>(TypeMenu, "MultiplayerMenu"); } }
        static Avatar_Blackjack_Deluxe.MessageBox OnlineMessage { get { return GameFixture.Field<Avatar_Blackjack_Deluxe.MessageBox>(OnlineMenu, "MessageWindow"); } }
        static BettingWindow[] Bets { get { return GameFixture.Field<BettingWindow[]>(GameFixture.Play, "BettingWindows"); } }

        static string Localized(string name)
        {
            return (string)typeof(MainGame).Assembly.GetType("Avatar_Blackjack_Deluxe.LocalizedStrings")
                .GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Moves a menu's cursor (the given field) onto the target with the d-pad, one step per press: menus that
        /// step while it is held (with a repeat delay) move before the release, the others on it.
        /// </summary>
        void MoveTo(object menu, string field, int target, PlayerIndex pad = PlayerIndex.One)
        {
            for (int tries = 0; GameFixture.Field<int>(menu, field) != target; tries++)
            {
                Assert.True(tries < 10, field + " never reached " + target);
                int before = GameFixture.Field<int>(menu, field);
                Func<bool> moved = () => GameFixture.Field<int>(menu, field) != before;
                Buttons direction = target < before ? Buttons.DPadUp : Buttons.DPadDown;
                VirtualGamePads.Hold(pad, direction);
                game.Until(moved, 0.3);
                VirtualGamePads.Release(pad, direction);
                game.Until(moved, 0.3);
            }
        }

        /// <summary>Backs out of the start menus with Back until the title menu is alone again.</summary>
        void BackToTitle(PlayerIndex menuPad)
        {
            for (int i = 0; i < 5 && TypeMenu.IsOpen; i++)
                game.Press(Buttons.Back, menuPad);
            Assert.False(TypeMenu.IsOpen);
        }

        /// <summary>Title → Play Game (by the given pad) → Play Online → controller One joins → Start: the online menu.</summary>
        void ToOnlineMenu(PlayerIndex menuPad)
        {
            game.Press(Buttons.A, menuPad);
            MoveTo(TypeMenu, "SelectedItem", 1, menuPad);
            game.Press(Buttons.A, menuPad);
            Assert.True(GamePlay.SelectPlayers.IsOpen && GamePlay.SelectPlayers.Online);
            game.Press(Buttons.A);
            Assert.True(game.Until(() => GamePlay.SelectPlayers.IsPlaying[0] && !GamePlay.PlayerStorageSelection.IsOpen, 2));
            game.Press(Buttons.Start);
            Assert.True(game.Until(() => OnlineMenu.IsOpen, 2));
        }

        /// <summary>Title → Play Game → Play Offline → controller One joins (its storage is chosen and its save loaded).</summary>
        void JoinOffline()
        {
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            Assert.True(GamePlay.SelectPlayers.IsOpen && !GamePlay.SelectPlayers.Online);
            game.Press(Buttons.A);
            Assert.True(game.Until(() => GamePlay.SelectPlayers.IsPlaying[0] && !GamePlay.PlayerStorageSelection.IsOpen, 2));
        }

        [Fact]
        public void ExitToTitleSavesAndTheNextStartLoadsIt()
        {
            string root = Directory.CreateTempSubdirectory("storage-").FullName;
            Environment.SetEnvironmentVariable("XNA_STUB_STORAGE", root);
            // As at a start: no storage chosen yet for controller One.
            MainGame.ControllerData[0] = new ControllerInfo();

            JoinOffline();
            Assert.Equal(Gamertag, MainGame.ControllerData[0].GamerTag);
            Assert.NotNull(MainGame.ControllerData[0].Storage);
            Assert.Equal(500UL, MainGame.ControllerData[0].SaveData.Money);
            game.Press(Buttons.Start);
            game.Press(Buttons.Start);
            Assert.True(game.Until(() => Bets[0].IsOpen, 10), "no bet was asked for");
            game.Press(Buttons.A);
            ulong money = GamePlay.PlayersInfo[0].Money;
            Assert.True(money < 500);
            // The game's own award hook, as a blackjack at this seat calls it: award 5 and its unlock.
            typeof(GamePlay).GetMethod("UpdateAward", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GameFixture.Play, new object[] { 0, 5, 1 });

            // Pause → Exit to Title → Yes.
            game.Press(Buttons.Start);
            MoveTo(GamePlay.PauseMenu, "SelectedItem", GameFixture.Field<int>(GamePlay.PauseMenu, "NumberOfMenuItems") - 2);
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            Assert.True(game.Until(() => GamePlay.IsOnTitleScreen && !GameFixture.Field<bool>(typeof(GamePlay), "TriggerSavePlayerData"), 5));

            string saved = Path.Combine(Directory.GetDirectories(root, Gamertag, SearchOption.AllDirectories)[0], "SavedData");
            Assert.Contains("<Money>" + money + "</Money>", File.ReadAllText(saved));
            Assert.Equal(File.ReadAllText(saved), File.ReadAllText(saved + "_backup"));

            // Joining again in the same run, with the storage already chosen, keeps the player and the save.
            JoinOffline();
            Assert.Equal(Gamertag, MainGame.ControllerData[0].GamerTag);
            Assert.Equal(money, MainGame.ControllerData[0].SaveData.Money);
            BackToTitle(PlayerIndex.One);

            // The next start: nothing in memory, the save is loaded when controller One joins.
            MainGame.ControllerData[0] = new ControllerInfo();
            game.ToTitle();
            JoinOffline();
            PlayerSaveData loaded = MainGame.ControllerData[0].SaveData;
            Assert.Equal(money, loaded.Money);
            Assert.True(loaded.IsAwardCompleted(5));
            Assert.True(loaded.IsContentUnlocked((int)UnlockableContent.Room_Standard2));
            Assert.Equal(5, loaded.FavoriteAward);
            BackToTitle(PlayerIndex.One);
        }

        [Fact]
        public void HostAPublicGamePlaysARoundInTheSession()
        {
            ToOnlineMenu(PlayerIndex.One);
            MoveTo(OnlineMenu, "SelectedItem", 1);
            game.Press(Buttons.A);
            CustomizeRoom customize = GameFixture.Field<CustomizeRoom>(OnlineMenu, "GetRoomCustomization");
            Assert.True(customize.IsOpen);
            // Robots off, so the round is the host's alone.
            MoveTo(customize, "MarkerLocationY", 2);
            game.Press(Buttons.A);
            game.Press(Buttons.Start);
            Assert.True(game.Until(() => MainGame.networkSession != null && !GamePlay.IsOnTitleScreen, 5), "no session game started");

            NetworkSession session = MainGame.networkSession;
            Assert.True(session.IsHost);
            Assert.Equal(Gamertag, Assert.Single(session.LocalGamers).Gamertag);
            Assert.Equal(session.LocalGamers[0].Id, GamePlay.PlayersInfo[0].MultiplayerID);
            Assert.Equal(GamePlay.GR_TableType, session.SessionProperties[2]);

            Assert.True(game.Until(() => Bets[0].IsOpen, 10), "no bet was asked for");
            game.Press(Buttons.A);
            // A takes the suggested move whenever the host's turn comes, until the round is paid and over.
            object move = GameFixture.Field<object>(GameFixture.Play, "SelectMove");
            Assert.True(game.Until(() =>
            {
                if (GameFixture.Field<bool>(move, "IsOpen"))
                    game.Press(Buttons.A);
                return GameFixture.Field<TableState>(GameFixture.Play, "CurrentTableState") == TableState.CheckShuffle;
            }, 60), "the round never ended");
            Assert.Same(session, MainGame.networkSession);
            Assert.False(session.LocalGamers[0].IsDataAvailable);

            // Back → Yes: the session is left.
            game.Press(Buttons.Back);
            game.Press(Buttons.A);
            Assert.True(game.Until(() => GamePlay.IsOnTitleScreen, 5));
            Assert.True(session.IsDisposed);
            Assert.Null(MainGame.networkSession);
        }

        [Fact]
        public void QuickMatchAndJoinAGameFindNoSession()
        {
            ToOnlineMenu(PlayerIndex.One);
            game.Press(Buttons.A);
            Assert.True(game.Until(() => GameFixture.Shown(OnlineMessage) == Localized("NetworkError_NoMatchesFound"), 2), "Quick Match found a session");
            game.Press(Buttons.B);
            Assert.False(OnlineMessage.IsOpen);

            MoveTo(OnlineMenu, "SelectedItem", 3);
            game.Press(Buttons.A);
            MultiplayerSearchWindow search = GameFixture.Field<MultiplayerSearchWindow>(OnlineMenu, "SearchWindow");
            Assert.True(search.IsOpen);
            Assert.True(game.Until(() => GameFixture.Field<LANVANIAWindow_Text>(search, "Message").Text == Localized("SearchBox_NoGamesFound"), 2), "Join a Game found a session");
            Assert.Null(MainGame.networkSession);
            BackToTitle(PlayerIndex.One);
        }

        [Fact]
        public void TheSignInPromptSignsInTheMenusController()
        {
            // Controller Two (nobody signed in there) runs the menus; the signed-in controller One joins.
            ToOnlineMenu(PlayerIndex.Two);
            Assert.Equal(PlayerIndex.Two, OnlineMenu.ActiveController);
            Assert.Null(Gamer.SignedInGamers[PlayerIndex.Two]);
            MoveTo(OnlineMenu, "SelectedItem", 1, PlayerIndex.Two);
            game.Press(Buttons.A, PlayerIndex.Two);
            Assert.True(OnlineMessage.IsOpen);
            Assert.Equal(Localized("Message_NeedSignIn"), GameFixture.Shown(OnlineMessage));

            game.Press(Buttons.A, PlayerIndex.Two);
            Assert.Equal("Player 2", Gamer.SignedInGamers[PlayerIndex.Two]?.Gamertag);
            Assert.True(game.Until(() => MainGame.ControllerData[1].GamerTag == "Player 2", 2));
            GetPlayerStorage storage = GameFixture.Field<GetPlayerStorage>(OnlineMenu, "StorageWindow");
            Assert.Equal(PlayerIndex.Two, storage.GameController);
            Assert.True(game.Until(() => !storage.IsOpen && storage.Storage != null, 2), "no storage was offered");
            BackToTitle(PlayerIndex.Two);
        }
    }
}
