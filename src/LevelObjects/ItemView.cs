/*
 * Binds a Unity component to a networked item and routes its lifecycle into virtual hooks that
 * subclasses override. AttachTo first releases any previously bound item, unsubscribing its
 * interactor events and calling the detach hooks, then binds the new one. An added interactor is
 * spawned under this transform through the factory, and a removed one is found among the direct
 * children by InstanceId and destroyed. Start, OnDestroy and OnCollisionEnter are forwarded to
 * OnStart, OnEnd and OnCollision; the base class itself never calls OnUpdate or OnLateUpdate.
 */
using System;
using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// Базовый класс для всех объектов
    /// </summary>
    public class ItemView : MMO.Client.Unity.Items.ItemView
    {
        /// <summary>
        /// Raised after OnAttachItem and before the interactor handlers are subscribed.
        /// </summary>
        public Action onAttachItem;
        /// <summary>
        /// Raised after OnDetachItem whenever a previous item is released, including when the
        /// object is destroyed.
        /// </summary>
        public Action onDetachItem;

        public virtual float DestroyDelay { get { return 0.0f; } }

        // Use this for initialization
        void Start()
        {
            OnStart();
        }

        private void OnDestroy()
        {
            // OnEnd runs before the item is released, so overrides can still read Item here.
            this.OnEnd();
            this.AttachTo(null);
        }

        /// <summary>
        /// Привязывает View к объекту
        /// </summary>
        /// <param name="item"></param>
        public void AttachTo(MMO.Client.Unity.Item item)
        {
            // Если объект был привязан к другому объекту
            if (Item != null)
            {
                // The old item's handlers must come off first; otherwise its interactor events
                // would keep reaching this view after rebinding.
                Item.AddInteractor -= OnAddInteractor;
                Item.RemoveInteractor -= OnRemoveInteractor;
                OnDetachItem();
                if (onDetachItem != null)
                    onDetachItem();
            }

            // Если привязка есть
            if (item != null)
            {
                // Item is set before OnAttachItem so overrides can read it; interactor handlers
                // are added last.
                Item = item;
                OnAttachItem();

                if (onAttachItem != null)
                    onAttachItem();

                Item.AddInteractor += OnAddInteractor;
                Item.RemoveInteractor += OnRemoveInteractor;
            }
            else // Если привязки нет
                Item = null;
        }

        // Переопределяемые методы наследниками

        /// <summary>
        /// Спрятать объект с радара
        /// </summary>
        /// <param name="bHide"></param>
        public virtual void HideFromRadar(bool bHide)
        {
        }

        /// <summary>
        /// Добавлен интерактор
        /// </summary>
        /// <param name="item"></param>
        /// <param name="interactorId"></param>
        protected virtual void OnAddInteractor(MMO.Client.Unity.Item item, int interactorId, int iInstanceId)
        {
            // Создаем интерактор и цепляем его к объекту
            Factory.Instance.InstanceInteractor(interactorId, iInstanceId, transform);
        }

        /// <summary>
        /// Удален интерактор
        /// </summary>
        /// <param name="item"></param>
        /// <param name="iInstanceId"></param>
        protected virtual void OnRemoveInteractor(MMO.Client.Unity.Item item, int iInstanceId)
        {
            // Only direct children are checked, and every child whose InstanceId matches is
            // destroyed, not just the first one.
            for (int i = 0, s = transform.childCount; i < s; i++)
            {
                var iv = transform.GetChild(i).GetComponent<InteractorView>();
                if (iv != null && iv.InstanceId == iInstanceId)
                    EntryPoint.AppEntry.DestroyGameObject(iv.gameObject);
            }
        }

        protected virtual void OnAttachItem()
        {
        }

        protected virtual void OnDetachItem()
        {
        }

        protected virtual void OnCollision(Collision col)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnLateUpdate()
        {
        }

        protected virtual void OnEnd()
        {
        }

        private void OnCollisionEnter(Collision col)
        {
            this.OnCollision(col);
        }
    }
}
