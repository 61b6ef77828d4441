/*
 * Handles the tell-a-friend flow for one controller, driven one step per Update call after Open.
 * The gamer on that controller must be signed in, signed in to Xbox LIVE and allowed to
 * communicate; otherwise a message box explains why, and the flow ends when that box closes. When
 * the checks pass, the system compose-message screen opens with trial or full-game text and the
 * flow ends. If the Guide is already on screen, the attempt is repeated on the next Update.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace Avatar_Blackjack_Deluxe
{
    public class TellFriend
    {
        PlayerIndex Controller;
        /// <summary>
        /// Opened is set once the compose screen or an error box has finished, so the sign-in
        /// checks run only while it is false.
        /// </summary>
        bool Opened;
        public bool IsOpen;

        MessageBox MessageWindow;

        public TellFriend()
        {
        }

        public void Open(PlayerIndex ActiveController)
        {
            Controller = ActiveController;
            Opened = false;

            IsOpen = true;

            MessageWindow = new MessageBox(Windows.TellFriendMessageBox);
        }

        public void Update()
        {
            // While the error box is showing, it alone is updated; its closing ends the whole
            // flow.
            if (MessageWindow.IsOpen)
            {
                MessageWindow.Update();

                if (!MessageWindow.IsOpen)
                {
                    Opened = true;
                    IsOpen = false;
                }

                return;
            }

            if (!Opened)
            {
                SignedInGamer ActiveGamer = Gamer.SignedInGamers[Controller];

                if (ActiveGamer == null)
                {
                    MessageWindow.Open(Controller, 0, "Tell a Friend", "You must be signed into a GamerTag to use this feature.", "", "Cancel");
                    return;
                }

                if (!ActiveGamer.IsSignedInToLive)
                {
                    MessageWindow.Open(Controller, 0, "Tell a Friend", "Your GamerTag must be signed into Xbox LIVE to use this feature.", "", "Cancel");
                    return;
                }

                if (ActiveGamer.Privileges.AllowCommunication == GamerPrivilegeSetting.Blocked)
                {
                    MessageWindow.Open(Controller, 0, "Tell a Friend", "Your GamerTag must be allowed to send text messages to use this feature.", "", "Cancel");
                    return;
                }

                try
                {
                    if (Guide.IsTrialMode)
                    {
                        Guide.ShowComposeMessage(Controller, "Hey! I just tried Avatar Deluxe Blackjack and thought you would like it too. Go to the Games Marketplace, Explore Game Content, then Indie Games to download the FREE Trial.", null);
                    }
                    else
                    {
                        Guide.ShowComposeMessage(Controller, "Hey! I'm playing Avatar Deluxe Blackjack and thought you would like it too. Go to the Games Marketplace, Explore Game Content, then Indie Games to download the FREE Trial. If you unlock it, we can play together!", null);
                    }
                    Opened = true;
                    IsOpen = false;
                    return;
                }
                catch (GuideAlreadyVisibleException)
                {
                    Opened = false;
                    return;
                }
                catch (System.Exception)
                {
                    // Any other failure ends the flow without showing anything.
                    Opened = false;
                    IsOpen = false;
                    return;
                }
            }
        }
    }
}
