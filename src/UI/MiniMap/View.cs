/*
 * Keeps one marker per SimpleElement on a UI minimap. The first enable creates it from the prefab
 * indexed by tile type, parents it to the element's layer, tints it and places it. Later enables
 * and disables only toggle it, and destroy deletes it and drops the entry. Setting the team
 * repositions every marker.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UI.MiniMap
{
    public class View : MonoBehaviour
    {
        public RectTransform[] m_arPrefabs;
        public RectTransform[] m_layers;

        public CanvasScaler m_scaler;

        public int m_iCellSize = 10;

        private Dictionary<SimpleElement, TileInfo> m_arTiles = new Dictionary< SimpleElement, TileInfo>();

        /// <summary>
        /// Team 1 sees the map mirrored; any other value leaves it unmirrored.
        /// </summary>
        private int m_iTeam;

        public void OnEnableTile( SimpleElement tile )
        {
            TileInfo tileInfo;
            if (m_arTiles.TryGetValue(tile, out tileInfo) == false)
            {
                tileInfo = new TileInfo();
                m_arTiles.Add(tile, tileInfo);

                // The tile type's numeric value indexes m_arPrefabs, so prefab order follows the
                // enum.
                tileInfo.m_element = Instantiate(m_arPrefabs[(int)tile.m_eType]);
                tileInfo.m_element.SetParent(m_layers[tile.m_iLayerId], false);
                tileInfo.m_element.transform.localScale = Vector3.one;
                if( tileInfo.m_element.GetComponent<Image>() != null)
                    tileInfo.m_element.GetComponent<Image>().color = tileInfo.m_element.GetComponent<Image>().color * tile.m_color;

                SetPos(tile, tileInfo);
            }
            else
            {
                if (tileInfo.m_element != null)
                    tileInfo.m_element.gameObject.SetActive(true);
            }
        }

        public void OnDisableTile(SimpleElement tile)
        {
            TileInfo tileInfo;
            if (m_arTiles.TryGetValue(tile, out tileInfo) == true)
            {
                if (tileInfo.m_element != null)
                    tileInfo.m_element.gameObject.SetActive(false);
            }
        }

        public void OnDestroyTile(SimpleElement tile)
        {
            TileInfo tileInfo;
            if (m_arTiles.TryGetValue(tile, out tileInfo) == true)
            {
                if (tileInfo.m_element != null)
                   EntryPoint.AppEntry.DestroyGameObject(tileInfo.m_element.gameObject, 0);

                m_arTiles.Remove(tile);
            }
        }

        public void SetTeam(int iTeam)
        {
            m_iTeam = iTeam;
            RebuildMap();
        }

        public void RebuildMap()
        {
            foreach (var itemInfo in m_arTiles)
                SetPos(itemInfo.Key, itemInfo.Value);
        }

        public void UpdatePos(SimpleElement tile)
        {
            TileInfo tileInfo;
            if (m_arTiles.TryGetValue(tile, out tileInfo) == true)
                SetPos(tile, tileInfo);
        }

        private void SetPos(SimpleElement tile, TileInfo tileInfo)
        {
            // World x and z are divided by the map's cell size and truncated: x 25 with cellSize
            // 10 gives column 2.
            float fixilx = (int)(tile.transform.position.x / Core.Game.Instance.Rules.Map.cellSize);
            float fixily = (int)(tile.transform.position.z / Core.Game.Instance.Rules.Map.cellSize);

            // Mirrors both axes: with width 20, column 2 becomes 17.
            if (m_iTeam == 1)
            {
                fixily = Core.Game.Instance.Rules.Map.height - fixily - 1;
                fixilx = Core.Game.Instance.Rules.Map.width - fixilx - 1;
            }

            // World z drives the horizontal axis and x the downward one: cells x 2, z 5 with
            // m_iCellSize 10 give (50, -20).
            tileInfo.m_element.transform.localPosition = new Vector3(fixily * m_iCellSize, -fixilx * m_iCellSize, 0);
        }

    }
}
