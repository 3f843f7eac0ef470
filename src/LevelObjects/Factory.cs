/*
 * Builds the objects of a level and of the hangar from code: a tank model for a vehicle, an
 * interactor under its item's view, placeholder sprites for vehicles and weapons, and in a level
 * the views of the match's items as the game server reports them. Art is not part of this
 * project, so a model is a plain body and cannon with the vehicle's collider.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using Rules;
using UI;
using UI.MiniMap;
using UnityEngine;

namespace LevelObjects
{
    public class Factory : MonoBehaviour
    {
        /// <summary>Interactor id of the respawn shield.</summary>
        public const int ShieldInteractorId = 1;

        static Factory s_instance;

        public Transform m_respShieldEffect;
        // The level's parts that the match's items are bound to; none in the hangar.
        public Player m_player;
        public TeamListDlg m_scores;
        public Transform m_canvas;
        public ObjectLable m_lablePrefab;
        readonly HashSet<Item> m_bound = new HashSet<Item>();
        readonly List<Bullet> m_bullets = new List<Bullet>();

        readonly Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

        public static Factory Instance
        {
            get
            {
                if (!s_instance)
                    s_instance = FindObjectOfType<Factory>() ?? new GameObject("Factory").AddComponent<Factory>();
                return s_instance;
            }
        }

        void Awake()
        {
            if (m_respShieldEffect == null)
            {
                m_respShieldEffect = Child("RespShieldEffect", transform);
                m_respShieldEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>Frees what the previous scene left: the sprite cache.</summary>
        public void Cleanup()
        {
            m_sprites.Clear();
        }

        public TankView InstanceTankView(int vehicleId, Transform parent)
        {
            var root = Child("Tank" + vehicleId, parent).gameObject;
            var view = root.AddComponent<TankView>();
            view.m_body = Child("Body", root.transform);
            view.m_bodyRenderer = view.m_body.gameObject.AddComponent<MeshRenderer>();
            view.m_cannon = Child("Cannon", root.transform);
            view.m_cannon.gameObject.AddComponent<MeshRenderer>();
            view.m_cannon.localPosition = new Vector3(0f, 1f, 0f);
            view.m_bulletSpawn = Child("BulletSpawn", view.m_cannon);
            view.m_bulletSpawn.localPosition = new Vector3(0f, 0f, 2f);
            var box = root.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.5f, 0f);
            box.size = new Vector3(2f, 1.5f, 3f);
            root.transform.localPosition = Vector3.zero;
            return view;
        }

        public InteractorView InstanceInteractor(int interactorId, int instanceId, Transform parent)
        {
            var go = Child("Interactor" + interactorId, parent).gameObject;
            InteractorView view = interactorId == ShieldInteractorId ? go.AddComponent<ShieldInteractorView>() : go.AddComponent<InteractorView>();
            view.InstanceId = instanceId;
            var trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 3f;
            return view;
        }

        static Transform Child(string name, Transform parent)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent, false);
            return t;
        }

        /// <summary>Binds the level's views to the match's items: the player's tank, a view with a name
        /// plate and a scoreboard row for each other tank, and the bases. An item the server reported
        /// before the level was loaded gets its properties and state once more, now that its view listens.</summary>
        void Update()
        {
            var net = Game.Instance.NetGame;
            if (net == null || Game.Instance.Rules == null || m_player == null)
                return;
            // The local player comes last, so that its team places the other rows and plates.
            var fresh = net.Items.Where(i => m_bound.Add(i)).OrderBy(i => i == net.Avatar).ToList();
            foreach (var item in fresh)
            {
                if (item is AvatarItem)
                    m_scores.OnConnectPlayer(item);
                if (item.Property.ContainsKey("dir"))
                    Shot(item);
                else if (item == net.Avatar)
                    m_player.AttachTo(item);
                else if (item is ForeignItem)
                    Foreign(item, net.Avatar);
                else
                    (item.Team == 1 ? ((DestroyBase)Game.Instance.Rules).m_redFlag : ((DestroyBase)Game.Instance.Rules).m_blueFlag).AttachTo(item);
                item.SetProperties(new Dictionary<string, object>(item.Property));
                item.ChangeState(item.State);
            }
        }

        /// <summary>A bullet from the pool: a free one is used again, else a new one is made.</summary>
        void Shot(Item item)
        {
            var bullet = m_bullets.FirstOrDefault(b => !b.GetComponent<Utils.ObjectInPool>().InUse);
            if (bullet == null)
            {
                bullet = new GameObject("Bullet").AddComponent<Bullet>();
                bullet.gameObject.AddComponent<Utils.ObjectInPool>();
                var body = bullet.gameObject.AddComponent<SphereCollider>();
                body.radius = 0.3f;
                body.isTrigger = true;
                bullet.gameObject.AddComponent<Rigidbody>();
                m_bullets.Add(bullet);
            }
            bullet.gameObject.SetActive(true);
            bullet.Attach(item);
        }

        void Foreign(Item item, Item avatar)
        {
            var go = new GameObject("Foreign" + item.Id);
            go.SetActive(false);
            var marker = go.AddComponent<SimpleElement>();
            marker.m_eType = avatar != null && avatar.Team == item.Team ? ETileType.Friend : ETileType.Enemy;
            marker.m_updatePos = true;
            var view = go.AddComponent<ForeignPlayer>();
            go.SetActive(true);
            view.AttachTo(item);
            var lable = Instantiate(m_lablePrefab);
            lable.transform.SetParent(m_canvas, false);
            lable.Anchore = view.transform;
            lable.m_name.text = Game.Instance.LocalizeString(item.Name, item.IsAi);
            lable.IsEnemy = avatar == null || avatar.Team != item.Team;
            item.PropertyChanged += (i, name, value) =>
            {
                if (name == "hp" && lable != null)
                    lable.SetHpProgress((float)(int)value / (int)i.Property["hp.max"]);
            };
        }

        public Sprite GetVehicleSprite(StaticData.vehicle vehicle)
        {
            return GetSprite("vehicle_" + vehicle.id.Value);
        }

        public Sprite GetWeaponSprite(int weaponId)
        {
            return GetSprite("weapon_" + weaponId);
        }

        Sprite GetSprite(string name)
        {
            Sprite s;
            if (!m_sprites.TryGetValue(name, out s))
                m_sprites[name] = s = Sprite.Create(name);
            return s;
        }
    }
}
