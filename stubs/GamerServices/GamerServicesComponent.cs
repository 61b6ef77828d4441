// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent (the console's gamer
// services are not available here; see README "Stand-ins"). Its Update drives the keyboard's virtual game pads
// and completes, on the game thread, everything the other stand-ins left for a later update: Begin* operations
// and sign-in events.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        static readonly List<Action> pending = new List<Action>();
        static GamerServicesComponent current;

        readonly IGraphicsDeviceService graphics;
        Texture2D picture;

        public GamerServicesComponent(Game game)
            : base(game)
        {
            current = this;
            graphics = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));

            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(SignedInGamer.GamertagSetting)) && Gamer.SignedInGamers[PlayerIndex.One] == null)
                SignedInGamer.SignIn(PlayerIndex.One);
            // As on the console, every profile already signed in is announced on the first update.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                SignedInGamer.Announce(gamer);
        }

        /// <summary>Runs the action on the game thread during the next update.</summary>
        internal static void Post(Action action)
        {
            pending.Add(action);
        }

        /// <summary>The blank picture of every gamer profile, made on first use.</summary>
        internal static Texture2D GamerPicture
        {
            get
            {
                if (current.picture == null)
                {
                    current.picture = new Texture2D(current.graphics.GraphicsDevice, 64, 64);
                    Color[] pixels = new Color[64 * 64];
                    Array.Fill(pixels, Color.DimGray);
                    current.picture.SetData(pixels);
                }
                return current.picture;
            }
        }

        public override void Update(GameTime gameTime)
        {
            VirtualGamePads.Update(Game);

            // Actions posted while these run wait for the next update.
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action action in due)
                action();

            base.Update(gameTime);
        }
    }
}
