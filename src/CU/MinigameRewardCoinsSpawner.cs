/*
 * Places a pooled coin spawner at a set point, spawns reward coins that fly to the score canvas's
 * unlock group, and can later collect, one at a time, any coins the player has not picked up.
 */
using System.Collections;
using UnityEngine;

namespace CU {
    public class MinigameRewardCoinsSpawner : MonoBehaviour
    {
        [SerializeField] private Transform m_poppingStarsPosition;
        [SerializeField] private Vector2 m_numberOfStarsToGet = new Vector2(1, 4);
        [SerializeField] private bool m_autoConsumeCoins = true;
        [SerializeField] private float m_timeToWaitToAutoGetCoins = 2.5f;
        [SerializeField] private float m_delayBetweenGettingCoins = 0.33f;

        private ScoreAdder[] coins;

        public void SpawnRewardCoins()
        {
            // Cleared first so a failed spawn leaves null, which makes the auto-consume coroutine
            // end at once.
            coins = null;
            if (Singleton<MapPoolableObjects>.Instance && Singleton<ScoreCanvasController>.Instance)
            {
                var coinSpawnerObject = Singleton<MapPoolableObjects>.Instance.Get("coin_spawner");
                CoinSpawner coinSpawner = coinSpawnerObject != null ? coinSpawnerObject.GetComponent<CoinSpawner>() : null;
                if (coinSpawner != null)
                {
                    // m_poppingStarsPosition must be assigned in the inspector or this line
                    // throws.
                    coinSpawner.transform.position = m_poppingStarsPosition.position;
                    coins = coinSpawner.SpawnCoins(m_numberOfStarsToGet.x, m_numberOfStarsToGet.y, Singleton<ScoreCanvasController>.Instance.unlockCanvasGroup.transform);
                }

                if (m_autoConsumeCoins)
                {
                    StartCoroutine(AutoConsumeCoinsAfterTime());
                }
            }
        }

        IEnumerator AutoConsumeCoinsAfterTime()
        {
            if (coins == null) { 
                yield break;
            }

            yield return new WaitForSeconds(m_timeToWaitToAutoGetCoins);

            for (int i=0; i<coins.Length; i++)
            {
                // Only active, unconsumed coins are collected, and the delay follows each
                // collected one, so with defaults three waiting coins are taken at about 2.5, 2.83
                // and 3.16 seconds.
                if(coins[i] != null && !coins[i].IsConsumed && (coins[i].gameObject.activeInHierarchy))
                {
                    coins[i].ConsumeScore();
                    yield return new WaitForSeconds(m_delayBetweenGettingCoins);
                }
            }
        }
    }
}
