/*
 * Loads the effect at Content\Shaders\Parallax through the supplied ContentManager, keeps handles
 * to its named parameters in public fields and selects the LANVANIAPointOnly technique. The
 * constructor calls Reload, which loads the effect, runs ResetParameters (currently empty) and
 * then GetParameters. Subclasses override GetParameters to fetch extra parameters from their own
 * effects. Valid reports whether an effect is held, and SetEffectInvalid clears it.
 * NumberOfTechniques and GetTechnique read the effect directly, so they need a loaded effect.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace TalviTro
{
    /// <summary>
    /// This class is used for a generic shader
    /// </summary>
    public class LANVANIA3DDefaultShader
    {
        /// <summary>
        /// Asset name relative to the content manager's root directory, written without a file
        /// extension as ContentManager.Load expects.
        /// </summary>
        public const string Filename = "Content\\Shaders\\Parallax";

        ContentManager cm;
        protected Effect effect;

        /// <summary>
        /// Every handle is looked up again by name on each Reload, so handles kept elsewhere still
        /// belong to the effect that was loaded before.
        /// </summary>
        public EffectParameter matWorld;    // matrix the shader uses
        public EffectParameter matWorldIT;
        public EffectParameter View;
        public EffectParameter Projection;
        public EffectParameter CameraPosition;
        public EffectParameter NumberOfLights;
        /// <summary>
        /// Five point lights, each described by a position, a color and a range, follow the same
        /// naming pattern with the light number embedded.
        /// </summary>
        public EffectParameter vecLightPoint1Position;
        public EffectParameter vecLightPoint1Color;       
        public EffectParameter LightPoint1Range;
        public EffectParameter vecLightPoint2Position;
        public EffectParameter vecLightPoint2Color;
        public EffectParameter LightPoint2Range;
        public EffectParameter vecLightPoint3Position;
        public EffectParameter vecLightPoint3Color;
        public EffectParameter LightPoint3Range;
        public EffectParameter vecLightPoint4Position;
        public EffectParameter vecLightPoint4Color;
        public EffectParameter LightPoint4Range;
        public EffectParameter vecLightPoint5Position;
        public EffectParameter vecLightPoint5Color;
        public EffectParameter LightPoint5Range;
        public EffectParameter AmbientColor;
        public EffectParameter ColorMap;
        public EffectParameter BumpMap;
        
	    public EffectParameter NoPoints;

        /// <summary>
        /// Must match a technique name in the effect file, because GetParameters makes it the
        /// current technique by indexing with this name.
        /// </summary>
        private string TechniqueName { get { return "LANVANIAPointOnly"; } }

        public Effect Effect
        {
            get { return effect; }
        }

        /// <summary>
        /// Indicates whether this shader is valid and loaded
        /// </summary>
        public bool Valid { get { return (effect != null); } }

        
        /// <summary>
        /// Sets Effect to Null
        /// </summary>
        public void SetEffectInvalid()
        {
            effect = null;
        }


        /// <summary>
        /// Gets the number of techniques in the shader
        /// </summary>
        public int NumberOfTechniques
        {
            get { return effect.Techniques.Count; }
        }

        /// <summary>
        /// Gets the technique with the given name
        /// </summary>
        /// <param name="techniqueName">The name of the technique</param>
        /// <returns>the technique</returns>
        public EffectTechnique GetTechnique(string techniqueName)
        {
            // Indexes the technique collection by name, so the name must exist in the loaded
            // effect.
            return effect.Techniques[techniqueName];
        }

        void SetValue(EffectParameter param, Matrix newMatrix)
        {
            param.SetValue(newMatrix);
        }

        void SetValue(EffectParameter param, Vector3 newVector)
        {
            param.SetValue(newVector);
        }

        void SetValue(EffectParameter param, Color newColor)
        {
            // The color is sent as a Vector4 with components in 0..1, so the matching shader
            // parameter must be a four-component float.
            param.SetValue(newColor.ToVector4());
        }

        void SetValue(EffectParameter param, float newValue)
        {
            param.SetValue(newValue);
        }

        void SetValue(EffectParameter param, Texture2D newValue)
        {
            param.SetValue(newValue);
        }




        /// <summary>
        /// Initialises a new instance of a LANVANIA3DDefaultShader object
        /// </summary>
        /// <param name="cmp">the content manager that manages this shader</param>
        public LANVANIA3DDefaultShader(ContentManager cmp)
        {
            // The content manager is kept so that Reload can load the effect again later.
            this.cm = cmp;

            // Loading here means the effect, the parameter handles and the technique are ready as
            // soon as construction returns.
            Reload();
        }

        /// <summary>
        /// Reload the shader
        /// </summary>
        public void Reload()
        {
            // Clearing first means that if Load throws, effect stays null and Valid reports false
            // instead of keeping the old effect.
            effect = null;
            // ContentManager caches assets by name, so loading the same name again returns the
            // cached Effect unless the manager has been unloaded.
            effect = cm.Load<Effect>(Filename);
            ResetParameters();
            // GetParameters runs after the load because it reads the new effect's parameter
            // collection.
            GetParameters();
        }



        /// <summary>
        /// Resets parameters to the shader
        /// </summary>
        protected void ResetParameters()
        {
        }





        /// <summary>
        /// Called when get parameters has finished loading the shaders. Design it to get any extra parameters from your
        /// own shaders
        /// </summary>
        protected virtual void GetParameters()
        {
            // Returns with the handles and the technique left unchanged when no effect is loaded.
            if (effect == null)
                return;

            matWorld = effect.Parameters["matWorld"];
            matWorldIT = effect.Parameters["matWorldIT"];
            View = effect.Parameters["View"];
            Projection = effect.Parameters["Projection"];
            CameraPosition = effect.Parameters["CameraPosition"];
            NumberOfLights = effect.Parameters["NumberOfLights"];
            vecLightPoint1Position = effect.Parameters["vecLightPoint1Position"];
            vecLightPoint1Color = effect.Parameters["vecLightPoint1Color"];            
            LightPoint1Range = effect.Parameters["LightPoint1Range"];
            vecLightPoint2Position = effect.Parameters["vecLightPoint2Position"];
            vecLightPoint2Color = effect.Parameters["vecLightPoint2Color"];
            LightPoint2Range = effect.Parameters["LightPoint2Range"];
            vecLightPoint3Position = effect.Parameters["vecLightPoint3Position"];
            vecLightPoint3Color = effect.Parameters["vecLightPoint3Color"];
            LightPoint3Range = effect.Parameters["LightPoint3Range"];
            vecLightPoint4Position = effect.Parameters["vecLightPoint4Position"];
            vecLightPoint4Color = effect.Parameters["vecLightPoint4Color"];
            LightPoint4Range = effect.Parameters["LightPoint4Range"];
            vecLightPoint5Position = effect.Parameters["vecLightPoint5Position"];
            vecLightPoint5Color = effect.Parameters["vecLightPoint5Color"];
            LightPoint5Range = effect.Parameters["LightPoint5Range"];
            AmbientColor = effect.Parameters["AmbientColor"];
            ColorMap = effect.Parameters["ColorMap"];
            BumpMap = effect.Parameters["BumpMap"];
            NoPoints = effect.Parameters["NoPoints"];

            // Set last, after all handles are fetched; it throws or fails if the effect has no
            // technique with this name.
            effect.CurrentTechnique = effect.Techniques[TechniqueName];
        }
    }
}
