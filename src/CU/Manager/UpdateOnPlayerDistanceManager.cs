/*
 * Turns each registered object's updates on or off by its distance to the player. Each frame,
 * Update measures every entry and sets its updating flag to whether it is within
 * m_distanceToUpdate. It calls OnStartUpdating or OnEndedUpdating when the flag changes and
 * OnUpdate while the flag stays on. AddListener calls OnEndedUpdating first and then wraps the
 * listener; the wrapper applies the distance check immediately when a player exists.
 * RemoveListener drops every entry that equals the listener.
 */
using System;
using System.Collections.Generic;
using ELLEDEX;
using UnityEngine;

namespace CU.Manager
{
    
    public class UpdateOnPlayerDistanceManager : Singleton<UpdateOnPlayerDistanceManager>
    {
        [Serializable]
        public class UpdatersWithDistance
        {
            public string name;
            public IUpdateDependsOnPlayerDistance updater;
            public float distanceFromPlayer;
            public bool lastUpdating = true;

            /// <summary>
            /// Reads Instance.m_distanceToUpdate, so the manager singleton must exist; AddListener
            /// checks this. Without a player, lastUpdating keeps its default of true, so the first
            /// Update calls OnEndedUpdating only if the object is out of range.
            /// </summary>
            public UpdatersWithDistance(IUpdateDependsOnPlayerDistance updater)
            {
                this.updater = updater;
                name = updater.Transform().name;
                if (PlayerControllerUnderwater.Instance != null)
                {
                    distanceFromPlayer = Vector3.Distance(updater.Transform().position, PlayerControllerUnderwater.Transform.position);
                    updater.SetUpdating(distanceFromPlayer <= Instance.m_distanceToUpdate);
                    lastUpdating = updater.IsUpdating();
                    if (updater.IsUpdating())
                    {
                        updater.OnStartUpdating();
                    }
                    else
                    {
                        updater.OnEndedUpdating();
                    }

                }
            }
        }
        /// <summary>
        /// Scratch index bound, reused by both Update and RemoveListener.
        /// </summary>
        private int count;

        [SerializeField] private float m_distanceToUpdate = 100;
        [SerializeField] private List<UpdatersWithDistance> m_updaters = new List<UpdatersWithDistance>();

        private void Start()
        {
            // Moves the manager to the scene root.
            transform.parent = null;
        }

        private void Update()
        {
            // Nothing is updated while there is no player or a scene is loading.
            if (PlayerControllerUnderwater.Instance == null || ScenesManager.Instance.IsLoadingScene)
                return;


            count = m_updaters.Count - 1;
            // Walks backwards so removals do not shift entries still to be visited.
            for (int i = count; i >= 0; i--)
            {
                if(m_updaters[i] == null || m_updaters[i].updater == null)
                {
                    m_updaters.Remove(m_updaters[i]);
                    // The break ends this frame's pass, so at most one dead entry is removed per
                    // frame and the rest are handled on later frames.
                    break;
                }
                m_updaters[i].distanceFromPlayer = Vector3.Distance(m_updaters[i].updater.Transform().position, PlayerControllerUnderwater.Transform.position);
                m_updaters[i].updater.SetUpdating(m_updaters[i].distanceFromPlayer <= m_distanceToUpdate);

                // Example: an entry was off and is now within 100 units, so OnStartUpdating runs
                // and lastUpdating becomes true. OnUpdate starts on the following frame, not on
                // the frame of the change.
                if (m_updaters[i].lastUpdating != m_updaters[i].updater.IsUpdating())
                {
                    if (!m_updaters[i].lastUpdating)
                    {
                        m_updaters[i].updater.OnStartUpdating();
                    }
                    else
                    {
                        m_updaters[i].updater.OnEndedUpdating();
                    }

                    m_updaters[i].lastUpdating = m_updaters[i].updater.IsUpdating();
                }
                else if (m_updaters[i].updater.IsUpdating())
                {
                    m_updaters[i].updater.OnUpdate();
                }
            }
        }

        public static void AddListener(IUpdateDependsOnPlayerDistance listener)
        {
            if (Instance == null)
                return;

            listener.OnEndedUpdating();

            Instance.m_updaters.Add(new UpdatersWithDistance(listener));
        }

        public static void RemoveListener(IUpdateDependsOnPlayerDistance listener)
        {
            if (Instance == null)
                return;

            Instance.count = Instance.m_updaters.Count;
            for (int i = Instance.count - 1; i >= 0; i--)
            {
                // Matches with Equals and removes every matching entry, not just the first.
                if (Instance.m_updaters[i] != null && Instance.m_updaters[i].updater != null && Instance.m_updaters[i].updater.Equals(listener))
                    Instance.m_updaters.RemoveAt(i);
            }
        }
    }

}
