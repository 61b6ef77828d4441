/*
 * Runs the multiplayer mode menu (quick match, public host, private host, join) and the child
 * dialogs and network calls behind it. Update, called every frame, works as a state machine: the
 * first open child (storage prompt, player selection, message box, search window, room
 * customization) gets the frame and input stops there; only when none is open is the controller
 * read. Network find, join and create are asynchronous; their callbacks set fields such as
 * FinishedJoin, ForceClose and CreatingSession, which a later Update acts on. Callers read the
 * outcome from MenuItemSelected after IsOpen turns false: 0 when a session is ready, -2 when
 * backed out, or the option code after private-host player selection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
	/// <summary>
	/// Select Multiplayer Selection Mode:
	/// Quick Match, Host a Game, Join a Game, etc...
	/// </summary>
	public class MultiplayerSelectMenu
	{
		LANVANIAFrameWindow MainWindow;
			
		public bool IsOpen;
		LANVANIAMenu MainMenu;
        public int MenuItemSelected;
		public PlayerIndex ActiveController;
		int SelectedItem;
		/// <summary>
		/// Number of Update calls left before the stick or d-pad may move the selection again.
		/// </summary>
		int SelectionTimer;
		/// <summary>
		/// Maps menu row to action code: 0 quick match, 1 public host, 2 private host, 5 join;
		/// Update branches on these codes, not on row numbers.
		/// </summary>
		int[] OptionData = new int[10];
		int NumberOfMenuItems;
		IAsyncResult LastAsyncResult;

		MessageBox MessageWindow;

		bool FinishedJoin;

		GetPlayerStorage StorageWindow;
		MultiplayerSearchWindow SearchWindow;

		bool NeedSignIn;
		bool ForceClose;

		public bool Cancelled;

		/// <summary>
		/// While set, Update returns at once, so no input is read until FinishedCreating clears it.
		/// </summary>
		bool CreatingSession;

		int MaxPlayers = 8;
		MaxPlayersMenu NumberOfPlayersMenu;

        CustomizeRoom GetRoomCustomization = new CustomizeRoom();

		public MultiplayerSelectMenu()
		{
			IsOpen = false;

			MainWindow = new LANVANIAFrameWindow();
			MainMenu = new LANVANIAMenu(320, 20, 7, 4, 3, false);
			MainMenu.UseMarker("Windows\\Config\\Marker");
			MainMenu.SetMarkerOffset(0, 5);

            NumberOfMenuItems = 0;
            MainMenu.AddTextItem(NumberOfMenuItems, "Quick Match", false);
            OptionData[NumberOfMenuItems] = 0;
            NumberOfMenuItems++;

            MainMenu.AddTextItem(NumberOfMenuItems, "Host a Public Game", false);
            OptionData[NumberOfMenuItems] = 1;
            NumberOfMenuItems++;

            MainMenu.AddTextItem(NumberOfMenuItems, "Host a Private Game", false);
            OptionData[NumberOfMenuItems] = 2;
            NumberOfMenuItems++;

            MainMenu.AddTextItem(NumberOfMenuItems, "Join a Game", false);
            OptionData[NumberOfMenuItems] = 5;
            NumberOfMenuItems++;

			MainMenu.HighlightColor = new Color((byte)117, (byte)117, (byte)3);
			MainMenu.HighlightColor2 = new Color((byte)235, (byte)235, (byte)7);
			MainMenu.StrobeSelected = true;
			MainMenu.StrobeAmount = 4.0f;
			MainMenu.DisabledColor = new Color((byte)74, (byte)74, (byte)74);

			int WindowSizeX = 40 + (int)MainMenu.SizeBox.X;
			int WindowSizeY = 40 + (int)MainMenu.SizeBox.Y;
			// Width is forced to the full 1280 after the measured width, so only the height
			// follows the menu size.
			WindowSizeX = 1280;

			int WindowX = (GameSystem.WindowInfo.ScreenWidth - WindowSizeX)/ 2;
			int WindowY = (GameSystem.WindowInfo.ScreenHeight - WindowSizeY)/ 2;
			MainWindow.CreateNoTitle(WindowX, WindowY, WindowSizeX, WindowSizeY, "Windows\\PurpleGrid");
			MainWindow.DimBefore = true;
			MainWindow.SetChild(1, MainMenu);
			GameSystem.CurrentBobSystem.SetWindow(4, MainWindow);
			MenuItemSelected = -1;

			MessageWindow = new MessageBox(41);
			StorageWindow = new GetPlayerStorage();
			// The storage prompt reports through the same message box as this menu.
			StorageWindow.MessageWindow = MessageWindow;
			SearchWindow = new MultiplayerSearchWindow();

			NumberOfPlayersMenu = new MaxPlayersMenu();
		}

		public void Close()
		{
			IsOpen = false;
			MainWindow.SetVisible(false);
			MessageWindow.Close();
			SearchWindow.Close();
		}

		public void Open(PlayerIndex pi)
		{
			CreatingSession = false;
			ForceClose = false;
			// Re-registers slot 4 so this menu's frame is the one shown there on every Open.
			GameSystem.CurrentBobSystem.SetWindow(4, MainWindow);
			FinishedJoin = false;

			IsOpen = true;
			MainWindow.SetVisible(true);
			SelectedItem = 0;
			MainMenu.SetItemSelected(SelectedItem);
			MenuItemSelected = -1;
			ActiveController = pi;
			SelectionTimer = 0;
			Cancelled = false;

			// Presence is only set outside trial mode and only when a gamer is signed in on that
			// controller.
			if (!Guide.IsTrialMode)
			{
				SignedInGamer gamer = Gamer.SignedInGamers[pi];
				if (gamer != null)
					gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
			}

			NeedSignIn = false;

			GameSystem.CurrentInputSystem.ResetControllers();
		}

		public void FinishedJoining(IAsyncResult result)
		{
			// Cleared first so a failed EndJoin leaves no session behind.
			MainGame.networkSession = null;

			try
			{
				MainGame.networkSession = NetworkSession.EndJoin(result);

				MessageWindow.Close();
				MenuItemSelected = 0;

				// Update sees this flag on its next pass and closes the menu with MenuItemSelected
				// at 0.
				FinishedJoin = true;
			}
			catch (NetworkException)
			{
                MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.NetworkError_FailedToJoin, "", LocalizedStrings.MessageBox_Cancel);
			}
			catch (GamerPrivilegeException)
			{
                MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.NetworkError_NoPermisionJoin, "", LocalizedStrings.MessageBox_Cancel);
			}
		}

		/// <summary>
		/// Async callback for the quick match BeginFind. If EndFind throws, the "Searching" box is
		/// replaced by an error for the player to dismiss.
		/// </summary>
		public void FinishedQuickSearch(IAsyncResult result)
		{
			AvailableNetworkSessionCollection availableSessions = null;

			try
			{
				availableSessions = NetworkSession.EndFind(result);
			}
			catch
			{
                MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.NetworkError_NoMatchesFound, "", LocalizedStrings.MessageBox_Cancel);
				return;
			}


			if (availableSessions != null && availableSessions.Count > 0)
			{
				//join the first one
				try
				{
					// The first session found is joined; FinishedJoining receives the result.
					LastAsyncResult = NetworkSession.BeginJoin(availableSessions[0],
						new AsyncCallback(FinishedJoining), null);

                    // Empty button labels leave the joining notice with no choices while the join
                    // runs.
                    MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.Network_Joining, "", "");
				}
				catch (NetworkException)
				{
                    MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.NetworkError_FailedJoin, "", LocalizedStrings.MessageBox_Cancel);
				}
				catch (GamerPrivilegeException)
				{
                    MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.NetworkError_NoPermissionJoin, "", LocalizedStrings.MessageBox_Cancel);
				}
			}
			else
			{
                MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.NetworkError_NoMatchesFound, "", LocalizedStrings.MessageBox_Cancel);
			}
		}

		public void Update(float SecondsPassed)
		{
			// No menu work happens while the system guide overlay is up.
			if (Guide.IsVisible)
				return;

			if (CreatingSession)
				return;

			// Set by FinishedCreating; closing is done here in Update rather than in the callback.
			if (ForceClose == true)
			{
				MenuItemSelected = 0;
				Close();
				return;
			}

			if (StorageWindow.IsOpen)
			{
				StorageWindow.Update();
				return;
			}

			if (GamePlay.SelectPlayers.IsOpen)
			{
				GamePlay.SelectPlayers.Update(SecondsPassed);
				if (GamePlay.SelectPlayers.IsOpen == false)
				{
					MainWindow.SetVisible(true);
					// A confirmed player selection here comes from the private-host option, so the
					// caller gets code 2 back.
					if (GamePlay.SelectPlayers.Canceled == false)
					{
						MenuItemSelected = OptionData[SelectedItem];
						Close();
					}
					GameSystem.CurrentInputSystem.ResetControllers();
				}
				return;
			}

			if (MessageWindow.IsOpen)
			{
				MessageWindow.Update();

				if (!MessageWindow.IsOpen)
				{
					// NeedSignIn marks this box as the sign-in prompt from the public-host branch,
					// so its closing decides what happens next.
					if (NeedSignIn == true)
					{
						if (!MessageWindow.Canceled)
						{
							NeedSignIn = false;
							Guide.ShowSignIn(1, false);
							// If no gamer is signed in on the active controller right after the
							// sign-in pane is requested, the menu closes; otherwise the storage
							// prompt opens for that gamertag.
							if (Gamer.SignedInGamers[ActiveController] == null)
								Close();
							else
								StorageWindow.Open(ActiveController, 0, Gamer.SignedInGamers[ActiveController].Gamertag);
						}
						else
							Close();
					}
				}
				return;
			}


			if (MainGame.InviteRequested)
			{
				MainGame.InviteRequested = false;
				try
				{
					// Joins an accepted invite synchronously; any exception counts as no session.
					// There is no return after this block, so a failed invite falls through to the
					// checks below in the same frame.
					MainGame.networkSession = NetworkSession.JoinInvited(1);
				}
				catch
				{
					MainGame.networkSession = null;
				}

				if (MainGame.networkSession != null)
				{
					MenuItemSelected = 0;
					Close();
				}
			}

			if (FinishedJoin)
			{
				Close();
				return;
			}

			if (SearchWindow.IsOpen)
			{
				SearchWindow.Update();
				if (SearchWindow.IsOpen == false)
				{
					// The search window fills MainGame.networkSession when the player joins one;
					// leaving it without a session keeps this menu open.
					if (MainGame.networkSession != null)
					{
						MenuItemSelected = 0;
						FinishedJoin = true;
						Close();
					}
				}
				return;
			}

            if (GetRoomCustomization.IsOpen)
            {
                GetRoomCustomization.Update(SecondsPassed);

                if (!GetRoomCustomization.IsOpen && !GetRoomCustomization.Cancelled)
                {
                    // A public game keeps no private slots; any other option reserves all seats
                    // beyond the local players as private, e.g. 8 maximum with 2 local players
                    // gives 6.
                    if (OptionData[SelectedItem] == 1)
                        CreateSession(MainGame.SessionType, GamePlay.GR_MaxPlayers, 0);
                    else
                        CreateSession(MainGame.SessionType, GamePlay.GR_MaxPlayers, GamePlay.GR_MaxPlayers - GamePlay.SelectPlayers.GetNumberOfPlayers());
                }
                return;
            }


			if (GameSystem.CurrentInputSystem.BackPressed(ActiveController) || 
				GameSystem.CurrentInputSystem.BPressed(ActiveController))
			{
				//go back
				//Cancel
				MenuItemSelected = -2;
				Cancelled = true;
				Close();
				GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
				return;
			}

			if (GameSystem.CurrentInputSystem.APressed(ActiveController) ||
				GameSystem.CurrentInputSystem.StartPressed(ActiveController))
			{

				GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
				if (OptionData[SelectedItem] == 0)
				{
					//quick match

					if (MainGame.GameSystem.IsInTrial)
					{
						MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.NetworkError_NoJoinInTrial, LocalizedStrings.MessageBox_OK, "");

						return;
					}

                    MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_QuickMatch + ":", LocalizedStrings.Searching, "", "");

					try
					{
						NetworkSessionProperties Properties = new NetworkSessionProperties();
						// Sessions are matched on index 0 equal to 1; a null entry matches any
						// value in a search, so room settings do not narrow the quick match.
						Properties[0] = 1;
						Properties[1] = null;
						Properties[5] = null;
						Properties[4] = null;
						Properties[6] = null;
						Properties[3] = null;
						Properties[2] = null;
						// The array is sized from the player count and filled from the four pad
						// slots marked playing, so both counts must agree.
						SignedInGamer[] LocalGamers = new SignedInGamer[GamePlay.SelectPlayers.GetNumberOfPlayers()];
						int LocalGamersIndex = 0;
						for (int p = 0; p < 4; p++)
						{
							if (GamePlay.SelectPlayers.IsPlaying[p] == true)
								LocalGamers[LocalGamersIndex++] = Gamer.SignedInGamers[(PlayerIndex)p];
						}

						LastAsyncResult = NetworkSession.BeginFind(MainGame.SessionType,
											LocalGamers,
											Properties,
											new AsyncCallback(FinishedQuickSearch), null);
					}
					catch
					{
						// If starting the search throws, the Searching box is just closed and the
						// menu stays up.
						MessageWindow.Close();
						return;
					}
					return;
				}
				if (OptionData[SelectedItem] == 2)
				{
					//host game
					//pick number of human players
					MainWindow.SetVisible(false);
					// Player selection runs next; its result is handled in the SelectPlayers
					// branch of Update.
					GamePlay.SelectPlayers.Open(false, true);
					return;
				}
                if (OptionData[SelectedItem] == 1)
                {
                    //host public game
                    if (Gamer.SignedInGamers[ActiveController] == null)
                    {
                        MessageWindow.Open(ActiveController, 0, LocalizedStrings.MessageBox_Title_SignIn,
                                LocalizedStrings.Message_NeedSignIn,
                                LocalizedStrings.MessageBoxResponce_SelectGamerTag, LocalizedStrings.MessageBox_Cancel);
                        // Tells the message-box branch of Update to treat this prompt as a sign-in
                        // request.
                        NeedSignIn = true;
                        return;
                    }

                    if (MainGame.GameSystem.IsInTrial)
                    {
                        MessageWindow.Open(ActiveController, 0, "Online Play:", "Online Play is not available in the trial.",
                                        "", LocalizedStrings.MessageBox_Cancel);
                        return;
                    }

                    // Room settings are edited in place in the save data of the last controller
                    // pressed, which may differ from ActiveController; session creation follows
                    // when the dialog is confirmed.
                    GetRoomCustomization.Open(GameSystem.CurrentInputSystem.LastControllerPressed,
                        ref MainGame.ControllerData[(int)GameSystem.CurrentInputSystem.LastControllerPressed].SaveData);

                    return;
                }

                if (OptionData[SelectedItem] == 5)
                {
                    if (MainGame.GameSystem.IsInTrial)
                    {
                        MessageWindow.Open(ActiveController, 0, LocalizedStrings.Start_JoinAGame + ":", LocalizedStrings.NetworkError_NoJoinInTrial,
                                LocalizedStrings.MessageBox_OK, "");
                        return;
                    }

                    SearchWindow.Open();
                    return;
                }
			}


			// Counts down once per Update and stays at 0, which is when movement is allowed.
			SelectionTimer--;
			if (SelectionTimer < 0)
				SelectionTimer = 0;

			if (SelectionTimer == 0)
			{
				//move it
				if ((GameSystem.CurrentInputSystem.IsDPadDownPressed(ActiveController)) || GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) < 0.0f)
				{
					//down
					if (SelectedItem < NumberOfMenuItems)
					{
						SelectedItem++;
						// Clamps to the last row, so pressing down on the final item leaves the
						// selection there.
						if (SelectedItem > NumberOfMenuItems - 1)
							SelectedItem = NumberOfMenuItems - 1;

						//skip disabled items
						while (MainMenu.Items[SelectedItem].Disabled == true)
							SelectedItem++;

                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
					}
					// Any move attempt, even at the edge, restarts a 15-update delay so a held
					// direction repeats at that pace.
					SelectionTimer = 15;
				}

				if ((GameSystem.CurrentInputSystem.IsDPadUpPressed(ActiveController)) || GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) > 0.0f)
				{
					//up
					if (SelectedItem > 0)
					{
						SelectedItem--;
						if (SelectedItem < 0)
							SelectedItem = 0;

						//skip disabled items
						while (MainMenu.Items[SelectedItem].Disabled == true)
							SelectedItem--;

                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
					}
					// Down and up are both checked in the same pass, so holding both can move
					// twice.
					SelectionTimer = 15;
				}

				MainMenu.SetItemSelected(SelectedItem);
			}
		}

		bool CreateSession(NetworkSessionType sessionType, int MaxPlayers,
			int MaxPrivateGamers)
		{
			try
			{
				NetworkSessionProperties Properties = new NetworkSessionProperties();
				// Index 0 set to 1 is what quick match searches for; the other entries publish the
				// chosen deck count, dealer, room, table and robot settings with the session.
				Properties[0] = 1;
				Properties[1] = 0;
				Properties[5] = GamePlay.GR_NumberOfDecks;
				Properties[4] = GamePlay.GR_DealerType;
				Properties[3] = GamePlay.GR_RoomType;
				Properties[2] = GamePlay.GR_TableType;
				Properties[6] = GamePlay.GR_Robots;
				SignedInGamer[] LocalGamers = new SignedInGamer[GamePlay.SelectPlayers.GetNumberOfPlayers()];
				int LocalGamersIndex = 0;
				for (int p = 0; p < 4; p++)
				{
					if (GamePlay.SelectPlayers.IsPlaying[p] == true)
						LocalGamers[LocalGamersIndex++] = Gamer.SignedInGamers[(PlayerIndex)p];
				}

				LastAsyncResult = NetworkSession.BeginCreate(sessionType,
									LocalGamers,
									MaxPlayers,
									MaxPrivateGamers,
									Properties,
									new AsyncCallback(FinishedCreating), null);

				// Pauses Update until the FinishedCreating callback arrives.
				CreatingSession = true;
			}
			catch (NetworkException)
			{
				MessageWindow.Open(ActiveController, 0, LocalizedStrings.MessageBoxTitle_NetworkError + ":", 
					LocalizedStrings.NetworkError_FailedCreateSession, "", LocalizedStrings.MessageBox_Cancel);
				// A synchronous failure returns false after showing the error box; CreatingSession
				// stays false, so the menu keeps running.
				return false;
			}
			catch (GamerPrivilegeException)
			{
				MessageWindow.Open(ActiveController, 0, LocalizedStrings.MessageBoxTitle_NetworkError + ":", 
					LocalizedStrings.NetworkError_NoPermissionCreate, "", LocalizedStrings.MessageBox_Cancel);
				return false;
			}

			return true;
		}

		public void FinishedCreating(IAsyncResult result)
		{
			CreatingSession = false;
			// On success the menu closes on the next Update through ForceClose with
			// MenuItemSelected at 0.
			if (SessionCreated(result))
			{
				MenuItemSelected = 0;	//start game
				ForceClose = true;
			}
		}


		bool SessionCreated(IAsyncResult result)
		{
			// Cleared first so any failure leaves no session behind.
			MainGame.networkSession = null;

			try
			{
				MainGame.networkSession = NetworkSession.EndCreate(result);
                (MainGame.networkSession).AllowHostMigration = true;
				return true;
			}
			catch (NetworkException)
			{
				MessageWindow.Open(ActiveController, 0, LocalizedStrings.MessageBoxTitle_NetworkError + ":",
					LocalizedStrings.NetworkError_FailedCreateSession, "", LocalizedStrings.MessageBox_Cancel);

				return false;
			}
			catch (GamerPrivilegeException)
			{
				MessageWindow.Open(ActiveController, 0, LocalizedStrings.MessageBoxTitle_NetworkError + ":",
					LocalizedStrings.NetworkError_NoPermissionCreate, "", LocalizedStrings.MessageBox_Cancel);
			}
			catch
			{
				// Any other failure shows a generic try-again message and the method returns
				// false.
				MessageWindow.Open(ActiveController, 0, LocalizedStrings.MessageBoxTitle_NetworkError + ":",
					LocalizedStrings.NetworkError_NoCreateTryAgain, "", LocalizedStrings.MessageBox_Cancel);
			}

			return false;
		}
	}
}
