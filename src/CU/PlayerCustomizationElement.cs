/*
 * Describes one serializable customization item: asset path prefixes, price, ownership flags and
 * placement. Its methods load the item's sprites through ELLEDEX.AddressablesManager onto a
 * SpriteRenderer or UI Image. Each Assign method uses the cached sprite if one exists. Otherwise
 * it stores the target and starts an async load, and the callback caches the sprite, puts it on
 * the stored target and clears the target. If the target is null when the callback runs, only the
 * cache is filled.
 */
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace CU
{
	[System.Serializable]
	public class PlayerCustomizationElement
	{
		public string name;
		public bool isCostume = true;
		/// <summary>
		/// These are path prefixes. The loaders add the Underwater app folder and
		/// "/Addressable_Resources/" in front and ".png" at the end, so a spriteName of
		/// Textures/Paintshop/Player/shell loads
		/// &lt;Underwater&gt;/Addressable_Resources/Textures/Paintshop/Player/shell.png.
		/// </summary>
		public string spriteName = "Textures/Paintshop/Player/";
		public string uiImageName = "Textures/Paintshop/UI/";
		public string particlesName = "Textures/Paintshop/Particles/";
		/// <summary>
		/// The data class treats a price of 0 or less as free and always owned.
		/// </summary>
		public int price = 1;
		public string carlAnimationSkinName = "normal";
		public bool bought = false;
		public string soundName;

		public Vector3 position;
		public bool withDoor;

		/// <summary>
		/// Set on purchase and cleared only by the editor reset in the shown code.
		/// </summary>
		public bool justBought = false;

		/// <summary>
		/// Built from Vector2.one, so the default is (1, 1, 0).
		/// </summary>
		public Vector3 uiImageSize = Vector2.one;

		public Sprite uiImageSprite;
		public Sprite doorSprite;
		public Sprite bodySprite;

		/// <summary>
		/// These are targets waiting for an async load. Each one is cleared by its callback so a
		/// later load cannot write to it.
		/// </summary>
		private SpriteRenderer bodyRend;
		private SpriteRenderer doorRend;
		private Image UIImage;

        #region Copy Methods
        /// <summary>
        /// Copies the data fields only. The cached sprites and pending targets stay with the
        /// source, so the copy loads its own sprites.
        /// </summary>
        public void CopyFrom(PlayerCustomizationElement playerCustomizationElement)
		{
			name = playerCustomizationElement.name;
			isCostume = playerCustomizationElement.isCostume;
			spriteName = playerCustomizationElement.spriteName;
			uiImageName = playerCustomizationElement.uiImageName;
			price = playerCustomizationElement.price;

			position = playerCustomizationElement.position;

			bought = playerCustomizationElement.bought;
			withDoor = playerCustomizationElement.withDoor;

			carlAnimationSkinName = playerCustomizationElement.carlAnimationSkinName;

			uiImageSize = playerCustomizationElement.uiImageSize;
			particlesName = playerCustomizationElement.particlesName;

			soundName = playerCustomizationElement.soundName;

			justBought = playerCustomizationElement.justBought;
		}
        #endregion

        #region Sprite Load Methods
        public void AssignSprite(SpriteRenderer rend)
		{
			ConsoleProDebug.LogToFilter("Assigning body sprite", "Player");
			// Example: two calls before the first load finishes both start loads, and the second
			// call replaces bodyRend. The first callback then fills the second renderer and clears
			// bodyRend, and the second callback only caches.
			if (bodySprite == null)
			{
				bodyRend = rend;
				ELLEDEX.AddressablesManager.LoadAsset<Sprite>(
						ELLEDEX.Constants.Apps.Underwater + "/Addressable_Resources/" + spriteName + ".png",
						OnBodyOrStickerLoaded,
						false
					);
			}
			else
			{
				rend.sprite = bodySprite;
				// When the material's shader cannot run on this device, a Sprites/Default material
				// is made and the sprite is assigned again after the swap.
				if (!rend.material.shader.isSupported)
				{
					ConsoleProDebug.LogToFilter("Material not supported. Trying to create new sprites material", "Player");
					rend.material = new Material(Shader.Find("Sprites/Default"));
					rend.sprite = bodySprite;
				}
			}
		}

		public void AssignDoorSprite(SpriteRenderer rend)
		{
			ConsoleProDebug.LogToFilter("Assigning door sprite", "Player");
			if (doorSprite == null)
			{
				doorRend = rend;
				// The door asset uses the body's spriteName with "_door.png" added, not a separate
				// path field.
				ELLEDEX.AddressablesManager.LoadAsset<Sprite>(
						ELLEDEX.Constants.Apps.Underwater + "/Addressable_Resources/" + spriteName + "_door.png",
						OnDoorLoaded,
						false
					);
			}
			else
			{
				rend.sprite = doorSprite;
				if (!rend.material.shader.isSupported)
				{
					ConsoleProDebug.LogToFilter("Material not supported. Trying to create new sprites material", "Player");
					rend.material = new Material(Shader.Find("Sprites/Default"));
					rend.sprite = doorSprite;
				}
			}
		}

		public void AssignUIImage(Image uiImage)
		{
			Debug.Log("assigning ui image: " + uiImage);
			if (uiImageSprite == null)
			{
				UIImage = uiImage;
				ELLEDEX.AddressablesManager.LoadAsset<Sprite>(
						ELLEDEX.Constants.Apps.Underwater + "/Addressable_Resources/" + uiImageName + ".png",
						OnUIImageLoaded,
						false
					);
			}
			else
			{
				uiImage.sprite = uiImageSprite;
			}

			// Set right away so a cached sprite shows without distortion; the load callback sets
			// it again for loaded sprites.
			uiImage.preserveAspect = true;
		}

		void OnBodyOrStickerLoaded(IAsyncOperation<Sprite> op)
		{
			ConsoleProDebug.LogToFilter("Loaded body sprite", "Player");
			// A null target means nothing is waiting for this sprite, so a successful result is
			// only cached for the next Assign call.
			if (bodyRend == null)
			{
				if (op.Status == AsyncOperationStatus.Succeeded)
					bodySprite = op.Result;
				return;
			}
			if (op.Status == AsyncOperationStatus.Succeeded)
			{
				bodyRend.sprite = op.Result;
				bodySprite = op.Result;
				ConsoleProDebug.LogToFilter("Result Successful. Sprite is: " + bodySprite.name, "Player");
				ConsoleProDebug.LogToFilter("Material: " + bodyRend.material.name, "Player");
				if (!bodyRend.material.shader.isSupported)
				{
					ConsoleProDebug.LogToFilter("Material not supported. Trying to create new sprites material", "Player");
					bodyRend.material = new Material(Shader.Find("Sprites/Default"));
					bodyRend.sprite = bodySprite;

				}
				if (bodyRend.material != null)
				{
					ConsoleProDebug.LogToFilter("Shader: " + bodyRend.material.shader.name, "Player");
				}
			}
			else
			{
				ConsoleProDebug.LogToFilter("Result Is error. ", "Player");
				Debug.LogError("Could not retrive sprite for disguise!");
			}

			// Cleared after both success and failure, so a failed load leaves no pending target
			// behind.
			bodyRend = null;
		}

		void OnDoorLoaded(IAsyncOperation<Sprite> op)
		{
			// As with the body sprite, a missing target only fills the cache.
			if (doorRend == null)
			{
				if (op.Status == AsyncOperationStatus.Succeeded)
					doorSprite = op.Result;
				return;
			}
			ConsoleProDebug.LogToFilter("Loaded body sprite", "Player");
			if (op.Status == AsyncOperationStatus.Succeeded)
			{
				doorRend.sprite = op.Result;
				doorSprite = op.Result;
				if (!doorRend.material.shader.isSupported)
				{
					ConsoleProDebug.LogToFilter("Material not supported. Trying to create new sprites material", "Player");
					doorRend.material = new Material(Shader.Find("Sprites/Default"));
					doorRend.sprite = doorSprite;

				}
				ConsoleProDebug.LogToFilter("Result Successful. Sprite is: " + doorSprite.name, "Player");
			}
			else
			{
				ConsoleProDebug.LogToFilter("Result Is error. ", "Player");
				Debug.LogError("Could not retrive sprite for disguise!");
			}

			doorRend = null;
		}

		void OnUIImageLoaded(IAsyncOperation<Sprite> op)
		{
			// Without a pending image, a successful load is kept in uiImageSprite only.
			if (UIImage == null)
			{
				if (op.Status == AsyncOperationStatus.Succeeded)
					uiImageSprite = op.Result;
				return;
			}
			if (op.Status == AsyncOperationStatus.Succeeded)
			{
				UIImage.sprite = op.Result;
				uiImageSprite = op.Result;
				UIImage.preserveAspect = true;
			}
			else
			{
				Debug.LogError("Could not retrive sprite for disguise!");
			}

			// Clearing the image keeps a later load from replacing a sprite set by another call.
			UIImage = null;
		}
		#endregion
	}
}
