/*
 * Test component: setting load fetches all sprites under spriteReference and assigns the one at
 * index to rendToAssign.
 */
using ELLEDEX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class LoadMultipleSpritesAddressableTest : MonoBehaviour
{
	public string spriteReference;
	public int index;
	public SpriteRenderer rendToAssign;

	public bool load;

	// Update is called once per frame
	void Update()
	{
		// Exits before checking load, so a pending request waits until a renderer is assigned.
		if(rendToAssign == null) return;

		if (load) {
			AddressablesManager.LoadAssets<Sprite>(spriteReference, null, (op) => {
				if (op.Status == AsyncOperationStatus.Succeeded) {
					var sprites = op.Result;
					// index is read when the callback runs; with 3 sprites, indexes up to 2 work.
					if (sprites.Count > index) {
						rendToAssign.sprite = sprites[index];
					}
					else {
						Debug.LogError("NOT FOUND WITH THIS INDEX!");
					}
				}
				else {
					Debug.LogError("EERROL");
				}
			});
			load = false;
		}
	}
}
