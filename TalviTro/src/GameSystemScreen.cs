/*
 * Base for screens that hold a Game and a SpriteBatch for its graphics device, with empty Update
 * and Render hooks for subclasses to override. The constructor builds the batch only when a game
 * is given, and OnCreateDevice replaces it with a new one. Shutdown disposes the batch and sets it
 * to null, so SpriteBatch returns null between Shutdown and the next OnCreateDevice.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    /// <summary>
    /// Provides an interface for you to construct rendered screens
    /// </summary>
    public abstract class GameSystemScreen
    {
        protected SpriteBatch batch;
        protected Game game;
        /// <summary>
        /// Clear colour that subclasses use; starts as Coral.
        /// </summary>
        public Color BackgroundColor = Color.Coral;


        public Game GameInstance
        {
            get
            {
                return game;
            }
        }

        public SpriteBatch SpriteBatch
        {
            get
            {
                return batch;
            }
        }


        public GameSystemScreen(Game game)
        {
            this.game = game;

            // Get deviceservice
            if (game != null)
            {
                IGraphicsDeviceService device =
                    (IGraphicsDeviceService)
                    game.Services.GetService(typeof(IGraphicsDeviceService));
                
                // The graphics device service must already be registered, since the looked-up
                // service is used at once.
                batch = new SpriteBatch(device.GraphicsDevice);
            }
        }


        /// <summary>
        /// You should override this, although in most cases you can not bother.
        /// </summary>
        public virtual void Update(TimeSpan time, TimeSpan elapsedTime)
        {
        }

        public virtual void Render()
        {
        }
        public virtual void Shutdown()
        {
            if (batch != null)
            {
                batch.Dispose();
                batch = null;
            }
        }
        public virtual void OnCreateDevice()
        {
            IGraphicsDeviceService device =
                (IGraphicsDeviceService)
                game.Services.GetService(typeof(IGraphicsDeviceService));
                
            batch = new SpriteBatch(device.GraphicsDevice);
        }

    }
}
