// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices.Guide (the console's Guide is not available
// here; see README "Stand-ins"). A dialog writes what it would show to the console, stays visible until the
// next GamerServicesComponent update and then closes with its focused button or default text. The game is
// always the trial version; only a test may set the full version through SimulateTrialMode.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public class GuideAlreadyVisibleException : Exception
    {
    }

    public static class Guide
    {
        static int openDialogs;

        /// <summary>For tests only: false gives the full version.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return openDialogs > 0; } }

        static IAsyncResult Show(string shown, Func<object> close, AsyncCallback callback, object state)
        {
            if (IsVisible)
                throw new GuideAlreadyVisibleException();
            Console.WriteLine("Guide: " + shown);
            openDialogs++;
            return new StubAsyncResult(() => { openDialogs--; return close(); }, callback, state);
        }

        /// <summary>Signs a local profile in on the first free controller.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Show("Sign in", () => null, null, null);
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                if (Gamer.SignedInGamers[p] == null)
                {
                    SignedInGamer.Announce(SignedInGamer.SignIn(p));
                    break;
                }
            }
        }

        /// <summary>Nothing can be bought here: the game stays the trial version.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Show("Marketplace for " + player + " (nothing can be bought here)", () => null, null, null);
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Show("Message from " + player + ": " + text, () => null, null, null);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Show("Storage device for " + player, () => new StorageDevice(player), callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Show("Storage device for all players", () => new StorageDevice(null), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)StubAsyncResult.End(result);
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return Show(title + ": " + text + " [" + string.Join(" | ", buttons) + "] -> " + new List<string>(buttons)[focusButton],
                () => focusButton, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)StubAsyncResult.End(result);
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            return Show(title + ": " + description + " -> " + defaultText, () => defaultText, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)StubAsyncResult.End(result);
        }
    }
}
