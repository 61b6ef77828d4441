/*
 * Combines several reflectors into one by testing them in list order and reporting the first that
 * collides. The list can be edited through Reflectors.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class SimpleMultiParticleReflector : IParticleReflector
    {
        List<IParticleReflector> reflectors = new List<IParticleReflector>();

        public SimpleMultiParticleReflector()
        {
        }

        public SimpleMultiParticleReflector(params IParticleReflector[] reflectors)
        {
            this.reflectors.AddRange(reflectors);
        }

        public List<IParticleReflector> Reflectors
        {
            get { return reflectors; }
        }

        #region IParticleReflector Members

        public bool CollideParticle(ref Vector3 previousPosition, ref Vector3 position, ref float t, ref Vector3 normal)
        {
            // The first hit wins, not the nearest one, and later reflectors are not tested. The
            // ref t and normal hold whatever that reflector wrote.
            foreach (IParticleReflector r in reflectors)
            {
                if (r.CollideParticle(ref previousPosition, ref position, ref t, ref normal))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
