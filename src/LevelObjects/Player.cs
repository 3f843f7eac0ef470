/*
 * Drives the local player's tank. It builds the tank model when the server item reports a vehicle,
 * turns joystick input into motion and cannon aim, reports movement and look direction to the
 * server, fires, and keeps the main camera following. Item property and state events, subscribed
 * in OnAttachItem and removed in OnDetachItem, rebuild the model, speed, cannon scale, team camera
 * and hp ratio. Each frame OnUpdate reads the joysticks and sets the wanted velocity and heading.
 * FixedUpdate applies these to the rigidbody and calls UpdateMoveView, which measures the actual
 * speed that OnUpdate later uses to decide when to send a move request. A coroutine reports the
 * cannon direction whenever it has turned enough.
 */
using MMO.Client.Unity.Items;
using System.Collections;
using UnityEngine;

namespace LevelObjects
{
    public class Player : ItemView
    {
        /// <summary>
        /// Ratio of hp to hp.max, set by UpdateHpView; 30 of 120 gives 0.25.
        /// </summary>
        public float HpProgress { get; private set; }
        /// <summary>
        /// The raw move_speed is stored in m_fMoveSpeed and the getter triples it, so a move_speed of 4
        /// gives 12 units per second of rigidbody motion.
        /// </summary>
        public float MoveSpeed
        {
            get { return m_fMoveSpeed * 3; }
            private set { m_fMoveSpeed = value; }
        }

        /// <summary>
        /// Write-only: scales the cannon uniformly by the value, capped at 1.5, so damage_mult 120
        /// gives 1.2 and 200 gives 1.5. Nothing is stored, so a call made before a tank view exists
        /// does nothing.
        /// </summary>
        public float DamageMult { set {
            float res = value;
            if (value >= 1.5f)
            {
                res = 1.5f;
            }
                if (m_view != null)
                {
                    m_view.m_cannon.localScale = new Vector3(res, res, res);
                }
            } }
        
        TankView m_view;
        Vector3 m_viewOffset;
        public Transform m_explosionEffect;
        public CharacterController m_charController;
        public Transform m_cameraPivotTeam1;
        public Transform m_cameraPivotTeam2;

        public Transform m_laserPrefab;
        public LayerMask m_playerLaserTraceMask;

        Vector3 m_vTargetPos;
        bool m_bMove;
        Vector3 m_vOldPos;
        Vector3 m_vPosMistake;
        Vector3 m_vAnimCameraOffset = Vector3.zero;
        Vector3 m_vAnimCameraCannonOffset = Vector3.zero;
        /// <summary>
        /// Last state received in Item_StateChanged; movement, input handling and the alt attack
        /// are gated on it.
        /// </summary>
        MMO.Common.EItemStates m_eState;
        Transform m_playerLaser;

        AudioSource m_audio;
        public AudioClip m_audioIdle;
        public AudioClip m_audioMove;

        // Use this for initialization
        protected override void OnStart()
        {
            // FixedUpdate and UpdateMoveView use these without null checks, so the object must
            // carry both a Rigidbody and an AudioSource.
            m_rb = GetComponent<Rigidbody>();
            m_audio = GetComponent<AudioSource>();
            base.OnStart();
        }

        /// <summary>
        /// Wanted velocity set by OnUpdate from the move stick and applied to the rigidbody in
        /// FixedUpdate.
        /// </summary>
        Vector3 m_vMoveSpeed;
        /// <summary>
        /// Moving flag, velocity and speed most recently sent to the server; OnUpdate compares
        /// against them so that a move request goes out only on a change.
        /// </summary>
        Vector3 m_vOldRequestTarget;
        float m_fOldRequestVel;
        /// <summary>
        /// Cannon direction most recently sent by UpdateViewDir.
        /// </summary>
        Vector3 m_vOldRequestView;

        Vector3 m_vCannonStartLocalPos;
        Vector3 m_vNewTargetRotation;
        float m_fOldUpdateTime;
        bool m_bNetMove;

        int CalculateVelocity()
        {
            // The unboxing cast requires a boxed int, so this throws if move_speed is missing or
            // holds another type.
            return (int)Item.Property["move_speed"];
        }

        protected override void OnAttachItem()
        {
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.PropertyChanged += Item_PropertyChanged;
            Item.SetProperty += Item_SetProperty;
            // Starts the periodic look-direction updates; the coroutine idles until a tank view
            // exists.
            StartCoroutine(UpdateViewDir());
            Core.Game.Instance.Rules.OnCreatePlayer(this);
        }

        protected override void OnDetachItem()
        {
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.PropertyChanged -= Item_PropertyChanged;
            Item.SetProperty -= Item_SetProperty;
            this.CancelInvoke("OnUpdate");
        }

        public void AnimateShoot(Bullet bullet)
        {
        }

        void Item_PropertyChanged(MMO.Client.Unity.Item item, string name, object value)
        {
            if (name == "vehicleId")
            {
                // A non-int value leaves val null, and .Value then throws.
                var val = value as int?;
                // ChangeView must run first because the new laser is parented to the new view's
                // cannon.
                ChangeView(val.Value);
                MoveSpeed = CalculateVelocity();
                if (m_playerLaser != null)
                {
                    EntryPoint.AppEntry.DestroyGameObject(m_playerLaser.gameObject);
                }
                // A fresh laser is made for each vehicle, since the previous one belonged to the
                // replaced model's cannon.
                m_playerLaser = GameObject.Instantiate(m_laserPrefab);
                m_playerLaser.parent = m_view.m_cannon;
                m_playerLaser.localPosition = Vector3.zero;
                m_playerLaser.localRotation = Quaternion.identity;
            }
            else if (name == "team")
            {
                var val = value as int?;
                if (val.HasValue)
                {
                    OnChangeTeam(val.Value);
                }
                else
                {
                    Debug.LogError("Invalid type");
                }
            }
            else if (name == "hp")
            {
                UpdateHpView();
            }
            else if (name == "move_speed")
            {
                MoveSpeed = CalculateVelocity();
            }
            else if (name == "damage_mult")
            {
                var mult = Item.Property["damage_mult"] as int?;
                // The server value is a percentage: 150 becomes 1.5.
                DamageMult = (float)mult.Value / 100;
            }
        }

        /// <summary>
        /// Unclamped linear interpolation: Lerp(2, 6, 0.25) is 3, and a progress above 1
        /// extrapolates.
        /// </summary>
        static float Lerp(float fMin, float fMax, float fProgress)
        {
            return fMin + (fMax - fMin) * fProgress;
        }

        /// <summary>
        /// Handles a full property set. It rebuilds the vehicle if vehicleId is present, then
        /// applies each of team, move_speed and damage_mult that is present, and always refreshes hp.
        /// </summary>
        void Item_SetProperty(MMO.Client.Unity.Item item)
        {
            if (item.Property.ContainsKey("vehicleId"))
            {
                var iId = Item.Property["vehicleId"] as int?;
                ChangeView(iId.Value);
                MoveSpeed = CalculateVelocity();
                if (m_playerLaser != null)
                {
                    EntryPoint.AppEntry.DestroyGameObject(m_playerLaser.gameObject);
                }
                m_playerLaser = GameObject.Instantiate(m_laserPrefab);
                m_playerLaser.parent = m_view.m_cannon;
                m_playerLaser.localPosition = Vector3.zero;
                m_playerLaser.localRotation = Quaternion.identity;
            }
            if (item.Property.ContainsKey("team"))
            {
                Item_PropertyChanged(item, "team", item.Property["team"]);
            }
            if (item.Property.ContainsKey("move_speed"))
            {
                MoveSpeed = CalculateVelocity();
            }
            if (item.Property.ContainsKey("damage_mult"))
            {
                var mult = Item.Property["damage_mult"] as int?;
                DamageMult = (float)mult.Value / 100;
            }
            UpdateHpView();

        }

        /// <summary>
        /// Replaces the tank model. The model's box collider is copied onto this object and
        /// disabled on the model, so collisions are handled by the player object itself.
        /// </summary>
        void ChangeView(int iId)
        {
            if (m_view != null)
            {
                Destroy(m_view.gameObject);
            }
            m_view = Factory.Instance.InstanceTankView(iId, transform);
            m_viewOffset = m_view.transform.localPosition;
            m_vTargetPos = transform.position;

            // Rest position of the cannon, which AnimateCannon returns to after each recoil.
            m_vCannonStartLocalPos = m_view.m_cannon.localPosition;

            var c = GetComponent<BoxCollider>();
            if (c == null)
                c = gameObject.AddComponent<BoxCollider>();
            var b = m_view.GetComponent<BoxCollider>();
            c.center = b.center;
            c.size = b.size;
            b.enabled = false;

            // A model rebuilt while exploded stays hidden until the Actual state shows it again.
            if (m_eState == MMO.Common.EItemStates.Exploded)
                m_view.gameObject.SetActive(false);
        }

        void Item_Teleported(MMO.Client.Unity.Item item)
        {
            transform.position = item.Position;
            // Item.Rotation is used as a yaw in degrees around the vertical axis.
            transform.rotation = Quaternion.Euler(0, item.Rotation, 0);
            Camera.main.transform.position = transform.position + m_vCameraPivotOffset;
        }

        void Item_Moved(MMO.Client.Unity.Item item, MMO.Common.NetData.ItemMoved moved)
        {
            m_vOldPos = transform.position;
            m_vPosMistake = item.Position - transform.position;

            if (m_vPosMistake.magnitude > 5.0f)
            {
            }
        }

        /// <summary>
        /// Moves the camera to the chosen team's pivot and records the pivot's offset from the
        /// tank, which UpdateMoveView follows. It then destroys both pivots. Once destroyed they
        /// compare equal to null, so a later team change only notifies the rules and keeps the
        /// first offset. Any team other than 1 uses the second pivot.
        /// </summary>
        void OnChangeTeam(int iTeam)
        {
            if (iTeam == 1)
            {
                if (m_cameraPivotTeam1 != null)
                {
                    Camera.main.transform.position = m_cameraPivotTeam1.position;
                    Camera.main.transform.rotation = m_cameraPivotTeam1.rotation;
                    m_vCameraPivotOffset = m_cameraPivotTeam1.position - transform.position;
                    Destroy(m_cameraPivotTeam1.gameObject);
                    Destroy(m_cameraPivotTeam2.gameObject);
                }
            }
            else
            {
                if (m_cameraPivotTeam2 != null)
                {
                    Camera.main.transform.position = m_cameraPivotTeam2.position;
                    Camera.main.transform.rotation = m_cameraPivotTeam2.rotation;
                    m_vCameraPivotOffset = m_cameraPivotTeam2.position - transform.position;
                    Destroy(m_cameraPivotTeam1.gameObject);
                    Destroy(m_cameraPivotTeam2.gameObject);
                }
            }
            Core.Game.Instance.Rules.OnCangePlayerTeam(this, iTeam);
        }

        /// <summary>
        /// Every 0.1 s, sends a look point 10 units along the cannon if its direction has moved
        /// more than 0.1 from the last one sent. For unit vectors that is about 5.7 degrees.
        /// Because the stored direction starts at zero, the first check always sends.
        /// </summary>
        IEnumerator UpdateViewDir()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                if (m_view == null)
                    continue;
                // Если повернули камеру дальше чем хотим  
                if ((m_vOldRequestView - m_view.m_cannon.forward).magnitude > 0.1f)
                {
                    m_vOldRequestView = m_view.m_cannon.forward;
                    Item.RequestLookToPoint(transform.position + m_view.m_cannon.forward * 10);
                }
            }
        }

        void Item_StateChanged(MMO.Common.EItemStates newState, MMO.Common.EItemStates oldState)
        {
            m_eState = newState;
            // On explosion the model is hidden, an explosion effect is left for 10 s, the local
            // death is reported, and every collider on this object is disabled. Actual reverses
            // this at the server position and clears the movement state.
            if (newState == MMO.Common.EItemStates.Exploded)
            {
                m_audio.Stop();
                m_view.gameObject.SetActive(false);
                // Placed at height 0.1, with the 90-degree turn about x pointing the effect's
                // forward axis straight down.
                Transform exp = (Instantiate(m_explosionEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), Quaternion.Euler(90.0f, 0.0f, 0.0f)) as Transform);
                EntryPoint.AppEntry.DestroyGameObject(exp.gameObject, 10.0f);
                Core.Game.Instance.OnDeathLocalPlayer();
                var cols = GetComponents<Collider>();
                foreach (var col in cols)
                    col.enabled = false;
                this.CancelInvoke("OnUpdate");
            }
            if (newState == MMO.Common.EItemStates.Actual)
            {
                m_view.gameObject.SetActive(true);
                this.transform.position = Item.Position;
                m_vTargetPos = transform.position;
                m_vOldRequestTarget = m_vTargetPos;
                m_vPosMistake = Vector3.zero;
                m_bMove = false;

                var cols = GetComponents<Collider>();
                foreach (var col in cols)
                    col.enabled = true;

                // The respawn shield effect is parented to the tank so it follows it, and is
                // removed after 5 s.
                var transEffect = (Instantiate(Factory.Instance.m_respShieldEffect, transform.position, transform.rotation) as Transform);
                transEffect.parent = transform;
                EntryPoint.AppEntry.DestroyGameObject(transEffect.gameObject, 5.0f);
            }
        }

        void UpdateHpView()
        {
            // Waits until both values are known; 45 of 60 gives 0.75.
            if (!Item.Property.ContainsKey("hp.max") || !Item.Property.ContainsKey("hp"))
                return;
            var mxHp = Item.Property["hp.max"] as int?;
            var hp = Item.Property["hp"] as int?;
            HpProgress = (float)hp.Value / (float)mxHp.Value;
        }

        /// <summary>
        /// Recoil animation. The cannon is snapped to its rest position and pushed 0.5 units back
        /// along its forward axis, then eased home each frame for half a second. Because the lerp
        /// factor grows with elapsed time, the return speeds up and reaches the rest point once fDt
        /// passes 1; the exact rest position is then set.
        /// </summary>
        IEnumerator AnimateCannon()
        {
            float fStartTime = Time.time;
            m_view.m_cannon.localPosition = m_vCannonStartLocalPos;
            m_view.m_cannon.position -= m_view.m_cannon.transform.forward * 0.5f;
            while (true)
            {
                yield return null;
                float fDt = (Time.time - fStartTime) / 0.5f;
                m_view.m_cannon.transform.localPosition = Vector3.Lerp(m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fDt);
                if (fDt > 1.0f)
                    break;
            }
            m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;

            yield break;
        }
        /// <summary>
        /// Time of the last fire press; for 3 s afterwards, UpdateMoveView leads the camera along
        /// the cannon instead of the hull.
        /// </summary>
        float m_fLastShootTime;

        public void TryAltAttack()
        {
            // Ignored while exploded; otherwise the alt attack is requested from the muzzle along
            // the cannon direction.
            if (m_eState != MMO.Common.EItemStates.Exploded)
                Core.Game.Instance.NetGame.Avatar.TryAltAttack(m_view.m_bulletSpawn.position, m_view.m_cannon.forward);
        }

        Rigidbody m_rb;
        Vector3 m_vStartFrameRbPos;
        Vector3 m_vSpeed;
        Vector3 m_vCameraPivotOffset;
        Quaternion m_qOldCannonRotation;

        /// <summary>
        /// Counts FixedUpdate calls; UpdateMoveView compares it with m_iCurrPhysFrameId so that it
        /// samples speed once per physics step.
        /// </summary>
        int m_iPhysFrameId;

        /// <summary>
        /// The tank moves only when the wanted speed exceeds 1 unit per second and the item is
        /// Actual, with its height pinned at 0.25. In either branch the body yaws 20% of the way
        /// from the model's forward toward m_vNewTargetRotation each step, so a turn converges over
        /// several steps.
        /// </summary>
        public void FixedUpdate()
        {
            m_iPhysFrameId++;
            if (m_vMoveSpeed.magnitude > 1.0f && m_eState == MMO.Common.EItemStates.Actual)
            {
                Vector3 vDelta = m_vMoveSpeed * Time.fixedDeltaTime;
                Vector3 newPos = transform.position + vDelta;
                newPos.y = 0.25f;
                m_rb.MoveRotation(Quaternion.LookRotation(Vector3.Lerp(m_view.transform.forward, m_vNewTargetRotation, 0.2f)));
                m_rb.MovePosition(newPos);
            }
            else if (m_view != null)
            {
                m_rb.MoveRotation(Quaternion.LookRotation(Vector3.Lerp(m_view.transform.forward, m_vNewTargetRotation, 0.2f)));
            }

            UpdateMoveView();
        }

        int m_iCurrPhysFrameId;

        /// <summary>
        /// Backing store for MoveSpeed, holding the unscaled move_speed.
        /// </summary>
        float m_fMoveSpeed;

        void UpdateMoveView()
        {
            //////////////  Обновляем положение ////////////////////
                        Vector3 vCurrPos = m_rb.position;

            // Speed is the rigidbody displacement since the last sample divided by the step time.
            // Inside FixedUpdate, deltaTime is the fixed step, so 0.24 units in a 0.02 s step
            // gives 12 units per second.
            Vector3 v = vCurrPos - m_vStartFrameRbPos;
            if (m_iPhysFrameId != m_iCurrPhysFrameId)
            {
                m_vStartFrameRbPos = vCurrPos;
                m_vSpeed = v * 1.0f / Time.deltaTime;
                m_iCurrPhysFrameId = m_iPhysFrameId;
            }
            float fMoveKoe = m_vSpeed.magnitude;

            if (m_view != null)
            {
                if (m_view.m_bodyRenderer != null && fMoveKoe > 0.1f)
                {
                    // Scrolls each body material's V offset by speed times time, forward or
                    // backward depending on the sign of the velocity along the model's forward
                    // axis.
                    foreach (Material m in m_view.m_bodyRenderer.materials)
                    {
                        Vector2 vTexOffset = m.GetTextureOffset("_MainTex");
                        if (Vector3.Dot(m_vSpeed.normalized, m_view.transform.forward) > 0)
                        {
                            vTexOffset.y += fMoveKoe * Time.deltaTime;
                        }
                        else
                        {
                            vTexOffset.y -= fMoveKoe * Time.deltaTime;
                        }

                        m.SetTextureOffset("_MainTex", vTexOffset);
                    }
                }
                // Uses the model's own move clip when it has one and the default otherwise;
                // playback stops once the speed drops under 0.1.
                if (fMoveKoe > 0.1f && m_audio.isPlaying == false)
                {
                    if (m_view.m_audioMove != null)
                        m_audio.clip = m_view.m_audioMove;
                    else
                        m_audio.clip = m_audioMove;
                    m_audio.Play();
                }
                else if (fMoveKoe < 0.1f && m_audio.isPlaying == true)
                {
                    m_audio.Stop();
                }

            }

            // Позиция всей камеры
            if (Time.time - m_fLastShootTime > 3.0f)
            {
                // The camera target is the tank position plus the team pivot offset plus a 10-unit
                // lead. The lead points along the hull once 3 s pass without firing, and along the
                // cannon otherwise. The lead eases at rate 0.5 or 2, and the camera itself at rate
                // 5, using frame-time-scaled lerps.
                m_vAnimCameraCannonOffset = Vector3.Lerp(m_vAnimCameraCannonOffset, transform.forward * 10.0f, Time.deltaTime * 0.5f);
            }
            else
            {
                m_vAnimCameraCannonOffset = Vector3.Lerp(m_vAnimCameraCannonOffset, m_view.m_cannon.forward * 10.0f, Time.deltaTime * 2.0f);
            }
             
            m_vAnimCameraOffset = Vector3.Lerp(m_vAnimCameraOffset, transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset, Time.deltaTime * 5.0f);

            Camera.main.transform.position = m_vAnimCameraOffset;
        }

        void Update()
        {
            OnUpdate();
        }

        void LateUpdate()
        {
            OnLateUpdate();
        }

        /// <summary>
        /// Per-frame input handling, run in this order: laser length, fall recovery, movement from
        /// the move stick, network move sync, cannon aim, and firing.
        /// </summary>
        protected override void OnUpdate()
        {
            // Если объекта нет  
            if (m_view == null)
                return;

            if (m_eState != MMO.Common.EItemStates.Actual)
                return;

            float fDt = Time.time - m_fOldUpdateTime;
            m_fOldUpdateTime = Time.time;

            if (m_playerLaser != null)
            {
                RaycastHit rh;
                // Shortens the laser to the hit distance as a fraction of its 18-unit full length,
                // so a hit at 9 gives a z scale of 0.5. Hits closer than 5 keep the previous
                // scale, and no hit restores full length.
                if (Physics.Raycast(m_view.m_bulletSpawn.position, m_view.m_cannon.forward, out rh, 18.0f, m_playerLaserTraceMask.value))
                {
                    if (rh.distance > 5.0f)
                    {
                        m_playerLaser.localScale = new Vector3(1.0f, 1.0f, rh.distance / 18.0f);
                    }
                }
                else
                {
                    m_playerLaser.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }

            // Puts the tank back at height 3 if it has fallen below -2.
            if (transform.position.y < -2.0f)
            {
                transform.position = new Vector3(transform.position.x, 3, transform.position.z);
            }

            /// Обработка джоя
            bool bJoyUpdated = false;
            float joyMoveX = Utils.Joystick.Joystick.GetValue("move").x;
            float joyMoveY = Utils.Joystick.Joystick.GetValue("move").y;
            float joyAttackX = Utils.Joystick.Joystick.GetValue("attack").x;
            float joyAttackY = Utils.Joystick.Joystick.GetValue("attack").y;
            // On the attack stick, z above 0.9 means fire, and a negative w means x and y are a
            // screen position rather than a deflection.
            float joyAttackFixed = Utils.Joystick.Joystick.GetValue("attack").z;
            float joyAttackAlt = Utils.Joystick.Joystick.GetValue("attack").w;
            bJoyUpdated = true;
            
            Vector3 vPlyerMoveDir = Vector3.zero;
            Vector3 vGlobalMoveDir = Vector3.zero;

            // Uses a 0.2 dead zone on either axis. Stick y is mapped along the flattened camera
            // forward and stick x along camera right, so pushing up always drives away from the
            // camera.
            if (Mathf.Abs(joyMoveY) > 0.2f || Mathf.Abs(joyMoveX) > 0.2f)
            {
                Vector3 vCamForw = Camera.main.transform.forward;
                vCamForw.y = 0.0f;
                vCamForw.Normalize();
                vPlyerMoveDir = new Vector3(joyMoveY, 0.0f, joyMoveX);
                vPlyerMoveDir.Normalize();
                vGlobalMoveDir = vCamForw * vPlyerMoveDir.x * 3.0f + Camera.main.transform.right * vPlyerMoveDir.z * 3.0f;
                vGlobalMoveDir.y = 0.0f;
                vGlobalMoveDir.Normalize();
                m_vTargetPos = transform.position + vGlobalMoveDir;
                m_vNewTargetRotation = vGlobalMoveDir;
                m_bMove = true;
            }
            else
            {
                m_bMove = false;
            }

            vPlyerMoveDir = Vector3.zero;
            if (m_bMove)
            {
                // Wanted velocity is the unit direction times MoveSpeed; a move_speed of 4 gives
                // 12 units per second.
                vPlyerMoveDir = vGlobalMoveDir * MoveSpeed * 1.0f;
                m_vMoveSpeed = vGlobalMoveDir * MoveSpeed * 1.0f;
            }
            else
            {
                m_vMoveSpeed = Vector3.zero;
            }

            // Movement only counts once the measured speed reaches 1, so pushing the stick does
            // not report moving until the body has actually started.
            if (m_vSpeed.magnitude < 1.0f)
                m_bMove = false;

            // A request is sent when the moving flag changes, when the measured velocity turns
            // more than 1 degree from the last one sent, or when its magnitude changes by more
            // than 0.5. The guard below skips it while already stopped and still.
            if (m_bNetMove != m_bMove ||
                Vector3.Angle(m_vOldRequestTarget, m_vSpeed) > 1.0f ||
                Mathf.Abs(m_fOldRequestVel - m_vSpeed.magnitude) > 0.5f
                )
            {
                bool bSend = true;
                if (!m_bNetMove && m_vOldRequestTarget.magnitude < 0.1f && m_vSpeed.magnitude < 0.1f)
                {
                    bSend = false;
                }

                if (bSend)
                {
                    m_bNetMove = m_bMove;
                    m_fOldRequestVel = m_vSpeed.magnitude;
                    m_vOldRequestTarget = m_vSpeed;
                    Vector3 vFix = m_vSpeed;
                    // The velocity sent carries its ground-plane z component in y as well as in z.
                    vFix.y = vFix.z;
                    Item.RequestMove(transform.position + vGlobalMoveDir, vFix, m_bNetMove);
                }
            }

            Vector3 vCamForwXZ = Camera.main.transform.forward;
            vCamForwXZ.y = 0.0f;
            vCamForwXZ.Normalize();

            if (joyAttackAlt < 0.0f)
            {
                // The cannon turns toward the point where the screen ray through this position
                // meets the ground plane y = 0.
                Vector3 vScreenPoint = new Vector3(joyAttackX, joyAttackY, 0.0f);
                Plane p = new Plane(Vector3.up, 0.0f);
                Ray r = Camera.main.ScreenPointToRay(vScreenPoint);
                float dist = 0.0f;
                if (p.Raycast(r, out dist))
                {
                    Vector3 globalPoint = r.GetPoint(dist);
                    Vector3 vDir = globalPoint - m_view.m_cannon.position;
                    vDir.y = 0.0f;
                    m_view.m_cannon.rotation = Quaternion.LookRotation(vDir.normalized);
                }
            }
            else
            {
                // The cannon points along camera right times x plus flattened camera forward times
                // y. Inside a 0.1 dead zone it keeps the stored world rotation, so it holds its
                // heading while the hull turns.
                Vector3 vCannonForw = transform.position + vCamForwXZ * joyAttackY * 5.0f + Camera.main.transform.right * joyAttackX * 5.0f;
                if (new Vector3(joyAttackX, 0.0f, joyAttackY).magnitude > 0.1f)
                {
                    m_view.m_cannon.rotation = Quaternion.LookRotation((vCannonForw- transform.position).normalized);
                }
                else
                {
                    m_view.m_cannon.rotation = m_qOldCannonRotation;
                }

                m_qOldCannonRotation = m_view.m_cannon.rotation;
            }

            // The recoil plays only when the avatar accepts the attack, but m_fLastShootTime is
            // updated on every press, even when the attack is refused.
            if (joyAttackFixed > 0.9f || (Input.GetMouseButton(0) && !bJoyUpdated))
            {
                m_fLastShootTime = Time.time;
                if (Core.Game.Instance.NetGame.Avatar.TryAttack(m_view.m_bulletSpawn.position, m_view.m_cannon.forward))
                {
                    StartCoroutine(AnimateCannon());
                }
            }
            if (Input.GetMouseButton(1) && !bJoyUpdated)
            {
                TryAltAttack();
            }
        }
    }

}
