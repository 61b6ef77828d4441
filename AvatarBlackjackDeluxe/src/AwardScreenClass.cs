/*
 * Shows award progress, unlocked content and messages as queued pop-ups that animate in a small
 * box, one at a time. ShowAward, ShowUnlockedContent and ShowMessage only add items to a static
 * queue. Update takes the next item when idle and moves it through its states. Those states fade
 * the icon square in, widen the box around its centre, fade the text in and out, shrink the box
 * and fade the icon out. Draw reads the same state, widths, positions and colours to choose
 * between drawing the single square and the three-part stretched box with text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using TalviTro;


namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// Runs as a framework draw object, so the framework calls Update and Draw each frame; Update
    /// must have chosen CurrentAward before Draw can show anything.
    /// </summary>
    public class AwardScreenClass : TalviTro.CustomDrawObject
    {
        /// <summary>
        /// The members are listed in the order one pop-up passes through them; Done is both the
        /// idle state and the final state.
        /// </summary>
        private enum AwardState
        { 
            Done,
            IconAppearing,
            WaitingForGrow,
            Growing,
            Showing,
            FadingText,
            Shrinking,
            WaitingForDisappear,
            IconDisappearing
        }

        /// <summary>
        /// Only indices 1 to 12 are loaded by the constructor; AwardItem.Number picks the image
        /// here and the matching entry in MainGame.AwardData.
        /// </summary>
        public static Texture2D[] AwardImages = new Texture2D[21];

        private static GraphicsDeviceManager graphics;
        private static ContentManager AwardContentManager;

        private bool DisplayingAward;
        private AwardItem CurrentAward;
        private AwardState State = AwardState.Done;
        private Vector2 SquarePosition = new Vector2(593, 506);
        private Vector2 IconPosition = Vector2.Zero;

        /// <summary>
        /// Static, so every instance shares the same queue; items are taken from index 0, first in
        /// first out.
        /// </summary>
        private static List<AwardItem> AwardQueue = new List<AwardItem>();

        /// <summary>
        /// Goes from 0 to 1 at twice the elapsed seconds (about half a second) and sets the alpha
        /// of DrawColor, which tints every box and icon texture.
        /// </summary>
        private float AlphaAmount;
        private float TextAlphaAmount;
        private float WaitTimer;
        private Color DrawTextColor = Color.White;
        private Color DrawColor = new Color(1, 1, 1, .5f);
        /// <summary>
        /// BoxWidth is the fully grown width and CurrentWidth the width drawn this frame; both are
        /// in pixels.
        /// </summary>
        private int BoxWidth;
        private int CurrentWidth;

        Texture2D BoxLeft;
        Texture2D BoxRight;
        Texture2D BoxMiddle;
        Texture2D BoxSquare;
        Texture2D Well;

        Vector2 MiddlePosition = Vector2.Zero;
        Vector2 RightPosition = Vector2.Zero;
        /// <summary>
        /// Source rectangle for the middle piece; only its Width is updated, to the texture width,
        /// so the whole texture is stretched into MiddleBoxPosition.
        /// </summary>
        Rectangle MiddleBoxSize = new Rectangle(0, 0, 10, 100);
        Rectangle MiddleBoxPosition = new Rectangle(0, 0, 10, 100);
        Vector2 Line1Position = Vector2.Zero;
        Vector2 Line2Position = Vector2.Zero;
        Vector2 WellPosition = Vector2.Zero;

        public AwardScreenClass(Game game, ContentManager contentManager)
            : base(game, contentManager)
        {
            // A separate content manager rooted at Content\Awards, so the award textures are
            // loaded by bare names such as Award3.
            AwardContentManager = new ContentManager(contentManager.ServiceProvider);
            AwardContentManager.RootDirectory = "Content\\Awards";
            graphics = MainGame.graphics;
            for (int c = 1; c < 13; c++)
            {
                AwardImages[c] = AwardContentManager.Load<Texture2D>("Award" + c.ToString());
            }

            BoxLeft = AwardContentManager.Load<Texture2D>("AwardBoxLeft");
            BoxMiddle = AwardContentManager.Load<Texture2D>("AwardBoxMiddle");
            BoxRight = AwardContentManager.Load<Texture2D>("AwardBoxRight");
            BoxSquare = AwardContentManager.Load<Texture2D>("AwardSquare");
            Well = AwardContentManager.Load<Texture2D>("AwardWell");
        }

        public override void Draw()
        {
            
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // These states show only the icon square, before the box grows and after it has shrunk
            // back.
            if (State == AwardState.IconAppearing || State == AwardState.WaitingForGrow ||
                State == AwardState.WaitingForDisappear || State == AwardState.IconDisappearing)
            {
                batch.Draw(BoxSquare, SquarePosition, DrawColor);
                WellPosition.X = IconPosition.X - 4;
                WellPosition.Y = IconPosition.Y - 4;
                batch.Draw(Well, WellPosition, DrawColor);
                // Any exception while drawing the icon is caught, so the rest of the box is still
                // drawn and batch.End is still reached.
                try
                {
                    if (CurrentAward.IsContent)
                    {
                        batch.Draw(CurrentAward.ContentIcon, IconPosition, DrawColor);
                    }
                    else if (CurrentAward.IsMessage)
                    {
                        batch.Draw(CurrentAward.ContentIcon, IconPosition, DrawColor);
                    }
                    else
                    {
                        batch.Draw(AwardImages[CurrentAward.Number], IconPosition, DrawColor);
                    }
                }
                catch { }
            }
            // These states draw a left cap, a stretched middle and a right cap whose total span is
            // CurrentWidth.
            if (State == AwardState.Growing || State == AwardState.Showing ||
                State == AwardState.FadingText || State == AwardState.Shrinking)
            {
                batch.Draw(BoxLeft, SquarePosition, DrawColor);
                MiddlePosition.X = SquarePosition.X + BoxLeft.Width;
                MiddlePosition.Y = SquarePosition.Y;
                MiddleBoxSize.Width = BoxMiddle.Width;
                MiddleBoxPosition.X = (int)MiddlePosition.X;
                MiddleBoxPosition.Y = (int)MiddlePosition.Y;
                // Example: CurrentWidth 420 with caps 30 and 20 wide gives a 370 pixel middle, and
                // the right cap then starts 400 pixels right of SquarePosition.
                MiddleBoxPosition.Width = CurrentWidth - BoxLeft.Width - BoxRight.Width;
                MiddleBoxPosition.Height = BoxMiddle.Height;
                batch.Draw(BoxMiddle, MiddleBoxPosition, MiddleBoxSize, DrawColor);
                
                RightPosition = SquarePosition;
                RightPosition.X += BoxLeft.Width + MiddleBoxPosition.Width;
                batch.Draw(BoxRight, RightPosition, DrawColor);
                WellPosition.X = IconPosition.X - 4;
                WellPosition.Y = IconPosition.Y - 4;
                batch.Draw(Well, WellPosition, DrawColor);
                try
                {
                    if (!CurrentAward.IsContent && !CurrentAward.IsMessage) 
                    {
                        batch.Draw(AwardImages[CurrentAward.Number], IconPosition, DrawColor);
                    }
                    else
                    {
                        batch.Draw(CurrentAward.ContentIcon, IconPosition, DrawColor);
                    }
                }
                catch { }
                // Text is drawn only while showing or fading, with DrawTextColor carrying the text
                // alpha; font index 8 matches the one used to measure the lines in Update.
                if (State == AwardState.Showing || State == AwardState.FadingText)
                {
                    Line1Position = SquarePosition;
                    Line1Position.X += BoxSquare.Width;
                    Line1Position.Y += 14;
                    Line2Position = SquarePosition;
                    Line2Position.X += BoxSquare.Width;
                    Line2Position.Y += 48;
                    batch.DrawString(MainGame.GameSystem.TextSystem.FontGlyphs[8],CurrentAward.Line1,Line1Position,DrawTextColor);
                    batch.DrawString(MainGame.GameSystem.TextSystem.FontGlyphs[8],CurrentAward.Line2,Line2Position,DrawTextColor);
                    
                }
            }
            batch.End();
        }


        /// <summary>
        /// Queues an award line; the text is built later in Update by comparing Progress with the
        /// award's Required value.
        /// </summary>
        public void ShowAward(int Which,string ForWho,int Progress)
        {
            AwardItem N = new AwardItem();
            N.Number = Which;
            N.PlayerName = ForWho;
            N.Progress = Progress;
            AwardQueue.Add(N);
        }
        public void ShowUnlockedContent(Texture2D WhichIcon, string ForWho)
        {
            AwardItem N = new AwardItem();
            N.IsContent = true;
            N.ContentIcon = WhichIcon;
            N.PlayerName = ForWho;
            AwardQueue.Add(N);
        }
        /// <summary>
        /// Message items keep the two lines given here, since Update does not rewrite lines for
        /// IsMessage items.
        /// </summary>
        public void ShowMessage(Texture2D Icon, string MessageLine1, string MessageLine2)
        { 
            AwardItem N = new AwardItem();
            N.IsContent = false;
            N.IsMessage = true;
            N.ContentIcon = Icon;
            N.PlayerName = "";
            N.Line1 = MessageLine1;
            N.Line2 = MessageLine2;
            AwardQueue.Add(N);
        }

        public override void Update(ref TimeSpan time, ref TimeSpan elapsedTime)
        {
            // A new item starts only when the previous one has reached Done, and hiding the scores
            // makes room for the pop-up.
            if (State == AwardState.Done && AwardQueue.Count > 0)
            {
                GamePlay.ScoresVisible = false;
                CurrentAward = AwardQueue[0];
                AwardQueue.RemoveAt(0);
                State = AwardState.IconAppearing;
                AlphaAmount = 0f;
                // The icon sits 15 pixels right of and 18 below the square's corner, and the well
                // behind it is drawn 4 pixels further up and left.
                IconPosition.X = SquarePosition.X + 15;
                IconPosition.Y = SquarePosition.Y + 18;
                BoxWidth = BoxSquare.Width + BoxRight.Width;
                CurrentWidth = BoxSquare.Width;
                int Line1Width = 0;
                int Line2Width = 0;
                if (!CurrentAward.IsContent && !CurrentAward.IsMessage)
                {
                    // Any progress other than exactly Required gives the "n of m" line; reaching
                    // it gives the achieved text and marks Got for the second sound.
                    if (CurrentAward.Progress != MainGame.AwardData[CurrentAward.Number].Required)
                    {
                        CurrentAward.Line1 = CurrentAward.PlayerName + ": " + MainGame.AwardData[CurrentAward.Number].Name;
                        CurrentAward.Line2 = LocalizedStrings.Progress + " " + CurrentAward.Progress.ToString("N0") + " " + LocalizedStrings.Of
                            + " " + MainGame.AwardData[CurrentAward.Number].Required.ToString("N0") + " " + MainGame.AwardData[CurrentAward.Number].Description2;

                    }
                    else
                    {
                        CurrentAward.Line1 = LocalizedStrings.ExclamationStart + CurrentAward.PlayerName + " " + LocalizedStrings.AchievedThe;
                        CurrentAward.Line2 = MainGame.AwardData[CurrentAward.Number].Name + " " + LocalizedStrings.Award + LocalizedStrings.ExclaimationEnd;
                        CurrentAward.Got = true;
                    }
                }
                else if (!CurrentAward.IsMessage)
                {
                    // Unlocked content gets fixed text built from the player name.
                    CurrentAward.Line1 = CurrentAward.PlayerName + ": ";
                    CurrentAward.Line2 = "Unlocked new content!";
                }
                Line1Width = MainGame.GameSystem.TextSystem.GetTextLenght(8, CurrentAward.Line1);
                Line2Width = MainGame.GameSystem.TextSystem.GetTextLenght(8, CurrentAward.Line2);
                if (Line1Width > Line2Width)
                {
                    BoxWidth += Line1Width;
                }
                else
                {
                    BoxWidth += Line2Width;
                }
                MainGame.GameSystem.SoundSystem.PlaySound((int)GameSounds.AwardProgress);
            }
            // The state checks are separate ifs, not else-ifs, so one Update call can pass through
            // several states, and a newly started item takes its first fade step in the same call.
            if (State == AwardState.IconAppearing)
            {
                AlphaAmount += (float)elapsedTime.TotalSeconds * 2;
                DrawColor.A = (byte)(AlphaAmount * 255);
                if (AlphaAmount >= 1.0f)
                {
                    State = AwardState.WaitingForGrow;
                    WaitTimer = .25f;
                    DrawColor.A = 255;
                }
            }
            if (State == AwardState.WaitingForGrow)
            {
                WaitTimer -= (float)elapsedTime.TotalSeconds;
                if (WaitTimer <= 0)
                {
                    State = AwardState.Growing;
                    WaitTimer = 0;
                }
            }
            if (State == AwardState.Growing)
            {
                // Growth is 10 pixels per Update call, not per second; moving the square and icon
                // left by 5 keeps the box centred, e.g. 320 extra pixels take 32 calls and shift
                // the square 160 left.
                CurrentWidth += 10;
                SquarePosition.X -= 5;
                IconPosition.X -= 5;
                if (CurrentWidth >= BoxWidth)
                {
                    CurrentWidth = BoxWidth;
                    State = AwardState.Showing;
                    // Played only for completed awards, once the box is fully open.
                    if (CurrentAward.Got)
                    {
                        MainGame.GameSystem.SoundSystem.PlaySound((int)GameSounds.AwardGot);
                    }
                    // Starts 3 seconds of showing; the text fade-in counts against this time.
                    WaitTimer = 3;
                    TextAlphaAmount = 0;
                }
            }
            if (State == AwardState.Showing)
            {
                if (TextAlphaAmount < 1.0f)
                {
                    TextAlphaAmount += (float)elapsedTime.TotalSeconds * 2;
                    DrawTextColor.A = (byte)(TextAlphaAmount * 255);
                    if (TextAlphaAmount >= 1)
                    {
                        DrawTextColor.A = 255;
                    }
                }
                WaitTimer -= (float)elapsedTime.TotalSeconds;
                if (WaitTimer <= 0)
                {
                    WaitTimer = 0;
                    State = AwardState.FadingText;
                }
            }
            if (State == AwardState.FadingText)
            {
                if (TextAlphaAmount > 0)
                {
                    TextAlphaAmount -= (float)elapsedTime.TotalSeconds * 2;
                    DrawTextColor.A = (byte)(TextAlphaAmount * 255);
                    if (TextAlphaAmount <= 0)
                    {
                        // When the text alpha reaches zero, the box starts to close.
                        State = AwardState.Shrinking;
                    }
                }
            }
            if (State == AwardState.Shrinking)
            {
                // Shrinking also needs the ceiling of the extra width over 10 steps, the same
                // count as growing, so SquarePosition ends where it started for the next item.
                CurrentWidth -= 10;
                SquarePosition.X += 5;
                IconPosition.X += 5;
                if (CurrentWidth <= BoxSquare.Width)
                {
                    CurrentWidth = BoxSquare.Width;
                    State = AwardState.WaitingForDisappear;
                    WaitTimer = .25f;
                }
            }
            if (State == AwardState.WaitingForDisappear)
            {
                WaitTimer -= (float)elapsedTime.TotalSeconds;
                if (WaitTimer <= 0)
                {
                    WaitTimer = 0;
                    State = AwardState.IconDisappearing;
                }
            }
            if (State == AwardState.IconDisappearing)
            {
                AlphaAmount -= (float)elapsedTime.TotalSeconds * 2;
                DrawColor.A = (byte)(AlphaAmount * 255);
                if (AlphaAmount <= 0)
                {
                    // Returning to Done lets the next Update call take another item from the
                    // queue.
                    State = AwardState.Done;
                }
            }
        }
    }
}
