/*
 * Spawns a burst of pooled coins around this object, each headed for an optional target transform,
 * and returns the spawner itself to the pool four seconds later. Each coin is initialised, placed
 * on a ring and scaled up from zero by a tween.
 */
using System.Collections;
using UnityEngine;

namespace CU {
    public class CoinSpawner : MonoBehaviour
    {
        private static string COIN = "coin";
        
        public Vector2 minMaxOfCoinsToSpawn = new Vector2(1,4) ;
        public float distanceFromCenter = 2f;
        public ParticleSystem particles;
        public string spawnCoinsSound = "Paintshop/sfx_anim_star_collect_1";
        private Transform coinsGoToPosition;

        void Start () {
    	    if(!particles)
    	        particles = GetComponentInChildren<ParticleSystem>();
    	}

        public ScoreAdder[] SpawnCoins(float randomMin,  float randomMax, Transform coinsPosition = null)
        {
            // Stored in fields, so later parameterless calls reuse this range and target.
            coinsGoToPosition = coinsPosition;
            minMaxOfCoinsToSpawn.x = randomMin;
            minMaxOfCoinsToSpawn.y = randomMax;
            
            return SpawnCoins();
        }
    	public ScoreAdder[] SpawnCoins () {

            // Callers get null, not an empty array, when the pool is missing.
            if (Singleton<MapPoolableObjects>.Instance == null) {
                return null;
            }

            if (particles)
    	        particles.Play();

            // Convert.ToInt16 rounds the random value to the nearest whole number, e.g. 2.6 gives
            // 3; a result of zero gives an empty array and no coins.
            int coinCount = System.Convert.ToInt16(ELLEDEX.DataManager.GetRandomRange(minMaxOfCoinsToSpawn.x, minMaxOfCoinsToSpawn.y));
            
            ELLEDEX.SoundManager.PlaySound(spawnCoinsSound, false);

            float startAngle = Random.Range(-45f, 45f);
            // Integer division over count+1 slots: 3 coins give 360/4 = 90, so their angles are
            // start, start+90 and start+180.
            float addAngle = 360 / (coinCount + 1);

            ScoreAdder[] spawnedCoins = new ScoreAdder[coinCount];
            for (int i = 0; i < coinCount; i++)
            {
                ScoreAdder scoreAdder = Singleton<MapPoolableObjects>.Instance.Get(COIN).GetComponent<ScoreAdder>();
                spawnedCoins[i] = scoreAdder;
                scoreAdder.Init(-1f,coinsGoToPosition,false);
                scoreAdder.transform.position = this.transform.position;
                // Init has just set the scale to one, so the tween grows the coin from zero back
                // to one.
                Vector3 originalScale = scoreAdder.transform.localScale;
                scoreAdder.transform.localScale = ELLEDEX.Constants.Vectors.Zero;
                // A single coin stays at the spawner's centre; several are turned to their angle,
                // pushed out along local right by distanceFromCenter, then un-rotated.
                if (coinCount > 1)
                {
                    scoreAdder.transform.eulerAngles = new Vector3(0f,0f, startAngle + addAngle * i );
                    scoreAdder.transform.position += scoreAdder.transform.right*distanceFromCenter;
                    scoreAdder.transform.rotation = ELLEDEX.Constants.Quaternions.Identity;
                }
                ELLEDEX.Tween.LaunchScale(scoreAdder.gameObject, originalScale, 0.25f).setEaseInOutSine();
            }

            StartCoroutine(ReleaseAfterTime(4f));

            return spawnedCoins;
    	}

        private IEnumerator ReleaseAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            UnityPooler.GameObjectPool.Release(gameObject);
        }
    }
}
