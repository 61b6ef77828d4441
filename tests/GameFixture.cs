using System;
using System.Reflection;
using Avatar_Blackjack_Deluxe;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The real game, made once for the tests of a collection (MonoGame and SDL are process-wide) and stepped
    /// update by update with MonoGame's Tick. Buttons are pressed through the controller stand-in's pad state.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly MainGame Game;

        public GameFixture()
        {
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
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
