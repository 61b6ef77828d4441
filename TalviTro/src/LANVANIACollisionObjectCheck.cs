/*
 * Holds two BoxTreeNode references and an integer depth as one record, with no behaviour of its
 * own; the parameterless constructor leaves both nodes null and the depth zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace TalviTro
{
    public class LANVANIACollisionObjectCheck
    {
        public BoxTreeNode m_first;
        public BoxTreeNode m_second;
        public int depth;

        public LANVANIACollisionObjectCheck()
        {
            
        }
        /// <summary>
        /// Stores the arguments exactly as passed, without checks, so null nodes are accepted.
        /// </summary>
        public LANVANIACollisionObjectCheck(BoxTreeNode f, BoxTreeNode s, int d)
        {
            m_first = f;
            m_second = s;
            depth = d;
        }
    }
}
