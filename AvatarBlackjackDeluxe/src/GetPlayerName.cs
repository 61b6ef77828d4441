/*
 * Asks one player for a name with the system on-screen keyboard and keeps asking until the entry
 * passes validation. Open starts the asynchronous keyboard prompt, and FinishedGetPlayerName, its
 * completion callback, either accepts the text or stores an error message and arms a short
 * countdown. Update, called regularly by the owner, waits while the guide is on screen, then
 * reopens the prompt when the countdown ends, or closes once a name is accepted; callers read Name
 * after IsOpen turns false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class GetPlayerName
    {
        public int WhichPlayer;
        public bool IsOpen;
        /// <summary>
        /// Step 0 means a prompt is pending, 1 means a rejected entry is waiting to be asked for
        /// again, 2 means the name was accepted.
        /// </summary>
        private int Step;
        public string Name = "";
        public int Timer;
        private string InputMessage = "";

        private string ValidCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz 0123456789";
        private string BadCharacter = "";

        PlayerIndex GameController;

        public GetPlayerName()
        {
            Name = "";
            Step = 0;
        }

        /// <summary>
        /// Returns false at the first character not found in ValidCharacters and remembers it in
        /// BadCharacter, e.g. "Al!" stops at "!"; an empty string passes.
        /// </summary>
        public bool CheckName(string Name)
        {
            int Number = 0;
            for (int Count = 0; Count < Name.Length; Count++)
            {
                Number = ValidCharacters.IndexOf(Name.Substring(Count, 1));
                if (Number < 0)
                {
                    BadCharacter = Name.Substring(Count, 1);
                    return false;
                }
            }
            return true;
        }

        public void FinishedGetPlayerName(IAsyncResult result)
        {
            Name = Guide.EndShowKeyboardInput(result);

            if (Name == null)
            {
                InputMessage = "Enter your name. Enter up to 15 characters. ( You did not enter a name )";
                Timer = 5;
                Step = 1;
                return;
            }

            // Length is checked before characters, so a 16-character entry is reported as too long
            // even if it also holds a disallowed character.
            if (Name.Length > 15)
            {
                InputMessage = "Enter your name. Enter up to 15 characters. (" + Name + " is too long )";
                Timer = 5;
                Step = 1;
                return;
            }

            if (Name.Length < 2)
            {
                InputMessage = "Enter your name. Enter up to 15 characters. (" + Name + " is too short )";
                Timer = 5;
                Step = 1;
                return;
            }
            if (CheckName(Name) == false)
            {
                InputMessage = "Enter your name. Enter up to 15 characters. (" + BadCharacter + " is not allowed )";
                Timer = 5;
                Step = 1;
                return;
            }

            Step = 2;
        }

        public void Open(PlayerIndex Controller, int Number, string DefaultName)
        {
            WhichPlayer = Number;
            IsOpen = true;
            Step = 0;
            GameController = Controller;
            Name = DefaultName;

            Guide.BeginShowKeyboardInput(GameController, "Welcome!", "Enter your name. Enter up to 15 characters. Data is not saved for Guests.", Name, FinishedGetPlayerName, GameController);
        }

        public void Close()
        {
            IsOpen = false;
        }

        public void Update()
        {
            if (Guide.IsVisible)
                return;

            // Timer counts Update calls made while the guide is hidden, so the value 5 reopens the
            // prompt on the fifth such call, showing InputMessage and the rejected text.
            if (Step == 1)
            {
                Timer--;
                if (Timer <= 0)
                {
                    Step = 0;
                    Guide.BeginShowKeyboardInput(GameController, "Congratualtions! A new high score!", InputMessage, Name, FinishedGetPlayerName, GameController);
                }
            }

            if (Step == 2)
            {
                   Close();
            }

        }

    }

}
