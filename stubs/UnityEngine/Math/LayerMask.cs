// Stand-in for the Unity engine: LayerMask with a small layer table (Unity's built-in layers and the project's).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_Names = new string[32];

        /// <summary>
        /// The names are fixed here, whereas Unity reads the project's layer settings. A layer
        /// named only in those settings gives -1 and is skipped by GetMask.
        /// </summary>
        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
            s_Names[8] = "Player";
            s_Names[9] = "Customization";
        }

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (s_Names[i] != null && s_Names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
