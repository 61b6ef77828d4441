/*
 * Base class for drawable objects. The constructor builds a private ContentManager rooted at
 * Content\Art that shares the given manager's service provider, and a SpriteBatch on the game's
 * graphics device. Draw and Update are empty hooks for subclasses to override.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace TalviTro
{
    public class CustomDrawObject
    {
        protected ContentManager ShapeContentManager;
        protected SpriteBatch batch;

        public CustomDrawObject(Game game, ContentManager contentManager)
        {
            // A separate manager means assets loaded here can be unloaded without unloading those
            // of the manager that was passed in.
            ShapeContentManager = new ContentManager(contentManager.ServiceProvider);
            ShapeContentManager.RootDirectory = "Content\\Art";
            IGraphicsDeviceService graphicsDeviceService = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));
            batch = new SpriteBatch(graphicsDeviceService.GraphicsDevice);

        }

        public virtual void Draw()
        {

        }

        public virtual void Update(ref TimeSpan time, ref TimeSpan elapsedTime)
        {

        }
    }
}
