/*
 * Keeps numbered slots of shapes (textures with a size and region) and bobs (positioned sprites
 * that name a shape by index), updates the bobs each frame and draws them in index order along
 * with three tile map layers, text objects, an optional dimming overlay and a list of windows.
 * Update and Render need SetBobSystemStartValues to have created Bobs, and Render also needs the
 * text system passed to Initialize. Initialize builds a fresh sprite batch through the base class
 * and caches the graphics device that the render methods use for depth-stencil state and clears.
 * Render draws the scene and the non-topmost windows and counts the visible windows.
 * DrawTopWindows reuses that count, and RenderScreenFadeAndMouse draws the screen fader.
 * DrawBackground clears the screen and paints the background shape with a fade alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace TalviTro
{
    /// <summary>
    /// This is the bob system, used to render 2d graphics
    /// </summary>
    public partial class GameBobSystem :
        GameSystemScreen
    {
        /// <summary>
        /// Shape slots indexed by number; a bob's GetShape value indexes this array directly, so
        /// every shape number a bob uses must lie below its length.
        /// </summary>
        public BobShape[] BobShapes;

        /// <summary>
        /// Bob slots, which may hold null; a slot's index is also its draw position in Render, and
        /// CreateBob and the other creating methods grow the list on demand.
        /// </summary>
        public List<Bob> Bobs;
        /// <summary>
        /// Windows handled after the bob pass; the update and render loops skip null entries.
        /// </summary>
        internal List<LANVANIAWindow> Windows;

        /// <summary>
        /// Length given to BobShapes; UnloadShapes and CreateAllCollisionData loop up to it, and
        /// Initialize and Shutdown set it to 0.
        /// </summary>
        private int MaxShapes;
        /// <summary>
        /// Only the initial capacity for Bobs; the list can still grow past it through CreateBob.
        /// </summary>
        private int MaxBobs;

        private Game TheGame;
        public ContentManager GameContentManager;
        

        /// <summary>
        /// Alpha used when DrawBackground paints the background shape; Initialize resets it to 0,
        /// so the background is fully transparent until something raises it.
        /// </summary>
        public double BackgroundFadeValue;
        public LANVANIAScreenFader ScreenFader;

        public int ScreenWidth;
        public int ScreenHeight;

        public int MouseX;
        public int MouseY;

        public LANVANIAMessageBox MessageBox;
        private LANVANIATextSystem TextSystem;

        IGraphicsDeviceService graphicsService;

        public GraphicsDevice device;

        public ContentManager ShapeContentManager;

        /// <summary>
        /// When true, Render's bob batch samples with PointClamp; when false it passes null, which
        /// SpriteBatch takes as its default linear sampler.
        /// </summary>
        public bool NoAntiAlias;

        /// <summary>
        /// Index after which Render lays a translucent black rectangle over the screen; 0 turns
        /// dimming off, so dimming right after bob 0 cannot be requested.
        /// </summary>
        int DimScreenAfter = 0;

        /// <summary>
        /// Visible windows counted by the latest Render; DrawTopWindows draws nothing while it is
        /// 0.
        /// </summary>
        private int WindowCount;

        /// <summary>
        /// Shape index DrawBackground paints as the background; -1 means none.
        /// </summary>
        private int BackgroundShape = -1;

        private Bob MouseBob = new Bob();
        /// <summary>
        /// Filled by CreateMouseShape through GameContentManager, so UnloadShapes does not release
        /// it.
        /// </summary>
        private BobShape MouseShape = default(BobShape);

        /// <summary>
        /// Each layer is drawn inside Render's loop right after the bob whose index equals its
        /// DisplayAfterBob, so a value at or beyond the loop's count is not drawn.
        /// </summary>
        public LANVANIATileMap TopTileMap = new LANVANIATileMap();
        public LANVANIATileMap MiddleTileMap = new LANVANIATileMap();
        public LANVANIATileMap BottomTileMap = new LANVANIATileMap();

        public bool AllowClear = true;


        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="game">Game class</param>
        /// <param name="contentManager">Game content manager</param>
        public GameBobSystem(Game game, ContentManager contentManager,
            LANVANIAInputSystem inputsystem)
            : base(game)
        {
            TheGame = game;

            GameContentManager = contentManager;
            // A second manager sharing the same service provider, rooted at Content, holds shape
            // textures so UnloadShapes can release them without touching assets loaded by
            // GameContentManager, such as the White texture.
            ShapeContentManager = new ContentManager(contentManager.ServiceProvider);
            ShapeContentManager.RootDirectory = "Content";

            ScreenFader = new LANVANIAScreenFader(this);
            MessageBox = new LANVANIAMessageBox(this, inputsystem);

            Windows = new List<LANVANIAWindow>(10);

            NoAntiAlias = false;
        }

        /// <summary>
        /// Initializes graphics system
        /// </summary>
        public void Initialize(LANVANIATextSystem SetTextSystem)
        {
            
            AllowClear = true;

            BackgroundShape = -1;
            // With the limits at 0, UnloadShapes and CreateAllCollisionData do nothing until
            // SetBobSystemStartValues or ResetBobSystemStartValues sets new ones; the existing
            // arrays are left in place.
            MaxShapes = 0;
            MaxBobs = 0;

            // Builds a new SpriteBatch in the base class, replacing the one Shutdown disposes, so
            // Initialize can run again after Shutdown.
            OnCreateDevice();

            BackgroundFadeValue = 0;

            ScreenFader.Reset();
            
            // Render reads TextObjects from this every frame, so it must not be null by the time
            // Render runs.
            TextSystem = SetTextSystem;

            MouseBob.Enable(true);
            MouseBob.SetShape(-1);

            // The device cached here is used by the render methods for depth-stencil state and
            // clears.
            graphicsService = (IGraphicsDeviceService)
                game.Services.GetService(
                typeof(IGraphicsDeviceService));

            device = graphicsService.GraphicsDevice;
        }

        public override void Shutdown()
        {
            // Disposes the sprite batch through the base class; the slot arrays stay allocated,
            // but the limits drop to 0.
            base.Shutdown();
            BackgroundShape = -1;
            MaxShapes = 0;
            MaxBobs = 0;
        }


        /// <summary>
        /// Sets up spritesystem variables
        /// </summary>
        /// <param name="SetMaxShapes"></param>
        /// <param name="SetMaxBobs"></param>
        public void SetBobSystemStartValues(int SetMaxShapes, int SetMaxBobs)
        {
            MaxShapes = SetMaxShapes;
            MaxBobs = SetMaxBobs;

            // Allocating new containers discards any earlier shapes and bobs; the bob list starts
            // empty and grows as bobs are created.
            BobShapes = new BobShape[SetMaxShapes];
            Bobs = new List<Bob>(SetMaxBobs);

            
        }

        /// <summary>
        /// Has the same effect as SetBobSystemStartValues: both containers are replaced with new
        /// empty ones of the given sizes.
        /// </summary>
        public void ResetBobSystemStartValues(int SetMaxShapes, int SetMaxBobs)
        {
            MaxShapes = SetMaxShapes;
            MaxBobs = SetMaxBobs;

            Bobs = null;
            BobShapes = null;

            BobShapes = new BobShape[SetMaxShapes];
            Bobs = new List<Bob>(SetMaxBobs);


        }

        /// <summary>
        /// Update the bob system
        /// </summary>
        /// <param name="time"></param>
        /// <param name="elapsedTime"></param>
        public override void Update(TimeSpan time, TimeSpan elapsedTime)
        {
            base.Update(time, elapsedTime);
            
            //  Update all the bobs
            for (int x = 0; x < Bobs.Count; x++)
            {
                if (Bobs[x] != null)
                {
                    if (Bobs[x].Enabled())
                    {
                        // Null and disabled slots are skipped; a bob with a CustomDraw object has
                        // that object updated instead of the bob itself, the same hand-over Render
                        // makes for drawing.
                        if (Bobs[x].CustomDraw == null)
                        {
                            Bobs[x].Update(ref time, ref elapsedTime);
                        }
                        else
                        {
                            Bobs[x].CustomDraw.Update(ref time, ref elapsedTime);
                        }
                    }
                }
            }

            //  Update the screen fader
            ScreenFader.Update(ref elapsedTime);

            
            MessageBox.Update(elapsedTime.TotalSeconds);

            // Only visible windows are updated, so a hidden window gets no Update calls until it
            // is shown again.
            for (int x = 0; x < Windows.Count; x++)
            {
                if (Windows[x] != null)
                {
                    if (Windows[x].Visible == true)
                        Windows[x].Update((float)elapsedTime.TotalSeconds);
                }
            }
        }

        /// <summary>
        /// Renders graphics
        /// </summary>
        public override void Render()
        {
            //  Turn on alpha blending
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, NoAntiAlias ? SamplerState.PointClamp : null, null, null);

            // DepthRead keeps the depth test on but stops the sprites from writing depth; the
            // state goes back to Default at the end of Render.
            device.DepthStencilState = DepthStencilState.DepthRead;

            // One index drives bobs, tile maps, text and dimming together, so the loop runs to
            // whichever list is longer: with 3 bobs and 5 text objects it runs 5 times, and
            // indexes 3 and 4 draw only layers and text.
            int MaxObjects = Math.Max(Bobs.Count, TextSystem.TextObjects.Count);
            //  Draw all the bobs

            int DrawString = 0;

            for (int x = 0; x < MaxObjects; x++)
            {
                //  Draw the current object if it within the maximum of bobs
                if (x < Bobs.Count)
                {
                    //  Only draw bobs that are enabled
                    if (Bobs[x] != null)
                    {
                        if (Bobs[x].Enabled())
                        {
                            if (Bobs[x].CustomDraw == null)
                            {
                                // The bob's shape number indexes BobShapes directly, so it must be
                                // a valid slot holding a texture.
                                Bobs[x].Draw(SpriteBatch, BobShapes[Bobs[x].GetShape()]);
                            }
                            else
                            {
                                // A deferred batch only submits its sprites at End, so ending here
                                // pushes everything queued so far before the custom drawing, and a
                                // new batch with the same settings resumes afterwards; this keeps
                                // the custom object layered between lower and higher indexes.
                                SpriteBatch.End();
                                Bobs[x].CustomDraw.Draw();
                                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, NoAntiAlias ? SamplerState.PointClamp : null, null, null);
                            }
                        }
                    }
                }

                // Layers are drawn after bob x and before text x, in bottom, middle, top order
                // when they share the same index.
                if (BottomTileMap.Enabled == true)
                    if (BottomTileMap.DisplayAfterBob == x)
                        BottomTileMap.Draw(SpriteBatch);

                if (MiddleTileMap.Enabled == true)
                    if (MiddleTileMap.DisplayAfterBob == x)
                        MiddleTileMap.Draw(SpriteBatch);

                if (TopTileMap.Enabled == true)
                    if (TopTileMap.DisplayAfterBob == x)
                        TopTileMap.Draw(SpriteBatch);

                //  Draw any text for the current bob
                if (TextSystem.TextObjects.Count > x)
                {
                    // Text object x comes after bob x and the layers, so text sits above the bob
                    // with the same index.
                    if (TextSystem.TextObjects[x].Enabled)
                        TextSystem.Draw(x, SpriteBatch);
                }

                // Black at alpha 150 of 255 darkens everything drawn up to this index and leaves
                // later objects undimmed; ContentManager caches loaded assets, so loading White on
                // every frame returns the same texture.
                if (DimScreenAfter != 0)
                {
                    if (DimScreenAfter == x)
                    {
                        SpriteBatch.Draw(GameContentManager.Load<Texture2D>("White"),
                            new Rectangle(0, 0, ScreenWidth, ScreenHeight),
                            new Color(0, 0, 0, 150));
                    }
                }

            }

            //  End the batch
            SpriteBatch.End();

            // Rebuilt on every Render and kept for DrawTopWindows.
            WindowCount = 0;
            //  Windows
            for (int x = 0; x < Windows.Count; x++)
            {
                if (Windows[x] != null)
                {
                    if (Windows[x].Visible == true)
                    WindowCount++;
                } 
            }

            if (WindowCount > 0)
            {
                // Windows get their own batch without the point-sampling option after the bob
                // batch has ended, so they cover all bobs and text.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                for (int x = 0; x < Windows.Count; x++)
                {
                    if (Windows[x] != null)
                    {
                        if (Windows[x].Visible == true)
                            if (Windows[x].IsTopmost == false)
                            {
                                // Non-topmost windows are drawn here in list order, and topmost
                                // ones are left for DrawTopWindows; DimBefore darkens everything
                                // beneath the window before it is drawn.
                                if (Windows[x].DimBefore)
                                    SpriteBatch.Draw(GameContentManager.Load<Texture2D>("White"),
                                        new Rectangle(0, 0, ScreenWidth, ScreenHeight),
                                        new Color(0, 0, 0, 150));
                                Windows[x].Draw(SpriteBatch);
                            }
                    }
                }

                SpriteBatch.End();
            }

            device.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Draws the visible topmost windows in their own batch, using the count from the latest
        /// Render; if that Render found no visible window, this draws nothing even if a window has
        /// been shown since.
        /// </summary>
        internal void DrawTopWindows()
        {
            if (WindowCount > 0)
            {
                //  Begin the batch
                device.DepthStencilState = DepthStencilState.DepthRead;
     
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                
                for (int x = 0; x < Windows.Count; x++)
                {
                    if (Windows[x] != null)
                    {
                        if (Windows[x].Visible == true)
                            if (Windows[x].IsTopmost == true)
                            {
                                if (Windows[x].DimBefore)
                                    SpriteBatch.Draw(GameContentManager.Load<Texture2D>("White"),
                                        new Rectangle(0, 0, ScreenWidth, ScreenHeight),
                                        new Color(0, 0, 0, 150));
                                Windows[x].Draw(SpriteBatch);
                                
                            }
                    }
                }

                SpriteBatch.End();
                device.DepthStencilState = DepthStencilState.Default;
            }
        }

        /// <summary>
        /// Hands both the batch and the device to the fader, with depth writes turned off around
        /// it.
        /// </summary>
        internal void RenderScreenFadeAndMouse()
        {
            device.DepthStencilState = DepthStencilState.DepthRead;
            ScreenFader.Render(SpriteBatch, device);
            device.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Draw the background only
        /// </summary>
        public void DrawBackground()
        {
            // Runs the base Render, which is empty in GameSystemScreen.
            base.Render();

            // Clears to BackgroundColor before the background shape is drawn over it.
            device.Clear(BackgroundColor);
            //  Draw the background
            if (BackgroundShape < 0 || BackgroundFadeValue < 1)
            {
                device.Clear(BackgroundColor);
            }

            // BackgroundFadeValue is the alpha, so it is expected to lie in 0–255. Values outside
            // that range clamp.
            if (BackgroundShape >= 0 && BobShapes[BackgroundShape].CustomShape != null)
            {
                device.DepthStencilState = DepthStencilState.DepthRead;
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                // The texture is drawn at the top-left at its own size and tinted white, so only
                // its alpha changes; it appears only when BackgroundShape points at a slot holding
                // a texture.
                SpriteBatch.Draw(
                    BobShapes[BackgroundShape].CustomShape,
                    new Vector2(0),
                    null,
                    new Color(
                        255, 255, 255, (int)BackgroundFadeValue));
                SpriteBatch.End();
                device.DepthStencilState = DepthStencilState.Default;
            }
            
        }

        /// <summary>
        /// Sets the background shape
        /// </summary>
        /// <param name="Which">
        /// Which shape
        /// </param>
        public void SetBackgroundShape(int Which)
        {
            // A negative value turns the background off, as ClearBackgroundShape does; a
            // non-negative value must be a valid BobShapes index.
            BackgroundShape = Which;
        }

        public int GetBackgroundShape()
        {
            return BackgroundShape;
        }

        /// <summary>
        /// Clears the background shape so it's not drawn anymore
        /// </summary>
        public void ClearBackgroundShape()
        {
            BackgroundShape = -1;
        }

        /// <summary>
        /// Creates a shape for the bob system
        /// </summary>
        /// <param name="Which"></param>
        /// <param name="Name"></param>
        public bool CreateShape(int Which, string Name)
        {
            string NewName = Name;

            // ContentManager caches by asset name, so loading the same asset into two slots gives
            // both the same texture.
            BobShapes[Which].CustomShape =
                ShapeContentManager.Load<Texture2D>(NewName);

            // IsCustom is dropped to false only so SetBobShapeWidthAndHeight copies the texture's
            // size, then set back to true.
            BobShapes[Which].IsCustom = false;

            SetBobShapeWidthAndHeight(Which);
            BobShapes[Which].IsCustom = true;

            if (BobShapes[Which].CustomShape == null)
            {
                GameSystem.Instance.Game.Exit();
                return false;
            }
            return true;
        }

        public bool CreateLocalizedShape(int Which, string Name)
        {
            // The asset name is resolved through GameSystem.GetLocalizedAssetName with the shape
            // manager; loading and sizing match CreateShape.
            string NewName = GameSystem.GetLocalizedAssetName(ShapeContentManager, Name);

            BobShapes[Which].CustomShape =
                ShapeContentManager.Load<Texture2D>(NewName);

            BobShapes[Which].IsCustom = false;

            SetBobShapeWidthAndHeight(Which);
            BobShapes[Which].IsCustom = true;

            if (BobShapes[Which].CustomShape == null)
            {
                GameSystem.Instance.Game.Exit();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads and sizes the shape the same way as CreateShape, without the null check or a
        /// result.
        /// </summary>
        public void CreateShapeNoWindowsFolder(int Which, string Name)
        {
            string NewName = Name;

            BobShapes[Which].CustomShape =
                ShapeContentManager.Load<Texture2D>(NewName);

            BobShapes[Which].IsCustom = false;

            SetBobShapeWidthAndHeight(Which);
            BobShapes[Which].IsCustom = true;
        }

        /// <summary>
        /// Loaded through GameContentManager rather than ShapeContentManager, so UnloadShapes does
        /// not release it; the size is copied from the texture.
        /// </summary>
        public void CreateMouseShape(string Name)
        {
            MouseShape.CustomShape = GameContentManager.Load<Texture2D>(Name);
            MouseShape.Width = MouseShape.CustomShape.Width;
            MouseShape.Height = MouseShape.CustomShape.Height;
            MouseShape.IsCustom = true;
        }

        /// <summary>
        /// A null icon leaves the slot unchanged; otherwise the given texture is stored as it is
        /// and its size copied.
        /// </summary>
        public void CreateGamerIconShape(int Which, Texture2D Icon)
        {
            if (Icon == null) return;
            BobShapes[Which].IsCustom = true;
            BobShapes[Which].CustomShape = Icon;
            BobShapes[Which].Width = BobShapes[Which].CustomShape.Width;
            BobShapes[Which].Height = BobShapes[Which].CustomShape.Height;
        }

        /// <summary>
        /// Makes a blank texture of the given size with no mipmaps in Color format; it is not
        /// loaded through ShapeContentManager, so Unload there does not dispose it and UnloadShapes
        /// only clears the reference.
        /// </summary>
        public void CreateCustomShape(int Which, int Width, int Height)
        {
            BobShapes[Which].IsCustom = true;
            BobShapes[Which].Width = Width;
            BobShapes[Which].Height = Height;

            // The device is looked up from the game's services here instead of using the device
            // field, so this works even before Initialize has set that field.
            IGraphicsDeviceService GraphicsService =
            (IGraphicsDeviceService)
                game.Services.GetService(typeof(IGraphicsDeviceService));

            GraphicsDevice device = GraphicsService.GraphicsDevice;

            BobShapes[Which].CustomShape = new Texture2D(device,
                Width, Height, false, SurfaceFormat.Color);
        }

        /// <summary>
        /// Creates a shape using the specfic parameters
        /// </summary>
        /// <param name="Which"></param>
        /// <param name="Name"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        public void CreateShape(int Which, string Name, int X, int Y, int Width, int Height)
        {
            // Only the region and size fields of the slot are set; its texture is left as it was.
            BobShapes[Which].X = X;
            BobShapes[Which].Y = Y;
            BobShapes[Which].Width = Width;
            BobShapes[Which].Height = Height;
        }

        /// <summary>
        /// Fade in the background
        /// </summary>
        public void BackgroundStartFadeIn(float Speed)
        {
            ScreenFader.BeginFadeInOut(LANVANIAScreenFader.FadingType.FadeIn, Speed);
        }

        /// <summary>
        /// Fade out the background
        /// </summary>
        public void
            BackgroundStartFadeOut(double Speed)
        {
            ScreenFader.BeginFadeInOut(LANVANIAScreenFader.FadingType.FadeOut, Speed);
        }

        public void BackgroundStartCrossFade(double Speed, int FadeTo)
        {
            ScreenFader.BeginCrossFade(Speed, FadeTo);
        }

        public void BackgroundStartEntireScreenFade(bool FadeToColor, double Speed,
            Color FadeColor)
        {
            ScreenFader.BeginEntireScreenFade(FadeToColor, Speed, FadeColor);
        }

        public bool BackgroundIsFading()
        {
            // True while the screen fader has not finished its current fade.
            return !ScreenFader.FadeComplete();
        }

        /// <summary>
        /// Change the background color
        /// </summary>
        /// <param name="NewColor"></param>
        public void SetBackgroundColor(Color NewColor)
        {
            // Used by DrawBackground's clears; GameSystemScreen starts it at Coral.
            BackgroundColor = NewColor;
        }

        /// <summary>
        /// Gets a bob shape
        /// </summary>
        /// <param name="Which">
        /// The shape to get
        /// </param>
        /// <returns>
        /// The bob shape
        /// </returns>
        public BobShape GetBobShape(int Which)
        {
            return BobShapes[Which];
        }

        public void SetScreenSize(int Width, int Height)
        {
            // These size the full-screen dimming rectangles, which stay empty while both are 0.
            ScreenWidth = Width;
            ScreenHeight = Height;
        }

        /// <summary>
        /// Creates a bob
        /// </summary>
        /// <param name="Which"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="ShapeNumber"></param>
        public void CreateBob(int Which, int x, int y, int ShapeNumber)
        {
            // Pads the list with new bobs until Which is a valid index: with 2 bobs and Which 5,
            // four bobs are added for indexes 2 to 5.
            while (Which >= Bobs.Count)
            {
                Bobs.Add(new Bob());
            }

            // A slot that holds null gets a new bob before Create runs.
            if (Bobs[Which] == null)
                Bobs[Which] = new Bob();
            Bobs[Which].Create(x, y, ShapeNumber);
        }


        /// <summary>
        /// Enables the bob and sets the object that takes over its Update and Draw calls; while
        /// CustomDraw is set, Render does not draw the bob's shape.
        /// </summary>
        public void SetBobCustomDrawObject(int Which, CustomDrawObject NewObject)
        {
            while (Which >= Bobs.Count)
            {
                Bobs.Add(new Bob());
            }

            if (Bobs[Which] == null)
                Bobs[Which] = new Bob();
            Bobs[Which].Enable(true);
            Bobs[Which].CustomDraw = NewObject;
        }

        /// <summary>
        /// Turns off all bobs
        /// </summary>
        /// <param name="IncludeText"></param>
        public void TurnOffAllBobs(bool IncludeText)
        {
            // Bobs are disabled, not removed, so their slots remain for later use.
            for (int x = 0; x < Bobs.Count; x++)
            {
                if (Bobs[x] != null)
                {
                    Bobs[x].Enable(false);
                }
            }

            //  By default, text doesn't turn off
            if (IncludeText == true && TextSystem != null)
                TextSystem.TurnOffAllText();

            // All three tile map layers are turned off whatever IncludeText is.
            TopTileMap.Enabled = false;
            MiddleTileMap.Enabled = false;
            BottomTileMap.Enabled = false;
        }

        /// <summary>
        /// Sets the bob shape width and height
        /// </summary>
        /// <param name="Shape"></param>
        public void SetBobShapeWidthAndHeight(int Shape)
        {
            // Acts only while IsCustom is false, which is why the Create methods drop IsCustom
            // before calling it; the slot's texture must not be null here.
            if (BobShapes[Shape].IsCustom == false)
            {
                BobShapes[Shape].Height = BobShapes[Shape].CustomShape.Height;
                BobShapes[Shape].Width = BobShapes[Shape].CustomShape.Width;
            }
        }

        public int GetBobShapeWidth(int Shape)
        {
            return (int)BobShapes[Shape].Width;
        }

        public int GetBobShapeHeight(int Shape)
        {
            return (int)BobShapes[Shape].Height;
        }

        /// <summary>
        /// Sets the bob's rotation
        /// </summary>
        /// <param name="Which"></param>
        /// <param name="HowMuch">
        /// The rotation in radians
        /// </param>
        /// <param name="Centered"></param>
        public void SetBobRotation(int Which, float HowMuch,
            bool Centered)
        {
            // Which must be an existing, non-null slot; Centered sets the origin to half the shape
            // size with integer division, so a 33 by 20 shape rotates about (16, 10), and without
            // Centered the bob's current origin is kept.
            Bobs[Which].Rotation = HowMuch;
            Bobs[Which].Rotate = true;

            if (Centered)
            {
                Bobs[Which].SetRotationOrigin(
                    BobShapes[Bobs[Which].GetShape()].Width / 2,
                    BobShapes[Bobs[Which].GetShape()].Height / 2);
            }
        }

        /// <summary>
        /// Create a new bob
        /// </summary>
        public void CreateBobAndFadeIn(int Which, int x, int y,
            int ShapeNumber, double Rate)
        {
            // Pads the list like CreateBob, then leaves a fresh bob in the slot set up by
            // CreateAndFadeIn at the given rate, replacing any bob that was there.
            while (Which >= Bobs.Count)
            {
                Bobs.Add(new Bob());
            }

            if (Bobs[Which] != null)
                Bobs[Which] = null;

            Bobs[Which] = new Bob();
            Bobs[Which].Create(x, y, ShapeNumber);

            if (Bobs[Which] != null)
                Bobs[Which] = null;
            
            Bobs[Which] = new Bob();
            Bobs[Which].CreateAndFadeIn(x, y, ShapeNumber, Rate);
        }

        /// <summary>
        /// Draws a text object
        /// </summary>
        /// <param name="t"></param>
        /// <param name="batch"></param>
        public void DrawATextObject(LANVANIATextObject t, SpriteBatch batch)
        {
        }

        public void SetMouseXY(int x, int y)
        {
            MouseX = x;
            MouseY = y;
        }

        public int GetMouseX()
        {
            return MouseX;
        }

        public int GetMouseY()
        {
            return MouseY;
        }

        public int GetTextHeight(int WhichFont)
        {
            // Line spacing of the font at index WhichFont in the text system, used as the text
            // height.
            return TextSystem.FontGlyphs[WhichFont].LineSpacing;
        }

        public int GetTextWidth(int WhichFont, string Text)
        {
            // MeasureString's float width is truncated to an int, so 12.7 pixels returns 12.
            return (int)TextSystem.FontGlyphs[WhichFont].MeasureString(Text).X;
        }

        public void DimScreenAfterBob(int Which)
        {
            // 0 turns dimming off; Render draws the dimming rectangle after the object with this
            // index.
            DimScreenAfter = Which;
        }

        public Texture2D GetTextureForShape(int Which)
        {
            return BobShapes[Which].CustomShape;
        }

        public void UnloadShapes()
        {
            // Clears the texture references in the first MaxShapes slots, then unloads everything
            // ShapeContentManager loaded; sizes and collision data stay in the slots, and textures
            // that did not come through that manager, such as those from CreateCustomShape, are
            // not disposed by Unload.
            for (int x = 0; x < MaxShapes; x++)
            {
                BobShapes[x].CustomShape = null;
            }

            ShapeContentManager.Unload();
        }

    }
}
