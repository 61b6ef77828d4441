/*
 * Acts as one shared hub that creates the sound, input, sprite ("Bob"), text and optional 3D
 * subsystems, wires them to each other, and exposes each through static Current* accessors. Update
 * runs every frame: sound first, then it yields to the storage selector while that is active, then
 * input, the pause-gated subsystems, the post-processing animation and the splash state machine.
 * Render builds each frame from an optional picture-in-picture 3D view, background, 3D and
 * shadows, an optional two-pass screen effect, sprites, fades and top windows, drawn either
 * straight to the back buffer or into an offscreen target that is then stretched to the window.
 * Masked mode replaces that path with a fixed 640x480 target covered by a mask texture. Set the
 * device manager, screen size and window size before Initialize, because Initialize reads all
 * three. Call SetWindowed after Initialize, because Initialize resets the windowed flag.
 */
using TalviTro;

namespace TalviTro
{
    using System;
    using System.Globalization;
    using System.IO;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;

    /// <summary>
    /// UpdateLANVANIATitle uses this value to pick the splash art. None is 3 while Low, Middle and
    /// HighDef720 are 0 to 2, and Screen4x3 is 4, so Screen16x9 and Screen16x10 take 5 and 6. Any
    /// value other than Low, Middle or HighDef720 picks the 1080 art.
    /// </summary>
    public enum GameScreenSizes
    {
        None = 3, 
        Low = 0, 
        Middle = 1, 
        HighDef720 = 2,
        Screen4x3 = 4,
        Screen16x9,
        Screen16x10
    }

    public class GameSystem
    {
        /// <summary>
        /// Instance references to the subsystems. Initialize and Initialize3D also copy each one
        /// into a matching static field, which the static Current* properties return.
        /// </summary>
        public GameSoundSystem SoundSystem;
        public GameBobSystem BobSystem;
        public LANVANIAInputSystem InputSystem;
        public LANVANIATextSystem TextSystem;
        public LANVANIA3DGraphicsSystem Graphics3DSystem;

        /// <summary>
        /// Update sets this to true on the frame the trial ends. Initialize and the short end of
        /// the splash sequence clear it again.
        /// </summary>
        public bool GamePurchased = false;

        /// <summary>
        /// Static mirrors of the instance subsystems. They stay null until Initialize (or
        /// Initialize3D for the 3D one) runs.
        /// </summary>
        private static GameSoundSystem StaticSoundSystem = null;
        private static GameBobSystem StaticBobSystem = null;
        private static LANVANIAInputSystem StaticInputSystem = null;
        private static LANVANIATextSystem StaticTextSystem = null;
        private static LANVANIA3DGraphicsSystem StaticGraphics3DSystem = null;
        private StorageDeviceSelector StorageSelector;
        /// <summary>
        /// While this is true, Update skips the Bob, text, post-processing and 3D ticks. Sound,
        /// input, mouse position and the splash sequence keep running.
        /// </summary>
        private static bool StaticGamePaused = false;
        public bool IsInTrial = true;

        /// <summary>
        /// Copied from GameTime at the start of every Update and passed on to the subsystems.
        /// </summary>
        private TimeSpan elapsedTime;
        private TimeSpan time;
        internal GraphicsDeviceManager graphics;

        /// <summary>
        /// Read only when the splash starts, to choose which size of logo art to load.
        /// </summary>
        public static GameScreenSizes GameScreenSize = GameScreenSizes.Low;
        public static bool UseNewShadowMaps = false;
        /// <summary>
        /// When false, 3D is drawn right after the background and under the sprites, using the
        /// blurred shadow overlay. When true, it is drawn after the sprites, and the shadow overlay
        /// has no blur effect.
        /// </summary>
        public static bool Display3DAfter2D = false;

        // Render target to use for off-screen rendering.
        internal static RenderTarget2D renderTarget = null;

        /// <summary>
        /// The two-pass effect in Render runs only when this is true and
        /// NeedsAdditionalRenderTarget is also set.
        /// </summary>
        public bool EnablePostProcessing = false;

        /// <summary>
        /// Scratch target the first effect pass draws into before the result is copied back into
        /// renderTarget.
        /// </summary>
        internal RenderTarget2D renderTarget2 = null;

        internal Effect PostProcessingEffect = null;
        internal Effect BlurEffect = null;
        /// <summary>
        /// Selects which animation UpdatePostProcessingEffect drives. Setting None stops the
        /// animation but does not by itself turn off EnablePostProcessing.
        /// </summary>
        internal PostProcessingEffects PPEType = PostProcessingEffects.None;
        /// <summary>
        /// Direction of the SinX ramp: true while the width grows, false while it shrinks.
        /// </summary>
        internal bool PPE_Forward = true;
        internal bool PPE_KillWhenDone = false;
        /// <summary>
        /// Holds the SinX wave width for SinX, or the shockwave progress from 0 to 1 for the
        /// shockwave.
        /// </summary>
        internal float PPE_Counter1 = 0; // start all effects at zero...
        /// <summary>
        /// Shockwave centre, sent every tick as the effect's xcenter and ycenter parameters.
        /// Callers set these directly.
        /// </summary>
        public float PPE_X = 0;
        public float PPE_Y = 0;
        /// <summary>
        /// Counter units gained per second. PostProcessingEnable overwrites it with 50 for SinX and
        /// 1 for the shockwave.
        /// </summary>
        internal float PPE_Speed = 200;

        /// <summary>
        /// Initialize sets this. When false, the whole frame draws to the device's current target,
        /// and no offscreen copy or effect pass happens.
        /// </summary>
        internal static bool NeedsAdditionalRenderTarget = false;

        /// <summary>
        /// The source factor is zero and the destination factor is the source colour, so the result
        /// is destination times source. A shadow texel of 0.5 grey over a destination value of 200
        /// gives 100. White texels leave the scene unchanged.
        /// </summary>
        private static readonly BlendState MultiplyBlend = new BlendState { ColorSourceBlend = Blend.Zero, AlphaSourceBlend = Blend.Zero, ColorDestinationBlend = Blend.SourceColor, AlphaDestinationBlend = Blend.SourceAlpha };

        // Optional Picture-in-Picture camera support...
        internal RenderTarget2D PIPRenderTarget = null;
        /// <summary>
        /// The size of the last PIP target. CreatePIP builds a new target only when the requested
        /// size differs from this or no target exists yet.
        /// </summary>
        internal int PIPWidth;
        internal int PIPHeight;
        /// <summary>
        /// Static switch checked by Render. ActivatePIP keeps it false while no PIP target exists.
        /// </summary>
        public static bool PIPActive = false;
        /// <summary>
        /// When true, the PIP is drawn over the sprites and after-2D 3D. When false, it is drawn
        /// beneath the sprites.
        /// </summary>
        public static bool PIPTopMost = false;
        /// <summary>
        /// When present, drawn at the same top-left point as the PIP image and on top of it.
        /// </summary>
        internal Texture2D PIPFrame = null; // optional texture around it
        /// <summary>
        /// Covers the whole PIP target with depth from 0 to 1. RenderPIP sets it on the device
        /// before drawing.
        /// </summary>
        internal Viewport PIPViewport;

        /// <summary>
        /// Top-left position of the PIP in the pixels of whatever target the frame is drawn into.
        /// </summary>
        internal Vector2 PIPAt = Vector2.Zero;

        /// <summary>
        /// Camera the 3D system uses for the PIP pass instead of its own.
        /// </summary>
        internal Vector3 PIPCamera = Vector3.Zero;
        internal Matrix PIPView = Matrix.Identity;
        internal Matrix PIPProjection = Matrix.Identity;

        /// <summary>
        /// When true, Render hands the whole frame to DrawMaskedMode and skips its normal path.
        /// </summary>
        private bool MaskedMode = false;

        private Texture2D MaskedModeMask;

        /// <summary>
        /// Fixed 640x480 target whose contents are preserved. It is created once, on the first
        /// StartMaskedSystem.
        /// </summary>
        private RenderTarget2D MaskedModeScreen;

        /// <summary>
        /// Set by Initialize. When true, the offscreen target is used even if the screen and window
        /// sizes match.
        /// </summary>
        private bool AllowPostProcessingEffects;


        /// <summary>
        /// Loads the asset once through the content manager so later loads of the same name are
        /// served from its cache. The result is discarded. ContentMgr must already be set by
        /// Initialize.
        /// </summary>
        public void PreloadAnimation(string FileName)
        {
            ContentMgr.Load<Xclna.Xna.Animation.AnimationInfoCollection>(FileName);
        }

        /// <summary>
        /// Calls made while masked mode is already on are ignored, so switching to a different mask
        /// needs EndMaskedSystem first. A restart loads the mask again but keeps the existing
        /// 640x480 target.
        /// </summary>
        public void StartMaskedSystem(string MaskName)
        {
            if (MaskedMode)
            {
                return;
            }

            MaskedMode = true;
            MaskedModeMask = ContentMgr.Load<Texture2D>(MaskName);
            if (MaskedModeScreen == null)
            {
                MaskedModeScreen = new RenderTarget2D(graphics.GraphicsDevice, 640, 480, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.GraphicsDevice.PresentationParameters.DepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents); 
            }
        }

        /// <summary>
        /// Only the flag is cleared. The masked target and mask texture are kept, so a later start
        /// reuses them.
        /// </summary>
        public void EndMaskedSystem()
        {
            this.MaskedMode = false;
        }


    
        /// <summary>
        /// Needs graphics set by SetGraphicsDeviceManager, because it reads
        /// graphics.GraphicsDevice. It also needs SetScreenSize and SetWindowSize first, because it
        /// reads ScreenWidth, ScreenHeight and WindowInfo.
        /// </summary>
        public void Initialize(Game game, ContentManager contentManager, bool UsesPostProcessingEffects)
        {
            this.StorageSelector = new StorageDeviceSelector();


            
            // The static mirror is assigned before Initialize, so the sound system can already be
            // reached through CurrentSoundSystem while it initializes.
            this.SoundSystem = new GameSoundSystem();
            GameSystem.StaticSoundSystem = this.SoundSystem;
            this.SoundSystem.Initialize();

            this.InputSystem = new LANVANIAInputSystem();
            GameSystem.StaticInputSystem = this.InputSystem;
            
            this.ContentMgr = contentManager;
            GameSystem.StaticContentManager = contentManager;

            // The Bob system is handed the input system, so input must exist before this line
            // runs.
            this.BobSystem = new GameBobSystem(game, contentManager, this.InputSystem);
            GameSystem.StaticBobSystem = this.BobSystem;

            this.TextSystem = new LANVANIATextSystem(game, contentManager);
            GameSystem.StaticTextSystem = this.TextSystem;

            // The text system gets its device before BobSystem.Initialize receives it.
            this.TextSystem.gDevice = graphics.GraphicsDevice;
            this.BobSystem.Initialize(TextSystem);
            // This is the only place in this class that gives the Bob system the screen size. A
            // later SetScreenSize does not reach it.
            this.BobSystem.SetScreenSize(this.ScreenWidth, this.ScreenHeight);

            this.ShowingLANVANIATitle = false;
            this.LANVANIASplashState = LANVANIASplashStates.None;



            // Resets the windowed flag, so any SetWindowed call made before Initialize is lost.
            GameSystem.InAWindow = false;
            this.Game = game;
            this.AllowPostProcessingEffects = UsesPostProcessingEffects;



            // Example: screen 1280x720, window 1280x720 and no post-processing gives false, so
            // everything draws straight to the back buffer. With a 1920x1080 window it stays true,
            // and the frame is drawn at 1280x720 and stretched by 1.5.
            GameSystem.NeedsAdditionalRenderTarget = true;
            if (this.ScreenHeight == WindowInfo.WindowHeight && this.ScreenWidth == WindowInfo.WindowWidth && this.AllowPostProcessingEffects == false)
            {
                GameSystem.NeedsAdditionalRenderTarget = false;
            }

            // The trial state is recorded here so Update can detect the later switch from trial to
            // purchased.
            IsInTrial = Guide.IsTrialMode;
            this.GamePurchased = false;
        }

        /// <summary>
        /// Can be called again after Initialize. It then also moves the already-created text system
        /// to the new device.
        /// </summary>
        public void SetGraphicsDeviceManager(GraphicsDeviceManager gdm)
        {
            this.graphics = gdm;
            if (this.TextSystem != null)
            {
                this.TextSystem.gDevice = gdm.GraphicsDevice;
            }
        }

        /// <summary>
        /// An existing 3D system object is kept and initialized again rather than replaced. The
        /// Blur effect is loaded only when shadow maps are allowed, and it is used only for the
        /// shadow overlay drawn beneath the sprites.
        /// </summary>
        public LANVANIA3DGraphicsSystem Initialize3D(GraphicsDeviceManager gdm, bool AllowShadowMaps)
        {
            if (this.Graphics3DSystem == null)
            {
                this.Graphics3DSystem = new LANVANIA3DGraphicsSystem(this);
            }
            GameSystem.StaticGraphics3DSystem = this.Graphics3DSystem;
            this.Graphics3DSystem.Initialize(gdm, AllowShadowMaps);

            if (AllowShadowMaps)
            {
                this.BlurEffect = ContentMgr.Load<Effect>(@"Effects\Blur");
            }

            return this.Graphics3DSystem;
        }

        /// <summary>
        /// Stored statically and read through Windowed. Initialize overwrites it with false.
        /// </summary>
        public void SetWindowed(bool InWindow)
        {
            GameSystem.InAWindow = InWindow;
        }

        /// <summary>
        /// Sets the logical drawing resolution, which sizes the offscreen targets and the 1024-wide
        /// splash case. It also copies the size into the shared window info. Targets that already
        /// exist are not resized.
        /// </summary>
        public void SetScreenSize(int Width, int Height)
        {
            this.ScreenWidth = Width;
            this.ScreenHeight = Height;

            GameSystem.GSWindowInfo.ScreenWidth = Width;
            GameSystem.GSWindowInfo.ScreenHeight = Height;
        }

        /// <summary>
        /// Sets the output size. Render stretches the offscreen target into a rectangle of this
        /// size at the origin.
        /// </summary>
        public void SetWindowSize(int Width, int Height)
        {
            GameSystem.GSWindowInfo.WindowWidth = Width;
            GameSystem.GSWindowInfo.WindowHeight = Height;
        }

        public void Shutdown()
        {
        }

        private void UpdatePostProcessingEffect(TimeSpan ElapsedTime)
        {
            // The SinX wave width ramps from 0 up past 25 and then back below 0, bouncing forever;
            // the kill-when-done variant stops once it is back below 0.
            // At the speed of 50 set in PostProcessingEnable, each leg takes about half a second
            // (25 / 50).
            if (this.PPEType == PostProcessingEffects.SinX || this.PPEType == PostProcessingEffects.SinX_KillWhenDone)
            {
                if (this.PPE_Forward)
                {
                    this.PPE_Counter1 += ((float)ElapsedTime.TotalSeconds * this.PPE_Speed);
                    if (this.PPE_Counter1 > 25.0f)
                    {
                        this.PPE_Forward = false;
                    }
                    PostProcessingEffect.Parameters["Width"].SetValue(this.PPE_Counter1);
                }
                else
                {
                    this.PPE_Counter1 -= ((float)ElapsedTime.TotalSeconds * this.PPE_Speed);
                    if (this.PPE_Counter1 < 0.0f)
                    {
                        this.PPE_Forward = true;
                    }

                    PostProcessingEffect.Parameters["Width"].SetValue(this.PPE_Counter1);
                    // The kill happens only on the tick where the counter drops below zero and the
                    // direction flips back to forward. On that tick Width has just been set to a
                    // slightly negative value.
                    if (this.PPE_KillWhenDone == true && this.PPE_Forward == true)
                    {
                        this.EnablePostProcessing = false;
                        this.PPEType = PostProcessingEffects.None;
                    }
                }
            }

            // The counter rises at 1 per second, so the wave lasts about one second. After 0.6 s,
            // width is 0.45 and mag is 0.4. When the counter passes 1, it resets to 0 and, with
            // the kill flag set, the effect is switched off before any parameters are sent.
            if (this.PPEType == PostProcessingEffects.Shockwave_KillWhenDone)
            {
                this.PPE_Counter1 += ((float)ElapsedTime.TotalSeconds * this.PPE_Speed);
                if (this.PPE_Counter1 > 1.0f)
                {
                    this.PPE_Counter1 = 0;
                    if (this.PPE_KillWhenDone == true)
                    {
                        this.EnablePostProcessing = false;
                        this.PPEType = PostProcessingEffects.None;
                        return; // do nothing
                    }
                }

                PostProcessingEffect.Parameters["width"].SetValue(this.PPE_Counter1 * 0.75f);
                PostProcessingEffect.Parameters["mag"].SetValue(1.0f - this.PPE_Counter1);
                PostProcessingEffect.Parameters["xcenter"].SetValue(this.PPE_X);
                PostProcessingEffect.Parameters["ycenter"].SetValue(this.PPE_Y);
            }
        }

        /// <summary>
        /// Call once per frame before Render.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            this.elapsedTime = gameTime.ElapsedGameTime;
            this.time = gameTime.TotalGameTime;

            // Sound is updated before the storage check, so audio keeps running while a storage
            // device is being chosen.
            this.SoundSystem.Update(this.time, this.elapsedTime);

            // While the selector is active, the frame ends here. Input, the subsystems, the mouse
            // position and the splash sequence all wait until it is done.
            if (this.StorageSelector.IsActive == true)
            {
                this.StorageSelector.Update();
                return;
            }

            this.InputSystem.Update(this.elapsedTime);

            // IsInTrial is cleared at the same moment, so GamePurchased is set on only one frame's
            // transition.
            if (IsInTrial == true && Guide.IsTrialMode == false)
            {
                IsInTrial = false;
                this.GamePurchased = true;
            }

            if (GameSystem.StaticGamePaused == false)
            {
                this.BobSystem.Update(this.time, this.elapsedTime);
                this.TextSystem.Update(this.time, this.elapsedTime);
                this.UpdatePostProcessingEffect(this.elapsedTime);

                if (this.Graphics3DSystem != null)
                {
                    if (this.Graphics3DSystem.Enabled == true)
                    {
                        this.Graphics3DSystem.Tick(gameTime);
                    }
                }
            }

            // The mouse position is pushed every frame, even while paused.
            this.BobSystem.SetMouseXY(this.InputSystem.GetMouseX(), this.InputSystem.GetMouseY());

            // The splash sequence is not gated by the pause flag.
            if (this.ShowingLANVANIATitle)
            {
                this.UpdateLANVANIATitle(this.elapsedTime);
            }
        }

        /// <summary>
        /// Passing None turns the effect off but keeps PPEType, the loaded effect and both targets.
        /// Any other value turns it on and creates both full-screen targets together, but only if
        /// the static scene target does not exist yet.
        /// </summary>
        public void PostProcessingEnable(PostProcessingEffects ppe)
        {
            if (ppe != PostProcessingEffects.None)
            {
                this.EnablePostProcessing = true;
                if (GameSystem.renderTarget == null)
                {
                    GameSystem.renderTarget = new RenderTarget2D(graphics.GraphicsDevice, this.ScreenWidth, this.ScreenHeight, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.PreferredDepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
                    this.renderTarget2 = new RenderTarget2D(graphics.GraphicsDevice, this.ScreenWidth, this.ScreenHeight, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.PreferredDepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
                }

                this.PPEType = ppe;

                // SinX starts at width 0, growing at 50 per second. Only the KillWhenDone variant
                // stops by itself after one full up-and-down cycle.
                if (ppe == PostProcessingEffects.SinX || ppe == PostProcessingEffects.SinX_KillWhenDone)
                {
                    this.PostProcessingEffect = ContentMgr.Load<Effect>(@"Effects\PPE_Sin");
                    this.PPE_KillWhenDone = false;
                    if (ppe == PostProcessingEffects.SinX_KillWhenDone)
                    {
                        this.PPE_KillWhenDone = true;
                    }
                    this.PPE_Forward = true;
                    this.PPE_Speed = 50.0f;

                    this.PPE_Counter1 = 0; // start all effects at zero...
                }

                // The shockwave runs from 0 to 1 at 1 per second and always sets the kill flag, so
                // it switches itself off after about one second.
                if (ppe == PostProcessingEffects.Shockwave_KillWhenDone)
                {
                    this.PostProcessingEffect = ContentMgr.Load<Effect>(@"Effects\shockwave");
                    this.PPE_KillWhenDone = false;
                    if (ppe == PostProcessingEffects.Shockwave_KillWhenDone)
                    {
                        this.PPE_KillWhenDone = true;
                    }
                    this.PPE_Forward = true;
                    this.PPE_Speed = 1.0f;
                    this.PPE_Counter1 = 0; // start all effects at zero...
                }
            }
            else
            {
                this.EnablePostProcessing = false;
            }
        }
        /// <summary>
        /// At a 640-wide screen, the 640x480 target fills the top-left 640x480 area. Otherwise it
        /// is scaled by 1.5 to 960x720 and drawn at x = 160, which centres it in a 1280-wide frame
        /// because (1280 - 960) / 2 = 160.
        /// </summary>
        public void DrawMaskedMode(GameTime gt)
        {
            if (this.ScreenWidth == 640)
            {
                DestRect.Width = 640;
                DestRect.Height = 480;
                DestRect.X = 0;
                DestRect.Y = 0;
            }
            else
            {
                DestRect.Width = 960;
                DestRect.Height = 720;
                DestRect.X = 160;
                DestRect.Y = 0;
            }
            // The masked target carries its own depth buffer, and going back to the back buffer
            // brings back the device's own.
            graphics.GraphicsDevice.SetRenderTarget(MaskedModeScreen);
            this.BobSystem.DrawBackground();
            this.BobSystem.Render();

            // The scene is copied opaquely, then the mask is drawn over it with non-premultiplied
            // alpha. The mask is drawn at native size from the origin, and only when the screen is
            // not 640 wide.
            graphics.GraphicsDevice.SetRenderTarget(null);
            this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            this.BobSystem.SpriteBatch.Draw(MaskedModeScreen, DestRect, Color.White);
            this.BobSystem.SpriteBatch.End();
            this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            if (this.ScreenWidth != 640)
            {
                this.BobSystem.SpriteBatch.Draw(this.MaskedModeMask, Vector2.Zero, Color.White);
            }
            this.BobSystem.SpriteBatch.End();
            if (this.ScreenWidth == 640)
            {
                DestRect.Width = 640;
                DestRect.Height = 480;
                DestRect.X = 0;
                DestRect.Y = 0;
            }
            else
            {
                DestRect.Width = 1280;
                DestRect.Height = 720;
                DestRect.X = 0;
                DestRect.Y = 0;
            }
            // Fades, the mouse and top windows are drawn straight onto the back buffer after the
            // mask, so the mask does not cover them.
            this.BobSystem.RenderScreenFadeAndMouse();
            this.BobSystem.DrawTopWindows();
        }
        
        public void Render(GameTime gt)
        {
            if (this.MaskedMode)
            {
                this.DrawMaskedMode(gt);
                return;
            }

            // The final stretch destination, which is the full window size.
            DestRect.Height = WindowInfo.WindowHeight;
            DestRect.Width = WindowInfo.WindowWidth;
            DestRect.X = 0;
            DestRect.Y = 0;

            // Lazy creation. The scratch target renderTarget2 is also made, unless a 3D system
            // exists with shadow maps allowed.
            if (GameSystem.renderTarget == null && GameSystem.NeedsAdditionalRenderTarget)
            {
                GameSystem.renderTarget = new RenderTarget2D(graphics.GraphicsDevice, this.ScreenWidth, this.ScreenHeight, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.PreferredDepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
                if (this.Graphics3DSystem != null)
                {
                    if (this.Graphics3DSystem.AllowShadowMaps == false)
                    {
                        this.renderTarget2 = new RenderTarget2D(graphics.GraphicsDevice, this.ScreenWidth, this.ScreenHeight, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.PreferredDepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
                    }
                }
                else
                {
                    this.renderTarget2 = new RenderTarget2D(graphics.GraphicsDevice, this.ScreenWidth, this.ScreenHeight, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.PreferredDepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
                }
            }

            // The PIP view is rendered first into its own target, then the back buffer is set
            // again, so the main frame can pick its target afterwards.
            if (GameSystem.PIPActive)
            {
                graphics.GraphicsDevice.SetRenderTarget(this.PIPRenderTarget);
                this.RenderPIP(gt);
                graphics.GraphicsDevice.SetRenderTarget(null);
            }
            // When no offscreen target is needed, drawing goes to the device's current target.
            if (GameSystem.renderTarget != null && GameSystem.NeedsAdditionalRenderTarget)
            {
                graphics.GraphicsDevice.SetRenderTarget(GameSystem.renderTarget);
            }
            else if (GameSystem.NeedsAdditionalRenderTarget)
            {
                return;
            }

            // Background first, so everything later draws over it.
            this.BobSystem.DrawBackground();
            if (this.Graphics3DSystem != null)
            {
                if (GameSystem.Display3DAfter2D == false)
                {
                    if (this.Graphics3DSystem.Enabled == true)
                    {
                        this.Graphics3DSystem.Draw(gt);

                        // The shadow texture is multiplied over the 3D scene through the blur
                        // effect. The half-alpha tint only scales the alpha channel of the source.
                        if (this.Graphics3DSystem.AllowShadowMaps == true)
                        {
                            if (this.Graphics3DSystem.shadows != null)
                            {
                                this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, GameSystem.MultiplyBlend, null, null, null, this.BlurEffect);
                                this.BobSystem.SpriteBatch.Draw(this.Graphics3DSystem.shadows, new Vector2(0, 0), new Color(255, 255, 255, 128));
                                this.BobSystem.SpriteBatch.End();
                            }
                        }
                    }
                }
            }

            // Pass one copies the scene into renderTarget2 and then draws it again through the
            // effect on top. Pass two copies the result back opaquely into renderTarget. Sprites
            // drawn after this point are not affected by the effect.
            if (GameSystem.NeedsAdditionalRenderTarget == true)
            {
                if (this.EnablePostProcessing == true)
                {
                    if (GameSystem.renderTarget != null)
                    {
                        // apply the first pass of the effect
                        graphics.GraphicsDevice.SetRenderTarget(this.renderTarget2);
                        this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                        this.BobSystem.SpriteBatch.Draw(GameSystem.renderTarget, Vector2.Zero, Color.White);
                        this.BobSystem.SpriteBatch.End();
                        this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, this.PostProcessingEffect);
                        this.BobSystem.SpriteBatch.Draw(GameSystem.renderTarget, Vector2.Zero, Color.White);
                        this.BobSystem.SpriteBatch.End();

                        // apply the second pass of the effect
                        graphics.GraphicsDevice.SetRenderTarget(GameSystem.renderTarget);
                        this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
                        this.BobSystem.SpriteBatch.Draw(this.renderTarget2, Vector2.Zero, Color.White);
                        this.BobSystem.SpriteBatch.End();
                    }
                }
            }

            // A non-topmost PIP is drawn before the sprites, so they cover it.
            if (GameSystem.PIPActive && GameSystem.PIPTopMost == false)
            {
                DrawPIPtoScreen();
            }

            this.BobSystem.Render();

            if (this.Graphics3DSystem != null)
            {
                if (GameSystem.Display3DAfter2D == true)
                {
                    if (this.Graphics3DSystem.Enabled == true)
                    {
                        // The after-2D 3D path draws over the sprites and multiplies its shadows
                        // in without the blur effect.
                        this.Graphics3DSystem.Draw(gt);
                        if (this.Graphics3DSystem.AllowShadowMaps == true)
                        {
                            if (this.Graphics3DSystem.shadows != null)
                            {
                                this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, GameSystem.MultiplyBlend);
                                this.BobSystem.SpriteBatch.Draw(this.Graphics3DSystem.shadows, new Vector2(0, 0), new Color(255, 255, 255, 128));
                                this.BobSystem.SpriteBatch.End();
                                
                            }
                        }
                    }
                }
            }

            if (GameSystem.PIPActive && GameSystem.PIPTopMost)
            {
                DrawPIPtoScreen();
            }

            // Fade and mouse come next, and top windows come last, so they sit above everything
            // else in the frame.
            this.BobSystem.RenderScreenFadeAndMouse();

            this.BobSystem.DrawTopWindows();

            // Switches to the back buffer and stretches the finished offscreen frame into
            // DestRect. Example: a 1280x720 target drawn into a 1920x1080 window is scaled by 1.5.
            if (GameSystem.NeedsAdditionalRenderTarget)
            {
                if (GameSystem.renderTarget != null)
                {
                    graphics.GraphicsDevice.SetRenderTarget(null);
                    this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
                    this.BobSystem.SpriteBatch.Draw(GameSystem.renderTarget, DestRect, Color.White);
                    this.BobSystem.SpriteBatch.End();
                }
            }
        }
        /// <summary>
        /// Preloads the custom texture so the later CreateShape can find it in the cache.
        /// IncludeClubLANVANIAScreen keeps whatever value an earlier call left.
        /// </summary>
        public void ShowLANVANIATitleWithCustomSplash(int SoundToPlay, int MessageFont, string Custom)
        {

            this.SplashSound = SoundToPlay;
            this.ShowingLANVANIATitle = true;
            this.TrademarkFont = MessageFont;
            this.LANVANIASplashState = LANVANIASplashStates.Started;
            this.HasCustomSplash = true;
            this.CustomSplash = Custom;
            BobSystem.GameContentManager.Load<Texture2D>(this.CustomSplash);
        }

        /// <summary>
        /// Starts the splash sequence from Started. Update then advances it one state per tick, as
        /// long as ShowingLANVANIATitle stays true.
        /// </summary>
        public void ShowLANVANIATitle(int SoundToPlay, int MessageFont, bool IncludeClubLANVANIA)
        {
            
            this.IncludeClubLANVANIAScreen = IncludeClubLANVANIA;
            this.SplashSound = SoundToPlay;
            this.ShowingLANVANIATitle = true;
            this.TrademarkFont = MessageFont;
            this.LANVANIASplashState = LANVANIASplashStates.Started;
            this.HasCustomSplash = false;
        }

        /// <summary>
        /// Timing for the short path, with no club screen and no custom art: a 1 s fade-in, 2 s
        /// showing, then two single-tick states and done. The long path uses 3 s showing, a 1 s
        /// crossfade, 4 s showing and a 1 s fade to black.
        /// </summary>
        private void UpdateLANVANIATitle(TimeSpan elapsedTime)
        {
            switch (this.LANVANIASplashState)
            {
                case LANVANIASplashStates.Finished:
                    break;

                // The shape is chosen by the static GameScreenSize. None (value 3) and the Screen*
                // sizes fall through to the last branch. The timer set here is overwritten when the fade-in ends.
                case LANVANIASplashStates.Started:
                    this.LANVANIASplashState = LANVANIASplashStates.LANVANIALogoFadeIn;
                    this.LANVANIASplashTimer = 1.0;
                    if (GameSystem.GameScreenSize == GameScreenSizes.Low)
                    {
                        this.BobSystem.CreateShape(0, "LANVANIASplash480");
                    }
                    else if (GameSystem.GameScreenSize == GameScreenSizes.Middle)
                    {
                        this.BobSystem.CreateShape(0, "LANVANIASplashMedium");
                    }
                    else if (GameSystem.GameScreenSize == GameScreenSizes.HighDef720)
                    {
                        this.BobSystem.CreateShape(0, "LANVANIASplash720");
                    }
                    else
                    {
                        this.BobSystem.CreateShape(0, "LANVANIASplash1080");
                    }

                    this.BobSystem.SetBackgroundShape(0);
                    this.BobSystem.BackgroundStartFadeIn(1.0f);
                    break;

                // Nothing moves the state into or out of this case in this class, so it only
                // holds.
                case LANVANIASplashStates.LANVANIALogoFadeInStart:
                    break;

                // Waits for the Bob system's background fade to finish, then sets how long the
                // logo stays on screen.
                case LANVANIASplashStates.LANVANIALogoFadeIn:
                    if (this.BobSystem.BackgroundIsFading() == false)
                    {
                        this.LANVANIASplashState = LANVANIASplashStates.LANVANIALogoShowing;
                        this.LANVANIASplashTimer = 3.0;
                        if (this.IncludeClubLANVANIAScreen == false && this.HasCustomSplash == false)
                        {
                            this.LANVANIASplashTimer = 2.0;
                        }
                    }
                    break;

                // Counts down by frame time. Example: with a 2.0 s timer at 60 frames per second,
                // the change happens after about 120 ticks.
                case LANVANIASplashStates.LANVANIALogoShowing:
                    this.LANVANIASplashTimer -= elapsedTime.TotalSeconds;

                    if (this.LANVANIASplashTimer <= 0.0)
                    {
                        if (this.IncludeClubLANVANIAScreen == false && this.HasCustomSplash == false)
                        {
                            this.LANVANIASplashState = LANVANIASplashStates.LANVANIALogoFadeOutStart;
                        }
                        else
                        {
                            this.LANVANIASplashState = LANVANIASplashStates.ClubLANVANIALogoFadeInStart;
                        }
                    }
                    break;

                case LANVANIASplashStates.LANVANIALogoFadeOutStart:
                    this.LANVANIASplashState = LANVANIASplashStates.LANVANIALogoFadeOut;
                    break;

                // Ends the short path one tick after FadeOutStart, clearing the background shapes
                // and the title flag.
                case LANVANIASplashStates.LANVANIALogoFadeOut:
                    this.LANVANIASplashState = LANVANIASplashStates.Finished;
                    this.BobSystem.SetBackgroundShape(-1); // deletes instances and shapes
                    this.ShowingLANVANIATitle = false;
                    this.GamePurchased = false;
                    break;

                // The first branch repeats the short-path condition. In the long path, the second
                // image loads into shape slot 1 and the background crossfades from slot 0 to it
                // over 1 s.
                case LANVANIASplashStates.ClubLANVANIALogoFadeInStart:
                    if (this.IncludeClubLANVANIAScreen == false && this.HasCustomSplash == false)
                    {
                        this.LANVANIASplashState = LANVANIASplashStates.Finished;
                        this.ShowingLANVANIATitle = false;
                    }
                    else
                    {
                        this.LANVANIASplashState = LANVANIASplashStates.ClubLANVANIALogoFadeIn;
                        if (this.HasCustomSplash)
                        {
                            this.BobSystem.CreateShape(1, this.CustomSplash);
                        }
                        else
                        {
                            this.BobSystem.CreateShape(1, @"TalviTro\Graphics\ClubLANVANIASplash");
                        }
                        this.BobSystem.BackgroundStartCrossFade(1.0, 1);
                    }
                    break;

                // Once the crossfade ends, the trademark line is added as text object 0, but only
                // with the default art. It is centred at x 960, or at x 512 when the screen is
                // 1024 wide.
                case LANVANIASplashStates.ClubLANVANIALogoFadeIn:
                    if (this.BobSystem.BackgroundIsFading() == false)
                    {
                        this.LANVANIASplashState = LANVANIASplashStates.ClubLANVANIALogoShowing;
                        this.LANVANIASplashTimer = 4.0;
                        if (this.HasCustomSplash == false)
                        {
                            if (ScreenWidth != 1024)
                            {
                                this.TextSystem.CreateTextObjectCentered(0, this.TrademarkFont, "LANVANIA Games and Club LANVANIA are trademarks of Northwind Play Holdings LLC.", 960, 1025);
                            }
                            else
                            {
                                this.TextSystem.CreateTextObjectCentered(0, this.TrademarkFont, "LANVANIA Games and Club LANVANIA are trademarks of Northwind Play Holdings LLC.", 512, 700);
                            }
                        }
                    }
                    break;

                case LANVANIASplashStates.ClubLANVANIALogoShowing:
                    this.LANVANIASplashTimer -= elapsedTime.TotalSeconds;

                    if (this.LANVANIASplashTimer <= 0.0)
                    {
                        this.LANVANIASplashState = LANVANIASplashStates.ClubLANVANIALogoFadeOutStart;
                    }
                    break;

                // Starts a 1 s fade of the whole screen to black. The next state waits for that
                // fade to end.
                case LANVANIASplashStates.ClubLANVANIALogoFadeOutStart:
                    this.BobSystem.BackgroundStartEntireScreenFade(true, 1.0, new Color(0, 0, 0));
                    this.LANVANIASplashState = LANVANIASplashStates.ClubLANVANIALogoFadeOut;
                    break;

                // Text object 0 is disabled only when it was created, which is the non-custom
                // case.
                case LANVANIASplashStates.ClubLANVANIALogoFadeOut:
                    if (this.BobSystem.BackgroundIsFading() == false)
                    {
                        this.LANVANIASplashState = LANVANIASplashStates.Finished;
                        this.ShowingLANVANIATitle = false;
                        this.BobSystem.SetBackgroundShape(-1); // deletes instances and shapes
                        if (this.HasCustomSplash == false)
                        {
                            this.TextSystem.TextObjects[0].Enable(false);
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Loads the splash textures again through the Bob system's content manager. The club art
        /// and the custom art are loaded only when their flags are set.
        /// </summary>
        public void ReloadSplashArt()           // called after a device reset ...
        {
            this.BobSystem.GameContentManager.Load<Texture2D>("LANVANIASplash");
            if (this.IncludeClubLANVANIAScreen == true)
            {
                this.BobSystem.GameContentManager.Load<Texture2D>(@"TalviTro\Graphics\ClubLANVANIASplash");
            }
            if (this.HasCustomSplash == true)
            {
                BobSystem.GameContentManager.Load<Texture2D>(this.CustomSplash);
            }
            
        }
    


        public string MakeWebRequest(string Where)
        {
            string Response = "ERROR";

            return Response;
        }

        /// <summary>
        /// Turns off 3D and post-processing. The targets and the 3D object are kept.
        /// </summary>
        public void Kill3D()
        {
            if (this.Graphics3DSystem != null)
            {
                this.Graphics3DSystem.Enable(false);
            }

            this.EnablePostProcessing = false;
        }

        /// <summary>
        /// Starts the selector. While it is active, Update does nothing but update sound and the
        /// selector. Poll IsStorageSelectionFinished, then read GetLastStorageSelection.
        /// </summary>
        public void GetStorageDevice(string message)
        {
            this.StorageSelector.Start(message);
        }

        public void GetStorageDevice(PlayerIndex pi, string message)
        {
            this.StorageSelector.Start(pi, message);
        }

        public bool IsStorageSelectionFinished()
        {
            return this.StorageSelector.Finished;
        }

        public StorageDevice GetLastStorageSelection()
        {
            return this.StorageSelector.Storage;
        }

        /// <summary>
        /// Tries the full culture name first, then the two-letter language. With culture fi-FI and
        /// asset "Title", it checks "Title.fi-FI.xnb" and then "Title.fi.xnb" under the content
        /// root. It returns the first name that exists, without the extension, or "Title" if
        /// neither exists.
        /// </summary>
        public static string GetLocalizedAssetName(ContentManager Content, string assetName)
        {
            foreach (string cultureName in GameSystem.cultureNames)
            {
                string localizedAssetName = assetName + '.' + cultureName;
                string localizedAssetPath = Path.Combine(Content.RootDirectory, localizedAssetName + ".xnb");

                if (File.Exists(localizedAssetPath))
                {
                    return localizedAssetName;
                }
            }

            return assetName;
        }

        /// <summary>
        /// Has no effect until CreatePIP has made a target. Until then, the PIP stays inactive.
        /// </summary>
        public void ActivatePIP(bool Enable)
        {
            if (this.PIPRenderTarget == null)
            {
                GameSystem.PIPActive = false;
                return;
            }

            GameSystem.PIPActive = Enable;
        }

        /// <summary>
        /// An empty frame name means no frame, and a frame that fails to load also leaves none,
        /// with the error swallowed. The target and viewport are rebuilt only on a size change. The
        /// camera values are copied in, and the PIP is not activated here.
        /// </summary>
        public void CreatePIP(int AtX, int AtY, int Width, int Height, string FrameName, float TimeUp, ref Vector3 CameraPosition, ref Matrix View, ref Matrix Projection)
        {
            try
            {
                this.PIPFrame = null;
                if (FrameName != "")
                {
                    this.PIPFrame = ContentMgr.Load<Texture2D>(FrameName);
                }
            }
            catch
            {
                this.PIPFrame = null;
            }

            if (this.PIPRenderTarget == null || Width != this.PIPWidth || Height != this.PIPHeight)
            {
                this.PIPRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, Width, Height, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, graphics.PreferredDepthStencilFormat, graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
                this.PIPViewport = new Viewport();
                this.PIPViewport.MaxDepth = 1.0f;
                this.PIPViewport.MinDepth = 0.0f;
                this.PIPViewport.X = 0;
                this.PIPViewport.Y = 0;
                this.PIPViewport.Width = Width;
                this.PIPViewport.Height = Height;
            }

            this.PIPAt.X = AtX;
            this.PIPAt.Y = AtY;
            this.PIPWidth = Width;
            this.PIPHeight = Height;
            this.PIPCamera = CameraPosition;
            this.PIPView = View;
            this.PIPProjection = Projection;
        }

        /// <summary>
        /// Only the depth buffer is cleared, so with a preserved target the previous colour stays
        /// under the new 3D draw. This relies on Initialize3D having created the 3D system.
        /// </summary>
        private void RenderPIP(GameTime gt)
        {
            if (GameSystem.PIPActive && this.PIPRenderTarget != null)
            {
                graphics.GraphicsDevice.Viewport = this.PIPViewport;
                graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
                this.Graphics3DSystem.Draw(ref gt, ref this.PIPCamera, ref this.PIPView, ref this.PIPProjection);
            }
        }

        /// <summary>
        /// Draws the PIP at its native size at PIPAt, with any frame at the same point on top.
        /// </summary>
        private void DrawPIPtoScreen()
        {
            if (GameSystem.PIPActive == false)
            {
                return;
            }

            this.BobSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            this.BobSystem.SpriteBatch.Draw(this.PIPRenderTarget, this.PIPAt, Color.White);
            if (this.PIPFrame != null)
            {
                this.BobSystem.SpriteBatch.Draw(this.PIPFrame, this.PIPAt, Color.White);
            }
            this.BobSystem.SpriteBatch.End();
        }

        internal Game Game;
        private static bool InAWindow = false;
        private static WindowData GSWindowInfo;

        /// <summary>
        /// Captured once when the class is first used, so a culture change while the game is
        /// running is not seen.
        /// </summary>
        private static readonly string[] cultureNames = new string[]
        {
            CultureInfo.CurrentCulture.Name,
            CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
        };


        /// <summary>
        /// The instance's content manager, set by Initialize. The static GameContentManager setter
        /// can replace the static copy without changing this one.
        /// </summary>
        internal ContentManager ContentMgr;
        private static ContentManager StaticContentManager = null;

        public bool ShowingLANVANIATitle = false;
        private bool IncludeClubLANVANIAScreen = false;
        private LANVANIASplashStates LANVANIASplashState = LANVANIASplashStates.None;
        /// <summary>
        /// Seconds left in the current splash showing state.
        /// </summary>
        public double LANVANIASplashTimer = 0;
        /// <summary>
        /// The logical drawing resolution from SetScreenSize, which can differ from the window
        /// size.
        /// </summary>
        private int ScreenWidth;
        private int ScreenHeight;

        private int SplashSound;
        private int TrademarkFont;
        private string CustomSplash = "";
        private bool HasCustomSplash = false;
        
        /// <summary>
        /// Created on first read. The Current* statics return the subsystems of whichever instance
        /// last ran Initialize or Initialize3D.
        /// </summary>
        public static GameSystem Instance
        {
            get
            {
                if (GameSystem.TheInstance == null)
                {
                    GameSystem.TheInstance = new GameSystem();
                }
                return GameSystem.TheInstance;
            }
        }

        private static GameSystem TheInstance = null;

        /// <summary>
        /// Shared per-frame destination rectangle that Render and DrawMaskedMode rewrite before
        /// each use.
        /// </summary>
        private Rectangle DestRect = new Rectangle();

        public static bool Windowed
        {
            get { return GameSystem.InAWindow; }
        }

        public static WindowData WindowInfo
        {
            get { return GameSystem.GSWindowInfo; }
        }

        /// <summary>
        /// Static pause switch read by Update. See StaticGamePaused for what it skips.
        /// </summary>
        public static bool GamePaused
        {
            get { return GameSystem.StaticGamePaused; }
            set { GameSystem.StaticGamePaused = value; }
        }

        public static ContentManager GameContentManager
        {
            get { return GameSystem.StaticContentManager; }
            set { GameSystem.StaticContentManager = value; }
        }

        /// <summary>
        /// These return null until Initialize, or Initialize3D for the 3D system, has run.
        /// </summary>
        public static GameSoundSystem CurrentSoundSystem
        {
            get { return GameSystem.StaticSoundSystem; }
        }

        public static LANVANIATextSystem CurrentTextSystem
        {
            get { return GameSystem.StaticTextSystem; }
        }

        public static LANVANIAInputSystem CurrentInputSystem
        {
            get { return GameSystem.StaticInputSystem; }
        }

        public static GameBobSystem CurrentBobSystem
        {
            get { return GameSystem.StaticBobSystem; }
        }

        public static LANVANIA3DGraphicsSystem Current3DSystem
        {
            get { return GameSystem.StaticGraphics3DSystem; }
        }

    }
}
