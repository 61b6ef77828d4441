using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Avatar_Blackjack_Deluxe;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Console settings for the whole test process, set before the first game attaches its controllers: two
    /// controllers, and a temporary folder as the storage device.
    /// </summary>
    static class ConsoleSettings
    {
        [ModuleInitializer]
        internal static void Set()
        {
            Environment.SetEnvironmentVariable("XNA_STUB_PADS", "2");
            Environment.SetEnvironmentVariable("XNA_STUB_STORAGE", Directory.CreateTempSubdirectory("storage-").FullName);
        }
    }

    /// <summary>
    /// The real game, made once for the tests of a collection (MonoGame and SDL are process-wide) and stepped
    /// update by update with MonoGame's Tick. Buttons are pressed through the controller stand-in's pad state.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly MainGame Game;

        public GameFixture() : this(true)
        {
        }

        /// <summary>A game in trial (as every start is) or, behind the test's own SimulateTrialMode call, the full version.</summary>
        protected GameFixture(bool trial)
        {
            Guide.SimulateTrialMode = trial;
            // The picture-in-picture flag is static: a game left at the table would hand it to the next one.
            TalviTro.GameSystem.PIPActive = false;
            Game = new MainGame();
            Game.RunOneFrame();
            Assert.True(Until(() => CurrentScreen is GamePlay && TitleMenu.IsOpen, 30), "the title menu never opened");
        }

        /// <summary>A field of the game's own, private or not: the tests read the game's state where it keeps it.</summary>
        public static T Field<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            return (T)field.GetValue(owner is Type ? null : owner);
        }

        /// <summary>The game's one screen once the title splash is over.</summary>
        public static Screen CurrentScreen
        {
            get { return Field<Screen>(typeof(MainGame), "currentScreen"); }
        }

        public static GamePlay Play
        {
            get { return (GamePlay)CurrentScreen; }
        }

        /// <summary>The text a message box of the game's shows.</summary>
        public static string Shown(Avatar_Blackjack_Deluxe.MessageBox box)
        {
            return Field<TalviTro.LANVANIAWindow_TextBox>(box, "MessageWindow").Text;
        }

        public static TitleMainMenu TitleMenu
        {
            get { return Field<TitleMainMenu>(CurrentScreen, "TitleStartMenu"); }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.Tick();
        }

        /// <summary>Steps the game until the condition holds, at most the given seconds of game time.</summary>
        public bool Until(Func<bool> condition, double seconds)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                if (condition())
                    return true;
                Game.Tick();
            }
            return condition();
        }

        /// <summary>Back to the title menu, highlight on Play and a new user's table settings, through the game's own StartTitleScreen and Open, with no button held.</summary>
        public void ToTitle()
        {
            foreach (PlayerIndex pad in new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four })
                VirtualGamePads.Release(pad, (Buttons)~0);
            if (!GamePlay.IsOnTitleScreen || !TitleMenu.IsOpen)
                Play.StartTitleScreen(false);
            Assert.True(Until(() => TitleMenu.IsOpen, 5), "the title menu never opened");
            // The menu's own Open puts the highlight back on Play, where every path starts.
            TitleMenu.Open();
            // The table a new user gets: seven seats with robots, the first room and felt (a test may have customised it).
            GamePlay.GR_MaxPlayers = 7;
            GamePlay.GR_Robots = 1;
            GamePlay.GR_RoomType = 0;
            GamePlay.GR_TableType = 0;
            Frames(2);
        }

        /// <summary>Presses and releases a button (the game acts on the release).</summary>
        public void Press(Buttons button, PlayerIndex pad = PlayerIndex.One)
        {
            VirtualGamePads.Hold(pad, button);
            Frames(3);
            VirtualGamePads.Release(pad, button);
            Frames(3);
        }

        public void Dispose()
        {
            // MonoGame can't start its sound again once a game is disposed: the process ends the game.
        }
    }

    /// <summary>The full version, set by the test's own SimulateTrialMode call before the game starts.</summary>
    public class FullGameFixture : GameFixture
    {
        public FullGameFixture() : base(false)
        {
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    [CollectionDefinition("FullGame")]
    public class FullGameCollection : ICollectionFixture<FullGameFixture>
    {
    }
}
