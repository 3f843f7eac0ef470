/*
 * Builds the objects of a level and of the hangar from code: a tank model for a vehicle, an
 * interactor under its item's view, and placeholder sprites for vehicles and weapons. Art is not
 * part of this project, so a model is a plain body and cannon with the vehicle's collider.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjects
{
    public class Factory : MonoBehaviour
    {
        /// <summary>Interactor id of the respawn shield.</summary>
        public const int ShieldInteractorId = 1;

        static Factory s_instance;

        public Transform m_respShieldEffect;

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
            box.center = new Vector3(0f, 0.75f, 0f);
            box.size = new Vector3(2f, 1.5f, 3f);
            root.transform.localPosition = Vector3.zero;
            return view;
        }

        public InteractorView InstanceInteractor(int interactorId, int instanceId, Transform parent)
        {
            var go = Child("Interactor" + interactorId, parent).gameObject;
            InteractorView view = interactorId == ShieldInteractorId ? go.AddComponent<ShieldInteractorView>() : go.AddComponent<InteractorView>();
            view.InteractorId = interactorId;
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
