/*
 * One entry in a paintshop scroll list. The controller instantiates it, fills its customization
 * and calls InitializeUI, which hooks the button, finds missing images among its children, sizes
 * and sets the product image, and applies the bought or just-bought look. A click writes this
 * entry into the controller's currentCostume or currentDetail and logs analytics. A bought product
 * is then applied to the player, and on the first click after purchase the just-bought flag is
 * cleared and synced back to the data. An unbought product is only previewed. Finally the
 * controller refreshes its confirm button and the selection visuals of every element.
 */
using UnityEngine;
using UnityEngine.UI;
using CU;
using CU.Manager;
using ELLEDEX;
using DG.Tweening;

// Paintshop UI for the costume & details: Each element in the paintshop will contain this script
// (recommended on the root of the gameobject):
namespace DORVEVO
{
	/// <summary>
	/// Unity adds a Button when this component is added in the editor, so
	/// GetComponent&lt;Button&gt; can find one.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class PaintshopUICustomizationElement : MonoBehaviour
	{
        /// <summary>
        /// Missing image references are looked up by position: buttonImage on the root,
        /// imageRenderer on child 0 and star on child 1. Reordering the children breaks this.
        /// </summary>
        public Image buttonImage;
        public Image imageRenderer;
        public Image star;
        private UIScrollLooper scrollLooper;
		public PlayerCustomizationElement customization;
		private PaintshopController controller;
		private int index = -1;

        /// <summary>
        /// Tints applied to the button and product image while the product is not bought. Bought
        /// products use white instead.
        /// </summary>
        public Color notBoughtElementColor = Color.white;
        public Color notBoughtButtonColor = Color.white;

        void Start()
        {
			
        }

        public void InitializeUI(PaintshopController controller, UIScrollLooper scrollLooper, int index)
        {
            // Each call adds another click listener, so InitializeUI is expected once per
            // instance.
            Button buttonUI = GetComponent<Button>();

            if (buttonUI)
            {
                buttonUI.onClick.AddListener(OnButtonClicked);
            }

            ConsoleProDebug.LogToFilter("Added button listener: " + (buttonUI != null).ToString(), "Debug");

            if (buttonImage == null)
            {
                buttonImage = GetComponent<Image>();
            }

            if (imageRenderer == null)
            {
                imageRenderer = transform.GetChild(0).GetComponent<Image>();
            }

            if (star == null)
            {
                star = transform.GetChild(1).GetComponent<Image>();
            }

            ConsoleProDebug.LogToFilter(string.Format("Initializing UI element with index" + "{0}. Controller: {1} // UI Scroll Looper: {2}", 
                index.ToString(), (controller != null).ToString(), (scrollLooper != null).ToString()), "Debug");

            this.index = index;
            this.scrollLooper = scrollLooper;
            this.controller = controller;

            ConsoleProDebug.LogToFilter("Image Renderer Exists:" + (imageRenderer != null).ToString(), "Debug");

            if (imageRenderer == null)
            {
                ConsoleProDebug.LogToFilter("IMAGE RENDERER NULL. TRYING TO FORCE ASSIGN", "Debug");
                imageRenderer = transform.GetChild(0).GetComponent<Image>();
                ConsoleProDebug.LogToFilter("IMAGE RENDERER RESULT: " + (imageRenderer != null).ToString(), "Debug");
            }

            // The product image is scaled by the customization's own uiImageSize.
            imageRenderer.transform.localScale = customization.uiImageSize; //Size of the costume image
            
            ConsoleProDebug.LogToFilter("customization Exists:" + (customization != null).ToString(), "Debug");
            customization.AssignUIImage(imageRenderer);

            UpdateUIElement();
        }

        /// <summary>
        /// References are re-resolved here as well, because this is also called on later clicks and
        /// not only from InitializeUI.
        /// </summary>
        public void UpdateUIElement()
        {
            if (buttonImage == null)
            {
                buttonImage = GetComponent<Image>();
            }

            if (imageRenderer == null)
            {
                imageRenderer = transform.GetChild(0).GetComponent<Image>();
            }

            if (star == null)
            {
                star = transform.GetChild(1).GetComponent<Image>();
            }
            if (!customization.bought)
            {
                buttonImage.color = notBoughtButtonColor;
                imageRenderer.color = notBoughtElementColor;
                
                star.gameObject.SetActive(false); //Deactivate star on every not bought element

            }
            else
            {
                buttonImage.color = Constants.Colors.White;
                imageRenderer.color = Constants.Colors.White;

                if (customization.justBought)
                {
                    star.gameObject.SetActive(true);
                    // The star spins 360 degrees around the forward axis over 5 seconds, eased in
                    // and out, and ping-pongs forever because the loop count is -1.
                    LeanTween.rotateAround(star.gameObject, Constants.Vectors.Forward, 360, 5).setEaseInOutSine().setLoopPingPong(-1);
                }
                else
                {
                    star.gameObject.SetActive(false);
                    // Cancelling stops any spin left from when the product was still just bought.
                    LeanTween.cancel(star.gameObject);
                }
            }
        }

		/// <summary>
		/// The callback that will be triggered when a particular costume is clicked
		/// </summary>
        private void OnButtonClicked()
        {
            ConsoleProDebug.LogToFilter("Clicked element: " + customization.name, "Debug");
            if (customization.isCostume)
            {
                controller.currentCostume = customization;
            }
            else
            {
                controller.currentDetail = customization;
            }
            
            //We will allow the user to only buy a costume if he has not bought it previously. 
            //Else, we will just assign the element to our player. 
            //Note: He could have already bought the costume previously but not have it selected.
            LogProductSelectedAnalytics();

            if (customization.bought)
            {
                AssignCustomizationToPlayer();
                // Only the first click after a purchase clears the flag, syncs this element back
                // to the data and plays the bought particles. Later clicks just apply the product.
                if (customization.justBought) //Clear flag of just bought if it's bought
                {
                    customization.justBought = false;
                    ScriptableObjectAddressable<PlayerCustomizationData>.Instance.CopyCustomizationElementFromPainthopUIElement(this);
                    controller.productBoughtParticles.Play();
                }
            }
            else //If the user presses a costume he doesn't have, then show case it teasing him to buy it if he wants.
            {
                ShowcaseUnavailableProduct();
            }

            // Refreshing after the flag is cleared hides and stops the star on that first click.
            UpdateUIElement();
            controller.AllowChangeCostumeDependingOnSelectedElements();
            controller.UpdateSelectedUI();

            ConsoleProDebug.LogToFilter("Clicked element finished.", "Debug");
        }

        private void LogProductSelectedAnalytics()
        {
            // Builds a prefixed product name. Example: detail "sticker_star" becomes "star" and
            // then "sticker_star", and costume "costume_blue" becomes "disguise_blue". Every click
            // logs "_all", plus either "_bought" or "_locked".
            string selectedCustomizationName = customization.name;
            selectedCustomizationName = selectedCustomizationName.Replace("sticker", string.Empty);
            selectedCustomizationName = selectedCustomizationName.Replace("costume", string.Empty);
            selectedCustomizationName = selectedCustomizationName.Replace("disguise", string.Empty);
            selectedCustomizationName = selectedCustomizationName.Replace("_", string.Empty);
            selectedCustomizationName = selectedCustomizationName.Insert(0, customization.isCostume ? "disguise_" : "sticker_");

            //Log all products clicked
            GAManagerUnderwater.LogPaintshopEvent("click", selectedCustomizationName + "_all");

            //Log clicks on bought products and on locked products separately
            if (customization.bought)
            {
                GAManagerUnderwater.LogPaintshopEvent("click", selectedCustomizationName + "_bought");
            }
            else
            {
                GAManagerUnderwater.LogPaintshopEvent("click", selectedCustomizationName + "_locked");
            }
        }

		private void AssignCustomizationToPlayer()
        {
            // Unity's implicit bool check rejects a missing or destroyed customization component.
            // The preview path has no such guard.
            if (!PlayerControllerUnderwater.Customization)
            {
                Debug.LogError("Please Assign Player Customization!");
                return;
            }

            ConsoleProDebug.LogToFilter("Assigning customization: " + customization.name, "Debug");
            if (customization.isCostume)
            {
                // Passes true here, whereas ShowcaseUnavailableProduct passes false for the same
                // calls.
                PlayerControllerUnderwater.Customization.ChangeCostume(customization, true);
            }
            else
            {
                PlayerControllerUnderwater.Customization.ChangeDetail(customization, true);
            }

            SoundManager.PlaySound(customization.soundName);
        }

        /// <summary>
        /// Previews the not bought product on the player and plays its sound.
        /// </summary>
        private void ShowcaseUnavailableProduct()
        {
            // Puts the unbought product on the player without marking it bought.
            // OnGoBackButtonClicked later restores the saved picks if the player leaves without
            // owning both.
            if (customization.isCostume)
            {
                PlayerControllerUnderwater.Customization.ChangeCostume(customization, false);
            }
            else
            { 
                PlayerControllerUnderwater.Customization.ChangeDetail(customization, false); 
            }

            SoundManager.PlaySound(customization.soundName);
        }
    }
}
