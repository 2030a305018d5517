/*
 * Hooks this object's Button to SceneInfoSubmarine.Instance.LoadLastMapScene. If that singleton
 * does not exist yet at Start, it retries once after half a second and logs an error if it is
 * still missing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CU.Manager;

namespace CU
{
    public class LoadLastMapScene : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            if (SceneInfoSubmarine.Instance != null)
            {
                GetComponent<Button>().onClick.AddListener(SceneInfoSubmarine.Instance.LoadLastMapScene);
            }
            else
            {
                StartCoroutine(AddButtonListenerCR());
            }

        }

        IEnumerator AddButtonListenerCR()
        {
            // This is a single fixed delay, not a polling loop, so only one more check follows.
            yield return new WaitForSeconds(0.5f);

            if (SceneInfoSubmarine.Instance != null)
            {
                GetComponent<Button>().onClick.AddListener(SceneInfoSubmarine.Instance.LoadLastMapScene);
            }
            else
                Debug.LogError("Could not retrieve scenesmanager instance", gameObject);
        }
    }
}
