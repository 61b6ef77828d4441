/*
 * Runs a modal dialog drawn over the game. Create picks the buttons for a MessageBoxType, loads
 * their textures to size them, and fixes every position as an offset from the window origin at
 * 301,215. Update hit-tests the mouse against those same rectangles and, on a left click, writes
 * the choice into Status. Update also polls typing through UpdateKeyboard, which edits Text at
 * CursorPosition with the two string helpers. Draw renders the dimmed backdrop, window,
 * word-wrapped message, buttons and optional text field. Create must run before Update or Draw,
 * since only it sets the asset names and rectangles, and Status stays None until a click or Enter
 * sets it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TalviTro
{
    public class LANVANIAMessageBox
    {
        /// <summary>
        /// Only Draw reads this flag; it decides whether the text field and its cursor are shown.
        /// </summary>
        bool IsTextEntry;
        /// <summary>
        /// Vertical offset of the text field from WindowAtY, not a screen coordinate; 245 puts the
        /// field at 460 with the window at 215.
        /// </summary>
        int TextEntryAtY = 245;
        /// <summary>
        /// Set by Create; it decides which button textures are loaded, whether a second button
        /// exists, and which MessageBoxStatus each click or Enter produces.
        /// </summary>
        MessageBoxType Type;

        GameBobSystem BobSystem;
        LANVANIAInputSystem InputSystem;

        public bool Enabled;
        /// <summary>
        /// Create sets this to None, and Update and UpdateKeyboard write the result; only Create
        /// sets it back to None.
        /// </summary>
        public MessageBoxStatus Status;
        string Message = "";
        string Caption = "Message Box";

        /// <summary>
        /// Update clears these flags at its start and sets them again while the pointer is over a
        /// control, so Draw shows the HL texture only for the current hover.
        /// </summary>
        bool Button1Highlighted;
        bool Button2Highlighted;
        bool CloseButtonHighlighted;
        /// <summary>
        /// These are content asset names, not textures; Create and Draw load by name each time and
        /// get the ContentManager's cached copy after the first load.
        /// </summary>
        string Button1Normal = "";
        string Button1Highlight = "";
        string Button2Normal = "";
        string Button2Highlight = "";
        /// <summary>
        /// Index into the text system's FontGlyphs for the caption and message; TextEntryFont
        /// starts equal to it but is public, so the field's font can be changed alone after Create.
        /// </summary>
        int Font;

        string Text = "";
        int CursorPosition;
        /// <summary>
        /// Counts down from 0.5 and restarts; Draw shows the cursor while it is at least 0.25,
        /// giving an on and off blink of equal halves.
        /// </summary>
        double CursorTimer = 1000;
        /// <summary>
        /// The keyboard is read only while this is at or below zero; each accepted edit sets it to
        /// 0.2, so a held key repeats at that interval instead of every frame.
        /// </summary>
        double KeyTimer = 1000;
        /// <summary>
        /// Checked only when inserting a character, so SetText can still store a longer string.
        /// </summary>
        int MaxTextLength = 16;

        public int TextEntryFont;
        public LANVANIATextObject[] TextObjects;

        /// <summary>
        /// Screen rectangles computed once in Create; Update hit-tests and Draw positions with the
        /// same values, so the clickable area matches what is drawn.
        /// </summary>
        int Button1Width;
        int Button1Height;
        int Button2Width;
        int Button2Height;
        int Button1X;
        int Button1Y;
        int Button2X;
        int Button2Y;
        /// <summary>
        /// Top-left of the window; the buttons, caption, message, field and close button are all
        /// placed relative to it.
        /// </summary>
        int WindowAtX;
        int WindowAtY;

        /// <summary>
        /// Keeps the BobSystem for mouse position, screen size, content loading and text measuring,
        /// and keeps the input system for mouse clicks; fills TextObjects with three fresh
        /// instances.
        /// </summary>
        public LANVANIAMessageBox(GameBobSystem bs, LANVANIAInputSystem inputsystem)
        {
            BobSystem = bs;
            InputSystem = inputsystem;

            TextObjects = new LANVANIATextObject[3];
            TextObjects[0] = new LANVANIATextObject();
            TextObjects[1] = new LANVANIATextObject();
            TextObjects[2] = new LANVANIATextObject();
        }

        public void Update(double TimePassed)
        {
            // A hidden box ignores the mouse and keyboard; Draw has no such check, so hiding also
            // depends on the caller not calling Draw.
            if(Enabled==false)
                return;

            Button1Highlighted = false;
            Button2Highlighted = false;
            CloseButtonHighlighted = false;

            // On going below zero the timer restarts at 0.5 and drops any overshoot, so each blink
            // cycle lasts at least 0.5.
            CursorTimer -= TimePassed;
            if (CursorTimer < 0)
                CursorTimer = 0.5f;

            // While KeyTimer stays at or below zero, UpdateKeyboard runs on every Update; only an
            // edit pushes it back up, so with no keys held a new key takes effect at once.
            KeyTimer -= TimePassed;
            if(KeyTimer<=0.0)
                UpdateKeyboard();

            // Close button hit box is a 22 by 22 square offset 378,15 from the window, edges
            // included; at 301,215 that spans x 679 to 701 and y 230 to 252. Closed can still be
            // overwritten by the button checks below in the same frame.
            if ((BobSystem.MouseX >= (WindowAtX + 378)) && (BobSystem.MouseX <= (WindowAtX + 378 + 22)))
            {
                if ((BobSystem.MouseY >= (WindowAtY + 15)) && (BobSystem.MouseY <= (WindowAtY + 15 + 22)))
                {
                    CloseButtonHighlighted = true;
                    if (InputSystem.MouseController.MouseLeftButtonPressed())
                    {                       
                        Status = MessageBoxStatus.Closed;                       
                    }
                }
            }

            // Button2 is checked before Button1, so if the rectangles overlapped, Button1's
            // assignment would win. The right button yields No, Retry or Next, and OK for
            // OKCancel, matching the textures Create gave it.
            if ((BobSystem.MouseX >= Button2X) && (BobSystem.MouseX <= (Button2X + Button2Width)))
            {
                if ((BobSystem.MouseY >= Button2Y) && (BobSystem.MouseY <= (Button2Y + Button2Height)))
                {
                    Button2Highlighted = true;
                    if (InputSystem.MouseController.MouseLeftButtonPressed())
                    {
                        switch (Type)
                        {
                            case MessageBoxType.YesNo: Status = MessageBoxStatus.No; break;
                            case MessageBoxType.RetryCancel: Status = MessageBoxStatus.Retry; break;
                            case MessageBoxType.NextBack: Status = MessageBoxStatus.Next; break;
                            default: Status = MessageBoxStatus.OK; break;
                        }
                    }
                }
            }

            // Button1 is the left button: OK for OK, Yes for YesNo, Back for NextBack, and Cancel
            // for OKCancel and RetryCancel, both of which put the Cancel texture here.
            if ((BobSystem.MouseX >= Button1X) && (BobSystem.MouseX <= (Button1X + Button1Width)))
            {
                if ((BobSystem.MouseY >= Button1Y) && (BobSystem.MouseY <= (Button1Y + Button1Height)))
                {
                    Button1Highlighted = true;
                    if (InputSystem.MouseController.MouseLeftButtonPressed())
                    {
                        switch (Type)
                        {
                            case MessageBoxType.OK: Status = MessageBoxStatus.OK; break;
                            case MessageBoxType.YesNo: Status = MessageBoxStatus.Yes; break;
                            case MessageBoxType.NextBack: Status = MessageBoxStatus.Back; break;
                            default: Status = MessageBoxStatus.Cancel; break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the dialog for a new use: clears Text and Status, uses one font for message and
        /// field, picks textures by type and derives the button rectangles. Enabled is left
        /// untouched, so Display(true) is still needed to show the box.
        /// </summary>
        public void Create(MessageBoxType type, bool TextEntry, string caption, string message, int font)
        {
            Type = type;
            IsTextEntry = TextEntry;
            Caption = caption;
            Message = message;
            Status = MessageBoxStatus.None;
            Text = "";
            Font = font;
            TextEntryFont = font;            

            // The window is always placed here; Update and Draw measure every other position from
            // these two values.
            WindowAtX = 301;
            WindowAtY = 215;

            string BasePath = "";

            // OKCancel and RetryCancel put Cancel on the left as Button1, and the positive choice
            // goes on the right as Button2.
            if (Type == MessageBoxType.OK)
            {
                Button1Normal = BasePath + @"TalviTro\Graphics\BUTTON_OK";
                Button1Highlight = BasePath + @"TalviTro\Graphics\BUTTON_OKHL";
            }
            else if (Type == MessageBoxType.OKCancel)
            {
                Button1Normal = BasePath + @"TalviTro\Graphics\BUTTON_Cancel";
                Button1Highlight = BasePath + @"TalviTro\Graphics\BUTTON_CancelHL";
                Button2Normal = BasePath + @"TalviTro\Graphics\BUTTON_OK";
                Button2Highlight = BasePath + @"TalviTro\Graphics\BUTTON_OKHL";
            }
            else if (Type == MessageBoxType.YesNo)
            {
                Button1Normal = BasePath + @"TalviTro\Graphics\BUTTON_Yes";
                Button1Highlight = BasePath + @"TalviTro\Graphics\BUTTON_YesHL";
                Button2Normal = BasePath + @"TalviTro\Graphics\BUTTON_No";
                Button2Highlight = BasePath + @"TalviTro\Graphics\BUTTON_NoHL";
            }
            else if (Type == MessageBoxType.RetryCancel)
            {
                Button1Normal = BasePath + @"TalviTro\Graphics\BUTTON_Cancel";
                Button1Highlight = BasePath + @"TalviTro\Graphics\BUTTON_CancelHL";
                Button2Normal = BasePath + @"TalviTro\Graphics\BUTTON_Retry";
                Button2Highlight = BasePath + @"TalviTro\Graphics\BUTTON_RetryHL";
            }
            else if (Type == MessageBoxType.NextBack)
            {
                Button1Normal = BasePath + @"TalviTro\Graphics\BUTTON_Back";
                Button1Highlight = BasePath + @"TalviTro\Graphics\BUTTON_BackHL";
                Button2Normal = BasePath + @"TalviTro\Graphics\BUTTON_Next";
                Button2Highlight = BasePath + @"TalviTro\Graphics\BUTTON_NextHL";
            }

          

            // The hit box is sized from the normal texture only; the highlight texture is drawn at
            // the same spot, and its own size is not used.
            Button1Width = BobSystem.GameContentManager.Load<Texture2D>(Button1Normal).Width;
            Button1Height = BobSystem.GameContentManager.Load<Texture2D>(Button1Normal).Height;

            // The left button sits 10 in from the window's left edge and 290 below its top, the
            // same row as Button2.
            Button1X = WindowAtX+10;
            Button1Y = WindowAtY + 290;

            if (Type != MessageBoxType.OK)
            {
                Button2Width = BobSystem.GameContentManager.Load<Texture2D>(Button2Normal).Width;
                Button2Height = BobSystem.GameContentManager.Load<Texture2D>(Button2Normal).Height;
                // Right-aligns Button2 10 in from WindowAtX+422. With a 100-wide texture,
                // 301+422-10-100 gives an x of 613.
                Button2X = (WindowAtX+422) - 10 - BobSystem.GameContentManager.Load<Texture2D>(Button2Normal).Width;
                Button2Y = WindowAtY + 290;
            }
            else
            {
                // A lone OK button is moved to 100 in from the window's left edge instead, which
                // puts it at x 401.
                Button1X = WindowAtX + 100;
            }
            
            // The cursor starts at the front of the empty text and is visible, and KeyTimer 0.1
            // delays the first keyboard read by that much after Create.
            CursorPosition = 0;
            CursorTimer = 0.5f;
            KeyTimer = 0.1;
            TextEntryAtY = 245;
        }



        /// <summary>
        /// Toggles Enabled, which gates Update; everything Create set is kept, so hiding and
        /// showing again resumes in the same state.
        /// </summary>
        public void Display(bool d)
        {
            Enabled = d;
        }

        /// <summary>
        /// Draw re-wraps Message on every call, so the new text shows on the next Draw with no
        /// other step.
        /// </summary>
        public void SetMessage(string message)
        {
            Message = message;
        }

        public string GetText()
        {
            return Text;
        }
        /// <summary>
        /// Moves the cursor to the end so typing continues after the new text; the length is not
        /// checked against MaxTextLength.
        /// </summary>
        public void SetText(string text)
        {
            Text = text;
            CursorPosition = Text.Length;
        }

        public void SetCaption(string caption)
        {
            Caption = caption;
        }

        /// <summary>
        /// Draws the whole box in one Begin/End. Immediate mode draws in call order, so later calls
        /// appear on top: the dim layer, then the window with its caption and message, then the
        /// buttons, the text field with its text and the close button.
        /// </summary>
        public void Draw(SpriteBatch Batch, GraphicsDevice device)
        {
            // NonPremultiplied blending treats each Color's alpha as plain transparency, which the
            // alpha-100 black overlay below needs.
            Batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // A White texture stretched over the whole screen and tinted black at alpha 100 of 255
            // dims everything behind the dialog.
            Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>("White"), new Rectangle(0, 0, BobSystem.ScreenWidth, BobSystem.ScreenHeight), new Color(0, 0, 0, 100));

            Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(@"TalviTro\Graphics\MessageBox"),new Vector2( WindowAtX,WindowAtY), new Color(255, 255, 255, 255));

            // The caption sits at 21,15 inside the window, on the same row as the close button at
            // 378,15.
            Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[Font], Caption, new Vector2(WindowAtX + 21, WindowAtY + 15), new Color(255, 255, 255, 255));

            bool Done = false;
            // Word-wraps Message into lines narrower than 380 pixels in Font, drawn one under the
            // other below the caption. An empty message splits into one empty word, which still
            // counts as one line.
            string[] PiecesOfMessage = Message.Split(' ');
            bool PieceDone;
            int WhichPiece=0;
            int Lines=0;
            string DisplayLine;
            string OldDisplayLine;
            while (Done == false)
            {
                PieceDone=false;
                DisplayLine = "";
                OldDisplayLine = "";
                while (PieceDone == false)
                {
                    // DisplayLine is the trial line with the next word and its trailing space, and
                    // OldDisplayLine keeps the last version that fitted; only that version is
                    // drawn. For example, if "one two " measures under 380 and "one two three "
                    // does not, the line is "one two " and the next line starts at "three".
                    DisplayLine = DisplayLine + PiecesOfMessage[WhichPiece] + " ";
                    if ((BobSystem.GetTextWidth(Font, DisplayLine)) < 380)
                    {
                        OldDisplayLine = OldDisplayLine + PiecesOfMessage[WhichPiece] + " ";
                        WhichPiece++;
                        if (WhichPiece >= PiecesOfMessage.Length)
                            PieceDone = true;
                    }
                    else
                    {
                        // A word too wide to fit even on an empty line is skipped, leaving a blank
                        // line, so the loop still advances past it.
                        if (OldDisplayLine == "")
                            WhichPiece++;
                        PieceDone = true;
                    }
                }

                // Each line goes GetTextHeight(Font) below the previous one, starting 60 below the
                // window top.
                Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[Font], OldDisplayLine, new Vector2(WindowAtX + 21, WindowAtY + 60 + Lines * BobSystem.GetTextHeight(Font)), new Color(255, 255, 255, 255));
                Lines++;
                if (WhichPiece >= PiecesOfMessage.Length)
                    Done = true;
            }                        

            // The button textures follow the highlight flags that the last Update set.
            if (Button1Highlighted == false)
                Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(Button1Normal), new Vector2(Button1X,Button1Y), new Color(255, 255, 255, 255));
            else
                Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(Button1Highlight), new Vector2(Button1X,Button1Y), new Color(255, 255, 255, 255));

            // An OK box has only Button1, so Button2 is neither drawn here nor given a texture in
            // Create.
            if (Type != MessageBoxType.OK)
            {
                if (Button2Highlighted == false)
                    Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(Button2Normal), new Vector2(Button2X,Button2Y), new Color(255, 255, 255, 255));
                else
                    Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(Button2Highlight), new Vector2(Button2X,Button2Y), new Color(255, 255, 255, 255));
            }

           

            if (IsTextEntry)
            {
                // The field background sits 22 in from the window's left and TextEntryAtY down;
                // the text and cursor are inset a further 10 across and 5 down.
                Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(@"TalviTro\Graphics\EDIT_Text"), new Vector2( (WindowAtX+22),(WindowAtY+ TextEntryAtY)), new Color(255, 255, 255, 255));
                Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextEntryFont], Text, new Vector2(WindowAtX + 22 + 10, WindowAtY + TextEntryAtY + 5), new Color(255, 255, 255, 255));
                // The cursor's x is the measured width of the text before CursorPosition. For
                // "abc" with the cursor at 1, only "a" is measured, so the cursor sits between "a"
                // and "b".
                if (CursorTimer >= 0.25)
                {
                    string s = Text.Substring(0, CursorPosition);
                    int size = BobSystem.GetTextWidth(TextEntryFont, s);

                    Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(@"TalviTro\Graphics\CURSOR_Text"), new Vector2((WindowAtX + 22 + 10 + size),  WindowAtY + TextEntryAtY + 5), new Color(255, 255, 255, 255));
                }

            }

            // Uses the flag Update set from the same 22 by 22 box, so the hover image and the hit
            // area match.
            if (CloseButtonHighlighted == false)
                Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(@"TalviTro\Graphics\BUTTON_Close"), new Vector2((WindowAtX+ 378), (WindowAtY + 15)), new Color(255, 255, 255, 255));
            else
                Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>(@"TalviTro\Graphics\BUTTON_CloseHL"), new Vector2((WindowAtX+ 378),(WindowAtY + 15)), new Color(255, 255, 255, 255));
            Batch.End();
        }

        /// <summary>
        /// Create resets this offset to 245, so a different field position must be set after each
        /// Create.
        /// </summary>
        public void SetTextEntryY(int y)
        {
            TextEntryAtY = y;
        }

        /// <summary>
        /// Reads which keys are held right now, not new presses, and adds at most one character per
        /// call. When several character keys are down, the one tested last wins, so Space beats
        /// letters and Z beats A. Shift changes only letters; digits come out the same either way,
        /// and the minus key always gives an underscore. The steps run in order in one call, so a
        /// character key and Backspace held together cancel out.
        /// </summary>
        public void UpdateKeyboard()
        {
            KeyboardState kState = Keyboard.GetState();
            bool KeyPressed=false;
            string SmallLetter="";
            bool Large;

            Large = kState.IsKeyDown(Keys.LeftShift) || kState.IsKeyDown(Keys.RightShift);
            
            if (kState.IsKeyDown(Keys.A))
            { KeyPressed = true;if (Large) SmallLetter = "A"; else SmallLetter = "a"; }
            if (kState.IsKeyDown(Keys.B))
            { KeyPressed = true; if (Large) SmallLetter = "B"; else SmallLetter = "b"; }
            if (kState.IsKeyDown(Keys.C))
            { KeyPressed = true; if (Large) SmallLetter = "C"; else SmallLetter = "c"; }
            if (kState.IsKeyDown(Keys.D))
            { KeyPressed = true; if (Large) SmallLetter = "D"; else SmallLetter = "d"; }
            if (kState.IsKeyDown(Keys.E))
            { KeyPressed = true; if (Large) SmallLetter = "E"; else SmallLetter = "e"; }
            if (kState.IsKeyDown(Keys.F))
            { KeyPressed = true; if (Large) SmallLetter = "F"; else SmallLetter = "f"; }
            if (kState.IsKeyDown(Keys.G))
            { KeyPressed = true; if (Large) SmallLetter = "G"; else SmallLetter = "g"; }
            if (kState.IsKeyDown(Keys.H))
            { KeyPressed = true; if (Large) SmallLetter = "H"; else SmallLetter = "h"; }
            if (kState.IsKeyDown(Keys.I))
            { KeyPressed = true; if (Large) SmallLetter = "I"; else SmallLetter = "i"; }
            if (kState.IsKeyDown(Keys.J))
            { KeyPressed = true; if (Large) SmallLetter = "J"; else SmallLetter = "j"; }
            if (kState.IsKeyDown(Keys.K))
            { KeyPressed = true; if (Large) SmallLetter = "K"; else SmallLetter = "k"; }
            if (kState.IsKeyDown(Keys.L))
            { KeyPressed = true; if (Large) SmallLetter = "L"; else SmallLetter = "l"; }
            if (kState.IsKeyDown(Keys.M))
            { KeyPressed = true; if (Large) SmallLetter = "M"; else SmallLetter = "m"; }
            if (kState.IsKeyDown(Keys.N))
            { KeyPressed = true; if (Large) SmallLetter = "N"; else SmallLetter = "n"; }
            if (kState.IsKeyDown(Keys.O))
            { KeyPressed = true; if (Large) SmallLetter = "O"; else SmallLetter = "o"; }
            if (kState.IsKeyDown(Keys.P))
            { KeyPressed = true; if (Large) SmallLetter = "P"; else SmallLetter = "p"; }
            if (kState.IsKeyDown(Keys.Q))
            { KeyPressed = true; if (Large) SmallLetter = "Q"; else SmallLetter = "q"; }
            if (kState.IsKeyDown(Keys.R))
            { KeyPressed = true; if (Large) SmallLetter = "R"; else SmallLetter = "r"; }
            if (kState.IsKeyDown(Keys.S))
            { KeyPressed = true; if (Large) SmallLetter = "S"; else SmallLetter = "s"; }
            if (kState.IsKeyDown(Keys.T))
            { KeyPressed = true; if (Large) SmallLetter = "T"; else SmallLetter = "t"; }
            if (kState.IsKeyDown(Keys.U))
            { KeyPressed = true; if (Large) SmallLetter = "U"; else SmallLetter = "u"; }
            if (kState.IsKeyDown(Keys.V))
            { KeyPressed = true; if (Large) SmallLetter = "V"; else SmallLetter = "v"; }
            if (kState.IsKeyDown(Keys.W))
            { KeyPressed = true; if (Large) SmallLetter = "W"; else SmallLetter = "w"; }
            if (kState.IsKeyDown(Keys.X))
            { KeyPressed = true; if (Large) SmallLetter = "X"; else SmallLetter = "x"; }
            if (kState.IsKeyDown(Keys.Y))
            { KeyPressed = true; if (Large) SmallLetter = "Y"; else SmallLetter = "y"; }
            if (kState.IsKeyDown(Keys.Z))
            { KeyPressed = true; if (Large) SmallLetter = "Z"; else SmallLetter = "z"; }
            if (kState.IsKeyDown(Keys.D1))
            { KeyPressed = true; if (Large) SmallLetter = "1"; else SmallLetter = "1"; }
            if (kState.IsKeyDown(Keys.D2))
            { KeyPressed = true; if (Large) SmallLetter = "2"; else SmallLetter = "2"; }
            if (kState.IsKeyDown(Keys.D3))
            { KeyPressed = true; if (Large) SmallLetter = "3"; else SmallLetter = "3"; }
            if (kState.IsKeyDown(Keys.D4))
            { KeyPressed = true; if (Large) SmallLetter = "4"; else SmallLetter = "4"; }
            if (kState.IsKeyDown(Keys.D5))
            { KeyPressed = true; if (Large) SmallLetter = "5"; else SmallLetter = "5"; }
            if (kState.IsKeyDown(Keys.D6))
            { KeyPressed = true; if (Large) SmallLetter = "6"; else SmallLetter = "6"; }
            if (kState.IsKeyDown(Keys.D7))
            { KeyPressed = true; if (Large) SmallLetter = "7"; else SmallLetter = "7"; }
            if (kState.IsKeyDown(Keys.D8))
            { KeyPressed = true; if (Large) SmallLetter = "8"; else SmallLetter = "8"; }
            if (kState.IsKeyDown(Keys.D9))
            { KeyPressed = true; if (Large) SmallLetter = "9"; else SmallLetter = "9"; }
            if (kState.IsKeyDown(Keys.D0))
            { KeyPressed = true; if (Large) SmallLetter = "0"; else SmallLetter = "0"; }
            if (kState.IsKeyDown(Keys.OemMinus))
            { KeyPressed = true; if (Large) SmallLetter = "_"; else SmallLetter = "_"; }
            if (kState.IsKeyDown(Keys.Space))
            { KeyPressed = true; SmallLetter = " "; }

            // Insertion stops once Text reaches MaxTextLength; a held key then no longer resets
            // KeyTimer, so the keyboard is polled every frame.
            if (KeyPressed && Text.Length < MaxTextLength)
            {
                Text = AddCharToString(Text, CursorPosition, SmallLetter);
                CursorPosition++;
                KeyTimer = 0.2;
            }

            // Enter confirms only for OK and OKCancel, which give OK, and NextBack, which gives
            // Next; YesNo and RetryCancel ignore it. Enter does not reset KeyTimer, so Status is
            // written again each frame while the key is held.
            if (kState.IsKeyDown(Keys.Enter))
            {
                if (Type == MessageBoxType.OK || Type == MessageBoxType.OKCancel)
                    Status = MessageBoxStatus.OK;
                if (Type == MessageBoxType.NextBack)
                    Status = MessageBoxStatus.Next;
            }

            // Backspace deletes the character before the cursor; at position 0 nothing is removed.
            if (kState.IsKeyDown(Keys.Back) && Text.Length > 0)
            {
                if (CursorPosition > 0)
                {
                    Text = RemoveCharFromString(Text, CursorPosition);
                    CursorPosition--;
                    KeyTimer = 0.2;
                }
            }

            // The arrow keys keep the cursor within 0 to Text.Length, the range Draw's Substring
            // and the string helpers accept; holding both keys cancels out within one call.
            if (kState.IsKeyDown(Keys.Left) && (CursorPosition > 0))
            {
                CursorPosition--;
                KeyTimer = 0.2;

            }
            if (kState.IsKeyDown(Keys.Right) && (CursorPosition < Text.Length))
            {
                CursorPosition++;
                KeyTimer = 0.2;
            }
        }

        /// <summary>
        /// Removes the character just before iPos, so iPos must be 1 to sInitial.Length; at 0 the
        /// first Substring would get length -1 and throw. For "abcd" with iPos 2, "a" plus "cd"
        /// gives "acd".
        /// </summary>
        protected string RemoveCharFromString(string sInitial, int iPos)
        {
            if (iPos == sInitial.Length) // Last char
                return sInitial.Substring(0, sInitial.Length - 1);

            string s1 = sInitial.Substring(0, iPos - 1);
            string s2 = sInitial.Substring(iPos);

            return (s1 + s2);
        }

        /// <summary>
        /// Inserts sToAdd at iPos, which may be 0 to sInitial.Length; "acd" with 1 and "b" gives
        /// "abcd". A position past the end appends instead of throwing.
        /// </summary>
        protected string AddCharToString(string sInitial, int iPos, string sToAdd)
        {
            if (iPos > sInitial.Length) // Trying to add beyond the end
                return (sInitial + sToAdd);
            string s1 = sInitial.Substring(0, iPos);
            string s2 = sInitial.Substring(iPos);
            return (s1 + sToAdd + s2);
        }

        /// <summary>
        /// Limits later insertions only; any Text already longer than the new limit is kept.
        /// </summary>
        public void SetMaxTextLength(int HowMany)
        {
            MaxTextLength = HowMany;
        }
    }
}
