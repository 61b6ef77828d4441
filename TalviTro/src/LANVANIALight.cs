using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <summary>
    /// A global light kept by value in the 3D system's fields. The shaders read only Diffuse: the
    /// ambient light's colour is its Diffuse.
    /// </summary>
    public struct LANVANIALight
    {
        public Vector3 Direction;
        public Vector4 Ambient;
        public Vector4 Diffuse;
        public Vector4 Specular;

        public void SetAsAmbient(Vector4 color)
        {
            Diffuse = color;
        }

        public void SetAsDirectional(Vector3 direction, Vector4 ambient, Vector4 diffuse, Vector4 specular)
        {
            Direction = direction;
            Ambient = ambient;
            Diffuse = diffuse;
            Specular = specular;
        }
    }
}
