/*
 * Zeroes the pool lifetime of any bullet entering the trigger whose item belongs to a different
 * team than this shield's parent view.
 */
using UnityEngine;

namespace LevelObjects
{
    public class ShieldInteractorView : InteractorView
    {
        void OnTriggerEnter(Collider col)
        {   
            Bullet b = col.GetComponent<Bullet>();

            if (b != null && b.Item != null)
            {
                ItemView iv = transform.parent.GetComponent<ItemView>();
                if (b.Item.Team != iv.Item.Team)
                {
                    b.GetComponent<Utils.ObjectInPool>().SetNoUse(0.0f);
                }
            }
        }
    }
}
