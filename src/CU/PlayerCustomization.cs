/*
 * Shows the player's costume and detail on the body, detail and door sprite renderers and records
 * choices in the PlayerCustomizationData asset held by ScriptableObjectAddressable. On Start,
 * initialization runs at once if GameManagerUnderwater already has the data; otherwise it waits
 * for the asset's initialization event. Initialization calls LoadDataFromPlayerPrefs, then applies
 * the stored costume and detail, or falls back to the default costume and no detail. ChangeCostume
 * and ChangeDetail do the visible work and update the data asset only when asked. Start also gives
 * any renderer whose shader is unsupported a new Sprites/Default material.
 */
using CU.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace CU
{
    public class PlayerCustomization : MonoBehaviour
    {
        [Header("References")]
        public SpriteRenderer detailRenderer;
        public SpriteRenderer bodyRenderer;
        public SpriteRenderer doorRenderer;

        /// <summary>
        /// These are written by ChangeCostume and ChangeDetail and only shown in the inspector.
        /// </summary>
        [Header("Read Only")]
        public PlayerCustomizationElement currentDetail; //read-only
        public PlayerCustomizationElement currentCostume; //read-only

        /// <summary>
        /// ResetToDefaultCostume matches this with Contains against element names, so
        /// "costume_default_blue" would also match.
        /// </summary>
        [Header("Params")]
        public string defaultCostumeId = "costume_default";
        public string defaultDetailId = "sticker_default";
        void Start()
        {
            ConsoleProDebug.LogToFilter("Called Player customization Start", "Player");

            // The true flag lets the direct path share OnCustomizationInit with the event
            // callback, which reports whether the asset was found.
            if(GameManagerUnderwater.PlayerCustomization != null)
            {
                OnCustomizationInit(GameManagerUnderwater.PlayerCustomization, true);
            }
            else
            {
                ScriptableObjectAddressable<PlayerCustomizationData>.OnScriptableObjectSingletonInitialized += OnCustomizationInit;
            }

            CheckSupportedShaderAndCorrect(detailRenderer);
            CheckSupportedShaderAndCorrect(bodyRenderer);
            CheckSupportedShaderAndCorrect(doorRenderer);
        }

        /// <summary>
        /// Reading rend.material gives the renderer its own material instance; the replacement
        /// error is logged only in builds, not in the editor.
        /// </summary>
        void CheckSupportedShaderAndCorrect(SpriteRenderer rend)
        {
            if (rend.material != null)
            {
                if (!rend.material.shader.isSupported)
                {
                    rend.material = new Material(Shader.Find("Sprites/Default"));
                    if (!Application.isEditor)
                    {
                        Debug.LogError("Material has an invalid shader. Temporarily creating new one");
                    }
                }
            }
        }

        /// <summary>
        /// The instance argument is not used; the data is read through ScriptableObjectAddressable
        /// instead. When found is false, only an error is logged and the renderers keep their
        /// current state.
        /// </summary>
        void OnCustomizationInit(PlayerCustomizationData instance, bool found)
        {
            if(found)
            {
                // Loading comes first so the checks below see the stored costume and detail; a
                // costume counts only if it is non-null with a non-empty name.
                ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();

                //set current costume
                if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume != null && !string.IsNullOrEmpty(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume.name))
                {
                    ConsoleProDebug.LogToFilter("Start Costume: " + ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume.name, "Debug");
                    ChangeCostume(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume, true);
                }
                else
                {
                    ConsoleProDebug.LogToFilter("No start costume found", "Debug");
                    ResetToDefaultCostume();
                }

                // A missing detail does not look up defaultDetailId; RemoveDetail hides the detail
                // and shows the door.
                if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail != null && !string.IsNullOrEmpty(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail.name))
                {
                    ConsoleProDebug.LogToFilter("Start Sticker: " + ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail.name, "Debug");
                    ChangeDetail(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail, true);
                }
                else
                {
                    ConsoleProDebug.LogToFilter("No start sticker found", "Debug");
                    RemoveDetail();
                }
            }
            else
            {
                Debug.LogError("Player customization Instance not found!");
            }
        }

        /// <summary>
        /// customization must be non-null because spriteName is read before any other use. An empty
        /// spriteName hides the body and leaves the Spine skin unchanged; otherwise the sprite is
        /// assigned, the body is shown and the skin follows carlAnimationSkinName.
        /// </summary>
        public void ChangeCostume(PlayerCustomizationElement customization, bool saveToData)
        {
            if (bodyRenderer == null || ScriptableObjectAddressable<PlayerCustomizationData>.Instance == null)
            {
                Debug.LogError("no detail renderer to remove detail or customization instance is null", gameObject);
                return;
            }

            if (string.IsNullOrEmpty(customization.spriteName))
            {
                currentCostume = customization;

                bodyRenderer.gameObject.SetActive(false);

                Debug.Log("is empty detail");
            }
            else //we have value
            {
                currentCostume = customization;
                currentCostume.AssignSprite(bodyRenderer);
                bodyRenderer.gameObject.SetActive(true);

                // Change skin in spine animation
                if (PlayerControllerUnderwater.Animation != null && PlayerControllerUnderwater.Animation.spine != null && currentCostume != null)
                {
                    PlayerControllerUnderwater.Animation.ChangeSkin(currentCostume.carlAnimationSkinName);
                }
                else
                {
                    Debug.LogError("Could not assign new costume!");
                }
            }
            // The door sprite comes from customization in both branches, so a costume with an
            // empty spriteName still updates the door.
            if (doorRenderer)
            {
                customization.AssignDoorSprite(doorRenderer);
            }

            // With saveToData false the renderers change but the asset keeps its previous costume,
            // which ChangeCostumeToSavedOne can reapply.
            if (saveToData)
            {
                SaveCostumeToData(customization);
            }
        }

        /// <summary>
        /// The first non-null costume whose name contains defaultCostumeId wins; if none matches,
        /// nothing changes and nothing is logged.
        /// </summary>
        public void ResetToDefaultCostume()
        {
            ConsoleProDebug.LogToFilter ("Reseting to default costume", "Player");

            PlayerCustomizationElement defaultCostume = null;
            for (int i = 0; i < ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes.Length; i++)
            {
                if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes[i] != null && 
                    ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes[i].name.Contains(defaultCostumeId))
                {
                    defaultCostume = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes[i];
                    break;
                }
            }

            if(defaultCostume != null)
            {
                ChangeCostume(defaultCostume, true);
            }
        }

        /// <summary>
        /// This only assigns the field on the data asset.
        /// </summary>
        public void SaveCostumeToData(PlayerCustomizationElement customization)
        {
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume = customization;
        }

        /// <summary>
        /// An empty spriteName is handled through RemoveDetail. Otherwise the detail is drawn at
        /// the element's own position, and the door is shown only when withDoor is true.
        /// </summary>
        public void ChangeDetail(PlayerCustomizationElement customization, bool saveToData)
        {
            if (detailRenderer == null || ScriptableObjectAddressable<PlayerCustomizationData>.Instance == null)
            {
                Debug.LogError("no detail renderer to remove detail or customization instance is null", gameObject);
                return;
            }

            if (string.IsNullOrEmpty(customization.spriteName))
            {
                currentDetail = customization;

                RemoveDetail();
            }
            else //we have value
            {
                currentDetail = customization;
                currentDetail.AssignSprite(detailRenderer);
                detailRenderer.transform.localPosition = currentDetail.position;
                detailRenderer.gameObject.SetActive(true);

                if (doorRenderer != null)
                {
                    doorRenderer.gameObject.SetActive(currentDetail != null ? currentDetail.withDoor : false);
                }
            }

            // currentDetail equals customization in both branches, so the given element is what
            // gets stored.
            if (saveToData)
            {
                SaveDetailsToData(currentDetail);
            }
        }

        public void SaveDetailsToData(PlayerCustomizationElement customization)
        {
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail = customization;
        }

        /// <summary>
        /// The door is turned on here because it is visible whenever no detail is shown, and the
        /// sprite is cleared so no old detail remains on the renderer.
        /// </summary>
        public void RemoveDetail()
        {
            if (detailRenderer == null)
            {
                Debug.LogError("no detail renderer to remove detail", gameObject);
                return;
            }
            doorRenderer.gameObject.SetActive(true);
            detailRenderer.gameObject.SetActive(false);
            detailRenderer.sprite = null;
        }

        /// <summary>
        /// Reapplies the stored costume and writes the same value back; the stored element must be
        /// non-null.
        /// </summary>
        public void ChangeCostumeToSavedOne()
        {
            ChangeCostume(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume, true);
        }

        public void ChangeDetailToSavedOne()
        {
            // Reapplies the stored detail with the same rule: the stored element must be non-null.
            ChangeDetail(ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail, true);
        }
    }
}
