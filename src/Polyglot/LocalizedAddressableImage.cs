/*
 * Localized image: each localized value becomes an addressable sprite address that is loaded and
 * assigned to the Image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Polyglot;
using ELLEDEX;

namespace Polyglot
{
	[RequireComponent(typeof(Image))]
	public class LocalizedAddressableImage : LocalizedTextComponent<Image>
	{
		public enum Extension
		{
			png,
			jpg,
		}
		public string addressablePath = "[APPNAME]/Addressable_Resources/Localization/";
		public Extension extension;

		private Image image;
		private int loadRequest;


		protected override void SetText(Image image, string value)
		{
			if(image == null) {
				Debug.LogWarning("Missing image component for " + name, this);
				return;
			}

			// Stored before the load starts; the callback reads this field, and only the most recent
			// load is applied to it.
			this.image = image;
			// Each call takes a new number; if calls 1 and 2 overlap, call 1's result sees
			// loadRequest 2 and is dropped.
			int request = ++loadRequest;
			// The address is path + value + extension name; e.g. value title with png gives
			// [APPNAME]/Addressable_Resources/Localization/title.png.
			AddressablesManager.LoadAsset<Sprite>(addressablePath + value + "." +extension.ToString(), op => {
				if (request == loadRequest) {
					OnImageLoaded(op);
				}
			});
		}

		/// <summary>
		/// Empty: layout direction does not affect the image.
		/// </summary>
		protected override void UpdateAlignment(Image component, LanguageDirection direction)
		{
			
		}

		private void OnImageLoaded(IAsyncOperation<Sprite> op)
		{
			if (op.Status == AsyncOperationStatus.Succeeded) {
				image.sprite = op.Result;
			}
			else {
				Debug.LogError("Addressable image not found");
			}
		}
	}
}
