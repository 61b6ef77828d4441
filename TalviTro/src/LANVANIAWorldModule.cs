using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace TalviTro
{
    public class LANVANIAWorldModule
    {
        private LANVANIA3DGraphicsSystem System;
        /// <summary>
        /// Location of the world module, in 3D space. All parts of the module are moved to this position.
        /// </summary>
        internal float PositionX;
        /// <summary>
        /// Location of the world module, in 3D space. All parts of the module are moved to this position.
        /// </summary>
        internal float PositionY;
        /// <summary>
        /// Location of the world module, in 3D space. All parts of the module are moved to this position.
        /// </summary>
        internal float PositionZ;
        /// <summary>
        /// This is 'true' if the module is active.
        /// </summary>
        internal bool Enabled;
        /// <summary>
        /// This is the identifer for the module.
        /// </summary>
        internal int Number;
        /// <summary>
        /// All of the 3D objects and their parameters are in this list.
        /// </summary>
        public List<LANVANIA3DObject> Objects = new List<LANVANIA3DObject>();
        /// <summary>
        /// These are the objects that the player can stand on
        /// </summary>
        public List<LANVANIA3DObject> StandOnObjects = null;
        /// <summary>
        /// These are the objects that the player can collide against
        /// </summary>
        public List<int> CollidableObjects = new List<int>();
        /// <summary>
        /// This is a bounding sphere used to cull the module.
        /// 
        /// For example, all objects that are not in the module's bounding sphere will not even be scanned by the system, so they will never be in the Draw lists!
        /// </summary>
        internal BoundingSphere CullingSphere = new BoundingSphere(Vector3.Zero, 1.0f);
        private Vector3 CullingVector = Vector3.Zero;
        /// <summary>
        /// Screen culling doesn't work when the camera is so far away from an object that its completely scaled to zero, and gone from the view.
        /// Take the voxel terrain for example, when you zoom the camera all the way out, all of the objects disappear. This fixes this problem. Its disabled by default.
        /// </summary>
        public float CameraDistanceLimit = 0.0f;
        /// <summary>
        /// Boolean to allow the global light to light this module
        /// </summary>
        public bool AllowGlobalLights = true;
        /// <summary>
        /// Storage for the lights
        /// </summary>
        internal LANVANIA3DLight[] PointLights = new LANVANIA3DLight[4];
        private List<LANVANIAParticleSystem> ParticleSystems;

        internal int NumberOfPointLights;

        /// <summary>
        /// This is shared by every module, so IsOnScreen must not run on several modules at once
        /// from different threads.
        /// </summary>
        private static ContainmentType ct;

        private float d;

        /// <summary>
        /// This class handles moveable and animated objects, collections of objects, and movable objects with particle systems
        /// 
        /// For example: 1 module can be an avatar mech, 1 can be a person, 1 can be a group of people, 1 can be a train, a car, a complex robot, etc.
        /// Basically, you have your models, that you use to build complex objects, and you can still move them on the ground independently.
        /// </summary>
        /// <param name="GraphicsSystem3D"></param>
        public LANVANIAWorldModule(LANVANIA3DGraphicsSystem GraphicsSystem3D)
        {
            System = GraphicsSystem3D;
            // A new module starts at the origin and disabled, so it is not updated, drawn or
            // queried until Enable(true) is called.
            PositionX = 0; PositionY = 0; PositionZ = 0;
            Enabled = false;
            AllowGlobalLights = true;
            ParticleSystems = new List<LANVANIAParticleSystem>();
            PointLights[0] = null;
            PointLights[1] = null;
            PointLights[2] = null;
            PointLights[3] = null;
        }
        /// <summary>
        /// Sets the position of this world module.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Z"></param>
        public void SetPosition(float X, float Y, float Z)
        {
            PositionX = X;
            PositionY = Y;
            PositionZ = Z;
        }
        /// <summary>
        /// Gets the position of this object
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Z"></param>
        public void GetPosition(out float X, out float Y, out float Z)
        {
            X = PositionX;
            Y = PositionY;
            Z = PositionZ;
        }
        /// <summary>
        /// Gets the enable state of this object
        /// </summary>
        /// <returns></returns>
        public bool IsEnabled()
        {
            return Enabled;
        }
        /// <summary>
        /// Sets the enable state of this object
        /// </summary>
        /// <param name="SetEnabled"></param>
        public void Enable(bool SetEnabled)
        {
            Enabled = SetEnabled;
        }
        /// <summary>
        /// This is a helper function to automatically get a number that has yet to be used in adding objects to a world module.
        /// </summary>
        public int GetNextUnusedObjectNumber()
        {
            // Objects has no gaps, so Count is the first index past the end. Passing it to
            // CreateObject appends exactly one object.
            int numberofunused = this.Objects.Count;
            return numberofunused;
        }
        /// <summary>
        /// Checks to see if the world module is on the screen or not. Used for the draw function to filter out objects that are not seen right off the bat.
        /// </summary>
        /// <returns></returns>
        /// Screen culling doesn't work when the camera is so far away from an object that its completely scaled to zero, and gone from the view.
        /// Take the voxel terrain for example, when you zoom the camera all the way out, all of the objects disappear. This fixes this problem if you enable it via setting the camera distance limit.
        public bool IsOnScreen(ref BoundingFrustum ScreenFrustrum)
        {
            // Module number 1 is always treated as visible and skips both the distance limit and
            // the frustum test.
            if (this.Number == 1) return true;
            if (CameraDistanceLimit > 0)
            {
                // The distance is measured from the culling sphere's center, not from
                // PositionX/Y/Z, so BuildCullingSphere must have been run for the limit to mean
                // anything.
                Vector3.Distance(ref this.CullingSphere.Center, ref GameSystem.Current3DSystem.CurrentCameraVector, out d);
                if (Math.Abs(d) > CameraDistanceLimit)
                {
                    return false;
                }
            }
            // The module passes when its sphere is fully inside the frustum or only partly
            // overlaps it. Only Disjoint culls it.
            ScreenFrustrum.Contains(ref CullingSphere, out ct);
            if (ct == ContainmentType.Disjoint) return false;
            return true;
        }
        /// <summary>
        /// This internal function checks to see if the source object collides with any of the collidable objects of this module.
        /// </summary>
        internal bool CheckCollidableObjects(LANVANIA3DObject SourceObject)
        {
            // CollidableObjects holds indices into Objects. The cheap sphere test runs first, so
            // the per-triangle test only runs for nearby pairs.
            for (int i = 0; i < this.CollidableObjects.Count; i++)
            {
                if (this.Objects[this.CollidableObjects[i]].AreCollisionSpheresIntersecting(ref SourceObject.CollisionSphere))
                    if (this.System.Models[this.Objects[this.CollidableObjects[i]].ModelNumber].CollisionObject.collisionAllTris(ref
this.System.Models[SourceObject.ModelNumber].CollisionObject2, ref this.Objects[this.CollidableObjects[i]].ObjectMatrix, ref SourceObject.ObjectMatrix)) return true;
            }
            return false;
        }
        /// <summary>
        /// This internal function will build the front to back, and back to front lists for the main model system to draw.
        /// </summary>
        /// <param name="ScreenFrustrum"></param>
        internal void BuildDrawModelLists(ref BoundingFrustum ScreenFrustrum)
        {
            if (!Enabled) return;
            if (!IsOnScreen(ref ScreenFrustrum)) return;
            // Sky objects are queued without any screen test. Animated objects go to the animated
            // list only when on screen. An animated object that is off screen can still fall
            // through to the next branch when it is AlwaysDraw or an avatar.
            for (i = 0; i < this.Objects.Count; i++)
            {
                if (this.Objects[i].Enabled)
                {
                     this.Objects[i].UpdateDistanceToCamera();
                    if (this.Objects[i].IsSky) this.System.FrontToBackObjects.Add(this.Objects[i]);
                    else if (this.Objects[i].IsAnimated() && this.Objects[i].IsOnScreen(ref ScreenFrustrum)) this.System.AnimatedObjects.Add(this.Objects[i]);
                    else if (this.Objects[i].AlwaysDraw || this.Objects[i].IsOnScreen(ref ScreenFrustrum) || this.Objects[i].IsAvatar)
                    {
                        // Alpha models, partly transparent objects and avatars go into the
                        // back-to-front list so that blending composes correctly. Everything else
                        // goes into the front-to-back list.
                        if (this.System.Models[this.Objects[i].ModelNumber].IsAlpha || this.Objects[i].AlphaAmount < 1.0f || this.Objects[i].IsAvatar) this.System.BackToFrontObjects.Add(this.Objects[i]);
                        else this.System.FrontToBackObjects.Add(this.Objects[i]);
                    }
                }
            }
        }

        /// <summary>
        /// This loop index is a field shared by the methods of this module. A loop over it must not
        /// call back into another method of this module that also loops with it.
        /// </summary>
        int i;

        /// <summary>
        /// This internal function draws all particle systems in this world module.
        /// Draw these systems after all opaque meshes are drawn.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="proj"></param>
        internal void DrawParticleSystems(ref Matrix view, ref Matrix proj, ref BoundingFrustum ScreenFrustrum)
        {
            // No frustum test is done here. Every non-null system is drawn, and this must happen
            // after the opaque meshes.
            for (i = 0; i < this.ParticleSystems.Count; i++)
            {
                if (this.ParticleSystems[i] != null) this.ParticleSystems[i].Draw(this.System.Device.GraphicsDevice, ref view, ref proj);
            }
        }
        /// <summary>
        /// This internal function sets up the multi-light effect file, and sets all lights that have been set. This gives a max of 8 lights at a time.
        /// </summary>
        internal void SetUpShaderForLighting()
        {
            int i = 0;
            NumberOfPointLights = 0;
            // Lights are uploaded to the shared MultilightShader only when a different module was
            // lit last. Consecutive draws from the same module reuse the shader state already set.
            if (this.System.LastWorldModuleLit == this.Number) return;
            this.System.LastWorldModuleLit = this.Number;
            if (this.System.Light_GlobalPoint.GetEnabled() && this.AllowGlobalLights)
            {
                this.System.MultilightShader.SetLightPosition(NumberOfPointLights, ref this.System.Light_GlobalPoint.Position4);
                this.System.MultilightShader.SetLightColor(NumberOfPointLights, ref this.System.Light_GlobalPoint.DiffuseColor);
                this.System.MultilightShader.SetLightFallOff(NumberOfPointLights, this.System.Light_GlobalPoint.FallOff);
                this.System.MultilightShader.SetLightRange(NumberOfPointLights, this.System.Light_GlobalPoint.Range);
                this.System.MultilightShader.SetLightIsDirectional(NumberOfPointLights, this.System.Light_GlobalPoint.IsDirectional);
                NumberOfPointLights++;
            }

            // The global light takes slot 0 when enabled, and the module has at most 4 lights, so
            // at most 5 of the 8 shader slots are ever filled. The count check is there to keep
            // the index below 8.
            for (i = 0; i < 4 && NumberOfPointLights < 8; i++)
            {
                if (this.PointLights[i] != null && PointLights[i].Enabled)
                {

                    if (PointLights[i].Type != LightTypes.Spot)
                    {
                        this.System.MultilightShader.SetLightPosition(NumberOfPointLights, ref this.PointLights[i].Position4);
                        this.System.MultilightShader.SetLightColor(NumberOfPointLights, ref this.PointLights[i].DiffuseColor);
                        this.System.MultilightShader.SetLightFallOff(NumberOfPointLights, this.PointLights[i].FallOff);
                        this.System.MultilightShader.SetLightRange(NumberOfPointLights, this.PointLights[i].Range);
                        this.System.MultilightShader.SetLightIsDirectional(NumberOfPointLights, this.PointLights[i].IsDirectional);
                    }
                    else
                    {
                        this.System.MultilightShader.SetLightPosition(NumberOfPointLights, ref this.PointLights[i].Position4);
                        this.System.MultilightShader.SetLightDirection(NumberOfPointLights, ref this.PointLights[i].Direction);
                        this.System.MultilightShader.SetLightColor(NumberOfPointLights, ref this.PointLights[i].DiffuseColor);
                        this.System.MultilightShader.SetLightTheta(NumberOfPointLights, this.PointLights[i].Theta);
                        this.System.MultilightShader.SetLightPhi(NumberOfPointLights, this.PointLights[i].Phi);
                        // Spot lights always go to the shader as non-directional. Their aim comes
                        // from Direction, Theta and Phi, while point lights use FallOff and Range
                        // instead.
                        this.System.MultilightShader.SetLightIsDirectional(NumberOfPointLights, 0.0f);//always set Point Lights to 0, no directional spot lights allowed!
                    }

                    NumberOfPointLights++;
                }
            }
            // This shader takes the light count as a float, while the animated effect below takes
            // it as an int.
            this.System.MultilightShader.numLights.SetValue((float)NumberOfPointLights);
        }
        /// <summary>
        /// This internal function sets up the multi-light effect file for animated objects, and sets all lights that have been set.. This gives a max of 8 lights at a time.
        /// </summary>
        internal void SetUpShaderForAnimatedLighting(Effect AnimatedEffect)
        {
            int i = 0;
            NumberOfPointLights = 0;
            // Resetting the cache to -1 makes the next SetUpShaderForLighting call upload its
            // lights again instead of skipping, whatever module it belongs to.
            this.System.LastWorldModuleLit = -1;
            if (this.System.Light_GlobalPoint.GetEnabled() && this.AllowGlobalLights)
            {
                AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["position"].SetValue(this.System.Light_GlobalPoint.Position4);
                AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["color"].SetValue(this.System.Light_GlobalPoint.DiffuseColor);
                AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["range"].SetValue(this.System.Light_GlobalPoint.Range);
                AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["falloff"].SetValue(this.System.Light_GlobalPoint.FallOff);
                AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["IsDirectional"].SetValue(this.System.Light_GlobalPoint.IsDirectional);
                NumberOfPointLights++;
            }

            for (i = 0; i < 4 && NumberOfPointLights < 8; i++)
            {
                if (this.PointLights[i] != null && this.PointLights[i].Enabled)
                {
                    AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["position"].SetValue(this.PointLights[i].Position4);
                    AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["color"].SetValue(this.PointLights[i].DiffuseColor);
                    AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["range"].SetValue(this.PointLights[i].Range);
                    AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["falloff"].SetValue(this.PointLights[i].FallOff);
                    AnimatedEffect.Parameters["lights"].Elements[NumberOfPointLights].StructureMembers["IsDirectional"].SetValue(this.PointLights[i].IsDirectional);
                    NumberOfPointLights++;
                }
            }
            AnimatedEffect.Parameters["numLights"].SetValue(NumberOfPointLights);
        }
        /// <summary>
        /// This internal function sets up the multi-light effect file, and sets all lights that have been set. This gives a max of 8 lights at a time.
        /// </summary>
        internal void SetUpShaderForTerrainLighting()
        {
            int i = 0;
            NumberOfPointLights = 0;
            // Terrain lighting uses the global light whenever it is enabled and ignores
            // AllowGlobalLights.
            if (this.System.Light_GlobalPoint.GetEnabled())
            {
                this.System.TerrainMultilightShader.SetLightPosition(NumberOfPointLights, ref this.System.Light_GlobalPoint.Position4);
                this.System.TerrainMultilightShader.SetLightColor(NumberOfPointLights, ref this.System.Light_GlobalPoint.DiffuseColor);
                this.System.TerrainMultilightShader.SetLightFallOff(NumberOfPointLights, this.System.Light_GlobalPoint.FallOff);
                this.System.TerrainMultilightShader.SetLightRange(NumberOfPointLights, this.System.Light_GlobalPoint.Range);
                this.System.TerrainMultilightShader.SetLightIsDirectional(NumberOfPointLights, this.System.Light_GlobalPoint.IsDirectional);
                NumberOfPointLights++;
            }

            for (i = 0; i < 4 && NumberOfPointLights < 8; i++)
            {
                if (this.PointLights[i] != null && PointLights[i].Enabled)
                {
                    this.System.TerrainMultilightShader.SetLightPosition(NumberOfPointLights, ref this.PointLights[i].Position4);
                    this.System.TerrainMultilightShader.SetLightColor(NumberOfPointLights, ref this.PointLights[i].DiffuseColor);
                    this.System.TerrainMultilightShader.SetLightFallOff(NumberOfPointLights, this.PointLights[i].FallOff);
                    this.System.TerrainMultilightShader.SetLightRange(NumberOfPointLights, this.PointLights[i].Range);
                    this.System.TerrainMultilightShader.SetLightIsDirectional(NumberOfPointLights, this.PointLights[i].IsDirectional);
                    NumberOfPointLights++;
                }
            }
            this.System.TerrainMultilightShader.numLights.SetValue((float)NumberOfPointLights);
        }
        /// <summary>
        /// This internal function sets up the multi-light effect file, and sets all lights that have been set. This gives a max of 8 lights at a time.
        /// </summary>
        internal void SetUpShaderForTerrainGrassLighting()
        {
            int i = 0;
            NumberOfPointLights = 0;
            if (this.System.Light_GlobalPoint.GetEnabled())
            {
                this.System.TerrainGrassMultilightShader.SetLightPosition(NumberOfPointLights, ref this.System.Light_GlobalPoint.Position4);
                this.System.TerrainGrassMultilightShader.SetLightColor(NumberOfPointLights, ref this.System.Light_GlobalPoint.DiffuseColor);
                this.System.TerrainGrassMultilightShader.SetLightFallOff(NumberOfPointLights, this.System.Light_GlobalPoint.FallOff);
                this.System.TerrainGrassMultilightShader.SetLightRange(NumberOfPointLights, this.System.Light_GlobalPoint.Range);
                this.System.TerrainGrassMultilightShader.SetLightIsDirectional(NumberOfPointLights, this.System.Light_GlobalPoint.IsDirectional);
                NumberOfPointLights++;
            }

            for (i = 0; i < 4 && NumberOfPointLights < 8; i++)
            {
                if (this.PointLights[i] != null && PointLights[i].Enabled)
                {
                    this.System.TerrainGrassMultilightShader.SetLightPosition(NumberOfPointLights, ref this.PointLights[i].Position4);
                    this.System.TerrainGrassMultilightShader.SetLightColor(NumberOfPointLights, ref this.PointLights[i].DiffuseColor);
                    this.System.TerrainGrassMultilightShader.SetLightFallOff(NumberOfPointLights, this.PointLights[i].FallOff);
                    this.System.TerrainGrassMultilightShader.SetLightRange(NumberOfPointLights, this.PointLights[i].Range);
                    this.System.TerrainGrassMultilightShader.SetLightIsDirectional(NumberOfPointLights, this.PointLights[i].IsDirectional);
                    NumberOfPointLights++;
                }
            }
            this.System.TerrainGrassMultilightShader.numLights.SetValue((float)NumberOfPointLights);
        }
        /// <summary>
        /// This allows for access to all the drawing/moving functions from the overall system, what ever module you are using.
        /// This allows for the abstraction from the different kinds of avatars, and items inside of the game.
        /// </summary>
        /// <param name="Number"></param>
        /// <returns></returns>
        internal LANVANIA3DObject GetObject(int Number)
        {
            return this.Objects[Number];
        }
        /// <summary>
        /// This function is used to add a new object to a world model.
        /// </summary>
        internal LANVANIA3DObject CreateObject(int Number, float PosX, float PosY, float PosZ, int ModelNumber, bool Enable, bool UseSubParts)
        {
            // Missing slots up to Number are filled with new objects, so Number may skip ahead. An
            // existing slot is reused and reset instead of being replaced.
            while (Number >= this.Objects.Count)
            {
                this.Objects.Add(new LANVANIA3DObject(this.System, this));
            }
            this.Objects[Number].Reset();//reset object!
            this.Objects[Number].Number = Number;
            this.Objects[Number].SetModel(ModelNumber, UseSubParts);
            this.Objects[Number].RotateXIndex = 1; this.Objects[Number].RotateYIndex = 2; this.Objects[Number].RotateZIndex = 3;
            this.Objects[Number].SetRotation(0, 0, 0);
            // The module's current position is added once, at creation. Calling SetPosition on the
            // module afterwards only changes its stored fields and does not move objects that
            // already exist.
            this.Objects[Number].SetPosition(this.PositionX + PosX, this.PositionY + PosY, this.PositionZ + PosZ);
            this.Objects[Number].Enable(Enable);
            this.Objects[Number].CustomTexture = null;
            this.Objects[Number].SetMaterialColor(1.0f, 1.0f, 1.0f);
            this.Objects[Number].AlterCameraDistance = 0f;
            this.Objects[Number].NoCollisionSphereCheck = false;
            return this.Objects[Number];
        }
        /// <summary>
        /// This function is used to add a new avatar object to a world model.
        /// </summary>
        internal LANVANIA3DObject CreateAvatar(int Number, float PosX, float PosY, float PosZ, AvatarDescription AvDesc, bool Enable, bool UseSubParts)
        {
            // Avatars share the same index space and padding rule as CreateObject.
            while (Number >= this.Objects.Count)
            {
                this.Objects.Add(new LANVANIA3DObject(this.System, this));
            }
            this.Objects[Number].Reset();//reset object!
            this.Objects[Number].Number = Number;
            this.Objects[Number].RotateXIndex = 1; this.Objects[Number].RotateYIndex = 2; this.Objects[Number].RotateZIndex = 3;
            this.Objects[Number].SetRotation(0, 0, 0);
            this.Objects[Number].SetPosition(this.PositionX + PosX, this.PositionY + PosY, this.PositionZ + PosZ);
            this.Objects[Number].Enable(Enable);
            this.Objects[Number].CustomTexture = null;
            this.Objects[Number].SetMaterialColor(1.0f, 1.0f, 1.0f);
            this.Objects[Number].AlterCameraDistance = 0f;
            this.Objects[Number].NoCollisionSphereCheck = false;
            this.Objects[Number].IsAvatar = true;
            this.Objects[Number].DescriptionOfAvatar = AvDesc;
            try
            {
                // If the renderer cannot be built from the given description, a random avatar is
                // shown instead, and DescriptionOfAvatar still holds the given description.
                this.Objects[Number].avatarRenderer = new AvatarRenderer(AvDesc, true);
            }
            catch
            {
                this.Objects[Number].avatarRenderer = new AvatarRenderer(AvatarDescription.CreateRandom(), true);
            }
            this.Objects[Number].AvAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
            this.Objects[Number].AvBlendedAnimation = new AvatarBlendedAnimation(this.Objects[Number].AvAnimation);
            this.Objects[Number].AvatarIsAnimating = true;
            //PRELOAD Animations, this is very slow these are all animations that are currently available.
            if (this.Objects[Number].AvatarLoadedAnimations[(int)AvatarAnimationPreset.Celebrate] == null)
            {
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Clap);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleAngry);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleConfused);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleCry);

                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleCheckNails);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleFixShoe);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleLookAround);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleShiftWeight);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleLaugh);

                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleShocked);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.FemaleYawn);

                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleAngry);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleConfused);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleCry);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleCheckHand);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleLookAround);

                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleShiftWeight);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleStretch);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleLaugh);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleSurprised);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.MaleYawn);

                //preload sub animations!
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand0);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand1);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand2);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand3);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand4);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand5);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand6);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Stand7);
                this.Objects[Number].PreloadPresetAvatarAnimation(AvatarAnimationPreset.Wave);
                // The custom animations go into slots 0 to 2 and are loaded by asset name through
                // the content pipeline.
                this.Objects[Number].PreloadCustomAvatarAnimation(0, "AvatarAnimations\\BlackjackDealer_Deal");
                this.Objects[Number].PreloadCustomAvatarAnimation(1, "AvatarAnimations\\BlackjackHand_Hit");
                this.Objects[Number].PreloadCustomAvatarAnimation(2, "AvatarAnimations\\BlackjackHand_Stand");
            }
            return this.Objects[Number];
        }
        /// <summary>
        /// This function adds an object number to the list of collidable objects.
        /// </summary>
        internal void AddCollidableObject(int Number)
        {
            this.CollidableObjects.Add(Number);
        }
        /// <summary>
        /// This sets up a particle system. This takes an Effect file for particle systems, a texture, and asks for max particles.
        /// 
        /// EG: A smoke particle system, we should allow up to 10,000 particles for example.
        /// 
        /// Custom effects and textures can be used. Please look inside the .fx files for proper particle system inputs.
        /// </summary>
        internal LANVANIAParticleSystem CreateParticleSystem(int Number, float PosX, float PosY, float PosZ, int MaxParticles, string EffectName, string TextureName)
        {
            // Missing particle slots are padded with null. Draw and Update skip null entries, and
            // GetParticleSystem can return null for a padded slot.
            while (Number >= this.ParticleSystems.Count)
            {
                this.ParticleSystems.Add(null);
            }

            // ContentManager.Load caches assets by name, so systems sharing an effect or texture
            // name get the same loaded instance.
            this.ParticleSystems[Number] = new LANVANIAParticleSystem(this.System.Device.GraphicsDevice, MaxParticles, this.System.gameSystem.ContentMgr.Load<Effect>(EffectName), this.System.gameSystem.ContentMgr.Load<Texture2D>(TextureName));
            // Like objects, the particle system is placed once at module position plus offset and
            // does not follow later module moves.
            ParticleSystems[Number].WorldMatrix.Translation = new Vector3(this.PositionX + PosX, this.PositionY + PosY, this.PositionZ + PosZ);
            return this.ParticleSystems[Number];
        }
        /// <summary>
        /// This returns the particle system for custom control, as needed/desired.
        /// </summary>
        internal LANVANIAParticleSystem GetParticleSystem(int Number)
        {
            return this.ParticleSystems[Number];
        }

        /// <summary>
        /// Updates all objects and particle systems of this world module.
        /// 
        /// You must lock the potential reading of the values using the thread lock, if you update objects on the threads!
        /// </summary>
        /// <param name="gameTime"></param>
        internal void Update(ref GameTime gameTime)
        {
            if (!Enabled) return;
            // The stand-on list is built only once, on the first Update while the module is
            // enabled. Objects added later, or whose CanStandOn changes later, are not picked up.
            if (this.StandOnObjects == null)
            {
                this.StandOnObjects = new List<LANVANIA3DObject>();
                for (i = 0; i < this.Objects.Count; i++)
                {
                    if (this.Objects[i].CanStandOn) this.StandOnObjects.Add(this.Objects[i]);
                }
            }
            // Every object is updated, including disabled ones. Only the module's Enabled flag
            // stops updates.
            for (i = 0; i < this.Objects.Count; i++)//move all objects added to this world module!
            {
                 
                this.Objects[i].Update(ref gameTime);
            }
            for (i = 0; i < this.ParticleSystems.Count; i++)
            {
                // Particle systems take the elapsed time in seconds, for example 0.0167 at 60
                // frames per second.
                if (this.ParticleSystems[i] != null) this.ParticleSystems[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }
        /// <summary>
        /// This is a helper function that helps make a Light, similar to the XNA version!
        /// </summary>
        /// <param name="position"></param>
        /// <param name="diffusecolor"></param>
        /// <param name="range"></param>
        internal LANVANIA3DLight CreatePointLight(int Which, Vector3 position, Vector4 diffusecolor, float range)
        {
            // Which must be 0 to 3, and that slot must already hold a light stored by CreateLight.
            // The constructor leaves every slot null.
            PointLights[Which].CreatePointLight(position, diffusecolor, range);
            return PointLights[Which];
        }
        /// <summary>
        /// This is a helper function that stores a Light in this world module.
        /// </summary>
        /// <param name="Which"></param>
        /// <param name="light"></param>
        internal LANVANIA3DLight CreateLight(int Which, LANVANIA3DLight light)
        {
            // Which must be 0 to 3. The light is stored by reference, so later changes to the
            // light object show up in this module.
            PointLights[Which] = light;
            return PointLights[Which];
        }

        private float Height = -1050;
        private float HeightTest;
        private float DistanceTest;
        private float Distance = 1000f;

        /// <summary>
        /// Gets the stand height when using a stand objects are useful for terrain following and first person views for example.
        /// </summary>
        /// <param name="RayStart"></param>
        /// <param name="RayEnd"></param>
        /// <returns></returns>
        public float GetStandOnHeight(ref Vector3 RayStart, ref Vector3 RayEnd)
        {
            // -1050 is the "no ground found" height. Callers compare against it.
            if (!Enabled) return -1050f;
            if (CullingSphere.Contains(RayStart) == ContainmentType.Disjoint && CullingSphere.Contains(RayEnd) == ContainmentType.Disjoint) return -1050f;
            // Starting at -1050 means the highest surface hit by any stand-on object wins, and the
            // result stays -1050 when nothing is hit.
            Height = -1050f; HeightTest = 0f;
            for (i = 0; i < StandOnObjects.Count; i++)
            {
                HeightTest = StandOnObjects[i].GetStandOnHeight(ref RayStart, ref RayEnd);
                if (HeightTest > Height) Height = HeightTest;
            }
            return Height;
        }

        /// <summary>
        /// Gets the distance of a Ray Hitting this object.
        /// </summary>
        /// <param name="RayStart"></param>
        /// <param name="RayEnd"></param>
        /// <returns></returns>
        public float GetRayHitDistance(ref Vector3 RayStart, ref Vector3 RayEnd)
        {
            // 1000 is the "no hit" distance. The nearest hit among all objects is returned, and
            // disabled objects are also asked.
            if (!Enabled) return 1000f;
            Distance = 1000f; 
            for (i = 0; i < Objects.Count; i++)
            {
                DistanceTest = Objects[i].GetRayHitDistance(ref RayStart, ref RayEnd);
                if (DistanceTest < Distance) Distance = DistanceTest;
            }
            return Distance;
        }

        /// <summary>
        /// Boolean returns a true, if this CollisionBox is intersecting with any collision detection mesh.
        /// </summary>
        /// <param name="CBox"></param>
        /// <param name="OldPosition"></param>
        /// <param name="NewPosition"></param>
        /// <returns></returns>
        public bool IsCollisionBoxIntersecting(ref LANVANIA3DCollisionBox CBox, ref Vector3 OldPosition, ref Vector3 NewPosition)
        {
            if (!Enabled) return false;
            // A move whose start and end both lie outside the culling sphere is treated as hitting
            // nothing in this module, without testing any object.
            if (this.CullingSphere.Contains(OldPosition) == ContainmentType.Disjoint && this.CullingSphere.Contains(NewPosition) == ContainmentType.Disjoint)
                return false;
            for (i = 0; i < Objects.Count; i++)
            {
                if (Objects[i].IsCollisionBoxIntersecting(ref CBox, ref OldPosition, ref NewPosition))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Boolean returns a true, if this CollisionBox is intersecting with this ObjectNumber detection mesh.
        /// </summary>
        public bool IsCollisionBoxIntersectingObject(int ObjectNumber, ref LANVANIA3DCollisionBox CBox, ref Vector3 OldPosition, ref Vector3 NewPosition)
        {
            if (!Enabled) return false;
            if (this.CullingSphere.Contains(OldPosition) == ContainmentType.Disjoint && this.CullingSphere.Contains(NewPosition) == ContainmentType.Disjoint)
                return false;
            // ObjectNumber must be a valid index into Objects. It is not range-checked.
            if (Objects[ObjectNumber].IsCollisionBoxIntersecting(ref CBox, ref OldPosition, ref NewPosition))
            {
                return true;
            }
            return false;
        }

        private static BoundingSphere TestSphere = new BoundingSphere(Vector3.Zero, 1.0f);

        /// <summary>
        /// This function builds a culling sphere, which is used to manage screen space. For example, if no objects are in this sphere, the world module is not drawn at all!
        /// 
        /// It merges the bounding sphere of each object's collision mesh (or mesh), enlarged and moved to the object's position, into an overall culling sphere for the world model!
        /// </summary>
        public void BuildCullingSphere()
        {
            // A radius of 0 marks the sphere as empty, so the first object with a mesh seeds it
            // and later ones are merged in. With no such objects the radius stays 0.
            CullingSphere.Radius = 0.0f;
            for (i = 0; i < Objects.Count; i++)
            {
                // The collision mesh is preferred over the render mesh. Only Meshes[0] is used,
                // and object rotation and scale are not applied, only position.
                if (System.Models[Objects[i].ModelNumber].CollisionMesh != null)
                {
                    if (CullingSphere.Radius == 0.0f)
                    {
                        CullingVector.X = System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.X + Objects[i].PositionX;
                        CullingVector.Y = System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Y + Objects[i].PositionY;
                        CullingVector.Z = System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Z + Objects[i].PositionZ;
                        CullingSphere.Center = CullingVector;
                        // The 25-unit pad enlarges each sphere. For example, a mesh sphere at
                        // center (0,2,0) with radius 10, on an object at (5,0,0), contributes
                        // center (5,2,0) with radius 35.
                        CullingSphere.Radius = System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Radius + 25.0f;
                    }
                    else
                    {
                        CullingVector.X = System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.X + Objects[i].PositionX;
                        CullingVector.Y = System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Y + Objects[i].PositionY;
                        CullingVector.Z = System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Z + Objects[i].PositionZ;
                        // CreateMerged returns the smallest sphere enclosing both, so the culling
                        // sphere only grows as objects are added.
                        CullingSphere = BoundingSphere.CreateMerged(CullingSphere, new BoundingSphere(CullingVector, System.Models[Objects[i].ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Radius + 25.0f));
                    }

                }
                else
                    if (System.Models[Objects[i].ModelNumber].Mesh != null)
                {
                    if (CullingSphere.Radius == 0.0f)
                    {
                        CullingVector.X = System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.X + Objects[i].PositionX;
                        CullingVector.Y = System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.Y + Objects[i].PositionY;
                        CullingVector.Z = System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.Z + Objects[i].PositionZ;
                        CullingSphere.Center = CullingVector;
                        CullingSphere.Radius = System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Radius + 25.0f;
                    }
                    else
                    {
                        CullingVector.X = System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.X + Objects[i].PositionX;
                        CullingVector.Y = System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.Y + Objects[i].PositionY;
                        CullingVector.Z = System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.Z + Objects[i].PositionZ;
                        CullingSphere = BoundingSphere.CreateMerged(CullingSphere, new BoundingSphere(CullingVector, System.Models[Objects[i].ModelNumber].Mesh.Meshes[0].BoundingSphere.Radius + 25.0f));
                    }
                }
            }
        }
    }
}
