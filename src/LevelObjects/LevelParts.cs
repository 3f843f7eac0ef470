/*
 * Small parts of a level: an interactor attached to an item's view, a bullet, and the map's grid
 * that the minimap places its markers on.
 */
using UnityEngine;

namespace LevelObjects
{
    public class InteractorView : MonoBehaviour
    {
        public int InstanceId { get; set; }
    }

    /// <summary>A shot in flight: it starts at its item's position, flies along the item's "dir" at
    /// its "speed", and goes back to its pool when the server removes the item.</summary>
    public class Bullet : ItemView
    {
        Vector3 m_velocity;

        public void Attach(MMO.Client.Unity.Item item)
        {
            AttachTo(item);
        }

        protected override void OnAttachItem()
        {
            var dir = (float[])Item.Property["dir"];
            m_velocity = new Vector3(dir[0], dir[1], dir[2]) * (float)Item.Property["speed"];
            transform.position = Item.Position;
            Item.OnDestroy += OnItemDestroy;
        }

        protected override void OnDetachItem()
        {
            Item.OnDestroy -= OnItemDestroy;
        }

        void OnItemDestroy(MMO.Client.Unity.Item item)
        {
            EntryPoint.AppEntry.DestroyGameObject(gameObject);
        }

        void Update()
        {
            transform.position += m_velocity * Time.deltaTime;
        }
    }

    public class Map : MonoBehaviour
    {
        public float cellSize = 10f;
        public int width = 20;
        public int height = 20;
    }
}
