/*
 * Loads a sprite by its Addressables address each time the object is enabled and, on success, puts
 * it into the sibling Image. On disable it clears the Image and releases the loaded sprite, so
 * every enable starts a fresh load and every disable undoes it.
 */
using System;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using ELLEDEX;

[RequireComponent(typeof(Image))]
public class AssignAddressableImageOnEnabled : MonoBehaviour
{
    public string spriteAddress;
    private Sprite m_loadedSprite;
    private Image m_image;

    private void OnEnable()
    {
        // The Image is cached on the first enable and reused on later enables; RequireComponent
        // keeps one present.
        if (m_image == null)
            m_image = GetComponent<Image>();
        if (m_image)
            AddressablesManager.LoadAsset<Sprite>(spriteAddress, OnSpriteLoaded, false);
    }

    private void OnDisable()
    {
        if (m_loadedSprite != null)
        {
            if (m_image)
                m_image.sprite = null;
            // Release happens only when a sprite has actually been stored by OnSpriteLoaded.
            // Clearing the field afterwards stops a second disable from releasing it again.
            AddressablesManager.ReleaseAsset(m_loadedSprite);
            m_loadedSprite = null;
        }
    }

    private void OnSpriteLoaded(IAsyncOperation<Sprite> op)
    {
        // On failure the Image keeps whatever sprite it already had, and the address is logged.
        if (op.Status == AsyncOperationStatus.Succeeded)
        {
            m_loadedSprite = op.Result;
            if (m_image != null)
                m_image.sprite = m_loadedSprite;
        }
        else
        {
            Debug.LogError(string.Format("Image with address '{0}' could not be loaded", spriteAddress));
        }
    }
}
