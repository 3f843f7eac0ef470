/*
 * Small parts of a level: an interactor attached to an item's view, a bullet, and the map's grid
 * that the minimap places its markers on.
 */
using UnityEngine;

namespace LevelObjects
{
    public class InteractorView : MonoBehaviour
    {
        public int InteractorId { get; set; }
        public int InstanceId { get; set; }
    }

    public class Bullet : ItemView
    {
        public void Attach(MMO.Client.Unity.Item item)
        {
            AttachTo(item);
        }
    }

    public class Map : MonoBehaviour
    {
        public float cellSize = 10f;
        public int width = 20;
        public int height = 20;
    }
}
