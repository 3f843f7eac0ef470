/*
 * The kinds of match items: a player's tank (AvatarItem) with its statistics, the local player's
 * own tank (MyItem) with its weapons, and a tank the server lets this client steer (ForeignItem,
 * a computer tank). ItemView binds an engine object to an item.
 */
using MMO.Client.Unity.Operations;
using UnityEngine;

namespace MMO.Client.Unity.Items
{
    public enum EWeaponType
    {
        MAIN = 0,
        ALT = 1
    }

    public class ItemView : MonoBehaviour
    {
        public Item Item { get; protected set; }
    }

    public class AvatarItem : Item
    {
        public AvatarItem(NetGame game, int id, string name, bool isAi) : base(game, id, name, isAi) { }

        public int KillsStats { get { return Int("kills"); } }
        public int DeathStats { get { return Int("deaths"); } }
        public int Xp { get { return Int("xp"); } }

        protected int Int(string name)
        {
            object v;
            return Property.TryGetValue(name, out v) && v is int ? (int)v : 0;
        }

        /// <summary>Asks the server to fire the main weapon; false while it reloads or has no bullets.</summary>
        public bool TryAttack(Vector3 position, Vector3 direction)
        {
            return m_game.Send(new Cl2Sv_Attack.Handler(), null, Id, ToArray(position), ToArray(direction));
        }
    }

    public class Weapon
    {
        public int Id;
        public int MaxBulletsCount;
        public int CurrBulletsCount;
        /// <summary>0 right after a shot, 1 once the weapon can fire again.</summary>
        public float CooldownProgress = 1f;
    }

    public class MyItem : AvatarItem
    {
        public MyItem(NetGame game, int id, string name) : base(game, id, name, false)
        {
            CurrWeapon = new Weapon();
        }

        public Weapon CurrWeapon { get; private set; }
        public Weapon AltWeapon { get; set; }

        /// <summary>Fires when the main weapon is ready and has bullets left; the shot waits for the server.</summary>
        public new bool TryAttack(Vector3 position, Vector3 direction)
        {
            if (CurrWeapon.CooldownProgress < 1f || (CurrWeapon.MaxBulletsCount > 0 && CurrWeapon.CurrBulletsCount <= 0))
                return false;
            return base.TryAttack(position, direction);
        }

        public void TryAltAttack(Vector3 position, Vector3 direction)
        {
            if (AltWeapon == null || AltWeapon.CooldownProgress < 1f || AltWeapon.CurrBulletsCount <= 0)
                return;
            m_game.Send(new Cl2Sv_AltAttack.Handler(), null, Id, ToArray(position), ToArray(direction));
        }
    }

    public class ForeignItem : AvatarItem
    {
        public ForeignItem(NetGame game, int id, string name, bool isAi) : base(game, id, name, isAi) { }
    }
}
