namespace TalviTro
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using BoxCollider;

    /// <summary>
    /// Holds one engine's render state; most members are instance fields, but WorldModules, the
    /// frustum, the viewports, the directional lights, the BasicEffect and the split mode are
    /// static, so a second instance shares and overwrites them.
    /// </summary>
    public class LANVANIA3DGraphicsSystem
    {
        #region Shadow Map Constants
        /// <summary>
        /// Side length in texels of the new-style shadow target; the old-style targets are fixed at
        /// 1024, and the bias matrix also assumes 1024.
        /// </summary>
        private const int shadowMapWidthHeight = 2048;
        /// <summary>
        /// Distance from the look-at point back along the global light's Position to the old-style
        /// shadow eye; it is also the adjacent side in the field-of-view arctangent.
        /// </summary>
        private const float virtualLightDistance = 600.0f;
        /// <summary>
        /// Opposite side of that arctangent: Atan2(750, 600) is about 0.896 radians, roughly 51
        /// degrees, the old-style shadow field of view.
        /// </summary>
        private const float virtualVisibleRange = 750.0f;
        /// <summary>
        /// Near plane of the old-style shadow projection; casters closer than 170 units to the
        /// shadow eye are clipped.
        /// </summary>
        private const float shadowNearPlane = 170;
        /// <summary>
        /// Far plane equal to virtualLightDistance, so the old-style shadow volume ends at the
        /// look-at point and anything past it along the light direction is clipped.
        /// </summary>
        private const float shadowFarPlane = 600.0f;
        #endregion 

        #region Global Graphics Settings

        /// <summary>
        /// Index of the module that gave the highest height in the last GetStandOnHeight call, or
        /// -1 when none did.
        /// </summary>
        public int LastStandOnWorldModule = 0;

        /// <summary>
        /// Scratch values of GetStandOnHeight kept as fields: Height is the running maximum,
        /// HeightTest the current module's answer.
        /// </summary>
        private float Height;
        private float HeightTest;

        /// <summary>
        /// Shared loop counter used by Tick, the draw passes, the stand-on and ray queries and
        /// BuildWorldModuleCullingSpheres; none of those loops may call another method that also
        /// loops on it.
        /// </summary>
        int i = 0;

        /// <summary>
        /// Which old-style shadow pass is running: 1 for the far-surface pass, 2 for the
        /// near-surface pass. The inner Draw compares it with exact 1 and 2, which holds because
        /// this class only assigns 1.0f and 2.0f. It keeps its last value after the passes, and
        /// DrawingShadowMap decides whether it matters.
        /// </summary>
        public float GenerateShadowPass = 1.0f;

        /// <summary>
        /// White and black as Vector4, refilled by each constructor call.
        /// </summary>
        private static Vector4 ColorWhite4;
        private static Vector4 ColorBlack4;

        /// <summary>
        /// View matrices of camera 1 and camera 2; camera 1 is the main view and the one the shadow
        /// code uses, camera 2 is only drawn in the left-right split.
        /// </summary>
        public Matrix ViewMatrix1;
        public Matrix ViewMatrix2;

        /// <summary>
        /// Camera of the pass being rendered; Draw(GameTime) and the inner Draw switch it between
        /// the main camera, the second split camera and the shadow eye, and the shadow code reads
        /// it.
        /// </summary>
        internal Matrix CurrentViewMatrix;
        public Matrix CurrentProjectionMatrix;

        /// <summary>
        /// Projection matrices paired with ViewMatrix1 and ViewMatrix2; ProjectionMatrix1 is set by
        /// SetProjection.
        /// </summary>
        public Matrix ProjectionMatrix1;
        public Matrix ProjectionMatrix2;

        #endregion

        #region Model Creation

        /// <summary>
        /// Owner engine; the content managers used for shaders, models, textures and terrain are
        /// reached through it.
        /// </summary>
        internal GameSystem gameSystem;

        /// <summary>
        /// Fixed-function effect set up in CreateEffect with two directional lights and distance
        /// fog; being static, it is shared by all instances.
        /// </summary>
        internal static BasicEffect GlobalBasicEffect;

        /// <summary>
        /// Scratch product of view and projection, written just before each frustum update.
        /// </summary>
        static Matrix ViewProjection;
        /// <summary>
        /// Culling frustum shared by every pass. It stays null until SetProjection creates it and
        /// passes only replace its Matrix, so SetProjection must run before Draw, DrawShadowCasters
        /// or DrawShadows.
        /// </summary>
        static BoundingFrustum ScreenFrustrum = null;

        /// <summary>
        /// Viewport saved by SetSplitScreen and restored after the two split-screen passes.
        /// </summary>
        internal static Viewport DefaultViewport;
        /// <summary>
        /// Left and right half viewports filled by SetSplitScreen for SplitScreenTypes.LeftRight.
        /// </summary>
        internal static Viewport Viewport1;
        internal static Viewport Viewport2;

        #endregion

        #region Shadows
        /// <summary>
        /// View-projection of the global light, written by MSCreateShadowMap and used by
        /// DrawShadowCasters to cull to what the light sees.
        /// </summary>
        Matrix lightViewProjection;

        /// <summary>
        /// World-to-shadow-texture transform handed to the terrain shaders: shadow view, then
        /// shadow projection, then the bias matrix.
        /// </summary>
        private Matrix lightTransformMatrix;

        /// <summary>
        /// World position of the shadow eye, read from the inverted shadow view on the old-style
        /// path and passed to the terrain shaders as the shadow light position.
        /// </summary>
        public Vector3 shadowLightPos;

        /// <summary>
        /// World-to-light clip transform for the terrain shaders, without the texture bias.
        /// </summary>
        private Matrix worldViewProjLight;

        /// <summary>
        /// Point the old-style shadow eye looks at: the position of object 1 in world module 1.
        /// </summary>
        private Vector3 shadowLookPos;

        private Vector3 ShadowLookAtOffset = new Vector3(0f, 0f, 125f);

        /// <summary>
        /// Loaded only in the new-style branch of Initialize; it stays null when shadows are off or
        /// the old style is used, so DrawShadows, MSCreateShadowMap and CreateShadowMap need the
        /// new-style setup.
        /// </summary>
        internal Effect DrawShadowsEffect;

        /// <summary>
        /// Screen-sized target that DrawShadows renders the new-style overlay into; shadows is
        /// pointed at it once the overlay is finished.
        /// </summary>
        RenderTarget2D shadowsRenderTarget;
        internal Texture2D shadows;
        /// <summary>
        /// True only while DrawShadows runs from Draw(GameTime), which sets and clears it around
        /// that call.
        /// </summary>
        internal bool DrawShadowOverlay = false;

        #endregion

        #region Lights

        /// <summary>
        /// Static directional lights set in CreateLights with the same directions as the
        /// BasicEffect lights.
        /// </summary>
        internal static LANVANIALight Light_Directional1;
        internal static LANVANIALight Light_Directional2;
        /// <summary>
        /// The one global point light: it starts disabled, CreateGlobalPointLight reconfigures and
        /// enables it, and the shadow code takes its Position as either the light's place or its
        /// direction.
        /// </summary>
        internal LANVANIA3DLight Light_GlobalPoint;
        /// <summary>
        /// Lights addressed by index in SetWorldModuleLights and SetAllWorldModulesLights; AddLight
        /// appends and ClearAllLights empties it.
        /// </summary>
        public List<LANVANIA3DLight> GlobalLightList;

        #endregion

        /// <summary>
        /// Module whose lights were applied last; reset to -1, which no module index equals, before
        /// each batch of objects.
        /// </summary>
        internal int LastWorldModuleLit = -1;
		
        #region Sky
        /// <summary>
        /// Sky effect and its 3D noise volume, loaded by SetUpSkyEffect.
        /// </summary>
        internal Effect SkyEffect;
        internal Texture3D SkyNoise;
        #endregion

        /// <summary>
        /// Grass fade distance; Draw(GameTime) fades grass out between half and three quarters of
        /// it.
        /// </summary>
        public float GrassDrawDistance = 500;
        /// <summary>
        /// Terrain quadtree; null until one of the CreateTerrain methods runs, and the inner Draw
        /// skips terrain while it is null.
        /// </summary>
        public Quadtree Terrain;

        /// <summary>
        /// Ambient light; its Diffuse is sent to the shaders as ambientLightColor on every inner
        /// Draw, so SetGlobalAmbient takes effect on the next frame.
        /// </summary>
        internal LANVANIALight Light_Ambient;

        #region Graphics Devices

        /// <summary>
        /// Tick and Draw(GameTime) return at once while this is false; the constructor leaves it
        /// false and Enable changes it.
        /// </summary>
        internal bool Enabled = false;

        /// <summary>
        /// Set true before each front-to-back sort and false before each back-to-front sort, so
        /// each assignment must stay directly ahead of its Sort call.
        /// </summary>
        internal bool SortForward;

        /// <summary>
        /// Flag and technique names stored by AllowBumpMapping; the initial names are shadowed
        /// variants that AllowBumpMapping itself never assigns.
        /// </summary>
        internal bool DoBumpMapping = true;
        internal string BumpMapTechnique = "MultipleLights_Bumped_Shadowed";
        internal string BumpMapAlphaTechnique = "MultipleLightsAlpha_Shadowed";

        #endregion

        #region ShadowMapping

        /// <summary>
        /// Static index of the object loops; every draw loop here resets it to 0 before use.
        /// </summary>
        private static Int32 DrawModelIterator;

        /// <summary>
        /// Old-style pass 1 and pass 2 targets and the textures read from them afterwards; on the
        /// new-style path only shadowRenderTarget is created and shadowMap2 stays null.
        /// </summary>
        RenderTarget2D shadowRenderTarget;
        internal Texture2D shadowMap;
        RenderTarget2D shadowRenderTarget2;
        internal Texture2D shadowMap2;

        // The depth compares of the two old-style shadow passes and of the new-style one.
        private static readonly DepthStencilState DepthGreaterEqual = new DepthStencilState { DepthBufferFunction = CompareFunction.GreaterEqual };
        private static readonly DepthStencilState DepthLess = new DepthStencilState { DepthBufferFunction = CompareFunction.Less };

        /// <summary>
        /// Requested in Initialize. On the new-style path Draw(GameTime) sets it false for the main
        /// pass and back to true afterwards, so code reached from that pass sees false.
        /// </summary>
        public bool AllowShadowMaps = false;
        /// <summary>
        /// True while a shadow pass is drawing; the inner Draw then skips terrain, keeps the
        /// caller's depth state and does not bind the shadow maps.
        /// </summary>
        public bool DrawingShadowMap = false;

        /// <summary>
        /// Shadow projection and view computed in Draw(GameTime) on the old-style path; the inner
        /// Draw also builds the terrain shadow transforms from them.
        /// </summary>
        internal Matrix ShadowProjectionMatrix;
        internal Matrix ShadowViewMatrix;

        #endregion
        #region CameraPoints

        /// <summary>
        /// Camera positions paired with ViewMatrix1 and ViewMatrix2; the SetCamera overloads only
        /// write camera 1.
        /// </summary>
        public Vector3 CameraVector1 = Vector3.Zero;
        public Vector3 CameraVector2 = Vector3.Zero;

        /// <summary>
        /// Position of the camera of the current pass, copied in by the inner Draw.
        /// </summary>
        internal Vector3 CurrentCameraVector = Vector3.Zero;

        #endregion

        /// <summary>
        /// Fog settings filled by CreateFog and pushed to all three shaders at the start of every
        /// Draw(GameTime).
        /// </summary>
        public FogData FogInfo;

        /// <summary>
        /// None draws one view with shadows; LeftRight draws two half views without any shadow
        /// pass.
        /// </summary>
        internal static SplitScreenTypes SplitScreenType = SplitScreenTypes.None;

        /// <summary>
        /// Front-to-back plus back-to-front objects found by the last inner Draw; animated objects
        /// are not counted, and each inner Draw overwrites the value, so after a split or shadow
        /// frame it holds the last pass's count.
        /// </summary>
        public static int ObjectsDrawn = 0;

        /// <summary>
        /// Static list indexed by module number and grown by CreateWorldModule. Several paths reach
        /// module 1 directly, so shadows and terrain lighting need at least two modules.
        /// </summary>
        public static List<LANVANIAWorldModule> WorldModules;
        /// <summary>
        /// Model table indexed by model number and sized by CreateModelsList.
        /// </summary>
        internal LANVANIA3DModel[] Models;
        internal GraphicsDeviceManager Device;
        /// <summary>
        /// Per-pass draw lists that each module's BuildDrawModelLists is asked to fill and that the
        /// pass reading them empties.
        /// </summary>
        internal List<LANVANIA3DObject> FrontToBackObjects;
        internal List<LANVANIA3DObject> BackToFrontObjects;
        internal List<LANVANIA3DObject> AnimatedObjects;
        /// <summary>
        /// Textures by number; LoadTexture pads it with nulls as needed.
        /// </summary>
        public List<Texture2D> TexturePool;

        /// <summary>
        /// Main object shader, loaded in Initialize. The terrain and grass shaders stay null until
        /// SetTerrainShader and SetTerrainGrassShader; most uses in Draw check for null, but the
        /// terrain block assumes TerrainMultilightShader exists whenever Terrain does.
        /// </summary>
        internal LANVANIA3DShader_Multilight MultilightShader;

        internal LANVANIA3DShader_TerrainMultilight TerrainMultilightShader;

        internal LANVANIA3DShader_TerrainGrassMultilight TerrainGrassMultilightShader;

        /// <summary>
        /// Extra scale applied to the first three diagonal entries of the bias matrix; 1 leaves the
        /// standard half scale.
        /// </summary>
        internal float texExtraScale = 1.0f;
        /// <summary>
        /// Clip-to-texture bias matrix, rebuilt by CalcShadowMapBiasMatrix on every inner Draw
        /// while shadows are allowed.
        /// </summary>
        public Matrix texScaleBiasMatrix;

        /// <summary>
        /// Only stores the owner, the colours and the default fog; Initialize must be called before
        /// the system is used.
        /// </summary>
        public LANVANIA3DGraphicsSystem(GameSystem gs)
        {
            gameSystem = gs;

            // enable
            Enabled = false;

            #region Lighting System Setup
            Color C = Color.White;
            ColorWhite4 = C.ToVector4();
            ColorBlack4 = Color.Black.ToVector4();
            #endregion

            #region Fog Setup
            // Fog starts disabled; CreateFog sets every fog field including this flag.
            FogInfo.FogEnable = false;
            #endregion
        }

        /// <summary>
        /// Creates the lists, effects, lights and, when asked, the shadow render targets. Device
        /// must be stored first since CreateEffect and the format queries read it; calling this
        /// again replaces the static WorldModules list with an empty one.
        /// </summary>
        public void Initialize(GraphicsDeviceManager gdm, bool EnableShadowMaps)
        {
            Device = gdm;

            WorldModules = new List<LANVANIAWorldModule>();
            FrontToBackObjects = new List<LANVANIA3DObject>(100);
            AnimatedObjects = new List<LANVANIA3DObject>(100);
            BackToFrontObjects = new List<LANVANIA3DObject>(100);
            GlobalLightList = new List<LANVANIA3DLight>(10);
            TexturePool = new List<Texture2D>(10);
            AllowShadowMaps = EnableShadowMaps;

            // CreateEffect reads Device, so it runs only after Device is assigned.
            CreateEffect();

            MultilightShader = new LANVANIA3DShader_Multilight(gameSystem.ContentMgr.Load<Effect>("Effects\\MaterialShader30"));
            // Created disabled; its Position, which both shadow paths read, is only set by
            // CreateGlobalPointLight.
            Light_GlobalPoint = new LANVANIA3DLight(0);
            Light_GlobalPoint.SetEnabled(false);
            
            CreateLights();          

            SplitScreenType = SplitScreenTypes.None;
            
            // Throws if neither of the two depth-stencil formats is supported by the adapter.
            Device.PreferredDepthStencilFormat = SelectStencilMode();

            // Sampler slot 0 uses anisotropic filtering with wrapped coordinates from here on
            // unless an effect or later code changes it.
            Device.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;

            #region shadowmap preparation
            if (AllowShadowMaps)
            {
                // Old shadow maps unless the new ones can be used
                if (GameSystem.UseNewShadowMaps == false)
                {
                    // Old version
                    SurfaceFormat shadowMapFormat = SurfaceFormat.Single;
                    // This overrides the Single format chosen above, so the old path always asks
                    // for Color first.
                    shadowMapFormat = SurfaceFormat.Color;
                    // The QueryRenderTargetFormat outputs receive the closest supported
                    // combination; only the returned bool is acted on here.
                    SurfaceFormat selectedFormat;
                    DepthFormat selectedDepthFormat;
                    int selectedMultiSampleCount;
                    if (!GraphicsAdapter.DefaultAdapter.QueryRenderTargetFormat(Device.GraphicsProfile,
                        shadowMapFormat,
                        DepthFormat.None,
                        0,
                        out selectedFormat, out selectedDepthFormat, out selectedMultiSampleCount))
                    {
                        // Nope.  Fallback?  Take what we can get, someone has a low-end video card.
                        // Choose the current display format instead.
                        shadowMapFormat = Device.GraphicsDevice.DisplayMode.Format;
                        shadowMapFormat = SurfaceFormat.Color;
                    }

                    // Choose the depth buffer we'll use for rendering in the RT; each target carries
                    // its own.
                    DepthFormat shadowDepthFormat = DepthFormat.Depth24Stencil8;
                    // Second query checks a Depth24Stencil8 depth buffer at the back buffer's
                    // multisample count.
                    if (!GraphicsAdapter.DefaultAdapter.QueryRenderTargetFormat(Device.GraphicsProfile,
                                                                                shadowMapFormat,
                                                                                DepthFormat.Depth24Stencil8,
                                                                                Device.GraphicsDevice.PresentationParameters.MultiSampleCount,
                                                                                out selectedFormat, out selectedDepthFormat, out selectedMultiSampleCount))
                    {
                        // The chip doesn't support a multi-sample Depth24Stencil8 surface of the
                        // desired size, so the format of the device's depth buffer is taken instead.
                        shadowDepthFormat = Device.GraphicsDevice.PresentationParameters.DepthStencilFormat;
                    }

                    // Create the shadowMap rendertarget.
                    // If the multiple shadow map shader isn't working properly, try lowering this to 512
                    shadowRenderTarget = new RenderTarget2D(Device.GraphicsDevice,
                                                                 1024,
                                                                 1024,
                                                                 false,
                                                                 shadowMapFormat,
                                                                 shadowDepthFormat,
                                                                 Device.GraphicsDevice.PresentationParameters.MultiSampleCount,
                                                                 RenderTargetUsage.PreserveContents);

                    // Target of the near-surface pass; same size, formats and depth as the first
                    // so both maps line up texel for texel.
                    shadowRenderTarget2 = new RenderTarget2D(Device.GraphicsDevice,
                                                                 1024,
                                                                 1024,
                                                                 false,
                                                                 shadowMapFormat,
                                                                 shadowDepthFormat,
                                                                 Device.GraphicsDevice.PresentationParameters.MultiSampleCount,
                                                                 RenderTargetUsage.PreserveContents);
                }
                else
                {
                    // New Version
                    SurfaceFormat shadowMapFormat = SurfaceFormat.Color;
                    SurfaceFormat selectedFormat;
                    DepthFormat selectedDepthFormat;
                    int selectedMultiSampleCount;
                    // Prefers a 32-bit float target, then a 16-bit one. If neither is supported
                    // the format stays Color.
                    if (GraphicsAdapter.DefaultAdapter.QueryRenderTargetFormat(Device.GraphicsProfile,
                                                                               SurfaceFormat.Single,
                                                                               DepthFormat.Depth24,
                                                                               0,
                                                                               out selectedFormat, out selectedDepthFormat, out selectedMultiSampleCount))
                    {
                        shadowMapFormat = SurfaceFormat.Single;
                    }
                    else if (GraphicsAdapter.DefaultAdapter.QueryRenderTargetFormat(Device.GraphicsProfile,
                                                                                    SurfaceFormat.HalfSingle,
                                                                                    DepthFormat.Depth24,
                                                                                    0,
                                                                                    out selectedFormat, out selectedDepthFormat, out selectedMultiSampleCount))
                    {
                        shadowMapFormat = SurfaceFormat.HalfSingle;
                    }

                    // New-style shadow target: 2048 square with a Depth24 buffer and no
                    // multisampling; no second target is made on this path.
                    shadowRenderTarget = new RenderTarget2D(Device.GraphicsDevice,
                                                            shadowMapWidthHeight,
                                                            shadowMapWidthHeight,
                                                            false,
                                                            shadowMapFormat,
                                                            DepthFormat.Depth24);

                    // Create the shadow map ShaderEffect
                    DrawShadowsEffect = gameSystem.ContentMgr.Load<Effect>("Effects\\MSShadowMap");

                    // Create shadow overlay RenderTarget
                    shadowsRenderTarget = new RenderTarget2D(Device.GraphicsDevice, GameSystem.WindowInfo.ScreenWidth, GameSystem.WindowInfo.ScreenHeight, false, SurfaceFormat.Color, Device.GraphicsDevice.PresentationParameters.DepthStencilFormat);
                }
            }
            #endregion
        }

        #region Shadow Map Calculations
        /// <summary>
        /// Builds a perspective projection from the light that just encloses a bounding sphere. The
        /// first cross product is perpendicular to the light direction and the second lies in the
        /// plane of that direction and Up, so pos becomes a point on the sphere's rim. Example:
        /// light (100,0,0), centre at the origin, radius 10 gives pos (0,-10,0), a half angle of
        /// about 0.0997 radians, a field of about 0.199, near 90 and far 110.
        /// </summary>
        private static Matrix CalcLightProjection(Vector3 lightPos, BoundingSphere bounds, Viewport viewport)
        {
            Vector3 dir = lightPos - bounds.Center;
            // When the light is straight above or below the centre, dir is parallel to Up, both
            // cross products are zero and Normalize gives NaN components.
            Vector3 pos = Vector3.Cross(dir, Vector3.Up);
            pos = Vector3.Cross(dir, pos);
            pos.Normalize();
            pos *= bounds.Radius;
            Vector3 dirToPos = lightPos - (bounds.Center + pos);
            // Twice the angle between the centre ray and the rim ray, the full width of the cone.
            float fov = (float)AngleBetweenVectors(-dir, -dirToPos) * 2.0f;
            // Planes touch the near and far sides of the sphere along the light ray.
            float nearPlane = dir.Length() - bounds.Radius;
            float farPlane = dir.Length() + bounds.Radius;

            fov = MathHelper.Clamp(fov, 0.01f, 179.99f);
            // A light inside the sphere makes the near distance negative, so it is held at 0.01.
            nearPlane = MathHelper.Max(nearPlane, 0.01f);

            // Aspect ratio comes from the viewport passed in, not from the size of a shadow
            // target.
            return Matrix.CreatePerspectiveFieldOfView(fov,
                                (float)viewport.Width / (float)viewport.Height,
                                nearPlane, farPlane);
        }

        /// <summary>
        /// Returns the angle in radians, 0 to pi, from the normalized dot product. A zero-length
        /// vector divides by zero and gives NaN, as does rounding that pushes the ratio past plus
        /// or minus 1.
        /// </summary>
        private static double AngleBetweenVectors(Vector3 first, Vector3 second)
        {
            var dot = Vector3.Dot(first, second);
            var l = first.Length() * second.Length();

            return Math.Acos(dot / l);
        }
        #endregion Shadow Map Calculations

        /// <summary>
        /// Stores the flag and chooses the technique names for opaque and alpha objects; neither
        /// branch chooses a shadowed technique, so after any call the initial shadowed names are
        /// replaced.
        /// </summary>
        public void AllowBumpMapping(bool Allow)
        {
            DoBumpMapping = Allow;

            if (Allow)
            {
                BumpMapTechnique = "MultipleLights_Bumped";
                BumpMapAlphaTechnique = "MultipleLightsAlphaBumped";
            }
            else
            {
                BumpMapTechnique = "MultipleLights";
                BumpMapAlphaTechnique = "MultipleLightsAlpha";
            }
        }

        /// <summary>
        /// Returns the first depth-stencil format in order 24/8, 16 that the adapter supports with
        /// its display format.
        /// </summary>
        private DepthFormat SelectStencilMode()
        {
            GraphicsAdapter d3dAdapter = GraphicsAdapter.DefaultAdapter;
            // The queries use the current display mode's format with no multisampling.
            SurfaceFormat adapterFormat = d3dAdapter.CurrentDisplayMode.Format;

            SurfaceFormat selectedFormat;
            DepthFormat selectedDepthFormat;
            int selectedMultiSampleCount;

            // Get the allowable stencil formats
            if (d3dAdapter.QueryRenderTargetFormat(Device.GraphicsProfile, adapterFormat, DepthFormat.Depth24Stencil8, 0, out selectedFormat, out selectedDepthFormat, out selectedMultiSampleCount))
                return DepthFormat.Depth24Stencil8;

            // Depth16 is only tried when Depth24Stencil8 is not offered.
            if (d3dAdapter.QueryRenderTargetFormat(Device.GraphicsProfile, adapterFormat, DepthFormat.Depth16, 0, out selectedFormat, out selectedDepthFormat, out selectedMultiSampleCount))
                return DepthFormat.Depth16;

            // Found nothing, throw the exception
            throw new ApplicationException("Could Not Find Stencil Buffer for Default Adapter");
        }

        #region Lighting Methods

        /// <summary>
        /// Reconfigures and enables the one shared point light instead of making a new one, so
        /// every call returns the same object and the previous settings are lost.
        /// </summary>
        public LANVANIA3DLight CreateGlobalPointLight(Vector3 position, Vector4 diffusecolor, float range)
        {
            Light_GlobalPoint.CreatePointLight(position, diffusecolor, range);
            Light_GlobalPoint.SetEnabled(true);

            return Light_GlobalPoint;
        }

        /// <summary>
        /// Sets an ambient level of 0.15 and two directional lights with black ambient and specular
        /// terms.
        /// </summary>
        private void CreateLights()
        {
            // Light_Ambient and the directional lights are set through fields. If LANVANIALight is
            // a struct, these calls change the stored copies directly.
            Light_Ambient.SetAsAmbient(new Vector4(0.15f, 0.15f, 0.15f, 1.0f));

            // Diffuse strength of the first light; the second gets half of it, 0.375.
            float LightDiffuse = 0.75f;

            // Normalize makes each component plus or minus 0.577 for these diagonal directions.
            Light_Directional1.SetAsDirectional(Vector3.Normalize(new Vector3(1.0f, -1.0f, -1.0f)), Color.Black.ToVector4(), new Vector4(LightDiffuse, LightDiffuse, LightDiffuse, 1.0f), Color.Black.ToVector4());
            Light_Directional2.SetAsDirectional(Vector3.Normalize(new Vector3(-1.0f, -1.0f, 1.0f)), Color.Black.ToVector4(), new Vector4(LightDiffuse / 2, LightDiffuse / 2, LightDiffuse / 2, 1.0f), Color.Black.ToVector4());
        }

        /// <summary>
        /// Forwards to the module; that module must already exist, or the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public LANVANIA3DLight CreatePointLight(int WorldModuleNumber, int Which, Vector3 position, Vector4 diffusecolor, float range)
        {
            return WorldModules[WorldModuleNumber].CreatePointLight(Which, position, diffusecolor, range);
        }

        /// <summary>
        /// Same forwarding for a light built by the caller.
        /// </summary>
        public LANVANIA3DLight CreateLight(int WorldModuleNumber, int Which, LANVANIA3DLight light)
        {
            return WorldModules[WorldModuleNumber].CreateLight(Which, light);
        }

        #endregion

        /// <summary>
        /// Configures the static BasicEffect: white material, 0.15 ambient, two directional lights
        /// with the same directions as CreateLights but diffuse 0.5 and 0.25, and fog between 3000
        /// and 3998 units.
        /// </summary>
        protected void CreateEffect()
        {
            GlobalBasicEffect = new BasicEffect(Device.GraphicsDevice);
            GlobalBasicEffect.Alpha = 1.0f;

            GlobalBasicEffect.DiffuseColor = new Vector3(1f, 1f, 1f);

            GlobalBasicEffect.SpecularColor = new Vector3(1f, 1f, 1f);
            GlobalBasicEffect.EmissiveColor = Vector3.Zero;
            GlobalBasicEffect.SpecularPower = 0.5f;
            GlobalBasicEffect.AmbientLightColor = new Vector3(0.15f, 0.15f, 0.15f);

            float LightDiffuseFactor = 0.5f;

            GlobalBasicEffect.DirectionalLight0.Enabled = true;
            GlobalBasicEffect.DirectionalLight0.DiffuseColor = new Vector3(LightDiffuseFactor , LightDiffuseFactor, LightDiffuseFactor);
            GlobalBasicEffect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(1f, -1.0f, -1f));
            GlobalBasicEffect.DirectionalLight0.SpecularColor = Vector3.Zero;

            GlobalBasicEffect.DirectionalLight1.Enabled = true;
            GlobalBasicEffect.DirectionalLight1.DiffuseColor = new Vector3(LightDiffuseFactor / 2, LightDiffuseFactor / 2, LightDiffuseFactor / 2);
            GlobalBasicEffect.DirectionalLight1.Direction = Vector3.Normalize(new Vector3(-1f, -1.0f, 1f));
            GlobalBasicEffect.DirectionalLight1.SpecularColor = Vector3.Zero;

            GlobalBasicEffect.LightingEnabled = true;

            // Fog colour is the RGB triple (50, 181, 255) scaled into the 0 to 1 range.
            GlobalBasicEffect.FogColor = new Color(50, 181, 255).ToVector3();
            GlobalBasicEffect.FogStart = 3000;
            GlobalBasicEffect.FogEnd = 3998;
            GlobalBasicEffect.FogEnabled = true;
        }

        /// <summary>
        /// Updates every module in list order, passing the frame time by reference; does nothing
        /// while disabled.
        /// </summary>
        internal void Tick(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }

            // update all world modules
            i = 0;
            while (i < WorldModules.Count)
            {
                WorldModules[i].Update(ref gameTime);
                i++;
            }


        }

        internal void CalcShadowMapBiasMatrix()
        {
            //Rendering shadows when using a known fixed-sized shadow map texture.
            //The following matrix will transform the post-projection coordinate 
            //space to texture space.  This space (texScaleBiasMat) can then be 
            //used to lookup into a shadow map surface to lookup the fragment depth 
            //in relation to the orientation of a light source. In addition, 
            //applying the bias smoothes the projective bias transitions when 
            //applying a shadow map.
            float scaleBias = 0.5f + (0.5f / 1024f);

            float offsetBias = 0.5f + (0.5f / 1024f);

            // Entries run row by row; with row vectors the fourth row adds the offsets times w,
            // and z passes through scaled by texExtraScale.
            this.texScaleBiasMatrix = new Matrix(0.5f * this.texExtraScale,
                                                 0, 0, 0, 0,
                                                 -0.5f * this.texExtraScale,
                                                 0, 0, 0, 0,
                                                 1.0f * this.texExtraScale, 0,
                                                 scaleBias, offsetBias, 0, 1.0f);
        }

        /// <summary>
        /// Renders one view: fills the per-pass lists from the frustum of the given camera, sets
        /// shared shader parameters, then draws opaque objects, animated ones, terrain and grass,
        /// alpha objects back to front and particle systems. It serves the main camera, each split
        /// half and each old-style shadow pass, and reads DrawingShadowMap and GenerateShadowPass
        /// to tell them apart. The lists are cleared as they are drawn, so every call rebuilds
        /// them.
        /// </summary>
        internal void Draw(ref GameTime gt, ref Vector3 dCameraVector, ref Matrix dViewMatrix, ref Matrix dProjectionMatrix)
        {
            // calculate the biased texture scale and offset matrix used by the shadow
            // mapping effect to lookup up shadows in the shadow map.
            
            if (AllowShadowMaps == true )
            {
              // Recomputed on each call from texExtraScale.
              this.CalcShadowMapBiasMatrix();
            }
              
            this.CurrentCameraVector = dCameraVector;
            this.CurrentViewMatrix = dViewMatrix;
            this.CurrentProjectionMatrix = dProjectionMatrix;

            // build a shape out of our view and our projection for frustrum culling
            Matrix.Multiply(ref dViewMatrix, ref dProjectionMatrix, out ViewProjection);
            // Throws NullReferenceException if SetProjection has not yet created the frustum.
            ScreenFrustrum.Matrix = ViewProjection;

            // the lists only exist one pass, but we need to do this loop PER frame
            i = 0;
            while (i < WorldModules.Count)
            {
                // Modules are asked in index order to fill the shared lists from this frustum;
                // nothing else in this method adds to them.
                WorldModules[i].BuildDrawModelLists(ref ScreenFrustrum);
                i++;
            }

            // Counted before drawing, since each list is cleared once its group is drawn.
            ObjectsDrawn = (FrontToBackObjects.Count + BackToFrontObjects.Count);

            // draw all world module objects
            // first, solid objects sorted by closest to camera/ shader name
            MultilightShader.Effect.CurrentTechnique = MultilightShader.Effect.Techniques["MultipleLights"];

            MultilightShader.cameraPosition.SetValue(dCameraVector);
            MultilightShader.view.SetValue(dViewMatrix);
            MultilightShader.projection.SetValue(dProjectionMatrix);
            // Light_Ambient.Diffuse serves as the ambient term for every shader.
            MultilightShader.ambientLightColor.SetValue(Light_Ambient.Diffuse);

            // Shadow settings
            if (this.AllowShadowMaps == true && this.DrawingShadowMap == false)
            {
                // During a shadow pass the maps are the targets being written, so they are only
                // bound as textures in non-shadow passes.
                MultilightShader.shadowMap.SetValue(this.shadowMap);
                MultilightShader.shadowMap2.SetValue(this.shadowMap2);
            }


            // Terrain do we have one?
            if (TerrainMultilightShader != null)
            {
                TerrainMultilightShader.cameraPosition.SetValue(dCameraVector);
                TerrainMultilightShader.view.SetValue(dViewMatrix);
                TerrainMultilightShader.projection.SetValue(dProjectionMatrix);
                TerrainMultilightShader.ambientLightColor.SetValue(Light_Ambient.Diffuse);
                if (this.AllowShadowMaps == true && this.DrawingShadowMap == false)
                {
                    TerrainMultilightShader.shadowMap.SetValue(this.shadowMap);
                    TerrainMultilightShader.shadowMap2.SetValue(this.shadowMap2);
                }

                // Pass once for non-shadowed stuff
                TerrainMultilightShader.WorldViewProj.SetValue(Matrix.Identity * this.CurrentViewMatrix * this.CurrentProjectionMatrix);
            }

            #region Terrain Grass
            // Terrain Grass
            if (TerrainGrassMultilightShader != null)
            {
                TerrainGrassMultilightShader.cameraPosition.SetValue(dCameraVector);
                TerrainGrassMultilightShader.view.SetValue(dViewMatrix);
                TerrainGrassMultilightShader.projection.SetValue(dProjectionMatrix);
                TerrainGrassMultilightShader.ambientLightColor.SetValue(Light_Ambient.Diffuse);
                if (this.AllowShadowMaps == true && this.DrawingShadowMap == false)
                {
                    TerrainGrassMultilightShader.shadowMap.SetValue(this.shadowMap);
                    TerrainGrassMultilightShader.shadowMap2.SetValue(this.shadowMap2);
                }

                // Pass once for non-shadowed stuff
                TerrainGrassMultilightShader.WorldViewProj.SetValue(Matrix.Identity * this.CurrentViewMatrix * this.CurrentProjectionMatrix);
            }
            #endregion

            // now for renderstate things...
            // During a shadow pass the caller has already set the depth state, with the compare
            // GreaterEqual or Less, so it must not be reset to the default LessEqual here.
            if (this.DrawingShadowMap == false)
            {
                Device.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            }

            // Opaque blending for the solid groups.
            Device.GraphicsDevice.BlendState = BlendState.Opaque;

            LastWorldModuleLit = -1;
            SortForward = true;
            // Sorted with SortForward true; List.Sort uses the objects' own comparison.
            FrontToBackObjects.Sort();

            // Counter-clockwise faces are culled for the solid groups.
            Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            MultilightShader.Effect.CurrentTechnique = MultilightShader.Effect.Techniques["MultipleLights"];

            for (DrawModelIterator = 0; DrawModelIterator < FrontToBackObjects.Count; ++DrawModelIterator)
            {
                if (FrontToBackObjects[DrawModelIterator].IsSky == true)
                {
                    // Sky objects follow the camera in X and Z at height 0, so the sky stays
                    // centred under the camera horizontally.
                    FrontToBackObjects[DrawModelIterator].SetPosition(dCameraVector.X, 0, dCameraVector.Z);
                    FrontToBackObjects[DrawModelIterator].Draw(ref gt, false);
                }
                else
                {
                    FrontToBackObjects[DrawModelIterator].DrawWithMultilightShader_Normal();
                }
            }


            // Second walk over the same list: non-sky objects with HasBumpmapping are submitted
            // again with the bumped technique, after their normal draw in the first loop.
            MultilightShader.Effect.CurrentTechnique = MultilightShader.Effect.Techniques["MultipleLights_Bumped"];

            for (DrawModelIterator = 0; DrawModelIterator < FrontToBackObjects.Count; ++DrawModelIterator)
            {
                if (FrontToBackObjects[DrawModelIterator].IsSky == false && FrontToBackObjects[DrawModelIterator].HasBumpmapping == true)
                {
                    FrontToBackObjects[DrawModelIterator].DrawWithMultilightShader_Bumped();
                }
            }

            // Emptied before the animated objects are drawn, so later steps of this pass see an
            // empty list.
            FrontToBackObjects.Clear();


            // Animated objects
            for (DrawModelIterator = 0; DrawModelIterator < AnimatedObjects.Count; ++DrawModelIterator)
            {
                // An animated object is skipped only when all three hold: second old-style pass,
                // object outside module number 1, and a shadow pass in progress. So in that pass
                // only module 1's animated objects reach the near-surface map.
                if (this.GenerateShadowPass != 2 || AnimatedObjects[DrawModelIterator].MyWorldModule.Number == 1 || this.DrawingShadowMap == false)
                {
                    AnimatedObjects[DrawModelIterator].Draw(ref gt, false);
                }
            }

            AnimatedObjects.Clear();

            // Set the shadow shader stuff
            if (this.TerrainMultilightShader != null && WorldModules[1] != null)
                {
                    WorldModules[1].SetUpShaderForTerrainLighting();


                    // Set the grass shadow shaders as well
                    if (this.TerrainGrassMultilightShader != null)
                    {
                        WorldModules[1].SetUpShaderForTerrainGrassLighting();
                    }
                }

            // Draw Terrain
            if (Terrain != null && DrawingShadowMap == false)
            {
                // new shader stuff
                if (AllowShadowMaps == true)
                {
                    // Maps a world position to shadow-map texture coordinates: into the shadow
                    // eye's view, through its projection, then the clip-to-texture bias.
                    this.lightTransformMatrix = Matrix.Identity * this.ShadowViewMatrix * this.ShadowProjectionMatrix * this.texScaleBiasMatrix;
                    TerrainMultilightShader.shadowTexTransform.SetValue(this.lightTransformMatrix);
                    TerrainMultilightShader.ShadowMapLightPosition.SetValue(shadowLightPos);

                    // And grass
                    if (TerrainGrassMultilightShader != null)
                    {
                        TerrainGrassMultilightShader.shadowTexTransform.SetValue(this.lightTransformMatrix);
                        TerrainGrassMultilightShader.ShadowMapLightPosition.SetValue(shadowLightPos);
                    }
                }

                // end new shader stuff


                Terrain.View = dViewMatrix;
                // Terrain gets this pass's view and projection before Terrain.Draw reads them.
                Terrain.Projection = dProjectionMatrix;


                if (AllowShadowMaps == true)
                {
                    // draw once with shadows
                    TerrainMultilightShader.Effect.CurrentTechnique = TerrainMultilightShader.Effect.Techniques["MultipleLightsTerrainShadowed"];

                    // Grass draw with shadows here too
                    if (TerrainGrassMultilightShader != null)
                    {
                        TerrainGrassMultilightShader.Effect.CurrentTechnique = TerrainGrassMultilightShader.Effect.Techniques["MultipleLightsTerrainGrassAlpha_Shadowed"];
                    }
                }
                else
                {
                    // draw once without shadows
                    TerrainMultilightShader.Effect.CurrentTechnique = TerrainMultilightShader.Effect.Techniques["MultipleLightsTerrain"];

                    // Grass draw without shadows here too
                    if (TerrainGrassMultilightShader != null)
                    {
                        TerrainGrassMultilightShader.Effect.CurrentTechnique = TerrainGrassMultilightShader.Effect.Techniques["MultipleLightsTerrainGrassAlpha"];
                    }
                }

                // Set on both branches; without shadows it still takes whatever ShadowViewMatrix
                // and ShadowProjectionMatrix last held.
                this.worldViewProjLight = Matrix.Identity * this.ShadowViewMatrix * this.ShadowProjectionMatrix;
                TerrainMultilightShader.worldViewProjLight.SetValue(this.worldViewProjLight);

                // Grass draw with shadows here too
                if (TerrainGrassMultilightShader != null)
                {
                    TerrainGrassMultilightShader.worldViewProjLight.SetValue(this.worldViewProjLight);
                }


                TerrainMultilightShader.world.SetValue(Matrix.Identity);

                // Grass draw with shadows here too
                if (TerrainGrassMultilightShader != null)
                {
                    TerrainGrassMultilightShader.world.SetValue(Matrix.Identity);
                }

                // Terrain first, then grass, so grass is tested against terrain depth already
                // written.
                Terrain.Draw(gt);

                // Wind
                if (TerrainGrassMultilightShader != null)
                {
                    // Wind time runs at a third of game time: 30 seconds of play gives 9.99.
                    TerrainGrassMultilightShader.WindTime.SetValue((float)gt.TotalGameTime.TotalSeconds * 0.333f);
                    Terrain.DrawGrass(gt);
                }
            }


            #region Alpha-Blended Objects
            // to draw alpha-blended objects we must first have a multi-light shader set...
            MultilightShader.Effect.CurrentTechnique = MultilightShader.Effect.Techniques["MultipleLightsAlphaSimple"];
            LastWorldModuleLit = -1;

            if (BackToFrontObjects.Count > 0)
            {



                SortForward = false;
                BackToFrontObjects.Sort();

                // Alpha objects are skipped only during the second old-style shadow pass; the list
                // is still sorted and then cleared.
                if (GenerateShadowPass == 1 || this.DrawingShadowMap == false)
                {
                    for (DrawModelIterator = 0; DrawModelIterator < BackToFrontObjects.Count; ++DrawModelIterator)
                    {
                        BackToFrontObjects[DrawModelIterator].Draw(ref gt, true);
                    }
                }

                BackToFrontObjects.Clear();
            }

            #endregion

            // BILLBOARDS
            for (i = 0; i < WorldModules.Count; i++)
            {
                // Particle systems draw in every call, shadow passes included, with this call's
                // view, projection and frustum.
                WorldModules[i].DrawParticleSystems(ref dViewMatrix, ref dProjectionMatrix, ref ScreenFrustrum);
            }
        }

        /// <summary>
        /// Fills the lists from the light's frustum and draws them into whatever target the caller
        /// set: solid non-sky objects with DrawAsShadow, animated objects with their normal Draw,
        /// alpha objects back to front. It leaves the frustum holding the light's matrix, which the
        /// next inner Draw replaces before it culls.
        /// </summary>
        internal void DrawShadowCasters(ref GameTime gt)
        {
            // Cull with the light's view and projection
            ScreenFrustrum.Matrix = lightViewProjection;

            // Build the draw lists of all our objects
            i = 0;
            while (i < WorldModules.Count)
            {
                WorldModules[i].BuildDrawModelLists(ref ScreenFrustrum);
                i++;
            }

            LastWorldModuleLit = -1;
            SortForward = true;
            FrontToBackObjects.Sort();

            // draw all world module objects
            // First draw objects in correct order to cast a shadow
            for (DrawModelIterator = 0; DrawModelIterator < FrontToBackObjects.Count; ++DrawModelIterator)
            {
                if (FrontToBackObjects[DrawModelIterator].IsSky == false)
                {
                    FrontToBackObjects[DrawModelIterator].DrawAsShadow();
                }
            }

            FrontToBackObjects.Clear();

            for (DrawModelIterator = 0; DrawModelIterator < AnimatedObjects.Count; ++DrawModelIterator)
            {
                // Animated objects have no shadow-specific call here and draw as they do in the
                // main pass.
                AnimatedObjects[DrawModelIterator].Draw(ref gt, false);
            }


            AnimatedObjects.Clear();

            if (BackToFrontObjects.Count > 0)
            {
                SortForward = false;
                BackToFrontObjects.Sort();

                for (DrawModelIterator = 0; DrawModelIterator < BackToFrontObjects.Count; ++DrawModelIterator)
                {
                    BackToFrontObjects[DrawModelIterator].Draw(ref gt, true);
                }

                BackToFrontObjects.Clear();
            }
        }

        /// <summary>
        /// Draws the new-style shadow overlay. It does not set the frustum, so it culls with the
        /// matrix the last pass left, which from Draw(GameTime) is the main camera's. Solid and
        /// alpha objects use DrawAsOverlay under the ShadowRender technique, animated ones their
        /// normal Draw.
        /// </summary>
        internal void DrawShadows(ref GameTime gt)
        {
            // Build the draw lists of all our objects
            i = 0;
            while (i < WorldModules.Count)
            {
                WorldModules[i].BuildDrawModelLists(ref ScreenFrustrum);
                i++;
            }

            LastWorldModuleLit = -1;
            SortForward = true;
            FrontToBackObjects.Sort();

            // draw all world module objects
            // First draw objects in correct order to cast a shadow
            DrawShadowsEffect.CurrentTechnique = DrawShadowsEffect.Techniques["ShadowRender"];

            for (DrawModelIterator = 0; DrawModelIterator < FrontToBackObjects.Count; ++DrawModelIterator)
            {
                if (FrontToBackObjects[DrawModelIterator].IsSky == false)
                {
                    FrontToBackObjects[DrawModelIterator].DrawAsOverlay();
                }
            }

            FrontToBackObjects.Clear();

            for (DrawModelIterator = 0; DrawModelIterator < AnimatedObjects.Count; ++DrawModelIterator)
            {
                AnimatedObjects[DrawModelIterator].Draw(ref gt, false);
            }


            AnimatedObjects.Clear();

            if (BackToFrontObjects.Count > 0)
            {
                SortForward = false;
                BackToFrontObjects.Sort();

                for (DrawModelIterator = 0; DrawModelIterator < BackToFrontObjects.Count; ++DrawModelIterator)
                {
                    BackToFrontObjects[DrawModelIterator].DrawAsOverlay();
                }

                BackToFrontObjects.Clear();
            }
        }


        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gt">Provides a snapshot of timing values.</param>
        internal void Draw(GameTime gt)
        {
            if (!Enabled)
            {
                return;
            }

            // Reset here, then overwritten by each inner Draw.
            ObjectsDrawn = 0;

            LastWorldModuleLit = -1;
            // Only depth is cleared; the colour buffer is left as it is.
            Device.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            #region shader fog
            // Fog values go to each shader every frame; this method does not read
            // FogInfo.FogEnable.
            MultilightShader.fogAltitudeScale.SetValue(FogInfo.FogAltitudeScale);
            MultilightShader.fogColor.SetValue(FogInfo.FogColor4);
            MultilightShader.fogNear.SetValue(FogInfo.FogNear);
            MultilightShader.fogFar.SetValue(FogInfo.FogFar);
            MultilightShader.fogThinning.SetValue(FogInfo.FogThinning);

            // Terrain fog
            if (this.TerrainMultilightShader != null)
            {
                TerrainMultilightShader.fogAltitudeScale.SetValue(FogInfo.FogAltitudeScale);
                TerrainMultilightShader.fogColor.SetValue(FogInfo.FogColor4);
                TerrainMultilightShader.fogNear.SetValue(FogInfo.FogNear);
                TerrainMultilightShader.fogFar.SetValue(FogInfo.FogFar);
                TerrainMultilightShader.fogThinning.SetValue(FogInfo.FogThinning);
            }

            // Grass fog too
            if (this.TerrainGrassMultilightShader != null)
            {
                TerrainGrassMultilightShader.fogAltitudeScale.SetValue(FogInfo.FogAltitudeScale);
                TerrainGrassMultilightShader.fogColor.SetValue(FogInfo.FogColor4);
                TerrainGrassMultilightShader.fogNear.SetValue(FogInfo.FogNear);
                TerrainGrassMultilightShader.fogFar.SetValue(FogInfo.FogFar);
                TerrainGrassMultilightShader.fogThinning.SetValue(FogInfo.FogThinning);

                // Draw Distance
                TerrainGrassMultilightShader.GrassFadeStart.SetValue((float)this.GrassDrawDistance * 0.5f);
                // With GrassDrawDistance 500, grass fades between 250 and 375 units.
                TerrainGrassMultilightShader.GrassFadeStop.SetValue((float)this.GrassDrawDistance * 0.75f);
            }
            #endregion


            // using split screen, we need to draw the scene twice
            if (SplitScreenType == SplitScreenTypes.None)
            {
                // In split-screen we're not yet sure how to implement shadows so we
                // will just skip that and never do them.
                #region Shadow Mapping
                if (AllowShadowMaps == true)
                {
                    // Old version - Xbox original and Video card shaders not supporting Ps3.0
                    if (GameSystem.UseNewShadowMaps == false)
                    {
                        // Set before both passes so the inner Draw keeps the pass depth states,
                        // skips terrain and does not bind the maps.
                        this.DrawingShadowMap = true;

                        float R = (float)Math.Atan2(virtualVisibleRange, virtualLightDistance);
                        this.ShadowProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(R,
                                                                                          // We make the shadow map quadratic
                                                                                          1.0f,
                                                                                          shadowNearPlane,
                                                                                          shadowFarPlane);

                        // Calculate the LookAt point of the shadowing from the position
                        // of the player's object.
                        this.shadowLookPos = WorldModules[1].Objects[1].PositionVector;

                        // Calculate LightPosition look-at near range.
                        Light_GlobalPoint.Position.Normalize();
                        // The eye sits virtualLightDistance out from the look point along
                        // Position; with a unit Position that is 600 units away, so the 600 far
                        // plane ends at the look point.
                        this.ShadowViewMatrix = Matrix.CreateLookAt(this.shadowLookPos + (Light_GlobalPoint.Position * virtualLightDistance),
                                                  this.shadowLookPos,
                                                  Vector3.Up);
                        Matrix lightWorldMatrix = Matrix.Invert(this.ShadowViewMatrix);
                        // The translation row of the inverted view is the eye's world position,
                        // the same point given to CreateLookAt as the eye.
                        this.shadowLightPos = new Vector3(lightWorldMatrix.M41, lightWorldMatrix.M42, lightWorldMatrix.M43);

                        // Set Shadow device into RenderTarget AND the correct Depth Buffer. The
                        // shadow target is 1024 square and the back-buffer depth buffer may not
                        // match it, so the target carries a depth buffer of its own size.
                        Device.GraphicsDevice.SetRenderTarget(shadowRenderTarget);

                        // Clear the back buffer white and the z-buffer to 0
                        Device.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 0.0f, 0);


                        // Current* point at the shadow eye here; the inner Draw sets them again
                        // from its arguments.
                        this.CurrentViewMatrix = ShadowViewMatrix;
                        this.CurrentProjectionMatrix = ShadowProjectionMatrix;
                        this.CurrentCameraVector = this.shadowLightPos;

                        this.GenerateShadowPass = 1.0f;
                        // Pass 1: depth was cleared to 0, and GreaterEqual keeps the largest depth
                        // per pixel, so this map records the surfaces farthest from the light.
                        Device.GraphicsDevice.DepthStencilState = DepthGreaterEqual;
                        Draw(ref gt, ref this.shadowLightPos, ref ShadowViewMatrix, ref ShadowProjectionMatrix);

                        // Switching the render target resolves the first target, so
                        // shadowRenderTarget can only be read as a texture after this call.
                        Device.GraphicsDevice.SetRenderTarget(shadowRenderTarget2);
                        shadowMap = shadowRenderTarget;

                        // Clear the back buffer white and the z-buffer to 1. The second target has
                        // its own depth buffer, so this pass does not test against pass 1's depths.
                        Device.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1.0f, 0);

                        this.GenerateShadowPass = 2.0f;
                        // Pass 2: depth was cleared to 1, and Less keeps the smallest depth, the
                        // surfaces nearest the light.
                        Device.GraphicsDevice.DepthStencilState = DepthLess;
                        Draw(ref gt, ref this.shadowLightPos, ref ShadowViewMatrix, ref ShadowProjectionMatrix);

                        // Restore the standard render device...
                        if (GameSystem.NeedsAdditionalRenderTarget == true)
                        {
                            // Back to the game's intermediate target when it uses one, else to the
                            // back buffer; the same choice follows every off-screen pass.
                            Device.GraphicsDevice.SetRenderTarget(GameSystem.renderTarget);
                        }
                        else
                        {
                            Device.GraphicsDevice.SetRenderTarget(null);
                        }

                        // shadowMap2 is taken only after the second target has been unset.
                        shadowMap2 = shadowRenderTarget2;

                        // Cleared before the main pass so that pass draws terrain and binds the
                        // maps.
                        this.DrawingShadowMap = false;
                    }
                    else
                    {
                        // Our card supports the new shadow map shader version, so use it

                        // The ViewMatrix1/CameraVector1 are our main camera, so we use that
                        this.CurrentViewMatrix = ViewMatrix1;
                        this.CurrentProjectionMatrix = ProjectionMatrix1;
                        this.CurrentCameraVector = CameraVector1;


                        // Create the shadow map
                        this.DrawingShadowMap = true;
                        // MSCreateShadowMap sends Current* as the camera parameters, so they are
                        // set to camera 1 just before.
                        shadowMap = this.MSCreateShadowMap(ref gt);
                        this.DrawingShadowMap = false;
                    }
                }


                // The main pass always renders camera 1, whatever a shadow pass left in Current*.
                this.CurrentViewMatrix = ViewMatrix1;
                this.CurrentProjectionMatrix = ProjectionMatrix1;
                this.CurrentCameraVector = CameraVector1;

                // The new shadow maps are drawn as an overlay, not in the main pass
                if (GameSystem.UseNewShadowMaps == true)
                {
                    this.AllowShadowMaps = false;
                }

                Draw(ref gt, ref this.CameraVector1, ref ViewMatrix1, ref ProjectionMatrix1);

                // Restore allow shadows to on
                if (GameSystem.UseNewShadowMaps == true)
                {
                    this.AllowShadowMaps = true;
                }
                #endregion Shadow Mapping


                #region Draw Shadow Overlay
                // Runs after the main pass, whose final frustum matrix is camera 1's; DrawShadows
                // culls with it.
                if (AllowShadowMaps == true && GameSystem.UseNewShadowMaps == true)
                {
                    // Render the shadow overlay to a rendertarget
                    Device.GraphicsDevice.SetRenderTarget(shadowsRenderTarget);

                    // Clear current target / depth buffer
                    Device.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

                    this.CurrentViewMatrix = ViewMatrix1;
                    this.CurrentProjectionMatrix = ProjectionMatrix1;
                    this.CurrentCameraVector = CameraVector1;

                    // Set the shader parameters and draw the shadows
                    DrawShadowsEffect.Parameters["g_ShadowMapTexture"].SetValue(shadowMap);
                    this.DrawShadowOverlay = true;
                    this.DrawShadows(ref gt);
                    this.DrawShadowOverlay = false;

                    // Restore the standard render device...
                    if (GameSystem.NeedsAdditionalRenderTarget == true)
                    {
                        Device.GraphicsDevice.SetRenderTarget(GameSystem.renderTarget);
                    }
                    else
                    {
                        Device.GraphicsDevice.SetRenderTarget(null);
                    }

                    // Set the shadow overlay
                    shadows = this.shadowsRenderTarget;
                }
                #endregion
            }
            else if (SplitScreenType == SplitScreenTypes.LeftRight)
            {
                // draw first half
                Device.GraphicsDevice.Viewport = Viewport1;
                // No shadow passes run in split mode; each half is a plain inner Draw with its own
                // viewport and camera.
                CurrentViewMatrix = ViewMatrix1;
                CurrentProjectionMatrix = ProjectionMatrix1;
                Draw(ref gt, ref CameraVector1, ref ViewMatrix1, ref ProjectionMatrix1);


                // draw second half
                Device.GraphicsDevice.Viewport = Viewport2;
                CurrentViewMatrix = ViewMatrix2;
                CurrentProjectionMatrix = ProjectionMatrix2;
                Draw(ref gt, ref CameraVector2, ref ViewMatrix2, ref ProjectionMatrix2);



                // reset viewport
                Device.GraphicsDevice.Viewport = DefaultViewport;
            }

            // For a split type other than None or LeftRight nothing is drawn here; in every case
            // the frame ends with opaque blending.
            Device.GraphicsDevice.BlendState = BlendState.Opaque;
        }
        #region Microsoft Shadow Mapping

        /// <summary>
        /// Computes the same cone values as CalcLightProjection, but the returned projection is
        /// built only from fixed values: 90 degrees, aspect 1, planes 0.001 and 250, so the result
        /// does not depend on the arguments.
        /// </summary>
        private static Matrix MSCalcLightProjection(Vector3 lightPos, BoundingSphere bounds, Viewport viewport)
        {
            Vector3 dir = lightPos - bounds.Center;
            Vector3 pos = Vector3.Cross(dir, Vector3.Up);
            pos = Vector3.Cross(dir, pos);
            pos.Normalize();
            pos *= bounds.Radius;
            Vector3 dirToPos = lightPos - (bounds.Center + pos);
            float fov = (float)AngleBetweenVectors(-dir, -dirToPos) * 2.0f;
            float nearPlane = dir.Length() - bounds.Radius;
            float farPlane = dir.Length() + bounds.Radius;

            fov = MathHelper.Clamp(fov, 0.01f, MathHelper.Pi);
            nearPlane = MathHelper.Max(nearPlane, 0.01f);

            return Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians((float)90.0),
                                1.0f,
                                0.001f,
                                250f);
        }

        /// <summary>
        /// Copies the light view, projection and shadow map from the last MSCreateShadowMap into an
        /// animated object's effect; before that call the two matrices hold their default value.
        /// </summary>
        internal void SetUpShaderForAnimatedShadows(Effect AnimatedEffect)
        {
            AnimatedEffect.Parameters["g_mLightView"].SetValue(LightViewForShadows);
            AnimatedEffect.Parameters["g_mLightProj"].SetValue(LightProjectionForShadows);
            AnimatedEffect.Parameters["g_ShadowMapTexture"].SetValue(this.shadowMap);
        }

        /// <summary>
        /// Light view and projection of the last new-style shadow map, kept for
        /// SetUpShaderForAnimatedShadows.
        /// </summary>
        private Matrix LightViewForShadows;
        private Matrix LightProjectionForShadows;
        /// <summary>
        /// Renders shadow casters from the global point light toward object 1 of world module 1
        /// into the 2048 target. It restores the render target, which brings back its depth buffer,
        /// and then returns the resolved target.
        /// </summary>
        private Texture2D MSCreateShadowMap(ref GameTime gt)
        {
            // Depth state belongs to the device, not the target, so Less set here stays in force
            // for the whole caster pass.
            Device.GraphicsDevice.DepthStencilState = DepthLess;

            Device.GraphicsDevice.SetRenderTarget(shadowRenderTarget);

            // Cleared to black with depth 1 so Less keeps the nearest caster per texel.
            Device.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            // World module 1 and its object 1 must exist; that position is the point the light
            // looks at and the centre of a 250-unit sphere.
            Vector3 A52CarOrigin = WorldModules[1].Objects[1].PositionVector;
            BoundingSphere carBounds = new BoundingSphere(A52CarOrigin, 250);
            // CreateLookAt with Up as the up vector needs the light not to sit straight above or
            // below the target.
            LightViewForShadows = Matrix.CreateLookAt(Light_GlobalPoint.Position, A52CarOrigin, Vector3.Up);
            DrawShadowsEffect.Parameters["g_mLightView"].SetValue(LightViewForShadows);

            LightProjectionForShadows = MSCalcLightProjection(Light_GlobalPoint.Position, carBounds, Device.GraphicsDevice.Viewport);
            DrawShadowsEffect.Parameters["g_mLightProj"].SetValue(LightProjectionForShadows);

            // Row-vector order, view then projection; DrawShadowCasters culls with this product.
            lightViewProjection = LightViewForShadows * LightProjectionForShadows;

            // Camera parameters come from Current*, which Draw(GameTime) sets to camera 1 before
            // calling.
            DrawShadowsEffect.Parameters["g_CameraPos"].SetValue(this.CurrentCameraVector);
            this.DrawShadowsEffect.Parameters["g_mCameraView"].SetValue(this.CurrentViewMatrix);
            this.DrawShadowsEffect.Parameters["g_mCameraProj"].SetValue(this.CurrentProjectionMatrix);
            DrawShadowsEffect.Parameters["g_LightPos"].SetValue(Light_GlobalPoint.Position);

            DrawShadowsEffect.CurrentTechnique = DrawShadowsEffect.Techniques["ShadowMapRender"];

            DrawShadowCasters(ref gt);

            if (GameSystem.NeedsAdditionalRenderTarget == true)
            {
                Device.GraphicsDevice.SetRenderTarget(GameSystem.renderTarget);
            }
            else
            {
                Device.GraphicsDevice.SetRenderTarget(null);
            }

            // The target was unset above, so the caller can bind the returned texture for reading.
            return shadowRenderTarget;
        }

        /// <summary>
        /// Renders casters with the CreateShadowMap technique into shadowRenderTarget and stores it
        /// in shadowMap. It needs lightViewProjection and DrawShadowsEffect, so it depends on the
        /// new-style setup; the current shadowMap is passed in as the ShadowMap parameter.
        /// </summary>
        private void CreateShadowMap(ref GameTime gt)
        {
            Device.GraphicsDevice.SetRenderTarget(shadowRenderTarget);

            // Cleared to white, unlike the black clear of MSCreateShadowMap.
            Device.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1.0f, 0);

            DrawShadowsEffect.Parameters["LightViewProj"].SetValue(lightViewProjection);
            DrawShadowsEffect.Parameters["ShadowMap"].SetValue(shadowMap);
            DrawShadowsEffect.CurrentTechnique = DrawShadowsEffect.Techniques["CreateShadowMap"];
            DrawShadowCasters(ref gt);

            if (GameSystem.NeedsAdditionalRenderTarget == true)
            {
                Device.GraphicsDevice.SetRenderTarget(GameSystem.renderTarget);
            }
            else
            {
                Device.GraphicsDevice.SetRenderTarget(null);
            }

            shadowMap = shadowRenderTarget;
        }

        /// <summary>
        /// Fits an orthographic light projection around the current camera's frustum: the corners
        /// are moved into a light-aligned space, boxed, and the light is placed on that box.
        /// Returns light view times orthographic projection, and also leaves the shared frustum
        /// holding the current camera's matrix.
        /// </summary>
        private Matrix CreateLightViewProjectionMatrix()
        {
            // Matrix for light's world/view/projection.
            Matrix.Multiply(ref CurrentViewMatrix, ref CurrentProjectionMatrix, out ViewProjection);
            ScreenFrustrum.Matrix = ViewProjection;

            // Focus shadow map on the place where the light should "shine".
            Matrix lightRotation = Matrix.CreateLookAt(Vector3.Zero,
                                                       -Light_GlobalPoint.Position,
                                                       Vector3.Up);


            // Calculate an orthographic projection by sizing a
            // bounding box to the eye-space frustum.
            Vector3[] corners = ScreenFrustrum.GetCorners();

            // This loop declares its own i, so the shared field counter is left alone.
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = Vector3.Transform(corners[i], lightRotation);
            }

            BoundingBox lightBox = BoundingBox.CreateFromPoints((IEnumerable<Vector3>)corners);



            // Determine the size of the shadow viewport
            Vector3 size = lightBox.Max - lightBox.Min;
            Vector3 halfSize = size * 0.5f;


            // Calculate the position of the shadow casting light
            Vector3 lightPosition = lightBox.Min + halfSize;
            // View space looks down -Z, so Min.Z is the box face farthest along the look
            // direction; the projection's negative near plane reaches back over the whole box.
            lightPosition.Z = lightBox.Min.Z + 0;


            // Transform the position back to world space.
            lightPosition = Vector3.Transform(lightPosition, Matrix.Invert(lightRotation));

            // Create the light's view matrix
            Matrix lightView = Matrix.CreateLookAt(lightPosition,
                                                   lightPosition - Light_GlobalPoint.Position,
                                                   Vector3.Up);

            // Width and height are the box extents; near -size.Z and far size.Z span twice the box
            // depth, centred on the light.
            Matrix lightProjection = Matrix.CreateOrthographic(size.X, size.Y, -size.Z, size.Z);

            return lightView * lightProjection;
        }
        #endregion Microsoft Shadow Mapping
        // ENGINE API: This is like GameEngine.Enable but for 3d graphics, it enables 
        // or disables the 3d system.
        public void Enable(bool SetEnabled)
        {
            // Only the flag changes; modules and lists are kept, so enabling again resumes with
            // the same scene.
            Enabled = SetEnabled;
        }

        /// <summary>
        /// Forwards to the module; CreateWorldModule must have created that index first.
        /// </summary>
        public LANVANIA3DObject CreateObject(int WorldModuleNumber, int Number, float PosX, float PosY, float PosZ, int ModelNumber, bool Enable, bool UseSubParts)
        {
            return WorldModules[WorldModuleNumber].CreateObject(Number, PosX, PosY, PosZ, ModelNumber, Enable, UseSubParts);
        }
        /// <summary>
        /// Same as CreateObject but builds the object from an avatar description instead of a model
        /// number.
        /// </summary>
        public LANVANIA3DObject CreateAvatar(int WorldModuleNumber, int Number, float PosX, float PosY, float PosZ, AvatarDescription AvDesc, bool Enable, bool UseSubParts)
        {
            return WorldModules[WorldModuleNumber].CreateAvatar(Number, PosX, PosY, PosZ, AvDesc, Enable, UseSubParts);
        }
        /// <summary>
        /// Same as CreateObject, discarding the created object.
        /// </summary>
        public void CreateObjectNR(int WorldModuleNumber, int Number, float PosX, float PosY, float PosZ, int ModelNumber, bool Enable, bool UseSubParts)
        {
            WorldModules[WorldModuleNumber].CreateObject(Number, PosX, PosY, PosZ, ModelNumber, Enable, UseSubParts);
        }

        /// <summary>
        /// Forwards to the module, which receives the effect and texture names as given.
        /// </summary>
        public LANVANIAParticleSystem CreateParticleSystem(int WorldModuleNumber, int ParticleSystemNumber, float PosX, float PosY, float PosZ, int MaxParticles, string EffectName, string TextureName)
        {
            return WorldModules[WorldModuleNumber].CreateParticleSystem(ParticleSystemNumber, PosX, PosY, PosZ, MaxParticles, EffectName, TextureName);
        }

        /// <summary>
        /// Returns whatever the module returns; the callers in this class check the result for
        /// null.
        /// </summary>
        public LANVANIA3DObject GetObject(int WorldModuleNumber, int ObjectNumber)
        {
            return WorldModules[WorldModuleNumber].GetObject(ObjectNumber);
        }

        /// <summary>
        /// Loads a model without collision data into an existing slot of Models; CreateModelsList
        /// must have made the table larger than Number.
        /// </summary>
        public void CreateModel(int Number, string Name, bool IsAlpha, bool IsAnimated)
        {

            Models[Number].Animated = IsAnimated;
            Models[Number].IsAlpha = IsAlpha;

            Models[Number].CollisionMesh = null;

            Models[Number].Mesh = this.gameSystem.BobSystem.ShapeContentManager.Load<Model>(Name);
            // Decided from the first part of the first mesh only; a model with no meshes or no
            // parts throws here.
            Models[Number].HasBasicEffect = (Models[Number].Mesh.Meshes[0].MeshParts[0].Effect as BasicEffect) != null;
            // One default texture per mesh, taken from its first part; meshes whose first part is
            // not a BasicEffect keep null.
            Models[Number].DefaultTextures = new Texture2D[Models[Number].Mesh.Meshes.Count];

            BasicEffect be;
            for (int i = 0; i < Models[Number].Mesh.Meshes.Count; i++)
            {
                be = Models[Number].Mesh.Meshes[i].MeshParts[0].Effect as BasicEffect;

                if (be != null)
                {
                    Models[Number].DefaultTextures[i] = be.Texture;
                }
            }

        }

        /// <summary>
        /// Loads a display model and a separate collision model, then builds two triangle sets from
        /// the collision model.
        /// </summary>
        public void CreateModel(int Number, string Name, string CollisionName, bool IsAlpha, bool IsAnimated)
        {

            Models[Number].Animated = IsAnimated;
            Models[Number].IsAlpha = IsAlpha;

            Models[Number].Mesh = this.gameSystem.BobSystem.ShapeContentManager.Load<Model>(Name);
            Models[Number].CollisionMesh = this.gameSystem.BobSystem.ShapeContentManager.Load<Model>(CollisionName);
            Models[Number].collision_mesh = new CollisionMesh(Models[Number].CollisionMesh, 4u);
            // Two separate collision objects from one mesh: AreObjectsColliding tests one object's
            // first set against the other's second, so two objects sharing this model still use
            // two instances.
            Models[Number].CollisionObject = new LANVANIACollisionObject(false);
            Models[Number].CollisionObject2 = new LANVANIACollisionObject(false);

            Models[Number].HasBasicEffect = (Models[Number].Mesh.Meshes[0].MeshParts[0].Effect as BasicEffect) != null;

            Models[Number].DefaultTextures = new Texture2D[Models[Number].Mesh.Meshes.Count];

            // Once the first mesh uses a BasicEffect, every mesh's first part must too, since be
            // is dereferenced without a check.
            if (Models[Number].HasBasicEffect == true)
            {
                BasicEffect be;
                for (int i = 0; i < Models[Number].Mesh.Meshes.Count; i++)
                {
                    be = Models[Number].Mesh.Meshes[i].MeshParts[0].Effect as BasicEffect;
                    Models[Number].DefaultTextures[i] = be.Texture;
                }
            }

            // Both sets are filled from the same collision mesh in the same order.
            CreateCollisionObject(Number);
            CreateCollisionObject2(Number);
        }

        /// <summary>
        /// Copies every vertex position of the collision mesh into one array and adds each indexed
        /// triangle. Indices are shifted by the vertex offset of earlier meshes plus each part's
        /// VertexOffset. A mesh's parts share the vertex and index buffers of its first part.
        /// </summary>
        public void CreateCollisionObject(int ModelNumber)
        {
            // count the total number of triangles in our model
            int temptrilist = 0;
            // First pass sums vertex counts over all meshes to size trilist; each mesh's count
            // comes from its first part's buffer.
            int tempvertlist = 0;
            int tempcount;
            int tempdatasize;
            foreach (ModelMesh mesh in Models[ModelNumber].CollisionMesh.Meshes)
            {
                tempcount = mesh.MeshParts[0].VertexBuffer.VertexCount;
                tempdatasize = mesh.MeshParts[0].IndexBuffer.IndexCount;

                tempvertlist += tempcount;
                temptrilist += tempdatasize / 3;
            }

            // extract the data from the triangle index and vertex buffers
            Vector3[] trilist = new Vector3[tempvertlist];
            // offset is where the current mesh's vertices start in trilist.
            int offset = 0;
            int tempvertoffset = 0;
            int ti;
            int i;

            foreach (ModelMesh mesh in Models[ModelNumber].CollisionMesh.Meshes)
            {
                // The whole vertex buffer of the first part is read, since the parts of a mesh
                // share it.
                ti = mesh.MeshParts[0].VertexBuffer.VertexCount;

                // Vertex stride picks the vertex type: 16 position and colour, 20 position and
                // texture, 24 position, colour and texture, 32 position, normal and texture. Any
                // other stride copies nothing, leaving that mesh's slots at Vector3.Zero.
                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 16)
                {
                    VertexPositionColor[] temp = new VertexPositionColor[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }

                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 20)
                {
                    VertexPositionTexture[] temp = new VertexPositionTexture[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }
                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 24)
                {
                    VertexPositionColorTexture[] temp = new VertexPositionColorTexture[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }
                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 32)
                {
                    VertexPositionNormalTexture[] temp = new VertexPositionNormalTexture[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }

                int tris = 0;

                // Sixteen-bit indices are read into a short array; thirty-two-bit ones go through
                // an int array in the else branch.
                if (mesh.MeshParts[0].IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                {
                    short[] ibd = new short[mesh.MeshParts[0].IndexBuffer.IndexCount];
                    mesh.MeshParts[0].IndexBuffer.GetData(ibd);

                    // di walks the shared index buffer three at a time across all parts, so parts
                    // are read as if each one's indices follow the previous part's.
                    int di = 0;
                    foreach (ModelMeshPart mp in mesh.MeshParts)
                    {
                        for (int li = 0; li < mp.PrimitiveCount; li++)
                        {
                            int[] index = new int[3];
                            for (i = 0; i < 3; i++)
                            {
                                // Example: the second mesh after a first mesh with 100 vertices,
                                // part VertexOffset 0 and stored index 5 reads trilist[105].
                                index[i] = ibd[i + di] + offset + mp.VertexOffset;
                            }

                            // addTriangle receives the three corner positions, not indices.
                            Models[ModelNumber].CollisionObject.addTriangle(trilist[index[0]], trilist[index[1]], trilist[index[2]]);

                            di += 3;
                            tris++;
                        }
                    }
                }
                else
                {
                    int[] ibd = new int[mesh.MeshParts[0].IndexBuffer.IndexCount];
                    mesh.MeshParts[0].IndexBuffer.GetData(ibd);

                    int di = 0;
                    foreach (ModelMeshPart mp in mesh.MeshParts)
                    {
                        for (int li = 0; li < mp.PrimitiveCount; li++)
                        {
                            int[] index = new int[3];
                            for (i = 0; i < 3; i++)
                            {
                                index[i] = ibd[i + di] + offset + mp.VertexOffset;
                            }

                            Models[ModelNumber].CollisionObject.addTriangle(trilist[index[0]], trilist[index[1]], trilist[index[2]]);

                            di += 3;
                            tris++;
                        }
                    }
                }

                // finalize is called once per mesh, inside the mesh loop, after that mesh's
                // triangles are added.
                Models[ModelNumber].CollisionObject.finalize();
                // Moves the base past this mesh's vertices so the next mesh's indices land after
                // them.
                offset += ti;
                tempvertoffset += tris;
            }
        }

        /// <summary>
        /// Same extraction as CreateCollisionObject, filling CollisionObject2 instead.
        /// </summary>
        public void CreateCollisionObject2(int ModelNumber)
        {
            // count the total number of triangles in our model
            int temptrilist = 0;
            int tempvertlist = 0;
            int tempcount;
            int tempdatasize;
            foreach (ModelMesh mesh in Models[ModelNumber].CollisionMesh.Meshes)
            {
                tempcount = mesh.MeshParts[0].VertexBuffer.VertexCount;
                tempdatasize = mesh.MeshParts[0].IndexBuffer.IndexCount;

                tempvertlist += tempcount;
                temptrilist += tempdatasize / 3;
            }

            // extract the data from the triangle index and vertex buffers
            Vector3[] trilist = new Vector3[tempvertlist];
            int offset = 0;
            int tempvertoffset = 0;
            int ti;
            int i;

            foreach (ModelMesh mesh in Models[ModelNumber].CollisionMesh.Meshes)
            {
                ti = mesh.MeshParts[0].VertexBuffer.VertexCount;

                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 16)
                {
                    VertexPositionColor[] temp = new VertexPositionColor[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }

                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 20)
                {
                    VertexPositionTexture[] temp = new VertexPositionTexture[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }
                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 24)
                {
                    VertexPositionColorTexture[] temp = new VertexPositionColorTexture[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }
                if (mesh.MeshParts[0].VertexBuffer.VertexDeclaration.VertexStride == 32)
                {
                    VertexPositionNormalTexture[] temp = new VertexPositionNormalTexture[ti];
                    mesh.MeshParts[0].VertexBuffer.GetData(temp);

                    for (i = 0; i < ti; i++)
                    {
                        trilist[i + offset] = temp[i].Position;
                    }
                }

                int tris = 0;

                if (mesh.MeshParts[0].IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                {
                    short[] ibd = new short[mesh.MeshParts[0].IndexBuffer.IndexCount];
                    mesh.MeshParts[0].IndexBuffer.GetData(ibd);

                    int di = 0;
                    foreach (ModelMeshPart mp in mesh.MeshParts)
                    {
                        for (int li = 0; li < mp.PrimitiveCount; li++)
                        {
                            int[] index = new int[3];
                            for (i = 0; i < 3; i++)
                            {
                                index[i] = ibd[i + di] + offset + mp.VertexOffset;
                            }

                            Models[ModelNumber].CollisionObject2.addTriangle(trilist[index[0]], trilist[index[1]], trilist[index[2]]);

                            di += 3;
                            tris++;
                        }
                    }
                }
                else
                {
                    int[] ibd = new int[mesh.MeshParts[0].IndexBuffer.IndexCount];
                    mesh.MeshParts[0].IndexBuffer.GetData(ibd);

                    int di = 0;
                    foreach (ModelMeshPart mp in mesh.MeshParts)
                    {
                        for (int li = 0; li < mp.PrimitiveCount; li++)
                        {
                            int[] index = new int[3];
                            for (i = 0; i < 3; i++)
                            {
                                index[i] = ibd[i + di] + offset + mp.VertexOffset;
                            }

                            Models[ModelNumber].CollisionObject2.addTriangle(trilist[index[0]], trilist[index[1]], trilist[index[2]]);

                            di += 3;
                            tris++;
                        }
                    }
                }

                // As in the first set, finalize runs after each mesh.
                Models[ModelNumber].CollisionObject2.finalize();
                offset += ti;
                tempvertoffset += tris;
            }
        }

        /// <summary>
        /// Grows the list until the index exists, then sets that module's number, position and
        /// enabled state. Creating module 5 in an empty list adds six modules, and modules 0 to 4
        /// keep the state the LANVANIAWorldModule constructor gives them, Number included.
        /// </summary>
        public void CreateWorldModule(int Number, float x, float y, float z, bool Enable)
        {
            while (Number >= WorldModules.Count)
            {
                WorldModules.Add(new LANVANIAWorldModule(this));
            }
            WorldModules[Number].Number = Number;
            WorldModules[Number].SetPosition(x, y, z);
            WorldModules[Number].Enable(Enable);
        }

        /// <summary>
        /// Draws the object's first collision set with its world matrix; nothing is drawn when no
        /// object or collision object is found.
        /// </summary>
        public void DrawModelCollisionObject(int WorldModuleNumber, int ObjectNumber, GraphicsDevice gd)
        {
            LANVANIA3DObject SelObject = GetObject(WorldModuleNumber, ObjectNumber);

            if (SelObject != null && Models[SelObject.ModelNumber].CollisionObject != null)
            {
                Models[SelObject.ModelNumber].CollisionObject.Draw(gd, SelObject.ObjectMatrix);
            }

        }

        /// <summary>
        /// Cheap sphere test first; the triangle test runs only if the spheres touch. Both objects
        /// are looked up by module and object index without null checks.
        /// </summary>
        public bool AreObjectsColliding(int WorldModuleNumber1, int ObjectNumber1, int WorldModuleNumber2, int ObjectNumber2)
        {
            // quick check with collection sphere
            if (!WorldModules[WorldModuleNumber1].Objects[ObjectNumber1].AreCollisionSpheresIntersecting(ref WorldModules[WorldModuleNumber2].Objects[ObjectNumber2].CollisionSphere))
            {
                return false;
            }

            // go with model triangle collision
            return Models[WorldModules[WorldModuleNumber1].Objects[ObjectNumber1].ModelNumber].CollisionObject.collisionAllTris(ref Models[WorldModules[WorldModuleNumber2].Objects[ObjectNumber2].ModelNumber].CollisionObject2, ref WorldModules[WorldModuleNumber1].Objects[ObjectNumber1].ObjectMatrix, ref WorldModules[WorldModuleNumber2].Objects[ObjectNumber2].ObjectMatrix);
        }

        /// <summary>
        /// Checks one object against the collidable objects of modules 2 and up and returns true on
        /// the first hit. Modules 0 and 1 are never tested, and a module is searched only when its
        /// culling sphere is not disjoint from the object's collision sphere.
        /// </summary>
        public bool ObjectCollidingWithWorldModuleObjects(int WorldModuleNumber, int ObjectNumber)
        {
            ContainmentType result;

            for (int i = 2; i < WorldModules.Count; ++i)
            {
                if (WorldModules[i] != null)
                {
                    WorldModules[i].CullingSphere.Contains(ref WorldModules[WorldModuleNumber].Objects[ObjectNumber].CollisionSphere, out result);

                    if (result != ContainmentType.Disjoint)
                    {
                        if (WorldModules[i].CheckCollidableObjects(WorldModules[WorldModuleNumber].Objects[ObjectNumber]) == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only camera 1's view is set here; camera 2 is written through ViewMatrix2 directly.
        /// </summary>
        public void SetView(ref Matrix v)
        {
            ViewMatrix1 = v;
        }

        /// <summary>
        /// Sets camera 1's projection and creates the shared culling frustum, the only place in
        /// this class that does; it must run before the first Draw.
        /// </summary>
        public void SetProjection(ref Matrix p)
        {
            ProjectionMatrix1 = p;
            // Built from the projection alone; every pass replaces its Matrix with view times
            // projection before culling.
            ScreenFrustrum = new BoundingFrustum(ProjectionMatrix1);
        }

        /// <summary>
        /// Writes the object's material colour directly, with no null check on the object.
        /// </summary>
        public void SetObjectAmbientColor(int WorldModuleNumber, int ObjectNumber, float Red, float Green, float Blue)
        {
            WorldModules[WorldModuleNumber].Objects[ObjectNumber].SetMaterialColor(Red, Green, Blue);
        }

        /// <summary>
        /// Objects that are not found are ignored.
        /// </summary>
        public void SetObjectAlpha(int WorldModuleNumber, int ObjectNumber, float a)
        {
            LANVANIA3DObject SeObject = GetObject(WorldModuleNumber, ObjectNumber);
            if (SeObject != null)
            {
                SeObject.SetAlpha(a);
            }
        }

        /// <summary>
        /// Loads through the shape content manager, which hands back its cached texture for a name
        /// it has already loaded.
        /// </summary>
        public void SetObjectTexture(int WorldModuleNumber, int ObjectNumber, string NewTextureName)
        {
            WorldModules[WorldModuleNumber].Objects[ObjectNumber].CustomTexture = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(NewTextureName);
        }

        /// <summary>
        /// A negative number clears the custom texture; otherwise the pool slot is used as it is,
        /// which may be null for a padded slot.
        /// </summary>
        public void SetObjectTexture(int WorldModuleNumber, int ObjectNumber, int TextureNumber)
        {
            if (TextureNumber < 0)
            {
                WorldModules[WorldModuleNumber].Objects[ObjectNumber].CustomTexture = null;
            }
            else
            {
                WorldModules[WorldModuleNumber].Objects[ObjectNumber].CustomTexture = TexturePool[TextureNumber];
            }
        }

        public void SetObjectNormalMapped(int WorldModuleNumber, int ObjectNumber, string TextureName, string NormalName)
        {
            LANVANIA3DObject SeObject = GetObject(WorldModuleNumber, ObjectNumber);
            if (SeObject != null)
            {
                SeObject.SetNormalMapped(TextureName, NormalName);
            }
        }

        public void SetObjectModel(int WorldModuleNumber, int ObjectNumber, int ModelNumber, bool UseSubParts)
        {
            LANVANIA3DObject SeObject = GetObject(WorldModuleNumber, ObjectNumber);
            if (SeObject != null)
            {
                SeObject.SetModel(ModelNumber, UseSubParts);
            }
        }

        /// <summary>
        /// All three overloads write only camera 1's position.
        /// </summary>
        public void SetCamera(float x, float y, float z)
        {
            CameraVector1.X = x;
            CameraVector1.Y = y;
            CameraVector1.Z = z;
        }

        public void SetCamera(Vector3 Camera)
        {
            CameraVector1 = Camera;
        }

        public void SetCamera(ref Vector3 Camera)
        {
            CameraVector1 = Camera;
        }

        /// <summary>
        /// Alpha is fixed at 1.
        /// </summary>
        public void SetGlobalAmbient(float red, float green, float blue)
        {
            Light_Ambient.Diffuse = new Vector4(red, green, blue, 1.0f);
        }

        /// <summary>
        /// Asks every enabled module for a height under the ray and keeps the highest, starting
        /// from -1000, so with no higher answer it returns -1000 and LastStandOnWorldModule stays
        /// -1. The strict test keeps the lower index on ties; answers 5 from module 0 and 12 from
        /// module 3 return 12 with module 3.
        /// </summary>
        public float GetStandOnHeight(ref Vector3 RayStart, ref Vector3 RayEnd)
        {
            Height = -1000f;
            HeightTest = 0;
            LastStandOnWorldModule = -1;

            for (i = 0; i < WorldModules.Count; i++)
            {
                if (WorldModules[i].Enabled)
                {
                    HeightTest = WorldModules[i].GetStandOnHeight(ref RayStart, ref RayEnd);

                    if (HeightTest > Height)
                    {
                        Height = HeightTest;
                        LastStandOnWorldModule = i;
                    }
                }
            }

            return Height;
        }

        /// <summary>
        /// With LimitToWorldModule only the module the terrain reports at the ray start is asked.
        /// This needs Terrain; a module number of 0 or less, or a disabled module, returns -1000.
        /// </summary>
        public float GetStandOnHeight(ref Vector3 RayStart, ref Vector3 RayEnd, bool LimitToWorldModule)
        {
            if (LimitToWorldModule == false)
            {
                return GetStandOnHeight(ref RayStart, ref RayEnd);
            }
            else
            {
                int SWM = Terrain.GetWorldModuleNumber(RayStart.X, RayStart.Y, RayStart.Z);
                if (SWM <= 0 || WorldModules[SWM].Enabled == false)
                {
                    return (-1000f);
                }

                Height = -1000f;
                HeightTest = 0;
                LastStandOnWorldModule = -1;

                HeightTest = WorldModules[SWM].GetStandOnHeight(ref RayStart, ref RayEnd);

                // A module answer of -1000 or less leaves LastStandOnWorldModule at -1 and returns
                // -1000.
                if (HeightTest > Height)
                {
                    Height = HeightTest;
                    LastStandOnWorldModule = SWM;
                }

                return Height;
            }
        }

        /// <summary>
        /// Keeps the smallest distance reported by the enabled modules, starting from 1000. A
        /// result still exactly 1000, from no closer hit or a hit at exactly that distance, returns
        /// 0. Example: answers 300 and 800 return 300; answers 1000 and 1200 return 0.
        /// </summary>
        public float GetRayHitDistance(ref Vector3 RayStart, ref Vector3 RayEnd)
        {
            float LowestDistance = 1000.0f;

            for (i = 0; i < WorldModules.Count; i++)
            {
                if (WorldModules[i].Enabled)
                {
                    float Distance = WorldModules[i].GetRayHitDistance(ref RayStart, ref RayEnd);

                    if (Distance < LowestDistance)
                    {
                        LowestDistance = Distance;
                    }
                }
            }

            if (LowestDistance == 1000.0f)
            {
                return 0;
            }
            else
            {
                return LowestDistance;
            }
        }

        /// <summary>
        /// True as soon as one enabled module reports an intersection, trying modules in index
        /// order.
        /// </summary>
        public bool IsCollisionBoxIntersecting(ref LANVANIA3DCollisionBox CBox, ref Vector3 OldPosition, ref Vector3 NewPosition)
        {
            for (i = 0; i < WorldModules.Count; i++)
            {
                if (WorldModules[i].Enabled == true)
                {
                    if (WorldModules[i].IsCollisionBoxIntersecting(ref CBox, ref OldPosition, ref NewPosition) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Asks one module about one object, whether or not that module is enabled.
        /// </summary>
        public bool IsCollisionBoxIntersectingObject(int WorldModuleNumber, int ObjectNumber, ref LANVANIA3DCollisionBox CBox, ref Vector3 OldPosition, ref Vector3 NewPosition)
        {
            if (WorldModules[WorldModuleNumber].IsCollisionBoxIntersectingObject(ObjectNumber, ref CBox, ref OldPosition, ref NewPosition) == true)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Replaces the model table; earlier models are dropped and every slot starts at its
        /// default value.
        /// </summary>
        public void CreateModelsList(int HowMany)
        {
            Models = new LANVANIA3DModel[HowMany];
        }

        /// <summary>
        /// Asks every module, disabled ones included, to rebuild its culling sphere.
        /// </summary>
        public void BuildWorldModuleCullingSpheres()
        {
            for (i = 0; i < WorldModules.Count; i++)
            {
                WorldModules[i].BuildCullingSphere();
            }
        }

        /// <summary>
        /// Links an object to a named bone of another object in the same module. Both objects must
        /// exist, the target must have an animator, and ToBone must be a key of its BonePoses;
        /// nothing is checked here.
        /// </summary>
        public void AttachObjectToBone(int WorldModuleNumber, int WhichObject, int ConnectToObject, string ToBone)
        {
            // Get the object we want
            LANVANIA3DObject O1 = WorldModules[WorldModuleNumber].GetObject(WhichObject);
            LANVANIA3DObject O2 = WorldModules[WorldModuleNumber].GetObject(ConnectToObject);

            O1.IsAttached = true;
            O1.AttachedToObjectNumber = ConnectToObject;

            O1.AttachedObjectAnimator = O2.ObjectAnimator;
            O1.AttachedToBone = O1.AttachedObjectAnimator.BonePoses[ToBone];
        }

        /// <summary>
        /// Only the list is cleared; modules keep the lights already placed in their PointLights
        /// slots, and new lights are numbered from 0 again.
        /// </summary>
        public void ClearAllLights()
        {
            GlobalLightList.Clear();
        }

        /// <summary>
        /// Appends, so the light's index is the list count before the call.
        /// </summary>
        public void AddLight(LANVANIA3DLight Light)
        {
            GlobalLightList.Add(Light);
        }

        /// <summary>
        /// Fills the module's four point-light slots from GlobalLightList indices, with -1 emptying
        /// a slot. Slots hold references, so later changes to a listed light show in every module
        /// using it.
        /// </summary>
        public void SetWorldModuleLights(int WorldModuleNumber, int Light1, int Light2, int Light3, int Light4)
        {
            if (Light1 == -1)
            {
                WorldModules[WorldModuleNumber].PointLights[0] = null;
            }
            else
            {
                WorldModules[WorldModuleNumber].PointLights[0] = GlobalLightList[Light1];
            }

            if (Light2 == -1)
            {
                WorldModules[WorldModuleNumber].PointLights[1] = null;
            }
            else
            {
                WorldModules[WorldModuleNumber].PointLights[1] = GlobalLightList[Light2];
            }

            if (Light3 == -1)
            {
                WorldModules[WorldModuleNumber].PointLights[2] = null;
            }
            else
            {
                WorldModules[WorldModuleNumber].PointLights[2] = GlobalLightList[Light3];
            }

            if (Light4 == -1)
            {
                WorldModules[WorldModuleNumber].PointLights[3] = null;
            }
            else
            {
                WorldModules[WorldModuleNumber].PointLights[3] = GlobalLightList[Light4];
            }
        }

        /// <summary>
        /// Applies the same four indices to every module; an index outside GlobalLightList throws
        /// partway through, after some slots have been set.
        /// </summary>
        public void SetAllWorldModulesLights(int Light1, int Light2, int Light3, int Light4)
        {
            for (int i = 0; i < WorldModules.Count; i++)
            {
                if (Light1 == -1)
                {
                    WorldModules[i].PointLights[0] = null;
                }
                else
                {
                    WorldModules[i].PointLights[0] = GlobalLightList[Light1];
                }

                if (Light2 == -1)
                {
                    WorldModules[i].PointLights[1] = null;
                }
                else
                {
                    WorldModules[i].PointLights[1] = GlobalLightList[Light2];
                }

                if (Light3 == -1)
                {
                    WorldModules[i].PointLights[2] = null;
                }
                else
                {
                    WorldModules[i].PointLights[2] = GlobalLightList[Light3];
                }

                if (Light4 == -1)
                {
                    WorldModules[i].PointLights[3] = null;
                }
                else
                {
                    WorldModules[i].PointLights[3] = GlobalLightList[Light4];
                }
            }
        }

        public void SetWorldAllowGlobalLights(int WorldModuleNumber, bool Allow)
        {
            WorldModules[WorldModuleNumber].AllowGlobalLights = Allow;
        }

        /// <summary>
        /// LightNumber counts from 1: 1 to 4 fill slots 0 to 3, and any other number changes
        /// nothing.
        /// </summary>
        public void SetWorldModuleLight(int WorldModuleNumber, int LightNumber, LANVANIA3DLight Light)
        {
            if (LightNumber == 1)
            {
                WorldModules[WorldModuleNumber].PointLights[0] = Light;
            }

            if (LightNumber == 2)
            {
                WorldModules[WorldModuleNumber].PointLights[1] = Light;
            }

            if (LightNumber == 3)
            {
                WorldModules[WorldModuleNumber].PointLights[2] = Light;
            }

            if (LightNumber == 4)
            {
                WorldModules[WorldModuleNumber].PointLights[3] = Light;
            }
        }

        /// <summary>
        /// Pads the pool with nulls up to Number, then loads into that slot, replacing any earlier
        /// texture; Number 3 on an empty pool adds four entries and fills the last.
        /// </summary>
        public void LoadTexture(int Number, string Name)
        {
            while (Number >= TexturePool.Count)
            {
                TexturePool.Add(null);
            }

            TexturePool[Number] = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(Name);
        }

        /// <summary>
        /// Same slot handling, with the asset name first resolved by
        /// GameSystem.GetLocalizedAssetName.
        /// </summary>
        public void LoadLocalizedTexture(int Number, string Name)
        {
            while (Number >= TexturePool.Count)
            {
                TexturePool.Add(null);
            }

            string Fixed = GameSystem.GetLocalizedAssetName(this.gameSystem.BobSystem.ShapeContentManager, Name);

            TexturePool[Number] = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(Fixed);
        }

        /// <summary>
        /// Replaces the terrain with one built from a heightmap texture, passing 32 as the last
        /// Create argument. DrawEnabled and CurrentWorldModule are static on Quadtree, so they are
        /// reset for every quadtree; unlike the raw variants, this one does not call
        /// SetWorldModuleNumbers.
        /// </summary>
        public void CreateTerrain(string HeightMapName, string TextureName, float CellSize)
        {
            // Create a new terrain quadtree
            Terrain = new Quadtree(this.gameSystem.BobSystem.ShapeContentManager, this.gameSystem.graphics.GraphicsDevice);

            Quadtree.DrawEnabled = false;
            Terrain.StartingWorldModule = 10;
            Quadtree.CurrentWorldModule = 10;

            Terrain.Initialize();
            Texture2D HeightMap = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(HeightMapName);
            Terrain.Create(HeightMap, CellSize, 32);
            Terrain.Texture = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(TextureName);
        }

        /// <summary>
        /// Same setup from a raw heightmap file of the given width and height, then assigns module
        /// numbers across the quadtree.
        /// </summary>
        public void CreateTerrainFromRaw(string HeightMapName, int Width, int Height, string TextureName, float CellSize)
        {
            // Create a new terrain quadtree
            Terrain = new Quadtree(this.gameSystem.BobSystem.ShapeContentManager, this.gameSystem.graphics.GraphicsDevice);

            Quadtree.DrawEnabled = false;
            Terrain.StartingWorldModule = 10;
            Quadtree.CurrentWorldModule = 10;

            Terrain.Initialize();
            Terrain.CreateFromRaw(HeightMapName, Width, Height, CellSize, 32);
            Terrain.Texture = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(TextureName);
            Terrain.SetWorldModuleNumbers();
        }

        /// <summary>
        /// Same setup from an in-memory height array; it passes 16 where the other two pass 32.
        /// </summary>
        public void CreateTerrainFromHeightMapData(ref float[,] HeightMap, int Width, int Height, string TextureName, float CellSize)
        {
            // Create a new terrain quadtree
            Terrain = new Quadtree(this.gameSystem.BobSystem.ShapeContentManager, this.gameSystem.graphics.GraphicsDevice);

            Quadtree.DrawEnabled = false;
            Terrain.StartingWorldModule = 10;
            Quadtree.CurrentWorldModule = 10;

            Terrain.Initialize();
            Terrain.CreateFromRawData(ref HeightMap, Width, Height, CellSize, 16);
            Terrain.Texture = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(TextureName);
            Terrain.SetWorldModuleNumbers();
        }

        /// <summary>
        /// Requires a terrain; there is no null check.
        /// </summary>
        public void SetTerrainDetailTexture(string TextureName)
        {
            Terrain.DetailTexture = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(TextureName);
        }

        /// <summary>
        /// Loads the terrain shader and binds its fixed map, layer and detail textures;
        /// TerrainMapTexture can be replaced later by SetTerrainMapTexture. Once set, Draw sends
        /// camera, fog and shadow parameters to it every frame.
        /// </summary>
        public void SetTerrainShader(string ShaderName)
        {
            // load shader
            this.TerrainMultilightShader = new LANVANIA3DShader_TerrainMultilight(this.gameSystem.BobSystem.ShapeContentManager.Load<Effect>(ShaderName));
            this.TerrainMultilightShader.Effect.Parameters["TerrainMapTexture"].SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Terrain\\TerrainTextureMap"));
            this.TerrainMultilightShader.Effect.Parameters["TerrainGrassTexture"].SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Terrain\\cgrass1"));
            this.TerrainMultilightShader.Effect.Parameters["TerrainRockTexture"].SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Terrain\\cobble2"));
            this.TerrainMultilightShader.Effect.Parameters["TerrainSnowTexture"].SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Terrain\\WildGrass_17_seamless_1024"));
            this.TerrainMultilightShader.Effect.Parameters["TerrainSandTexture"].SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Terrain\\sand"));
            this.TerrainMultilightShader.Effect.Parameters["TerrainDetailTexture"].SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Terrain\\Noise"));
        }

        #region GrassShader
        /// <summary>
        /// Once loaded, Draw sets grass parameters, the wind time and the grass draw every frame.
        /// </summary>
        public void SetTerrainGrassShader(string ShaderName)
        {
            // load shader
            this.TerrainGrassMultilightShader = new LANVANIA3DShader_TerrainGrassMultilight(this.gameSystem.BobSystem.ShapeContentManager.Load<Effect>(ShaderName));
        }

        /// <summary>
        /// Requires SetTerrainGrassShader to have run.
        /// </summary>
        public void SetTerrainGrassTexture(string TextureName)
        {
            this.TerrainGrassMultilightShader.diffuseTexture.SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(TextureName));
        }
        #endregion
        /// <summary>
        /// Both overloads require SetTerrainShader to have run.
        /// </summary>
        public void SetTerrainMapTexture(string TextureName)
        {
            this.TerrainMultilightShader.Effect.Parameters["TerrainMapTexture"].SetValue(this.gameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(TextureName));
        }

        public void SetTerrainMapTexture(Texture2D Texture)
        {
            this.TerrainMultilightShader.Effect.Parameters["TerrainMapTexture"].SetValue(Texture);
        }

        /// <summary>
        /// Places a new object in the module the terrain reports for the position, under that
        /// module's next unused number. A module number of 0 or less creates nothing and returns
        /// null; with AllowCollisions the object is also registered as collidable.
        /// </summary>
        public LANVANIA3DObject CreateTerrainObject(float PosX, float PosY, float PosZ, int ModelNumber, bool AllowCollisions, bool UseSubParts)
        {
            LANVANIA3DObject NewObject = null;

            // Find out which world module it is located in.
            int SWM = Terrain.GetWorldModuleNumber(PosX, PosY, PosZ);

            if (SWM > 0)
            {
                NewObject = WorldModules[SWM].CreateObject(WorldModules[SWM].GetNextUnusedObjectNumber(), PosX, PosY, PosZ, ModelNumber, true, UseSubParts);

                if (AllowCollisions == true)
                {
                    WorldModules[SWM].AddCollidableObject(NewObject.Number);
                }
            }

            return NewObject;
        }

        public int GetTerrainWorldModuleNumber(float PosX, float PosY, float PosZ)
        {
            return Terrain.GetWorldModuleNumber(PosX, PosY, PosZ);
        }

        /// <summary>
        /// Returns 0 when there is no terrain.
        /// </summary>
        public float GetTerrainHeightAt(float x, float z)
        {
            if (Terrain == null)
            {
                return 0.0f;
            }
            else
            {
                return Terrain.GetHeightAt(x, z);
            }
        }

        /// <summary>
        /// The grass methods need a terrain and do not check for null.
        /// </summary>
        public void AddTerrainGrassAt(float x, float y, float z)
        {
            Terrain.AddGrass(x, y, z);
        }

        public void BuildTerrainStaticGrass()
        {
            Terrain.BuildStaticGrass();
        }

        /// <summary>
        /// Loads the sky effect and noise volume and sets default colours and a normalized light
        /// direction with w 0; the three setters below need this to have run.
        /// </summary>
        public void SetUpSkyEffect()
        {
            SkyEffect = this.gameSystem.BobSystem.ShapeContentManager.Load<Effect>("Effects\\BlueSky_1");
            SkyNoise = this.gameSystem.BobSystem.ShapeContentManager.Load<Texture3D>("Effects\\NoiseVolume");
            SkyEffect.Parameters["Noise_Tex"].SetValue(SkyNoise);
            SkyEffect.Parameters["cloudColor"].SetValue(new Color(215, 215, 215).ToVector4());
            SkyEffect.Parameters["skyColor"].SetValue(new Vector4(0.1972f, 0.7083f, 1.0f, 1.0f));
            SkyEffect.Parameters["skyColor2"].SetValue(new Vector4(0.0532f, 0.0865f, 0.4962f, 1.0f));
            SkyEffect.Parameters["lightDir"].SetValue(new Vector4(Vector3.Normalize(new Vector3(0.92056f, 0.28344f, 0.26876f)), 0.0f));
            SkyEffect.CurrentTechnique = SkyEffect.Techniques["BlueSky_1"];
        }

        public void SetSkyEffect_SkyColor(float r, float g, float b)
        {
            SkyEffect.Parameters["skyColor"].SetValue(new Vector4(r, g, b, 1.0f));
        }

        public void SetSkyEffect_SkyColor2(float r, float g, float b)
        {
            SkyEffect.Parameters["skyColor2"].SetValue(new Vector4(r, g, b, 1.0f));
        }

        public void SetSkyEffect_CloudColor(float r, float g, float b)
        {
            SkyEffect.Parameters["cloudColor"].SetValue(new Vector4(r, g, b, 1.0f));
        }

        /// <summary>
        /// Saves the current viewport and, for LeftRight, builds two half-width viewports from the
        /// window size; other types only store the type. With ScreenWidth 1280 both halves are 640
        /// wide and the second starts at x 641.
        /// </summary>
        public void SetSplitScreen(SplitScreenTypes Type)
        {
            //save our default viewport
            DefaultViewport = Device.GraphicsDevice.Viewport;

            SplitScreenType = Type;

            if (SplitScreenType == SplitScreenTypes.LeftRight)
            {
                //base it off the real one
                DefaultViewport.Width = GameSystem.WindowInfo.ScreenWidth;
                DefaultViewport.Height = GameSystem.WindowInfo.ScreenHeight;

                Viewport1 = DefaultViewport;
                Viewport2 = DefaultViewport;

                Viewport1.Width = GameSystem.WindowInfo.ScreenWidth / 2;
                Viewport2.Width = GameSystem.WindowInfo.ScreenWidth / 2;
                Viewport2.X = GameSystem.WindowInfo.ScreenWidth / 2 + 1;
            }
        }

        /// <summary>
        /// Stores the settings; Draw(GameTime) sends them to the shaders on the next frame.
        /// </summary>
        public void CreateFog(Color FogColor, float Near, float Far, float AltitudeScale, float Thinning, bool FogEnable)
        {
            FogInfo.FogColor4 = FogColor.ToVector4();
            FogInfo.FogNear = Near;
            FogInfo.FogFar = Far;
            FogInfo.FogAltitudeScale = AltitudeScale;
            FogInfo.FogThinning = Thinning;
            FogInfo.FogEnable = FogEnable;
        }

        /// <summary>
        /// Same as the Color overload with the colour already a Vector4.
        /// </summary>
        public void CreateFog(Vector4 FogColor, float Near, float Far, float AltitudeScale, float Thinning, bool FogEnable)
        {
            FogInfo.FogColor4 = FogColor;
            FogInfo.FogNear = Near;
            FogInfo.FogFar = Far;
            FogInfo.FogAltitudeScale = AltitudeScale;
            FogInfo.FogThinning = Thinning;
            FogInfo.FogEnable = FogEnable;
        }
    }
}
