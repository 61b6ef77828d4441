/*
 * Wraps a shader effect and caches handles to its named parameters so that callers can set them
 * each frame without looking them up by name. Reload runs the empty ResetParameters and then
 * GetParameters, which fills every public handle and the Lights table from the current effect. The
 * SetLight methods write into one of eight light structs through that table. This means the effect
 * must be assigned and Reload must run before any setter is used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class LANVANIA3DShader_Multilight
    {
        // Basic 3D shader parameters
        protected Effect effect;
        /// <summary>
        /// GetParameters fills these handles. They stay null until Reload runs with a non-null
        /// effect, and any name the effect lacks is left null.
        /// </summary>
        public EffectParameter world, view, projection, cameraPosition;
        public EffectParameter ambientLightColor, EmmisiveLightColor, numLights;
        public EffectParameter diffuseTexture, OtherTexture, materialColor;
        public EffectParameter specularPower, specularIntensity, specularTexEnabled;
        public EffectParameter fogNear, fogFar, fogAltitudeScale, fogThinning, fogColor, FogEnable;
        public EffectParameter shadowMap, shadowTexTransform, ShadowMapLightPosition, worldViewProjLight, WorldViewProj;
        public EffectParameter GrassFadeStart, GrassFadeStop, shadowMap2;
        public EffectParameter worldInverseTransposeMatrix;

        //other parameters
        internal EffectParameter[,] Lights = new EffectParameter[8, 8];

        //properties

        public Effect Effect
        {
            get { return this.effect; }
        }

        /// <summary>
        ///  Returns true if the effect is valid (not null)
        /// </summary>
        public bool Valid
        {
            get { return this.effect != null; }
        }

        /// <summary>
        /// Drops the reference without disposing the effect, so Valid then returns false. The
        /// cached parameter handles are left as they were.
        /// </summary>
        public void SetEffectInvalid()
        {
            this.effect = null;
        }

        public int NumberOfTechniques
        {
            // Reads through effect with no null check, so call this only while Valid is true.
            get { return this.effect.Techniques.Count; }
        }

        public int CurrentTechnique
        {
            // The value is an index into the effect's technique list. This property can only be
            // set, not read.
            set { this.effect.CurrentTechnique = this.effect.Techniques[value]; }
        }

        public EffectTechnique GetTechnique(string techniqueName)
        {
            return this.effect.Techniques[techniqueName];
        }

        private void SetValue(EffectParameter param, Matrix newMatrix)
        {
            param.SetValue(newMatrix);
        }

        private void SetValue(EffectParameter param, Vector3 newVector)
        {
            param.SetValue(newVector);
        }

        private void SetValue(EffectParameter param, Color newColor)
        {
            // The color is sent as a Vector4 with each channel scaled to 0 to 1, for example
            // Color.White becomes (1,1,1,1).
            param.SetValue(newColor.ToVector4());
        }

        private void SetValue(EffectParameter param, float newValue)
        {
            param.SetValue(newValue);
        }

        private void SetValue(EffectParameter param, Texture2D newValue)
        {
            param.SetValue(newValue);
        }



        /// <summary>
        /// Initializes the shader variables/effects/textures
        /// </summary>
        /// <param name="e">The effect to use</param>
        public LANVANIA3DShader_Multilight(Effect e)
        {
            this.effect = e;
            // Looks up the handles at once, so the setters can be used as soon as construction
            // finishes.
            Reload();
        }

        /// <summary>
        /// Leaves the effect and all handles null. A subclass constructor assigns effect and then
        /// calls Reload itself.
        /// </summary>
        public LANVANIA3DShader_Multilight()
        {
        }

        public void Dispose()
        {
            if (effect != null)
            {
                // Any exception from Dispose is swallowed. Either way the reference is cleared, so
                // Valid is false afterwards.
                try
                {
                    effect.Dispose();
                }
                catch (Exception)
                {
                }
            }
            effect = null;
        }

        public void Reload()
        {
            // ResetParameters does nothing, so a reload amounts to a fresh GetParameters call
            // against the current effect.
            ResetParameters();
            GetParameters();
        }

        protected void ResetParameters()
        {
        }

        /// <summary>
        /// Retrieves parameters for each shader variable
        /// </summary>
        protected virtual void GetParameters()
        {
            // With no effect, the handles from any earlier call are kept.
            if (effect == null)
                return;

            this.world = effect.Parameters["World"];
            this.view = effect.Parameters["view"];
            this.projection = effect.Parameters["projection"];
            this.cameraPosition = effect.Parameters["cameraPosition"];
            this.ambientLightColor = effect.Parameters["ambientLightColor"];
            this.EmmisiveLightColor = effect.Parameters["EmmisiveLightColor"];
            this.numLights = effect.Parameters["numLights"];
            this.diffuseTexture = effect.Parameters["diffuseTexture"];
            this.OtherTexture = effect.Parameters["OtherTexture"];
            this.materialColor = effect.Parameters["materialColor"];
            this.specularPower = effect.Parameters["specularPower"];
            this.specularIntensity = effect.Parameters["specularIntensity"];
            this.specularTexEnabled = effect.Parameters["specularTexEnabled"];
            this.fogAltitudeScale = effect.Parameters["fogAltitudeScale"];
            this.fogColor = effect.Parameters["fogColor"];
            this.fogFar = effect.Parameters["fogFar"];
            this.fogNear = effect.Parameters["fogNear"];
            this.fogThinning = effect.Parameters["fogThinning"];
            this.FogEnable = effect.Parameters["FogEnable"];
            this.shadowMap = effect.Parameters["shadowMap"];
            this.shadowTexTransform = effect.Parameters["shadowTexTransform"];
            this.worldInverseTransposeMatrix = effect.Parameters["worldInverseTransposeMatrix"];
            this.ShadowMapLightPosition = effect.Parameters["ShadowMapLightPosition"];
            this.worldViewProjLight = effect.Parameters["worldViewProjLight"];
            this.WorldViewProj = effect.Parameters["WorldViewProj"];
            this.GrassFadeStart = effect.Parameters["GrassFadeStart"];
            this.GrassFadeStop = effect.Parameters["GrassFadeStop"];
            this.shadowMap2 = effect.Parameters["shadowMap2"];
            // The effect must declare a "lights" array with at least eight elements. Each element
            // is a struct holding all eight named members, and the lookup is repeated for every
            // member.
            for (int i = 0; i < 8; i++)
            {
                this.Lights[i, 0] = effect.Parameters["lights"].Elements[i].StructureMembers["color"];
                this.Lights[i, 1] = effect.Parameters["lights"].Elements[i].StructureMembers["position"];
                this.Lights[i, 2] = effect.Parameters["lights"].Elements[i].StructureMembers["falloff"];
                this.Lights[i, 3] = effect.Parameters["lights"].Elements[i].StructureMembers["range"];
                this.Lights[i, 4] = effect.Parameters["lights"].Elements[i].StructureMembers["IsDirectional"];
                this.Lights[i, 5] = effect.Parameters["lights"].Elements[i].StructureMembers["direction"];
                this.Lights[i, 6] = effect.Parameters["lights"].Elements[i].StructureMembers["theta"];
                this.Lights[i, 7] = effect.Parameters["lights"].Elements[i].StructureMembers["phi"];
            }
        }

        public void SetLightColor(int Which, Color c)
        {
            // Which must be 0 to 7 to fit the Lights table, and Reload must already have filled
            // it.
            this.Lights[Which, 0].SetValue(c.ToVector4());
        }
        public void SetLightColor(int Which, Vector4 c)
        {
            this.Lights[Which, 0].SetValue(c);
        }
        public void SetLightColor(int Which, ref Vector4 c)
        {
            // This writes the same color member as the other two overloads.
            this.Lights[Which, 0].SetValue(c);
        }

        public void SetLightPosition(int Which, Vector4 Position)
        {
            // The full Vector4 is written, so the caller decides the w component.
            this.Lights[Which, 1].SetValue(Position);
        }

        public void SetLightPosition(int Which, ref Vector4 Position)
        {
            this.Lights[Which, 1].SetValue(Position);
        }

        public void SetLightDirection(int Which, ref Vector3 Direction)
        {
            // The direction is widened with w set to 0, so (0,-1,0) becomes (0,-1,0,0).
            this.Lights[Which, 5].SetValue(new Vector4(Direction, 0.0f));
        }
        
        public void SetLightTheta(int Which, float Theta)
        {
            this.Lights[Which, 6].SetValue(Theta);
        }

        public void SetLightPhi(int Which, float Phi)
        {
            this.Lights[Which, 7].SetValue(Phi);
        }
        
        public void SetLightFallOff(int Which, float FallOff)
        {
            this.Lights[Which, 2].SetValue(FallOff);
        }

        public void SetLightRange(int Which, float Range)
        {
            this.Lights[Which, 3].SetValue(Range);
        }

        public void SetLightIsDirectional(int Which, float Enable)
        {
            // The member is set as a float, so the caller passes a number such as 1 or 0 rather
            // than a bool.
            this.Lights[Which, 4].SetValue(Enable);
        }
    }
}
