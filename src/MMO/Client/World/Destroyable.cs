/*
 * A destructible level object, such as a team's base: its team and hit points, taken from its
 * item's properties while one is attached.
 */
using MMO.Client.Unity.Items;

namespace MMO.Client.Unity.World.Objects
{
    public class Destroyable : ItemView
    {
        public int teamId;
        public int hp = 1;
        public int hpMax = 1;

        public void AttachTo(Item item)
        {
            Item = item;
            item.SetProperty += i => Read();
            item.PropertyChanged += (i, name, value) => Read();
            Read();
        }

        void Read()
        {
            object v;
            if (Item.Property.TryGetValue("team", out v)) teamId = (int)v;
            if (Item.Property.TryGetValue("hp", out v)) hp = (int)v;
            if (Item.Property.TryGetValue("hp.max", out v)) hpMax = (int)v;
        }
    }
}
