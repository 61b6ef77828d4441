/*
 * Shows a caption message in a frame window anchored near the bottom of a 1280-wide screen, holds
 * it for a set time, then fades it out. The constructor registers the hidden frame with the bob
 * system under a caller-chosen slot. Open rebuilds the text box, sizes the window to the wrapped
 * line count and restarts the countdown. Update must be called every frame with the elapsed time
 * to drive the hold, the fade and the final Close. AwardItem is a separate plain data holder.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
	public class CaptionBox
	{
		public LANVANIAFrameWindow MainWindow;
		public bool IsOpen;
		LANVANIAWindow_TextBox MessageWindow;

		/// <summary>
		/// Time left before the fade starts; it keeps going below zero while the fade runs.
		/// </summary>
		protected float Timer;

		/// <summary>
		/// Guards the fade start so alpha is reset to 1.0 only once, on the first Update after
		/// Timer runs out.
		/// </summary>
		bool FadingOut;
		private float WindowAlpha = 1.0f;

		int WindowBottomY;

		public CaptionBox(int WindowNumber)
		{
			IsOpen = false;
			MainWindow = new LANVANIAFrameWindow();

			int WindowSizeX = 1280;
			int WindowSizeY = 400;

			int WindowY = 546;
			MainWindow.CreateNoTitle(0, WindowY, WindowSizeX, WindowSizeY, "Windows\\PurpleGrid");

			MessageWindow = new LANVANIAWindow_TextBox();
			MessageWindow.Setup(5, 65, 0, 0, 640, "Message", 9, Color.White, 5, "");
			MessageWindow.CenterLinesAcross = true;
			MainWindow.SetChild(1, MessageWindow);

			// The window only appears once registered in this slot; it starts hidden until Open.
			GameSystem.CurrentBobSystem.SetWindow(WindowNumber, MainWindow);
			MainWindow.SetVisible(false);

			MainWindow.DimBefore = false;

			Timer = 0;
		}

		public void Close()
		{
			IsOpen = false;
			MainWindow.SetVisible(false);
		}

		public void Open(string Message, float HowLong, bool LargeFont)
		{
			IsOpen = true;
			MainWindow.SetVisible(true);

			int WindowSizeX = 1280;
			int WindowSizeY = 400;

			if (LargeFont)
			{
				MessageWindow.Setup(120, 0, 0, 0, 1080, Message, 7, Color.White, 5, "");
			}
			else
			{
				MessageWindow.Setup(120, 0, 0, 0, 1080, Message, 6, Color.White, 5, "");
			}

			WindowSizeY = GameSystem.CurrentTextSystem.GetFontHeight(7) * MessageWindow.GetNumberOfTextLines() + 14;

			if (LargeFont == false)
			{
				WindowSizeY = GameSystem.CurrentTextSystem.GetFontHeight(6) * MessageWindow.GetNumberOfTextLines() + 14;
			}


			int WindowX = 0;

			int WindowY = 546;
			// Placing the top at 649 minus the height keeps the bottom edge fixed at 649 whatever
			// the line count, e.g. a 74-high box starts at 575.
			MainWindow.CreateNoTitle(WindowX, 649 - WindowSizeY, WindowSizeX, WindowSizeY, "Windows\\PurpleGrid");

			// GetBottom returns this sum, e.g. 546 + 74 = 620.
			WindowBottomY = WindowY + WindowSizeY;

			Timer = HowLong;

			FadingOut = false;
			// Resets a fade left part-way by an earlier Open so the new caption starts fully
			// opaque.
			WindowAlpha = 1.0f;
			MainWindow.SetWindowAlpha(WindowAlpha);
		}

		public void Update(float TimePassed)
		{
			Timer -= TimePassed;
			if (Timer <= 0)
			{
				if (FadingOut == false)
				{
					FadingOut = true;
					WindowAlpha = 1.0f;
				}
			}

			if (FadingOut)
			{
				// Alpha drops by twice the elapsed time, so from 1.0 it reaches zero after 0.5
				// units of time.
				WindowAlpha -= TimePassed * 2.0f;

				if (WindowAlpha <= 0)
				{
					// Returning here skips the SetWindowAlpha call below, so a negative alpha is
					// never sent.
					Close();
					return;
				}

				MainWindow.SetWindowAlpha(WindowAlpha);
			}
		}

		public int GetBottom()
		{
			return WindowBottomY;
		}
	}

	public class AwardItem
	{
		public int Number;
		public string PlayerName;
		public string Line1;
		public string Line2;

		//tasks
		public int Progress;
		public bool Got;
		public bool IsContent;
		public Texture2D ContentIcon;

		public bool IsMessage;
	}
}
