#region File Description
//-----------------------------------------------------------------------------
// LANVANIA3DObject
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Xclna.Xna.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
#endregion

namespace TalviTro
{
    // 3D Object Class
    public class LANVANIA3DObject : IComparable
    {
        #region Private Variables
        // Self-Reference Variables
        LANVANIA3DGraphicsSystem System;

        // Object Location Variables
        internal float PositionX;
        internal float PositionY;
        internal float PositionZ;
        internal float ScaleX;
        internal float ScaleY;
        internal float ScaleZ;
        public float RotationX;
        public float RotationY;
        public float RotationZ;
        internal Vector3 PositionVector = Vector3.Zero;
        /// <summary>
        /// Rotation order indexes: each axis takes one of 1, 2 or 3, and the default 1,2,3 applies
        /// X first, then Y, then Z. UpdateMatrix expects each value used once.
        /// </summary>
        internal int RotateXIndex = 1;
        internal int RotateYIndex = 2;
        internal int RotateZIndex = 3;
      

        // Object State Variables
        internal bool Enabled;
        internal int ModelNumber;
        internal float DistanceFromCamera;
        internal Matrix ObjectMatrix;
        private Matrix ObjectITMatrix;

        // Material Color Variables
        internal Vector3 MaterialColor = Vector3.Zero;
        
        // Also Pass to the shader
        private Vector4 MaterialColor4;

        // Non-Shader-Based Rendering Variables
        private BasicEffect beffect;            

        public LANVANIAWorldModule MyWorldModule;
        public float AlterCameraDistance = 0f;

        public bool CastsShadow = true;
        public bool ReceivesShadows = true;
        public bool NoCullInDraw = false;
        public bool IsSky = false;
        public float DrawDistance = 0;
        public float DrawingCullingSphereAddition = 10;
        public bool AlwaysDraw = false;
        internal bool HasBumpmapping = false;
        public float AlphaAmount = 1.0f;
        public float FogEnable = 1.0f;

        // Animation-Related Variables
        internal bool IsAvatar = false;
        internal AvatarDescription DescriptionOfAvatar;
        internal AvatarRenderer avatarRenderer;
        public bool AvatarIsAnimating;
        internal AvatarAnimation AvAnimation;
        internal AvatarAnimation[] AvatarLoadedAnimations = new AvatarAnimation[100];
        internal AvatarBlendedAnimation AvBlendedAnimation;
        internal bool AvatarAnimationIsCustom = false;
        internal int AvatarCustomAnimationNumber = 0;
        internal CustomAvatarAnimation.CustomAvatarAnimationPlayer[] customAnimations = new CustomAvatarAnimation.CustomAvatarAnimationPlayer[10];
        AvatarExpression customExpression = new AvatarExpression();
      

        // Advanced Animation Variables
        public bool CanStandOn;
        public float SpecularIntensity = 0f;
        public float SpecularPower = 0f;


        // Collision Sphere Creation and Storage
        private Vector3 CullingVector = Vector3.Zero;
        public bool NoCollisionSphereCheck = false;
        public BoundingSphere CollisionSphere;
        public BoundingSphere DrawingCullingSphere;
        private BoundingSphere CameraSphere;

        // Animation-Type Variables
        internal bool Animated = false;
        internal ModelAnimator ObjectAnimator;
        internal AnimationController[] Animations;
        internal bool AnimationFinished = true;
        public int CurrentAnimation;

        // Attachment Variables
        internal bool IsAttached;
        internal int AttachedToObjectNumber;
        internal BonePose AttachedToBone;
        internal ModelAnimator AttachedObjectAnimator;

        // Miscellaneous Variables
        internal int Number;

        // Normal Mapping Variables
        internal bool IsNormalMapped = false;
        public bool NoLights = false;
        public bool SingleSidedAlpha = false;

        // Texture Information
        internal Texture2D CustomTexture;
        internal Texture2D NormalTexture;

        // Static Intensity Calculation Variables
        private static ContainmentType ct;
        private static float Distance = 0;
        private static Vector3 IntersectPosition = Vector3.Zero;
        private static Vector3 IntersectNormal = Vector3.Zero;
        private static Matrix m;

        // Individual Texture Creation
        private Texture2D[] PieceTextures;
        private static Matrix TempMatrix;

        #endregion

        #region LANVANIA 3D Object Per Part Data Objects

        /// <summary>
        /// Settings for one mesh of the model, indexed the same as Mesh.Meshes. The array is filled
        /// by SetModel.
        /// </summary>
        internal struct PerPartData
        {
            internal Texture2D TextureOverride;
            internal float SpecularPower;
            internal float SpecularIntensity;
            internal Vector4 AmbientColor;
            internal Vector4 EmmissiveColor;
            internal string Name;
            internal bool IsNormalMapped;
            internal Texture2D OtherTexture;
            internal bool Enabled;
        }
        /// <summary>
        /// Only allocated by SetModel for animated models or when UseSubParts is true. The SetPart
        /// methods and the per-part draw branches index it directly, so those need it allocated.
        /// </summary>
        internal PerPartData[] PartData;
        public bool UsePerPartData = false;

        #endregion

        #region LANVANIA Multi-Layer Texture D

        /// <summary>
        /// Layer textures and tints for one mesh; only DrawAnimated reads these. It handles
        /// NumberOfLayersUsed of 4 or 2, and 0 means no layers.
        /// </summary>
        public struct ObjectLayerData
        {
            public int NumberOfLayersUsed;
            public Texture2D Layer1Texture;
            public Texture2D Layer2Texture;
            public Texture2D Layer3Texture;
            public Texture2D Layer4Texture;
            public Texture2D OtherTexture1;
            public Texture2D OtherTexture2;
            public Texture2D OtherTexture3;
            public Texture2D OtherTexture4;
            public Color Layer1Color;
            public Color Layer2Color;
            public Color Layer3Color;
            public Color Layer4Color;

        }
        public ObjectLayerData[] ObjectPartLayers;

        #endregion

        #region Private Variables

        // Shadow-Specific Variables
        private Matrix lightTransformMatrix;
        private Matrix worldViewProjLight; 
        private Matrix worldViewProj;

        // Temporary Values and Returned Values
        private float d;
        ContainmentType ReturnedContainmentType;
        private Vector3 v = Vector3.Zero;
        private BoundingSphere c1 = new BoundingSphere();
        private BoundingSphere c2 = new BoundingSphere();

        #endregion

        #region LANVANIA 3D Object Creation

        public LANVANIA3DObject(LANVANIA3DGraphicsSystem GraphicsSystem3D, LANVANIAWorldModule WorldModule)
        {
            // Assign the main variables
            System = GraphicsSystem3D;
            PositionX = 0;
            PositionY = 0;
            PositionZ = 0;
            ScaleX = 1.0f;
            ScaleY = 1.0f;
            ScaleZ = 1.0f;
            RotationX = 0.0f;
            RotationY = 0.0f;
            RotationZ = 0.0f;
            Enabled = false;
            DistanceFromCamera = 0;
            Animated = false;
            CustomTexture = null;
            MaterialColor4 = Vector4.One;
            MaterialColor = Vector3.One;
            CollisionSphere = new BoundingSphere(Vector3.Zero, 0.0f);
            CameraSphere = new BoundingSphere(Vector3.Zero, 0.0f);
            MyWorldModule = WorldModule;
            IsAttached = false;
            // UpdateMatrix needs System.Models[ModelNumber], and ModelNumber is still 0 here.
            UpdateMatrix();
            FogEnable = 1f;
            NoCullInDraw = false;
            AlphaAmount = 1.0f;
           
            UsePerPartData = false;
        }

        #endregion

        #region LANVANIA 3D Object Comparison Methods

        // Comparison helper method used to sort meshes for transparency.
        public int CompareTo(object obj)
        {
            // Check for the same object
            if (obj == null)
            {
                throw new ArgumentException("Can't compare 3D Object to null");
            }

            LANVANIA3DObject tobj = obj as LANVANIA3DObject;
            if (tobj == null)
            {
                throw new ArgumentException("Tried to compare a 3D Object with a " + obj.GetType().Name);
            }

            // Equal distances, including an object compared with itself, are equal
            if (DistanceFromCamera == tobj.DistanceFromCamera)
            {
                return 0;
            }

            // Compare and return properly
            if (System.SortForward)
            {
                // First ones are closest
                if (DistanceFromCamera < tobj.DistanceFromCamera)
                {
                    return -1;
                }

                // Second one are closest
                return 1;
            }
            else
            {
                // First ones are closest
                if (DistanceFromCamera > tobj.DistanceFromCamera)
                {
                    return -1;
                }

                // Second one are closest
                return 1;
            }
        }
        #endregion

        #region Change Settings Methods

        // Update the objects lighting    
        internal void UpdateLighting()
        {
            // Do lighting calculations and allocate variables to virtual camera for object
            MaterialColor4.X = MaterialColor.X;
            MaterialColor4.Y = MaterialColor.Y;
            MaterialColor4.Z = MaterialColor.Z;
            MaterialColor4.W = AlphaAmount;

            MyWorldModule.SetUpShaderForLighting();
        }

        // Reset all varaibles to the object to the same default values
        public void Reset()
        {
            PositionX = 0;
            PositionY = 0;
            PositionZ = 0;
            ScaleX = 1.0f;
            ScaleY = 1.0f;
            ScaleZ = 1.0f;
            RotationX = 0.0f;
            RotationY = 0.0f;
            RotationZ = 0.0f;
            Enabled = false;
            DistanceFromCamera = 0;
            Animated = false;
            CustomTexture = null;
            MaterialColor4 = Vector4.One;
            MaterialColor = Vector3.One;
            CollisionSphere = new BoundingSphere(Vector3.Zero, 0.0f);
            CameraSphere = new BoundingSphere(Vector3.Zero, 0.0f);
            IsAttached = false;
            UpdateMatrix();
            FogEnable = 1f;
            NoCullInDraw = false;
            AlphaAmount = 1.0f;
            UsePerPartData = false;
        }

        // Set the object's rotation indexes
        public void SetRotationIndexes(int x, int y, int z)
        {
            RotateXIndex = x;
            RotateYIndex = y;
            RotateZIndex = z;
        }

        // Update the rotations of the object
        void UpdateMatrix()
        {
            // First, create the matrix that affects only the rotations
            if (RotateXIndex == 1)
                Matrix.CreateRotationX(RotationX, out ObjectMatrix);
            else if (RotateYIndex == 1)
                Matrix.CreateRotationY(RotationY, out ObjectMatrix);
            else Matrix.CreateRotationZ(RotationZ, out ObjectMatrix);

            // Matrix.Multiply(A, B) in XNA's row-vector convention applies A first, so each later
            // step rotates after the earlier ones.
            if (RotateXIndex == 2)
            {
                Matrix.CreateRotationX(RotationX, out TempMatrix);
                Matrix.Multiply(ref ObjectMatrix, ref TempMatrix, out ObjectMatrix);
            }
            else if (RotateYIndex == 2)
            {
                Matrix.CreateRotationY(RotationY, out TempMatrix);
                Matrix.Multiply(ref ObjectMatrix, ref TempMatrix, out ObjectMatrix);
            }
            else
            {
                Matrix.CreateRotationZ(RotationZ, out TempMatrix);
                Matrix.Multiply(ref ObjectMatrix, ref TempMatrix, out ObjectMatrix);
            }

            if (RotateXIndex == 3)
            {
                Matrix.CreateRotationX(RotationX, out TempMatrix);
                Matrix.Multiply(ref ObjectMatrix, ref TempMatrix, out ObjectMatrix);
            }
            else if (RotateYIndex == 3)
            {
                Matrix.CreateRotationY(RotationY, out TempMatrix);
                Matrix.Multiply(ref ObjectMatrix, ref TempMatrix, out ObjectMatrix);
            }
            else
            {
                Matrix.CreateRotationZ(RotationZ, out TempMatrix);
                Matrix.Multiply(ref ObjectMatrix, ref TempMatrix, out ObjectMatrix);
            }

            // Then, add in the scale matrix
            if (ScaleX != 1.0f || ScaleY != 1.0f || ScaleZ != 1.0f)
            {
                Matrix.CreateScale(ScaleX, ScaleY, ScaleZ, out TempMatrix);
                Matrix.Multiply(ref TempMatrix, ref ObjectMatrix, out ObjectMatrix);
            }

            // Lastly, add the position matrix
            ObjectMatrix.M41 = PositionX;
            ObjectMatrix.M42 = PositionY;
            ObjectMatrix.M43 = PositionZ;
            
            // Create the inverse transposed version of the matrix
            Matrix.Invert(ref ObjectMatrix, out ObjectITMatrix);
            Matrix.Transpose(ref ObjectITMatrix, out ObjectITMatrix);

            // Reads System.Models[ModelNumber], so ModelNumber must already name a loaded model.
            // The constructor calls this while ModelNumber is still 0, so model slot 0 has to
            // exist before any object is created.
            if (System.Models[ModelNumber].CollisionMesh != null)
            {
                // Create the center position
                CullingVector.X = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.X + PositionX;
                CullingVector.Y = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Y + PositionY;
                CullingVector.Z = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Z + PositionZ;
                CollisionSphere.Center = CullingVector;
                DrawingCullingSphere.Center = CullingVector;

                // Create radius
                CollisionSphere.Radius = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Radius;
                // The radius is scaled by the larger of ScaleX and ScaleY, and ScaleZ is ignored.
                // For example, a radius of 2 with ScaleX 3 and ScaleY 1 gives 6, then an addition
                // of 10 makes the drawing sphere 16.
                if (ScaleX > ScaleY)
                {
                    // Adjust radius
                    CollisionSphere.Radius *= ScaleX;

                    // Create center
                    CullingVector.X = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.X * ScaleX + PositionX;
                    CullingVector.Y = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Y * ScaleX + PositionY;
                    CullingVector.Z = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Z * ScaleX + PositionZ;
                }
                else
                {
                    // Adjust radius
                    CollisionSphere.Radius *= ScaleY;

                    // Create center
                    CullingVector.X = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.X * ScaleY + PositionX;
                    CullingVector.Y = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Y * ScaleY + PositionY;
                    CullingVector.Z = System.Models[ModelNumber].CollisionMesh.Meshes[0].BoundingSphere.Center.Z * ScaleY + PositionZ;
                }

                // Set center
                CollisionSphere.Center = CullingVector;
                DrawingCullingSphere.Center = CullingVector;
                // The drawing sphere is the collision sphere grown by
                // DrawingCullingSphereAddition, so objects near the frustum edge are not culled
                // too early.
                DrawingCullingSphere.Radius = CollisionSphere.Radius + DrawingCullingSphereAddition;
            }
            else if (System.Models[ModelNumber].Mesh != null)
            {
                // When there is no collision mesh, the render mesh's first sphere is used, and its
                // center is not scaled, unlike the branch above.
                CullingVector.X = System.Models[ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.X + PositionX;
                CullingVector.Y = System.Models[ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.Y + PositionY;
                CullingVector.Z = System.Models[ModelNumber].Mesh.Meshes[0].BoundingSphere.Center.Z + PositionZ;
                CollisionSphere.Center = CullingVector;
                DrawingCullingSphere.Center = CullingVector;
                CollisionSphere.Radius = System.Models[ModelNumber].Mesh.Meshes[0].BoundingSphere.Radius;
                if (ScaleX > ScaleY) CollisionSphere.Radius *= ScaleX;
                else CollisionSphere.Radius *= ScaleY;
                DrawingCullingSphere.Radius = CollisionSphere.Radius + DrawingCullingSphereAddition;
            }
        }

        // Set different directional scales for the object
        public void SetScale(float X, float Y, float Z)
        {
            ScaleX = X;
            ScaleY = Y;
            ScaleZ = Z;
            UpdateMatrix();
        }

        // Set the object as being an avatar
        public void SetAsAvatar(bool Enable)
        {
            IsAvatar = Enable;
        }

        // Set object as being normal mapped
        // Only valid for normal mapped models
        public void SetNormalMapped(string TextureName, string NormalName)
        {
            this.IsNormalMapped = true;
            CustomTexture = System.gameSystem.ContentMgr.Load<Texture2D>(TextureName);
            NormalTexture = System.gameSystem.ContentMgr.Load<Texture2D>(NormalName);
            for (int i = 0; i < System.Models[ModelNumber].Mesh.Meshes.Count; i++)
            {
                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes[i].Effects.Count; ii++)
                {
                    System.Models[ModelNumber].Mesh.Meshes[i].Effects[ii].CurrentTechnique =
                        System.Models[ModelNumber].Mesh.Meshes[i].Effects[ii].Techniques["LANVANIANormalMappingPointOnly"];
                }
            }
        }

        // Set the rotation on all 3 dimensions 
        public void SetRotation(float X, float Y, float Z)
        {
            RotationX = X;
            RotationY = Y;
            RotationZ = Z;
            UpdateMatrix();
        }

        // Set the rotation on only the X-axis
        public void SetRotationX(float X)
        {
            RotationX = X;
            UpdateMatrix();
        }

        // Return the x,y, or z based rotation
        public float GetRotationX()
        {
            return RotationX;
        }
        public float GetRotationY()
        {
            return RotationY;
        }
        public float GetRotationZ()
        {
            return RotationZ;
        }

        // Set the position on all 3 dimensions 
        public void SetPosition(float X, float Y, float Z)
        {
            PositionX = X;
            PositionY = Y;
            PositionZ = Z;
            PositionVector.X = X;
            PositionVector.Y = Y;
            PositionVector.Z = Z;
            UpdateMatrix();
        }

        // Set the position through the vector3 version
        public void SetPosition(ref Vector3 v)
        {
            PositionX = v.X;
            PositionY = v.Y;
            PositionZ = v.Z;
            PositionVector = v;
            UpdateMatrix();
        }

        // Set the drawing culling sphere addition
        public void SetDrawingSphereAddition(float add)
        {
            DrawingCullingSphereAddition = add;
            UpdateMatrix();
        }

        // Return the position of the 3D Object
        public void GetPosition(out float X, out float Y, out float Z)
        {
            X = PositionX;
            Y = PositionY;
            Z = PositionZ;
        }
        public Vector3 GetPosition()
        {
            return PositionVector;
        }
        public void GetPosition(out Vector3 OutPosition)
        {
            OutPosition = PositionVector;
        }

        // returns boolean whether the object is an animated object
        public bool IsAnimated()
        {
            return Animated;
        }

        // Return whether the object's enabled or not
        public bool IsEnabled()
        {
            return Enabled;
        }

        // Set whether the object's enabled or not
        public void Enable(bool SetEnabled)
        {
            Enabled = SetEnabled;
        }

        #endregion

        #region LANVANIA 3D Rendering Methods Via Multilight Shader

        // Draw the object with standard normal mapping techniques
        internal void DrawWithMultilightShader_Normal()
        {
            // Update the lighting
            UpdateLighting();

            // Set the base material color of the model
            System.MultilightShader.materialColor.SetValue(MaterialColor4);

            // The global fog switch takes priority; the object's FogEnable value only matters when
            // global fog is on.
            if (System.FogInfo.FogEnable == false) System.MultilightShader.FogEnable.SetValue(0.0f);
            else System.MultilightShader.FogEnable.SetValue(FogEnable);

            // Get the absolute transform of the object if its attached to another one
            if (IsAttached) ObjectMatrix = AttachedObjectAnimator.GetAbsoluteTransform(AttachedToBone.Index) * AttachedObjectAnimator.World;

            // Set up general parameters
            System.MultilightShader.world.SetValue(ObjectMatrix);

            // Under the hood matrix changes
            System.MultilightShader.worldInverseTransposeMatrix.SetValue(ObjectITMatrix);
            worldViewProj = ObjectMatrix * System.CurrentViewMatrix * System.CurrentProjectionMatrix;
            System.MultilightShader.WorldViewProj.SetValue(worldViewProj);

            // Set shadow mapping parameters
            lightTransformMatrix = ObjectMatrix * System.ShadowViewMatrix * System.ShadowProjectionMatrix 
                * System.texScaleBiasMatrix;
            System.MultilightShader.shadowTexTransform.SetValue(lightTransformMatrix);
            worldViewProjLight = ObjectMatrix * System.ShadowViewMatrix * System.ShadowProjectionMatrix;
            System.MultilightShader.worldViewProjLight.SetValue(worldViewProjLight);

            // Set Primitive 
            System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            // Iterate over all the passes for this Material Paradigm
            for (int i = 0; i < System.MultilightShader.Effect.CurrentTechnique.Passes.Count; i++)
            {
                // Start this pass
                System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();

                // Iterate all the Model subparts
                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes.Count; ii++)
                {
                    //texture
                    if (CustomTexture == null)
                        System.MultilightShader.diffuseTexture.SetValue(PieceTextures[ii]);
                    else System.MultilightShader.diffuseTexture.SetValue(CustomTexture);

                    //specular
                    System.MultilightShader.specularPower.SetValue(this.SpecularPower);
                    System.MultilightShader.specularIntensity.SetValue(this.SpecularIntensity);

                    // Apply any per part data that the object has
                    if (UsePerPartData == true)
                    {
                        // Normal-mapped parts are skipped here because the bumped pass draws them;
                        // disabled parts are not drawn at all.
                        if (PartData[ii].IsNormalMapped == true) continue;
                        else if (PartData[ii].Enabled == false) continue;

                        // specular
                        System.MultilightShader.specularPower.SetValue(PartData[ii].SpecularPower);
                        System.MultilightShader.specularIntensity.SetValue(PartData[ii].SpecularIntensity);
                        System.MultilightShader.diffuseTexture.SetValue(PartData[ii].TextureOverride);

                        // color
                        System.MultilightShader.materialColor.SetValue(PartData[ii].AmbientColor);
                        System.MultilightShader.EmmisiveLightColor.SetValue(PartData[ii].EmmissiveColor);
                    }

                    // apply any other per-pass information
                    System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();

                    // Iterate all the Model subpart primatives
                    for (int iii = 0; iii < System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts.Count; iii++)
                    {
                        // Draw this primitive
                        if (System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount > 0)
                        {
                            // Set Transform
                            System.Device.GraphicsDevice.SetVertexBuffer(System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexBuffer);
                            System.Device.GraphicsDevice.Indices = System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].IndexBuffer;
                            System.Device.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexOffset, 0,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].NumVertices,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].StartIndex,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount);
                        }
                    }              
                }
            }
        }

        // Draw the object with bump normal mapping techniques
        internal void DrawWithMultilightShader_Bumped()
        {
            // Exit if this object doesn't have any bumpmapping
            if (UsePerPartData == false) return;

            // Update the lighting
            UpdateLighting();

            // Set the base material color of the model
            System.MultilightShader.materialColor.SetValue(MaterialColor4);

            if (System.FogInfo.FogEnable == false) System.MultilightShader.FogEnable.SetValue(0.0f);
            else System.MultilightShader.FogEnable.SetValue(FogEnable);

            // Get the absolute transform of the object if its attached to another one
            if (IsAttached) ObjectMatrix = AttachedObjectAnimator.GetAbsoluteTransform(AttachedToBone.Index)
                * AttachedObjectAnimator.World;

            // Set up general parameters
            System.MultilightShader.world.SetValue(ObjectMatrix);

            // Under the hood matrix changes
            System.MultilightShader.worldInverseTransposeMatrix.SetValue(ObjectITMatrix);
            worldViewProj = ObjectMatrix * System.CurrentViewMatrix * System.CurrentProjectionMatrix;
            System.MultilightShader.WorldViewProj.SetValue(worldViewProj);

            // Set shadow mapping parameters
            lightTransformMatrix = ObjectMatrix * System.ShadowViewMatrix * System.ShadowProjectionMatrix
                * System.texScaleBiasMatrix;
            System.MultilightShader.shadowTexTransform.SetValue(lightTransformMatrix);
            worldViewProjLight = ObjectMatrix * System.ShadowViewMatrix * System.ShadowProjectionMatrix;
            System.MultilightShader.worldViewProjLight.SetValue(worldViewProjLight);

            // Exit if this object doesn't have any bumpmapping
            if (UsePerPartData == false) return;

            // Set Primitive 
            if (SingleSidedAlpha) System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            else System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            // Iterate over all the passes for this Material Paradigm
            for (int i = 0; i < System.MultilightShader.Effect.CurrentTechnique.Passes.Count; i++)
            {
                // Start this pass
                System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();
                // With single-sided alpha, only pass 0 culls back faces; later passes draw both
                // sides.
                if ((SingleSidedAlpha) && (i != 0)) { System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone; }

                // Iterate all the Model subparts
                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes.Count; ii++)
                {
                    // Only draw this if its a bumpmapped thing
                    if (PartData[ii].IsNormalMapped == true && PartData[ii].OtherTexture != null)
                    {
                        // specular
                        System.MultilightShader.specularPower.SetValue(PartData[ii].SpecularPower);
                        System.MultilightShader.specularIntensity.SetValue(PartData[ii].SpecularIntensity);
                        System.MultilightShader.diffuseTexture.SetValue(PartData[ii].TextureOverride);

                        // color
                        System.MultilightShader.materialColor.SetValue(PartData[ii].AmbientColor);
                        System.MultilightShader.OtherTexture.SetValue(PartData[ii].OtherTexture);
                        System.MultilightShader.EmmisiveLightColor.SetValue(PartData[ii].EmmissiveColor);

                        // apply any other per-pass information
                        System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();

                        // Iterate all the Model subpart primatives
                        for (int iii = 0; iii < System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts.Count; iii++)
                        {
                            // Draw this primitive
                            if (System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount > 0)
                            {
                                // Set Transform
                                System.Device.GraphicsDevice.SetVertexBuffer(System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexBuffer);
                                System.Device.GraphicsDevice.Indices = System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].IndexBuffer;
                                System.Device.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexOffset, 0,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].NumVertices,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].StartIndex,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount);
                            }
                        }
                    }                   
                }
            }
        }

        // Draw the object via the Multilight shader
        internal void DrawWithMultilightShader(bool IsAlphaPass)
        {
            // Update the lighting
            if (System.DrawingShadowMap == false) UpdateLighting();

            // Set Effect
            if (System.DrawingShadowMap == false)
            {
                if (IsAlphaPass == false)
                {
                    if (System.AllowShadowMaps == false)
                    {
                        System.MultilightShader.Effect.CurrentTechnique = 
                            System.MultilightShader.Effect.Techniques["MultipleLights"];
                    }
                    else System.MultilightShader.Effect.CurrentTechnique = 
                        System.MultilightShader.Effect.Techniques["MultipleLightsShadowed"];
                }
                else if (System.AllowShadowMaps == false)
                {
                    System.MultilightShader.Effect.CurrentTechnique = 
                        System.MultilightShader.Effect.Techniques["MultipleLightsAlpha"];
                }
                else System.MultilightShader.Effect.CurrentTechnique = 
                    System.MultilightShader.Effect.Techniques["MultipleLightsAlpha_Shadowed"];
            }
            else
            {
                // GenerateShadowPass picks which of the two shadow-map techniques fills the depth
                // map.
                if ((System.GenerateShadowPass == 1)) 
                    System.MultilightShader.Effect.CurrentTechnique = 
                        System.MultilightShader.Effect.Techniques["GenerateShadowMap20"];
                else System.MultilightShader.Effect.CurrentTechnique = 
                    System.MultilightShader.Effect.Techniques["GenerateShadowMapPass2"];
            }
           

            // Set the base material color of the model
            System.MultilightShader.materialColor.SetValue(MaterialColor4);

            // For now, just remove the emmisive color
            System.MultilightShader.EmmisiveLightColor.SetValue(Color.Black.ToVector4());

            if (System.FogInfo.FogEnable == false) System.MultilightShader.FogEnable.SetValue(0.0f);
            else System.MultilightShader.FogEnable.SetValue(FogEnable);

            // Get the absolute transform of the object if its attached to another one
            if (IsAttached) ObjectMatrix = AttachedObjectAnimator.GetAbsoluteTransform(AttachedToBone.Index)
                * AttachedObjectAnimator.World;

            // Set up general parameters
            System.MultilightShader.world.SetValue(ObjectMatrix);

            // Under the hood matrix changes
            System.MultilightShader.worldInverseTransposeMatrix.SetValue(ObjectITMatrix);
            worldViewProj = ObjectMatrix * System.CurrentViewMatrix * System.CurrentProjectionMatrix;
            System.MultilightShader.WorldViewProj.SetValue(worldViewProj);

            // Set shadow mapping parameters
            lightTransformMatrix = ObjectMatrix * System.ShadowViewMatrix * System.ShadowProjectionMatrix * System.texScaleBiasMatrix;
            System.MultilightShader.shadowTexTransform.SetValue(lightTransformMatrix);
            worldViewProjLight = ObjectMatrix * System.ShadowViewMatrix * System.ShadowProjectionMatrix;
            System.MultilightShader.worldViewProjLight.SetValue(worldViewProjLight);

            // Iterate over all the passes for this Material Paradigm
            for (int i = 0; i < System.MultilightShader.Effect.CurrentTechnique.Passes.Count; i++)
            {
                // Start this pass
                System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();

                // Reset the cull mode
                System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                // First pass is only alpha ones
                if (i == 0)
                {
                    if ((System.Models[ModelNumber].IsAlpha == false) || (SingleSidedAlpha))
                        System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                    else System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                }

                // Iterate all the Model subparts
                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes.Count; ii++)
                {
                    // texture                   
                    if (CustomTexture == null)
                        System.MultilightShader.diffuseTexture.SetValue(PieceTextures[ii]);
                    else System.MultilightShader.diffuseTexture.SetValue(CustomTexture);

                    // specular
                    System.MultilightShader.specularPower.SetValue(this.SpecularPower);
                    System.MultilightShader.specularIntensity.SetValue(this.SpecularIntensity);

                    //specifics
                    if (UsePerPartData == true)
                    {
                        // Ignore doing any normal mapped things with shadows
                        if (PartData[ii].IsNormalMapped == true && System.DrawingShadowMap == false) continue;
                        else if (PartData[ii].Enabled == false) continue;

                        // specular
                        System.MultilightShader.specularPower.SetValue(PartData[ii].SpecularPower);
                        System.MultilightShader.specularIntensity.SetValue(PartData[ii].SpecularIntensity);
                        System.MultilightShader.diffuseTexture.SetValue(PartData[ii].TextureOverride);

                        // color
                        System.MultilightShader.materialColor.SetValue(PartData[ii].AmbientColor);
                        System.MultilightShader.EmmisiveLightColor.SetValue(PartData[ii].EmmissiveColor);
                    }

                    // apply any other per-pass information
                    System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();

                    // Iterate all the Model subpart primatives
                    for (int iii = 0; iii < System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts.Count; iii++)
                    {
                        // Draw this primitive
                        if (System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount > 0)
                        {
                            // Set Transform
                            System.Device.GraphicsDevice.SetVertexBuffer(System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexBuffer);
                            System.Device.GraphicsDevice.Indices = System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].IndexBuffer;
                            System.Device.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexOffset, 0,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].NumVertices,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].StartIndex,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount);
                        }
                    }
                }
            }

            // Return now if we're rendering a shadow map
            if (System.DrawingShadowMap == true) { return; }

            // Exit if this object doesn't have any bumpmapping
            if (UsePerPartData == false) return;

            // Set Effect
            if (IsAlphaPass == false)
            { System.MultilightShader.Effect.CurrentTechnique = System.MultilightShader.Effect.Techniques[System.BumpMapTechnique]; }
            else System.MultilightShader.Effect.CurrentTechnique = System.MultilightShader.Effect.Techniques[System.BumpMapAlphaTechnique];

            // Iterate over all the passes for this Material Paradigm
            for (int i = 0; i < System.MultilightShader.Effect.CurrentTechnique.Passes.Count; i++)
            {
                // Start this pass
                System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();

                // Reset the cull mode
                System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                // First pass is only alpha ones
                if (i == 0)
                {
                    if (SingleSidedAlpha) 
                        System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                    else System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                }

                // Iterate all the Model subparts
                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes.Count; ii++)
                {
                    // Now, only apply the per part specifics if we're in bump mapping draw mode
                    // effects
                    if (PartData[ii].IsNormalMapped == true)
                    {
                        // specular
                        System.MultilightShader.specularPower.SetValue(PartData[ii].SpecularPower);
                        System.MultilightShader.specularIntensity.SetValue(PartData[ii].SpecularIntensity);
                        System.MultilightShader.diffuseTexture.SetValue(PartData[ii].TextureOverride);

                        // color
                        System.MultilightShader.materialColor.SetValue(PartData[ii].AmbientColor);
                        System.MultilightShader.OtherTexture.SetValue(PartData[ii].OtherTexture);

                        // apply any other per-pass information
                        System.MultilightShader.Effect.CurrentTechnique.Passes[i].Apply();

                        // Iterate all the Model subpart primatives
                        for (int iii = 0; iii < System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts.Count; iii++)
                        {
                            // Draw this primitive
                            if (System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount > 0)
                            {
                                // Set Transform
                                System.Device.GraphicsDevice.SetVertexBuffer(System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexBuffer);
                                System.Device.GraphicsDevice.Indices = System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].IndexBuffer;
                                System.Device.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexOffset, 0,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].NumVertices,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].StartIndex,
                                    System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount);
                            }
                        }
                    }
                }
            }
        }

        // Draw the object with shaders and set it up only for being a shadow object
        internal void DrawAsShadow()
        {
            // Get the absolute transform of the object if its attached to another one
            if (IsAttached) ObjectMatrix = AttachedObjectAnimator.GetAbsoluteTransform(AttachedToBone.Index)
                * AttachedObjectAnimator.World;
         
            // Set general parameters
            System.DrawShadowsEffect.Parameters["g_mWorld"].SetValue(ObjectMatrix);

            // Iterate over all the passes for this Material Paradigm
            for (int i = 0; i < System.DrawShadowsEffect.CurrentTechnique.Passes.Count; i++)
            {
                // Start this pass
                System.DrawShadowsEffect.CurrentTechnique.Passes[i].Apply();

                // Reset the cull mode
                System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

                // Iterate all the Model subparts
                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes.Count; ii++)
                {
                    // Iterate all the Model subpart primatives
                    for (int iii = 0; iii < System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts.Count; iii++)
                    {
                        // Draw this primitive
                        if (System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount > 0)
                        {
                            // Set Transform
                            System.Device.GraphicsDevice.SetVertexBuffer(System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexBuffer);
                            System.Device.GraphicsDevice.Indices = System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].IndexBuffer;
                            System.Device.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexOffset, 0,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].NumVertices,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].StartIndex,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount);
                        }
                    }
                }
            }
        }

        // Draw the object with shaders and set it up only for being a shadow overlay object
        internal void DrawAsOverlay()
        {
            // Get the absolute transform of the object if its attached to another one
            if (IsAttached) ObjectMatrix = AttachedObjectAnimator.GetAbsoluteTransform(AttachedToBone.Index)
                * AttachedObjectAnimator.World;
                                              
            // Set general parameters
            System.DrawShadowsEffect.Parameters["g_mWorld"].SetValue(ObjectMatrix);

            // Iterate over all the passes for this Material Paradigm
            for (int i = 0; i < System.DrawShadowsEffect.CurrentTechnique.Passes.Count; i++)
            {
                // Start this pass
                System.DrawShadowsEffect.CurrentTechnique.Passes[i].Apply();

                // Reset the cull mode
                System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                // First pass is only alpha ones
                if (i == 0)
                {
                    if ((System.Models[ModelNumber].IsAlpha == false) || (SingleSidedAlpha))
                        System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                    else System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                }

                // Iterate all the Model subparts
                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes.Count; ii++)
                {
                    // Iterate all the Model subpart primatives
                    for (int iii = 0; iii < System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts.Count; iii++)
                    {
                        // Draw this primitive
                        if (System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount > 0)
                        {
                            // Set Transform
                            System.Device.GraphicsDevice.SetVertexBuffer(System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexBuffer);
                            System.Device.GraphicsDevice.Indices = System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].IndexBuffer;
                            System.Device.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].VertexOffset, 0,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].NumVertices,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].StartIndex,
                                System.Models[ModelNumber].Mesh.Meshes[ii].MeshParts[iii].PrimitiveCount);
                        }
                    }
                }
            }
        }

        // Draw the sky 
        private void DrawSky(ref GameTime gt)
        {
            // Create the part of the world where the skydome should be located
            ObjectMatrix = Matrix.CreateScale(ScaleX, ScaleY, ScaleZ) * Matrix.CreateTranslation(PositionVector);

            // Turn culling off
            System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            // No depth writes, so the sky never hides objects drawn after it.
            System.Device.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            // For each mesh in our model
            for (int i = 0; i < System.Models[ModelNumber].Mesh.Meshes.Count; i++)
            {
                float AspectRatio;
                
                //Iterate thorugh our skydome shader effects
                foreach (Effect cEffect in System.Models[ModelNumber].Mesh.Meshes[i].Effects)
                {
                    System.SkyEffect.Parameters["time_0_X"].SetValue((float)gt.TotalGameTime.TotalMinutes);
                    AspectRatio = 0;
                    // AspectRatio stays 0 for split-screen types other than None and LeftRight,
                    // which gives an invalid perspective matrix.
                    if (LANVANIA3DGraphicsSystem.SplitScreenType == SplitScreenTypes.None)
                            AspectRatio = (float)GameSystem.WindowInfo.ScreenWidth 
                                / (float)GameSystem.WindowInfo.ScreenHeight;

                        // Split by left and right, 1/2 width
                        if (LANVANIA3DGraphicsSystem.SplitScreenType == SplitScreenTypes.LeftRight)
                            AspectRatio = (float)(GameSystem.WindowInfo.ScreenWidth) / 
                                2.0f / (float)GameSystem.WindowInfo.ScreenHeight;

                    // Uses its own projection, a 45 degree field of view (pi/4) with near 1 and
                    // far 50000, so a large sky dome is not clipped by the scene's far plane.
                    System.SkyEffect.Parameters["view_proj_matrix"].SetValue(ObjectMatrix * System.CurrentViewMatrix
                        * Matrix.CreatePerspectiveFieldOfView(0.7853981633974483f, AspectRatio, 1f, 50000.0f));
                    System.SkyEffect.Parameters["view_position"].SetValue(new Vector4(PositionVector, 1));
                }

                // Render our mesh
                System.SkyEffect.CurrentTechnique.Passes[0].Apply();

                for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes[i].MeshParts.Count; ii++)
                {
                    // Draw this primitive
                    if (System.Models[ModelNumber].Mesh.Meshes[i].MeshParts[ii].PrimitiveCount > 0)
                    {
                        // Set Transform
                        System.Device.GraphicsDevice.SetVertexBuffer(System.Models[ModelNumber].Mesh.Meshes[i].MeshParts[ii].VertexBuffer);
                        System.Device.GraphicsDevice.Indices = System.Models[ModelNumber].Mesh.Meshes[i].MeshParts[ii].IndexBuffer;
                        System.Device.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            System.Models[ModelNumber].Mesh.Meshes[i].MeshParts[ii].VertexOffset, 0,
                            System.Models[ModelNumber].Mesh.Meshes[i].MeshParts[ii].NumVertices,
                            System.Models[ModelNumber].Mesh.Meshes[i].MeshParts[ii].StartIndex,
                            System.Models[ModelNumber].Mesh.Meshes[i].MeshParts[ii].PrimitiveCount);
                    }
                }
            }

            // Re-enable culling
            System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            System.Device.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        #endregion

        #region Rendering Method

        // Wrapper function to draw this object
        internal void Draw(ref GameTime gt, bool isAlphaPass)
        {
            // Check if we're drawing shadows or not
            if (System.DrawingShadowMap == true && CastsShadow == false) return;

            // Draw as shadows if that type of draw is selected
            if (System.DrawShadowOverlay == true && GameSystem.UseNewShadowMaps == true)
            {
                // Draw the object as an overlay normally
                if (Animated == true) { DrawAnimated(ref gt); }
                else { DrawAsOverlay(); }
                return;
            }
            else if (System.DrawingShadowMap == true && GameSystem.UseNewShadowMaps == true)
            {
                // Draw the object normally if it is animated
                if (Animated == true) { DrawAnimated(ref gt); }
                else { DrawAsShadow(); }
                return;
            }

            // Otherwise check what type of object it is and draw it as such
            if (IsAvatar == true)
            {
                // Set the world, view, and projection of the avatar
                avatarRenderer.World = ObjectMatrix; 
                avatarRenderer.Projection = System.CurrentProjectionMatrix;
                avatarRenderer.View = System.CurrentViewMatrix;

                // Stop the avatar from animating if its animation is over
                if (avatarRenderer.IsLoaded == true && AvatarAnimationIsCustom == false)
                { AvatarIsAnimating = AvBlendedAnimation.IsAnimating(); }

                // Draw the avatar normally
                if (AvatarAnimationIsCustom == false)
                {
                    // Draw the avatar normally
                    avatarRenderer.Draw(AvBlendedAnimation.BoneTransforms, AvBlendedAnimation.Expression);
                }
                else
                {
                    // Draw with the custom animations instead
                    avatarRenderer.Draw(customAnimations[AvatarCustomAnimationNumber].BoneTransforms, customExpression);
                }
            }
            else if (IsSky == true)
            {
                // Handle the sky
                DrawSky(ref gt);
            }
            else if (Animated == true)
            {
                DrawAnimated(ref gt);
            }
            else
            {
                // Draw this with the Multilight Shader
                DrawWithMultilightShader(isAlphaPass);
            }
        }

        // Draw an animated 3d object 
        internal void DrawAnimated(ref GameTime gt)
        {
            // Set Animation Position
            ObjectAnimator.World = ObjectMatrix;

            // Set Primitive 
            if ((System.Models[ModelNumber].IsAlpha == false) || (SingleSidedAlpha))
                System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            else System.Device.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            // Iterate all the Model subparts
            for (int ii = 0; ii < System.Models[ModelNumber].Mesh.Meshes.Count; ii++)
            {
                // Iterate all the Model subpart effects
                for (int iii = 0; iii < System.Models[ModelNumber].Mesh.Meshes[ii].Effects.Count; iii++)
                {
                    // Set light parameters
                    MyWorldModule.SetUpShaderForAnimatedLighting
                        (System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii]);

                    // Set shadow parameters
                    System.SetUpShaderForAnimatedShadows(System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii]);

                    // Set general parameters
                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Parameters["view"].SetValue
                        (System.CurrentViewMatrix);
                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Parameters["projection"].SetValue
                        (System.CurrentProjectionMatrix);
                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Parameters["ambientLightColor"].SetValue
                        (System.Light_Ambient.Diffuse);
                    // Fixed specular defaults; per-part data below overrides them when enabled.
                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Parameters["specularPower"].SetValue(0.5f);
                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Parameters["specularIntensity"].SetValue(0.05f);
                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Parameters["World"].SetValue(ObjectMatrix);

                    // At this point, set up the shaders used for this part of reality
                    if (UsePerPartData == true)
                    {
                        // Set specifics
                        if ((PartData[ii].IsNormalMapped == true) && (System.DoBumpMapping))
                        {
                            // use the shaders with bumpmapping
                            System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].CurrentTechnique = System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].Techniques["MultipleLightsBump"];
                            System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                Parameters["OtherTexture"].SetValue(PartData[ii].OtherTexture);
                        }
                        else
                        {
                            // use the shaders without bumpmapping
                            System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].CurrentTechnique = System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].Techniques["MultipleLights"];
                        }

                        // Set specific textures
                        System.Models[ModelNumber].Mesh.Meshes[ii].
                            Effects[iii].Parameters["materialColor"].SetValue(PartData[ii].AmbientColor);
                        System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                            Parameters["specularPower"].SetValue(PartData[ii].SpecularPower);
                        System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                            Parameters["specularIntensity"].SetValue(PartData[ii].SpecularIntensity);
                        System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                            Parameters["diffuseTexture"].SetValue(PartData[ii].TextureOverride);
                    }
                    else if (ObjectPartLayers != null)
                    {
                        // Only 4 and 2 layers are handled; any other nonzero count leaves the
                        // technique from the last frame in place.
                        if (ObjectPartLayers[ii].NumberOfLayersUsed != 0)
                        {
                            // Set specific textures
                            if (ObjectPartLayers[ii].NumberOfLayersUsed == 4)
                            {
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["diffuseTexture"].SetValue(ObjectPartLayers[ii].Layer1Texture);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer2Texture"].SetValue(ObjectPartLayers[ii].Layer2Texture);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer3Texture"].SetValue(ObjectPartLayers[ii].Layer3Texture);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer4Texture"].SetValue(ObjectPartLayers[ii].Layer4Texture);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer1Color"].SetValue(ObjectPartLayers[ii].Layer1Color.ToVector4());
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer2Color"].SetValue(ObjectPartLayers[ii].Layer2Color.ToVector4());
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer3Color"].SetValue(ObjectPartLayers[ii].Layer3Color.ToVector4());
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer4Color"].SetValue(ObjectPartLayers[ii].Layer4Color.ToVector4());
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["OtherTexture"].SetValue(ObjectPartLayers[ii].OtherTexture1);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["OtherTexture2"].SetValue(ObjectPartLayers[ii].OtherTexture2);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["OtherTexture3"].SetValue(ObjectPartLayers[ii].OtherTexture3);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["OtherTexture4"].SetValue(ObjectPartLayers[ii].OtherTexture4);
                                if (System.DrawingShadowMap == false)
                                {
                                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].CurrentTechnique
                                        = System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Techniques["DressBody"];
                                }
                                else
                                {
                                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].CurrentTechnique 
                                        = System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Techniques["MakeShadowMap"];
                                }
                            }
                            else if (ObjectPartLayers[ii].NumberOfLayersUsed == 2)
                            {
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["diffuseTexture"].SetValue(ObjectPartLayers[ii].Layer1Texture);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer2Texture"].SetValue(ObjectPartLayers[ii].Layer2Texture);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer1Color"].SetValue(ObjectPartLayers[ii].Layer1Color.ToVector4());
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["Layer2Color"].SetValue(ObjectPartLayers[ii].Layer2Color.ToVector4());
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["OtherTexture"].SetValue(ObjectPartLayers[ii].OtherTexture1);
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].
                                        Parameters["OtherTexture2"].SetValue(ObjectPartLayers[ii].OtherTexture2);
                                if (System.DrawingShadowMap == false)
                                {
                                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].CurrentTechnique 
                                        = System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Techniques["Render2LayerBump"];
                                }
                                else
                                {
                                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].CurrentTechnique
                                        = System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Techniques["MakeShadowMap"];
                                }
                            }
                        }
                        else
                        {
                            if (System.DrawingShadowMap == false)
                            {
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].CurrentTechnique
                                    = System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Techniques["MultipleLights"];
                            }
                            else
                            {
                                System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].CurrentTechnique
                                    = System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Techniques["MakeShadowMap2"];
                            }
                        }
                    }
                    else
                    {
                        // Use the default shaders
                        if ((System.DrawingShadowMap == false) && (System.DrawShadowOverlay == false)) 
                        { System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].CurrentTechnique = System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].Techniques["MultipleLights"]; }
                        else if (System.DrawShadowOverlay == true)
                        {
                            System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].CurrentTechnique = System.Models[ModelNumber].Mesh.Meshes[ii].
                                Effects[iii].Techniques["DrawOverlay"];
                        }
                        else { System.Models[ModelNumber].Mesh.Meshes[ii].
                                       Effects[iii].CurrentTechnique = System.Models[ModelNumber].Mesh.Meshes[ii].
                                       Effects[iii].Techniques["MakeShadowMap2"]; }
                    }

                    // Set the final parameters
                    System.Models[ModelNumber].Mesh.Meshes[ii].Effects[iii].Parameters["worldInverseTransposeMatrix"].SetValue(ObjectITMatrix);
           
                }
            }

            // Render the animated object
            ObjectAnimator.Draw(gt);
        }

        #endregion

        #region Animated Model Methods

        // Create a new animation
        public void CreateAnimation(int Number, string Name, string FileName, bool Loops)
        {
            // Check this object specifics
            if (!Animated) { return; }
            if (!ObjectAnimator.Animations.ContainsKey(Name))
            {
                // Only the first clip in the loaded collection is used.
                ObjectAnimator.Animations.Add(Name, 
                    System.gameSystem.ContentMgr.Load<AnimationInfoCollection>(FileName).Values[0]);
            }

            // Create the animation
            Animations[Number] = new AnimationController(System.gameSystem.Game, ObjectAnimator.Animations[Name]);
            Animations[Number].IsLooping = Loops;
            Animations[Number].SpeedFactor = 1;
            // Every controller reports to the same handler, which only looks at CurrentAnimation.
            Animations[Number].AnimationEnded += new EventHandler(LANVANIA3DObject_AnimationEnded);
            // Created disabled; PlayAnimation turns it on.
            Animations[Number].Enabled = false;
        }

        // Reset the end of an animation
        void LANVANIA3DObject_AnimationEnded(object sender, EventArgs e)
        {
            // Stop the animation
            if (Animations[CurrentAnimation].IsLooping == false)
            {
                Animations[CurrentAnimation].Enabled = false;
                AnimationFinished = true;
            }
        }

        // Return the current time and time duration of the current animation
        public long GetCurrentAnimationTime()
        {
            // Returns 0 when nothing is playing, so 0 cannot tell "at the start" apart from
            // "stopped".
            if ((Animated == true) && (AnimationFinished == false) && (Animations[CurrentAnimation].Enabled))
                return Animations[CurrentAnimation].ElapsedTime;
            return 0;
        }
        public long GetCurrentAnimationDuration()
        {
            if ((Animated == true) && (AnimationFinished == false) && (Animations[CurrentAnimation].Enabled))
                return Animations[CurrentAnimation].Duration;
            return 0;
        }

        // Set the animation speed, default is 1.0
        public void SetAnimationSpeed(int Number, float Speed)
        {
            if (!Animated) { return; }
            Animations[Number].SpeedFactor = Speed;
        }

        // Play the animation
        public void PlayAnimation(int Number)
        {
            if (!Animated) { return; }

            // Stop current animation
            if (!AnimationFinished) { 
                // Errors are ignored so that stopping a missing controller does not block starting
                // the new one.
                try { Animations[CurrentAnimation].Enabled = false; }
                catch { }
            }
            
            // Start this animation
            Animations[Number].ElapsedTime = 0;
            Animations[Number].Enabled = true;

            // Set all bones for managment by the animation
            for (int i = 0; i < ObjectAnimator.BonePoses.Count; i++)
            {
                ObjectAnimator.BonePoses[i].CurrentController = Animations[Number];
                ObjectAnimator.BonePoses[i].CurrentBlendController = null;
            }
            AnimationFinished = false;
            CurrentAnimation = Number;
        }
        public bool IsAnimationPlaying()
        {
            return !AnimationFinished;
        }

        #endregion

        #region LANVANIA 3D Model Texture and SubPart Editing Methods

        // Set the 3d object's model number for the 3d object model list
        public void SetModel(int MNumber, bool UseSubParts)
        {
            ModelNumber = MNumber;

            // Save this setting
            UsePerPartData = UseSubParts;
            
            // Store animation status
            Animated = System.Models[ModelNumber].Animated;

            // Create animation stuff if the object is animated
            if (Animated)
            {
                // Reset animation references
                if (Animations != null) { Animations = null; }
                // A new array drops all earlier controllers, so CreateAnimation has to be called
                // again after changing the model.
                Animations = new AnimationController[20];

                // Set some specifics to it
                Effect myEffect = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Effect>("Effects\\AnimateMaterialShader30");
                myEffect.CurrentTechnique = myEffect.Techniques["MultipleLights"];
                // Animated models always get per-part data, whatever UseSubParts says. Enabled
                // stays false in this branch, but DrawAnimated does not check it.
                PartData = new PerPartData[System.Models[ModelNumber].Mesh.Meshes.Count];
                for (int i = 0; i < System.Models[ModelNumber].Mesh.Meshes.Count; i++)
                {
                    ModelMesh myMesh = System.Models[ModelNumber].Mesh.Meshes[i];
                    for (int ii = 0; ii < myMesh.MeshParts.Count; ii++)
                    {
                        // A part whose effect was already replaced by an earlier SetModel keeps
                        // that effect and takes its texture from it; other errors skip the part.
                        try
                        {
                            ModelMeshPart cPart = myMesh.MeshParts[ii];
                            if (!(cPart.Effect is BasicPaletteEffect))
                            {
                                PartData[i].TextureOverride = cPart.Effect.Parameters["diffuseTexture"].GetValueTexture2D();
                                PartData[i].AmbientColor = Vector4.One;
                                PartData[i].Name = System.Models[ModelNumber].Mesh.Meshes[i].Name;
                                continue;
                            }
                            BasicPaletteEffect myBasicEffect = (BasicPaletteEffect)cPart.Effect;

                            // Each part gets its own clone so the object's parameters do not
                            // conflict. This replaces the effect on the shared model, so it runs
                            // once per object that uses this model.
                            cPart.Effect = myEffect.Clone();
                            cPart.Effect.Parameters["diffuseTexture"].SetValue(myBasicEffect.Texture);
                            cPart.Effect.Parameters["view"].SetValue(System.ViewMatrix1);
                            cPart.Effect.Parameters["projection"].SetValue(System.ProjectionMatrix1);
                            cPart.Effect.Parameters["materialColor"].SetValue(Vector4.One);

                            // Assign per-part data to the thingy
                            PartData[i].TextureOverride = myBasicEffect.Texture;
                            PartData[i].AmbientColor = Vector4.One;
                            PartData[i].EmmissiveColor = Vector4.Zero;
                            PartData[i].SpecularPower = 0;
                            PartData[i].SpecularIntensity = 0;
                            PartData[i].IsNormalMapped = false;
                            PartData[i].Name = System.Models[ModelNumber].Mesh.Meshes[i].Name;

                            // The original effect is disposed once its texture has been copied
                            // out, so the part can never go back to it.
                            myBasicEffect.Dispose();
                        }
                        catch { }
                    }
                }


                // Clear out old animators
                if (ObjectAnimator != null)
                {
                    ObjectAnimator = null;
                }
                ObjectAnimator = new ModelAnimator(System.gameSystem.Game, System.Models[ModelNumber].Mesh);
                // Taken out of Game.Components so the game does not update or draw it on its own;
                // Update and DrawAnimated call it directly.
                System.gameSystem.Game.Components.Remove(ObjectAnimator);
                ObjectAnimator.Visible = false;
                ObjectAnimator.Enabled = false;
                return;
            }

            // Return if this model also isn't able to use a basic effect
            if (System.Models[ModelNumber].HasBasicEffect == false)
            {
                return;
            }

            // Create the individual texture pieces, one for each possible part of the model such as windows and curtains
            if (PieceTextures == null || PieceTextures.Length < System.Models[ModelNumber].Mesh.Meshes.Count)
            {
                PieceTextures = new Texture2D[System.Models[ModelNumber].Mesh.Meshes.Count];
            }

            // Make the model-part data buiffer, which holds Per Sub-Mesh values such as texttures and color
            if (UseSubParts)
                PartData = new PerPartData[System.Models[ModelNumber].Mesh.Meshes.Count];

            // Set the textures to it 
            for (int i = 0; i < System.Models[ModelNumber].Mesh.Meshes.Count; i++)
            {
                PieceTextures[i] = System.Models[ModelNumber].DefaultTextures[i];

                // Set the model-part data buffer, which holds Per Sub-Mesh values 
                // such as texttures and color
                if (UseSubParts)
                {
                    PartData[i].TextureOverride = System.Models[ModelNumber].DefaultTextures[i];
                    PartData[i].AmbientColor = Vector4.One;
                    PartData[i].EmmissiveColor = Vector4.Zero;
                    PartData[i].SpecularPower = 0;
                    PartData[i].SpecularIntensity = 0;
                    PartData[i].IsNormalMapped = false;
                    PartData[i].Name = System.Models[ModelNumber].Mesh.Meshes[i].Name;
                    PartData[i].Enabled = true;
                }
            }
        }

        // Returns the number of a part by its name via searching
        public int GetPartNumberFromName(string SearchName)
        {
            // Returns -1 when no part has that name; the SetPart methods index directly and throw
            // on -1.
            for (int i = 0; i < System.Models[ModelNumber].Mesh.Meshes.Count; i++)
            {
                if (PartData[i].Name == SearchName) return i;
            }
            return -1;
        }

        // Set the specular settings for all parts
        public void SetSpecularForAllParts(float Intensity, float Power)
        {
            // Set the model-part data buffer, which holds Per Sub-Mesh values 
            // such as texttures and color
            for (int i = 0; i < System.Models[ModelNumber].Mesh.Meshes.Count; i++)
            {
                PartData[i].SpecularIntensity = Intensity;
                PartData[i].SpecularPower = Power;
            }
        }

        // Set the specular settings for the 3d object
        public void SetPartSpecular(int PartNumber, float Intensity, float Power)
        {
            PartData[PartNumber].SpecularIntensity = Intensity;
            PartData[PartNumber].SpecularPower = Power;
            
        }

        // Set the emmissive color for a 3d object part
        public void SetPartEmmissive(int PartNumber, Color NewColor)
        {
            PartData[PartNumber].EmmissiveColor = NewColor.ToVector4();   
        }

        // Set a parts enabled state
        public void SetPartEnabled(int PartNumber, bool enable)
        {
            PartData[PartNumber].Enabled = enable;
        }

        // Set the emmissive color for a 3d object part
        public void SetPartEmmissive(int PartNumber, float r, float g, float b, float a)
        {
            PartData[PartNumber].EmmissiveColor = new Vector4(r, g, b, a);
        }

        // Set a custom texture for a 3d object part
        public void SetPartTextureFromPool(int PartNumber, int TextureNumber)
        {
            PartData[PartNumber].TextureOverride = System.TexturePool[TextureNumber];
        }

        // Set a custom texture for a 3d object part
        public void SetPartTexture(int PartNumber, Texture2D NewTexture)
        {
            PartData[PartNumber].TextureOverride = NewTexture;
        }

        // Set a custom normal mapped texture for a 3d object part
        public void SetPartOtherTextureBumpMapped(int PartNumber, Texture2D NewTexture)
        {
            PartData[PartNumber].IsNormalMapped = true;
            // Only this overload sets HasBumpmapping; the pool version does not.
            PartData[PartNumber].OtherTexture = NewTexture;
            this.HasBumpmapping = true;
        }

        // Set a custom normal mapped texture for a 3d object part
        public void SetPartOtherTextureBumpMappedFromPool(int PartNumber, int TextureNumber)
        {
            PartData[PartNumber].IsNormalMapped = true;
            PartData[PartNumber].OtherTexture = System.TexturePool[TextureNumber];
        }

        // Set a normal map on/off
        public void SetPartOtherTextureBumpMappedOff(int PartNumber)
        {
            PartData[PartNumber].IsNormalMapped = false;
        }
        public void SetPartOtherTextureBumpMappedOn(int PartNumber)
        {
            PartData[PartNumber].IsNormalMapped = true;
        }

        // Set the amount of ambient lighting for a 3d object part
        public void SetPartAmbientColor(int PartNumber, Color NewColor)
        {
            PartData[PartNumber].AmbientColor = NewColor.ToVector4();
        }
        public void SetPartAmbientColor(int PartNumber, float r, float g, float b, float a)
        {
            PartData[PartNumber].AmbientColor = new Vector4(r, g, b, a);
        }

        // Set the material color for the object
        public void SetMaterialColor(float r, float g, float b)
        {
            // Takes effect at the next UpdateLighting, which the draw methods call.
            MaterialColor.X = r;
            MaterialColor.Y = g;
            MaterialColor.Z = b;
        }

        public void SetAlpha(float a)
        {
            // Set the parameter
            AlphaAmount = a;
        }


        #endregion

        #region Miscallenous Public Methods

        // Update the distance to the camera
        internal void UpdateDistanceToCamera()
        {
            // Calculate distance
            Vector3.Distance(ref this.PositionVector, ref System.CurrentCameraVector, out DistanceFromCamera);
            DistanceFromCamera = Math.Abs(DistanceFromCamera) + AlterCameraDistance;
        }

        // Update Animation If one is going
        internal void Update(ref GameTime gameTime)
        {
            // Update animated objects
            if (Animated == true)
            {
                // Animated models update their own animator here because it is not in
                // Game.Components.
                ObjectAnimator.Update(gameTime);
            }

            // update avatar stuff
            if ((IsAvatar == true) && (avatarRenderer.IsLoaded == true))
            {
                // Update the bone positions for this avatar
                if (AvatarAnimationIsCustom == false)
                {
                    AvBlendedAnimation.Update(gameTime.ElapsedGameTime, false);

                    // Receive animation status
                    AvatarIsAnimating = AvBlendedAnimation.IsAnimating();
                }
                else
                {
                    // Set any bones only if a custom animation is playing
                    AvatarIsAnimating = true;
                    customAnimations[AvatarCustomAnimationNumber].Update(gameTime.ElapsedGameTime, false);

                    // Transition back to the regular animation if this custom animation is over
                    if (customAnimations[AvatarCustomAnimationNumber].CurrentPosition == customAnimations[AvatarCustomAnimationNumber].Length)
                    {
                        AvatarIsAnimating = false;
                        AvatarAnimationIsCustom = false;
                        // Goes back to the first preloaded preset, blending from the last custom
                        // pose, so slot 0 must hold an animation.
                        this.AvBlendedAnimation.Play(ref AvatarLoadedAnimations[0]);
                        this.AvBlendedAnimation.SetBlendFromCustom(customAnimations[AvatarCustomAnimationNumber].BoneTransforms);
                        AvatarIsAnimating = true;
                    }
                }
            }
        }

        // Set a custom texture for the model
        internal void SetCustomTexture(Texture2D NewTexture)
        {
            CustomTexture = NewTexture;
        }

        // Quick Method to detect if 3d object is on screen
        internal bool IsOnScreen(ref BoundingFrustum ScreenFrustrum)
        {
            // Objects flagged NoCullInDraw skip both the distance test and the frustum test.
            if (NoCullInDraw == true) return true;

            // Perform a disance check if need be
            if (DrawDistance > 0)
            {
                Vector3.Distance(ref System.CurrentCameraVector, ref this.PositionVector, out d);
                d = Math.Abs(d);
                if (d > DrawDistance) return false;
            }

            // Perform frustrum-drawing sphere culling
            ScreenFrustrum.Contains(ref DrawingCullingSphere, out ct);
            // Intersecting counts as on screen, so only spheres fully outside the frustum are
            // culled.
            if (ct == ContainmentType.Disjoint) { return false; }

            // If we got this far, it must mean that it's on screen
            return true;
        }

        #endregion

        #region Math and Collision Helpers

        // Return the ray and plane intersection if it's collidable
        private static Vector3 RayDirection = Vector3.Zero;
        private static Vector3 TestVectorA = Vector3.Zero;
        private static Vector3 TestVectorB = Vector3.Zero;

        /// <summary>
        /// Returns the height an object would be at for being stood on at a position in this object, return -1100 if no height
        /// </summary>
        /// <param name="RayStart"></param>
        /// <param name="RayEnd"></param>
        /// <returns></returns>
        public float GetStandOnHeight(ref Vector3 RayStart, ref Vector3 RayEnd)
        {
            // If there's no collision mesh, return -1100
            if (System.Models[ModelNumber].CollisionMesh == null) return -1100;

            // Perform a ray interception
            Matrix.Invert(ref ObjectMatrix, out m);
            Vector3.Transform(ref RayStart, ref m, out TestVectorA);
            Vector3.Transform(ref RayEnd, ref m, out TestVectorB);

            // First, test sphere to see if the ray intersects the model at all
            CollisionSphere.Contains(ref RayStart, out ct);
            Vector3.Subtract(ref RayEnd, ref RayStart, out RayDirection);
            if ((ct == ContainmentType.Disjoint) && (CollisionSphere.Contains(RayEnd) == ContainmentType.Disjoint)
                && !(CollisionSphere.Intersects(new Ray(RayStart, Vector3.Normalize(RayDirection))) <= RayDirection.Length())) 
                return -1100; 

            if (System.Models[ModelNumber].collision_mesh.PointIntersect(ref TestVectorA, ref TestVectorB,
                ref Distance, ref IntersectPosition, ref IntersectNormal))
            {
                // Return this objects Y position
                Vector3.Transform(ref IntersectPosition, ref ObjectMatrix, out TestVectorA);
                return TestVectorA.Y;
            }
            return -1100;
        }

        // Returns the distance to an object hit by this ray, return 1000 if none
        public float GetRayHitDistance(ref Vector3 RayStart, ref Vector3 RayEnd)
        {
            // If there's no collision mesh, return 1000
            if (System.Models[ModelNumber].CollisionMesh == null) return 1000;

            // Perform a ray interception
            Matrix.Invert(ref ObjectMatrix, out m);
            Vector3.Transform(ref RayStart, ref m, out TestVectorA);
            Vector3.Transform(ref RayEnd, ref m, out TestVectorB);
            if (System.Models[ModelNumber].collision_mesh.PointIntersect(ref TestVectorA, ref TestVectorB,
                ref Distance, ref IntersectPosition, ref IntersectNormal))
            {
                return Distance;
            }
            return 1000;
        }

        // Returns true if the collision box collidable with this object
        public bool IsCollisionBoxIntersecting(ref LANVANIA3DCollisionBox CBox, ref Vector3 OldPosition, ref Vector3 NewPosition)
        {
            // If there's no collision mesh, return false
            if (System.Models[ModelNumber].CollisionMesh == null) return false;

            // Perform a ray interception
            Matrix.Invert(ref ObjectMatrix, out m);
            Vector3.Transform(ref OldPosition, ref m, out TestVectorA);
            Vector3.Transform(ref NewPosition, ref m, out TestVectorB);

            // Do a very very fast test to see if the test actors bounding sphere hits this object's culling (collision) sphere
            if (CBox.Collision(ref NewPosition, ref CollisionSphere) == false)
            {
                return false;
            }

            // Otherwise, return whether there was an intersect
           
            return System.Models[ModelNumber].collision_mesh.BoxIntersect(ref CBox.Box, ref TestVectorA, ref TestVectorB, 
                ref Distance, ref IntersectPosition, ref IntersectNormal);
        }

        // Returns true if the collision box collidable with this object's drawing culling sphere
        public bool IsCollisionBoxIntersectingCullingSphere(ref LANVANIA3DCollisionBox CBox, 
            ref Vector3 OldPosition, ref Vector3 NewPosition)
        {
            // Do a very very fast test to see if the test actors bounding sphere hits this objects culling (collision) sphere
            if (CBox.Collision(ref NewPosition, ref CollisionSphere) == false)
            {
                return false;
            }

            return true;
        }

        // Returns true if the spheres collide with each other
        public bool AreCollisionSpheresIntersecting(ref BoundingSphere bs)
        {
            // Any overlap counts, including containment.
            CollisionSphere.Contains(ref bs, out ReturnedContainmentType);
            if (ReturnedContainmentType == ContainmentType.Disjoint)
                return false;
            return true;
        }
        /// <summary>
        /// Both radii are multiplied by Fudge; for example, radii 2 and 3 with Fudge 1.5 become 3
        /// and 4.5. A Fudge below 1 shrinks them.
        /// </summary>
        public bool AreCollisionSpheresIntersecting(ref BoundingSphere bs, float Fudge)
        {
            // Do slow math to make the spheres extra huge if need 
            c1.Center = CollisionSphere.Center;
            c1.Radius = CollisionSphere.Radius *Fudge ;
            c2.Center = bs.Center;
            c2.Radius = bs.Radius * Fudge;
            c1.Contains(ref c2, out ReturnedContainmentType);
            if (ReturnedContainmentType == ContainmentType.Disjoint)
                return false;
            return true;
        }

        // Return the matrix that defines this objects position and orientation
        public Matrix GetMatrix()
        {
            return ObjectMatrix;
        }
        public void GetMatrix(ref Matrix OutMatrix)
        {
            OutMatrix = ObjectMatrix;
        }
        /// <summary>
        /// Sets ObjectMatrix directly without updating the inverse transpose, the spheres or the
        /// position fields; the next UpdateMatrix replaces it.
        /// </summary>
        public void SetMatrix(ref Matrix InMatrix)
        {
            ObjectMatrix = InMatrix;
        }
        public void SetMatrix(Matrix InMatrix)
        {
            ObjectMatrix = InMatrix;
        }

        // Return the 3D Object Number
        public int GetNumber()
        {
            return Number;
        }

        #endregion

        #region LANVANIA 3D Object Avatar Related Methods

        // For playing preset avatar animations 
        public void PlayPresetAvatarAnimation(AvatarAnimationPreset Which)
        {
            this.AvatarAnimationIsCustom = false;
            // Loads each preset only once, using the preset's value as the index into the 100-slot
            // cache.
            if (AvatarLoadedAnimations[(int)Which] == null)
                AvatarLoadedAnimations[(int)Which] = new AvatarAnimation(Which);
            AvBlendedAnimation.Play(ref AvatarLoadedAnimations[(int)Which]);
        }

        // Preload a preset avatar animation
        public void PreloadPresetAvatarAnimation(AvatarAnimationPreset Which)
        {
            AvatarLoadedAnimations[(int)Which] = new AvatarAnimation(Which);
        }

        // Preload a custom animation
        public void PreloadCustomAvatarAnimation(int Which, string Name)
        {
            // Load the actual animation data first
            CustomAvatarAnimation.CustomAvatarAnimationData cAniData = 
                System.gameSystem.ContentMgr.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(Name);
            // Which must be below 10, the size of customAnimations.
            customAnimations[Which] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(cAniData.Name,
                cAniData.Length, cAniData.Keyframes);
        }

        // Play a custom animation
        public void PlayCustomAvatarAnimation(int Which)
        {
            // Drawing and Update switch to the custom player at once, so customAnimations[Which]
            // must have been preloaded.
            this.AvatarAnimationIsCustom = true;
            customAnimations[Which].CurrentPosition = TimeSpan.Zero;
            AvatarCustomAnimationNumber = Which;

            // Stop any old blended animations
            if (AvBlendedAnimation != null) AvBlendedAnimation.Stop();
        }

        // Return if the avatar is male or female
        public bool IsAvatarMale()
        {
            if (DescriptionOfAvatar.BodyType == AvatarBodyType.Male)
                return true;
            return false;
        }
    
        // Change the avatar
        public void ChangeAvatar(AvatarDescription NewDescription)
        {
            // When the description fails to build a renderer, a random avatar takes its place so
            // the object still has a working renderer.
            try
            {
                DescriptionOfAvatar = NewDescription;
                avatarRenderer = new AvatarRenderer(NewDescription, true);
                AvAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
                AvBlendedAnimation = new AvatarBlendedAnimation(AvAnimation);

                // Make them start off not moving (prevent the basic test case)
                AvatarIsAnimating = true;
            }
            catch
            {
                // Assume this avatar has been cut and editted incorrectly, use a random avatar
                DescriptionOfAvatar = AvatarDescription.CreateRandom();
                avatarRenderer = new AvatarRenderer(DescriptionOfAvatar, true);
                AvAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
                AvBlendedAnimation = new AvatarBlendedAnimation(AvAnimation);

                // Make them start off not moving (prevent the basic test case)
                AvatarIsAnimating = true;
            }
        }

        #endregion
    }
}
