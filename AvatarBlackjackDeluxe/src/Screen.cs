using System;
using TalviTro;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// Base for game screens. Each virtual method does nothing by default, and subclasses override
    /// only what they use.
    /// </summary>
    public abstract class Screen
    {
        /// <summary>
        /// Reference to the current game instance
        /// </summary>
        protected Game game;

        /// <summary>
        /// Public field that nothing in this class reads. Whether it is set is up to the code that
        /// owns the screen.
        /// </summary>
        public bool IsMultiplayerHost = false;

        public Game GameInstance
        {
            get { return game; }
        }

        /// <summary>
        /// Creates new screen with the specified game instance
        /// </summary>
        /// <param name="game">The game instance</param>
        public Screen(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// Used to signal the screen that the active gamer has signed out
        /// </summary>
        public virtual void GamerSignedOut(object sender, SignedOutEventArgs e)
        {
        }

        /// <summary>
        /// Used to signal the screen that a new signed in gamer is available for gameplay
        /// </summary>
        public virtual void GamerSignedIn(object sender, SignedInEventArgs e)
        {
        }

        /// <summary>
        /// Update the state of the screen
        /// </summary>
        /// <param name="time">TimeSpan holding the current time</param>
        /// <returns>The next screen to navigate to</returns>
        public virtual GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            return GameState.None;
        }

        public virtual void Render()
        {
        }

        public virtual void Shutdown()
        {
        }

        public virtual void OnCreateDevice()
        {
        }
    }
}
