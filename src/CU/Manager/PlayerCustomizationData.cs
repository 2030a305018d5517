/*
 * Keeps the player's customization catalogue in one addressable ScriptableObject: a costume array,
 * a detail array and a buy-order array whose entries are matched to the first two by name.
 * UpdateCurrentElementToBuy moves purchase progress forward. It takes the first unbought buy-order
 * entry and compares its price with ScoreManager.Stars. If the player can afford it, it resets the
 * stars, marks the entry bought, mirrors that onto the catalogue through UpdateProductBought and
 * raises OnProductUnlocked. Ownership flags and the equipped costume and detail live in
 * PlayerPrefs, written by SaveDataToPlayerPrefs and read back by LoadDataFromPlayerPrefs. The
 * static editor methods rebuild that state through Instance.
 */
using DORVEVO;
using UnityEngine;
using UnityEngine.Events;

namespace CU.Manager
{
	[CreateAssetMenu(fileName = "PlayerCustomizationData.asset", menuName = "Custom/ Underwater Player Customization", order = 1)]
	public class PlayerCustomizationData : ScriptableObjectAddressable<PlayerCustomizationData>
	{
		[Header("Customization Elements")]
		public PlayerCustomizationElement[] customizationCostumes;
		public PlayerCustomizationElement[] customizationDetails;
		/// <summary>
		/// Buy-order entries are linked to costumes and details only by equal name, not by
		/// reference, so their data is brought in line with CopyBuyOrderDataArrayFromOtherArrays.
		/// </summary>
		public PlayerCustomizationElement[] customizationOrderToBuy;

		[Header("Current Player Customization")]
		public PlayerCustomizationElement currentCostume;
		public PlayerCustomizationElement currentDetail;

		/// <summary>
		/// Set by UpdateCurrentElementToBuy; it is null after that call only when every buy-order
		/// entry was already bought.
		/// </summary>
		public PlayerCustomizationElement currentElementToBuy;

		/// <summary>
		/// Each element's ownership is stored under the element's own name, so these two keys hold
		/// only the names of the equipped costume and detail.
		/// </summary>
		const string kCurrentCostume = "current_costume";
		const string kCurrentDetail = "current_detail";

		/// <summary>
		/// Raised with the next element to buy after a purchase, or with null when nothing is left
		/// to buy.
		/// </summary>
		public static UnityAction<PlayerCustomizationElement> OnProductUnlocked;
		public Sprite LastProductUnlockedSprite { get; set; }

		/// <summary>
		/// For each costume, and then for each detail, it overwrites the first buy-order entry with
		/// the same name. If a detail shares a name with a costume, the detail's data ends up in
		/// the buy-order entry because its loop runs second. Buy-order entries with no matching
		/// name are left unchanged.
		/// </summary>
		public void CopyBuyOrderDataArrayFromOtherArrays()
		{
			for (int j = 0; j < customizationCostumes.Length; j++)
			{
				for (int i = 0; i < customizationOrderToBuy.Length; i++)
				{
					if (customizationCostumes[j].name.Equals(customizationOrderToBuy[i].name))
					{
						customizationOrderToBuy[i].CopyFrom(customizationCostumes[j]);
						break;
					}
				}
			}

			for (int j = 0; j < customizationDetails.Length; j++)
			{
				for (int i = 0; i < customizationOrderToBuy.Length; i++)
				{
					if (customizationDetails[j].name.Equals(customizationOrderToBuy[i].name))
					{
						customizationOrderToBuy[i].CopyFrom(customizationDetails[j]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Chooses the array from the UI element's isCostume flag and copies its data onto the
		/// first entry with the same name; when no name matches, nothing changes.
		/// </summary>
		public void CopyCustomizationElementFromPainthopUIElement(PaintshopUICustomizationElement uiElement)
		{
			if (uiElement.customization.isCostume)
			{
				for (int j = 0; j < customizationCostumes.Length; j++)
				{
					if (customizationCostumes[j].name.Equals(uiElement.customization.name))
					{
						customizationCostumes[j].CopyFrom(uiElement.customization);
						break;
					}
				}
			}
			else
			{
				for (int j = 0; j < customizationDetails.Length; j++)
				{
					if (customizationDetails[j].name.Equals(uiElement.customization.name))
					{
						customizationDetails[j].CopyFrom(uiElement.customization);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Example: the buy order is A (bought), B (price 5), C. With 6 stars, B becomes current
		/// and is marked bought, the stars reset, and the costume or detail named B is marked
		/// bought without being equipped. If a listener exists, C becomes current and is sent to
		/// it. With 4 stars, B is only made current.
		/// </summary>
		public void UpdateCurrentElementToBuy()
		{
			// Cleared first so that a null after the loop means the loop found no unbought entry.
			currentElementToBuy = null;
			for (int i = 0; i < customizationOrderToBuy.Length; i++)
			{
				if (!customizationOrderToBuy[i].bought)
				{
					currentElementToBuy = customizationOrderToBuy[i];

					// The entry is flagged bought here already, but currentElementToBuy stays on
					// it, so the check below still runs the full purchase steps for it.
					if (ScoreManager.Stars >= customizationOrderToBuy[i].price)
					{
						ConsoleProDebug.LogToFilter("Product Bought: " + customizationOrderToBuy[i].name, "Debug");
						customizationOrderToBuy[i].bought = true;
					}
					break;
				}
			}

			// When everything is owned, the stars are still reset and listeners receive null.
			if (currentElementToBuy == null) //Player has all produts
			{
				ConsoleProDebug.LogToFilter("No product to unlock found", "Debug");
				Singleton<ScoreManager>.Instance.RestartNumberOfStars();

                if (OnProductUnlocked != null)
                {
                    OnProductUnlocked(null);
                }

                return;
			}

			if (ScoreManager.Stars >= currentElementToBuy.price)
			{
				Singleton<ScoreManager>.Instance.RestartNumberOfStars();

				ConsoleProDebug.LogToFilter("Product bought, reseting stars", "Debug");

				currentElementToBuy.bought = true;
				currentElementToBuy.justBought = true;
				// Passes equip false, so the purchase marks the catalogue entry bought and saves,
				// but leaves the equipped costume and detail alone.
				UpdateProductBought(currentElementToBuy, false);

				if (OnProductUnlocked != null)
				{

					// The search for the next entry runs only when there is a listener. If no
					// unbought entry remains, currentElementToBuy keeps the element just bought,
					// and that element is what listeners receive.
					for (int i = 0; i < customizationOrderToBuy.Length; i++)
					{
						if (!customizationOrderToBuy[i].bought)
						{
							ConsoleProDebug.LogToFilter("Next product to buy: " + customizationOrderToBuy[i].name, "Debug");
							currentElementToBuy = customizationOrderToBuy[i];
							break;
						}
					}

					OnProductUnlocked(currentElementToBuy);
				}
			}
		}

		/// <summary>
		/// Rejects a null element or an empty name with an error. It marks every same-named entry
		/// in the array chosen by isCostume as bought and justBought, since there is no break. When
		/// equipping, it stores the passed object itself, not the array entry, both on Instance and
		/// on the player controller. It always saves afterwards.
		/// </summary>
		public void UpdateProductBought(PlayerCustomizationElement productBought, bool equip = true)
		{
			if (productBought == null || string.IsNullOrEmpty(productBought.name))
			{
				Debug.LogError("trying to updated a null product");
				return;
			}

			if (productBought.isCostume)
			{
				for (int i = 0; i < customizationCostumes.Length; i++)
				{
					if (customizationCostumes[i].name.Equals(productBought.name))
					{
						ConsoleProDebug.LogToFilter("product bought found. Updating values", "Debug");
						customizationCostumes[i].bought = true;
						customizationCostumes[i].justBought = true;
						if (equip)
						{
							Instance.currentCostume = productBought;
							PlayerControllerUnderwater.Customization.currentCostume = productBought;
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < customizationDetails.Length; i++)
				{
					if (customizationDetails[i].name.Equals(productBought.name))
					{
						ConsoleProDebug.LogToFilter("product bought found. Updating values", "Debug");
						customizationDetails[i].justBought = true;
						customizationDetails[i].bought = true;
						if (equip)
						{
							Instance.currentDetail = productBought;
							PlayerControllerUnderwater.Customization.currentDetail = productBought;
						}
					}
				}
			}

			SaveDataToPlayerPrefs();
		}

		/// <summary>
		/// Free items (price 0 or less) are written as owned even when bought is false. Null
		/// entries are skipped. The buy-order array is not written because its entries read the
		/// same name keys on load.
		/// </summary>
		public void SaveDataToPlayerPrefs()
		{
			ConsoleProDebug.LogToFilter("saving data to player prefs", "Debug");


			for (int i = 0; i < customizationCostumes.Length; i++)
			{
				if (customizationCostumes[i] != null)
				{
					string elementName = customizationCostumes[i].name;
					PlayerPrefs.SetInt(elementName, customizationCostumes[i].bought || customizationCostumes[i].price <= 0 ? 1 : 0);
				}
			}

			for (int i = 0; i < customizationDetails.Length; i++)
			{
				if (customizationDetails[i] != null)
				{
					string elementName = customizationDetails[i].name;
					PlayerPrefs.SetInt(elementName, customizationDetails[i].bought || customizationDetails[i].price <= 0 ? 1 : 0);
				}
			}

			// An empty string is stored when nothing is equipped, which makes the next load fall
			// back to an entry whose name contains "default".
			PlayerPrefs.SetString(kCurrentCostume, currentCostume != null ? currentCostume.name : string.Empty);
			PlayerPrefs.SetString(kCurrentDetail, currentDetail != null ? currentDetail.name : string.Empty);
		}

		/// <summary>
		/// Forces each free item's key to 1 before reading it, so free items always load as owned.
		/// Buy-order entries read the same keys and so share ownership with catalogue entries of
		/// the same name. If a saved equipped name matches no entry, the current field keeps its
		/// earlier value.
		/// </summary>
		public void LoadDataFromPlayerPrefs()
		{
			ConsoleProDebug.LogToFilter("loading data from player prefs", "Debug");

            for (int i = 0; i < customizationCostumes.Length; i++)
            {
                if (customizationCostumes[i] != null)
                {
                    if (customizationCostumes[i].price <= 0)
                    {
                        PlayerPrefs.SetInt(customizationCostumes[i].name, 1);
                    }

                    customizationCostumes[i].bought = PlayerPrefs.GetInt(customizationCostumes[i].name, 0) >= 1;

                    // GetString returns an empty string for a missing key, so a fresh install
                    // takes this branch. If several names contain "default", the last one in the
                    // array wins.
                    if (string.IsNullOrEmpty(PlayerPrefs.GetString(kCurrentCostume))
						&& customizationCostumes[i].name.Contains("default"))
                    {
                        currentCostume = customizationCostumes[i];
                    }
					else if (PlayerPrefs.GetString(kCurrentCostume).Equals(customizationCostumes[i].name))
                    {
                        currentCostume = customizationCostumes[i];
                    }
                }
            }

            for (int i = 0; i < customizationDetails.Length; i++)
            {
				if (customizationDetails[i] != null)
				{
					if (customizationDetails[i].price <= 0)
					{
						PlayerPrefs.SetInt(customizationDetails[i].name, 1);
					}

                    customizationDetails[i].bought = PlayerPrefs.GetInt(customizationDetails[i].name, 0) >= 1;

					if (string.IsNullOrEmpty(PlayerPrefs.GetString(kCurrentDetail))
						&& customizationDetails[i].name.Contains("default"))
					{
						currentDetail = customizationDetails[i];
					}
					else if (PlayerPrefs.GetString(kCurrentDetail).Equals(customizationDetails[i].name))
					{
						currentDetail = customizationDetails[i];
					}
				}
			}

            for (int i = 0; i < customizationOrderToBuy.Length; i++)
            {
				if (customizationOrderToBuy[i] != null)
				{
					if (customizationOrderToBuy[i].price <= 0)
					{
						PlayerPrefs.SetInt(customizationOrderToBuy[i].name, 1);
					}

                    customizationOrderToBuy[i].bought = PlayerPrefs.GetInt(customizationOrderToBuy[i].name, 0) >= 1;
				}
            }
        }

		#region Editor
		/// <summary>
		/// First equips the first free costume and the first free detail. The reset that follows
		/// can replace them with entries whose names contain "default".
		/// </summary>
		public static void PrepareForBuild()
		{
			if(Instance == null)
			{
				Debug.Log("No instance found, returning");
				return;
			}

			Debug.Log("***Preparing Player Customization Data for Build");
			for (int i = 0; i < Instance.customizationCostumes.Length; i++)
			{
				if (Instance.customizationCostumes[i] != null
					&& Instance.customizationCostumes[i].price <= 0)
				{
					Instance.currentCostume = Instance.customizationCostumes[i];
					break;
				}
			}
			for (int i = 0; i < Instance.customizationDetails.Length; i++)
			{
				if (Instance.customizationDetails[i] != null
					&& Instance.customizationDetails[i].price <= 0)
				{
					Instance.currentDetail = Instance.customizationDetails[i];
					break;
				}
			}

			ResetPlayerCustomization();

			Debug.Log("***Player Customization Data prepared for Build without errors");
		}

		/// <summary>
		/// Sets stars to 0 and makes only free items owned. It sets isCostume on each entry by its
		/// array, which the name lookups in UpdateProductBought and the UI copy rely on.
		/// </summary>
		public static void ResetPlayerCustomization()
		{
			if (Instance == null)
			{
				Debug.Log("No instance found, returning");
				return;
			}

			PlayerPrefs.SetInt(ScoreManager.kStars, 0);

			for (int i = 0; i < Instance.customizationCostumes.Length; i++)
			{
				if (Instance.customizationCostumes[i] != null)
				{
					Instance.customizationCostumes[i].isCostume = true;

					string elementName = Instance.customizationCostumes[i].name;
					PlayerPrefs.SetInt(elementName, Instance.customizationCostumes[i].price <= 0 ? 1 : 0);
					Instance.customizationCostumes[i].bought = Instance.customizationCostumes[i].price <= 0;
					Instance.customizationCostumes[i].justBought = false;
					if (Instance.customizationCostumes[i].name.Contains("default"))
					{
						Instance.currentCostume = Instance.customizationCostumes[i];
					}
				}
			}

			for (int i = 0; i < Instance.customizationDetails.Length; i++)
			{
				if (Instance.customizationDetails[i] != null)
				{
					Instance.customizationDetails[i].isCostume = false;

					string elementName = Instance.customizationDetails[i].name;
					PlayerPrefs.SetInt(elementName, Instance.customizationDetails[i].price <= 0 ? 1 : 0);
					Instance.customizationDetails[i].bought = Instance.customizationDetails[i].price <= 0;
					Instance.customizationDetails[i].justBought = false;
					if (Instance.customizationDetails[i].name.Contains("default"))
					{
						Instance.currentDetail = Instance.customizationDetails[i];
					}
				}
			}

			// Runs after the catalogue flags are set, so the buy-order copies receive the
			// corrected isCostume and bought values. The loop after it also covers buy-order
			// entries whose names match nothing.
			Instance.CopyBuyOrderDataArrayFromOtherArrays();
			for (int i = 0; i < Instance.customizationOrderToBuy.Length; i++)
			{
				if (Instance.customizationOrderToBuy[i] != null)
				{
					Instance.customizationOrderToBuy[i].bought = Instance.customizationOrderToBuy[i].price <= 0;
					Instance.customizationOrderToBuy[i].justBought = false;
				}
			}

			// Clearing the equipped names makes the next LoadDataFromPlayerPrefs pick the
			// "default" entries.
			PlayerPrefs.SetString(kCurrentCostume, string.Empty);
			PlayerPrefs.SetString(kCurrentDetail, string.Empty);

			Debug.Log("***Editor player customization data reseted without errors***");
		}
		#endregion

	}
}
