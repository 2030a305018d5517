/*
 * Keeps this object across scene loads and, when flagged, registers it in AddressablesManager's
 * list of such objects.
 */
using System;
using ELLEDEX;
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    public Boolean destroyWhenResetingJALRITO = true;

    void Awake()
	{
		DontDestroyOnLoad (gameObject); 

        if (destroyWhenResetingJALRITO) {
			ELLEDEX.AddressablesManager.dontDestroyOnLoadGameObjects.Add(this.gameObject);
        }
	}
}
