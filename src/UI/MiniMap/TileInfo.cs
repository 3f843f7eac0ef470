/*
 * Holds the minimap marker that View created for one tracked element.
 */
using UnityEngine;

namespace UI.MiniMap
{
    public class TileInfo
    {
        public RectTransform m_element;
    }
}
