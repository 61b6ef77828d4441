/*
 * Runs an asynchronous storage-device pick for one controller. Open clears any previous device and
 * starts the Guide's device selector; its callback, FinishedSetStorageDevice, records the device
 * and sets the step code. Update is polled each frame. It waits while the Guide is visible and
 * retries the selector if starting it threw. Otherwise it steps from a short countdown to a
 * message box prompt, and closes when a device is chosen or the player gives up. Callers watch
 * IsOpen to learn when the pick is finished, then read Storage, which is null if no device was
 * picked.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Avatar_Blackjack_Deluxe
{
    public class GetPlayerStorage
    {
        public Microsoft.Xna.Framework.Storage.StorageDevice Storage;
        public MessageBox MessageWindow;

        /// <summary>
        /// Step codes: 0 waits on the selector, 1 counts Timer down after no device was chosen, 2
        /// waits on the message box answer, 10 means a device was chosen.
        /// </summary>
        int Step;
        public bool IsOpen;

        /// <summary>
        /// Set to 5 when no device was picked, so the prompt opens on the fifth Update that runs
        /// while the Guide is hidden.
        /// </summary>
        public int Timer;

        public PlayerIndex GameController;

        /// <summary>
        /// False after starting the selector threw, so Update tries again on its next call.
        /// </summary>
        bool StorageGuideOpened;

        public GetPlayerStorage()
        {
            Step = 0;
        }

        /// <summary>
        /// Called when the selector closes. A null device leads to the countdown and retry prompt
        /// instead of success.
        /// </summary>
        public void FinishedSetStorageDevice(IAsyncResult result)
        {
            Storage = Guide.EndShowStorageDeviceSelector(result);

            if (Storage == null)
            {
                Timer = 5;
                Step = 1; //see if try again is selected
            }
            else
            {
                Step = 10;
            }
        }

        /// <summary>
        /// Must be called before Update. Storage stays null until the callback stores a device.
        /// </summary>
        public void Open(Microsoft.Xna.Framework.PlayerIndex Controller, int Number, string DefaultName)
        {
            Storage = null;
            IsOpen = true;

            Step = 0;

            GameController = Controller;

            MessageWindow = new MessageBox(41);

            StorageGuideOpened = true;
            try
            {
                Guide.BeginShowStorageDeviceSelector(GameController, new AsyncCallback(this.FinishedSetStorageDevice), "A");//this is a long wait
            }
            catch
            {
                StorageGuideOpened = false;
            }
        }

        public void Close()
        {
            IsOpen = false;
        }

        public void Update()
        {
            // Nothing advances while any Guide screen is up, including the Timer countdown.
            if (Guide.IsVisible == true)
                return;

            if (StorageGuideOpened == false)
            {
                StorageGuideOpened = true;
                try
                {
                    Guide.BeginShowStorageDeviceSelector(GameController, new AsyncCallback(this.FinishedSetStorageDevice), "A");//this is a long wait
                }
                catch
                {
                    StorageGuideOpened = false;
                }

                return;
            }

            if (Step == 1)
            {
                Timer--;
                if (Timer <= 0)
                {
                    Step = 2;
                    MessageWindow.Open(GameController, 0, MainGame.ControllerData[(int)GameController].GamerTag, "Your data and progress will not be loaded or saved without a Storage Device", "OK", "Select Storage Device");

                }
            }

            if (Step == 2) //get response
            {
                MessageWindow.Update();
                if (MessageWindow.IsOpen == false)
                {
                    // A canceled answer starts the selector again. Step returns to 0 so the
                    // callback decides the next step.
                    if (MessageWindow.Canceled == true)
                    {
                        Step = 0; // try again
                        Guide.BeginShowStorageDeviceSelector(GameController, new AsyncCallback(this.FinishedSetStorageDevice), "A");//this is a long wait
                    }
                    else
                    {
                        Close(); //exit
                    }
                }
            }


            // Only the callback sets step 10, and only for a non-null device.
            if (Step == 10) //success
            {
                Close();
            }
        }
    }
}
