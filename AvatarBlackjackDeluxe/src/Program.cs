namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game after Run returns releases its graphics and content.
            using (MainGame game = new MainGame())
            {
                game.Run();
            }
        }

        /// <summary>
        /// Fixed render size of 1280 by 720, run full screen.
        /// </summary>
        static public int DrawWidth = 1280;
        static public int DrawHeight = 720;
        
        static public int ActualWidth = 1280;
        static public int ActualHeight = 720;

        static public bool Windowed = false;

    }
}
