using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// The fixed set of dealer avatars. Online the host sends only the dealer number, so a number
    /// must give the same avatar on every console: its description bytes come from a generator
    /// seeded with that number.
    /// </summary>
    public class DealerAvatarBuilder
    {
        /// <summary>
        /// The number of dealers, numbered 0 to Total - 1. The title screen picks from 0 to 2 and 7
        /// to 9.
        /// </summary>
        public const int Total = 10;

        public AvatarDescription GetDealerAvatarDescription(int Which)
        {
            byte[] Description = new byte[1021];
            new Random(Which).NextBytes(Description);
            return new AvatarDescription(Description);
        }
    }
}
