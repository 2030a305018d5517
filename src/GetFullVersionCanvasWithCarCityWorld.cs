/*
 * Runs an in-app purchase shop panel with two parts: category tabs and product buttons built from
 * a catalogue asset, and a carousel of pages whose images come from a sprite atlas. Start
 * registers the panel with the IAP manager, the UI manager and the localization events. On first
 * open, InitPanel builds the category selectors once and clicks the first one. That starts a
 * coroutine that releases the previous category's icons, then reuses or creates product buttons
 * and initializes them one after another. Closing releases the icons, clears m_init and unloads
 * the atlas, so the next open rebuilds everything, while OnUpdate advances the carousel and pulses
 * the full version button.
 */
using System.Collections;
using DG.Tweening;
using ELLEDEX;
using ELLEDEX.IAP;
using ELLEDEX.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.U2D;
using UnityEngine.Events;
using Polyglot;
using System.Collections.Generic;

public class GetFullVersionCanvasWithCarCityWorld : CanvasTools, IIapAppHandler, ILocalize
{
	/// <summary>
	/// Serves both as the DOFade duration and as the WaitForSeconds delay, so the coroutine resumes
	/// exactly when the fade-out ends.
	/// </summary>
	[Tooltip("Time (in seconds) that previous products in the shop panel take to go away")]
	[Range(0, 1)] public float categoriesChangeFadeTime = .15f;

	[Header("Catalogue")]
	public IAPGameProductsListScriptableObject IAPCatalogue;

	[Header("IAP References")]
	public IAPButtonBehaviour getFullVersionButton;
	public Transform getFullVersionTweenTransform;
	public Button restorePurchasesButton;
	public CanvasGroup fadeCanvasGroup;
	public GameObject starPrefab;
	public Transform categoriesParent;
	public IAPCategorySelector categorySelectorButtonPrefab;
	public Transform productsParent;
	public ScrollRect productsScroller;
	public IAPButtonBehaviour productElementPrefab;
	
	public CanvasGroup loadingMangoCanvasGroup;
	
	[Header("Bump Params")]
	[SerializeField] float m_timeToBump = 4f;
	[SerializeField] float m_bumpTime = 0.15f;
	[SerializeField] float m_targetBumpScale = 1.33f;

	[Header("IAP Params")]
	public bool fadeCategories;

	[Header("JALRITO Menu References & Params")]
	public Button jalritoButton;
	public Image jalritoImage;
	public Text subtitleText;
	public string jalritoImagesAtlasResourcesPath;
	/// <summary>
	/// The carousel advances only when no page was selected for timeToChangeScreen seconds, because
	/// every selection, including a button click, resets m_changePageTimer.
	/// </summary>
	public bool autoPlay = true;
	public float timeToChangeScreen = 5f;
	/// <summary>
	/// Each page's index must match its position here: SelectNextPage picks pages[index + 1], and
	/// InitJALRITOPages needs at least one entry.
	/// </summary>
	public JALRITOPage[] pages;

	[Header("Read Only")]
	public IAPCategorySelector currentCategorySelector;

	IAPCategorySelector[] m_categorySelectors;
	/// <summary>
	/// Sized to the current category's product count; entries are reused children of productsParent
	/// or new instances.
	/// </summary>
	IAPButtonBehaviour[] m_productObjects;
	WaitForSeconds m_wfs;
	/// <summary>
	/// -1 means no category has loaded products yet, so ReleasePanelDataForClosing has nothing to
	/// free.
	/// </summary>
	int m_lastCategoryIndex = -1;
	/// <summary>
	/// Kept so that a new category click can stop a coroutine that is still running.
	/// </summary>
	Coroutine m_categoryRoutine;

	/// <summary>
	/// m_init is set by InitPanel and cleared by Nullify on close; m_categoriesInitialized stays
	/// true once categories were built.
	/// </summary>
	bool m_categoriesInitialized, m_init;

	JALRITOPage m_selectedPage;
	float m_changePageTimer;
	float m_tweenTimer;
	SpriteAtlas m_atlas;
	/// <summary>
	/// Stars are moved to the scene root, so they are not destroyed with their selectors;
	/// InitCategories destroys them before creating new ones.
	/// </summary>
	[SerializeField] List<GameObject> m_stars = new List<GameObject>();

	const string kJALRITOShopAndroidKey = "SHOP-JALRITO-LINK-ANDROID-LINK", kJALRITOShopAmazonKey = "SHOP-JALRITO-LINK-AMAZON-LINK", kJALRITOShopIosKey = "SHOP-JALRITO-LINK-IOS-LINK";
	const string kJALRITOUtmAndroidKey = "-UTM-SHOP-ANDROID", kJALRITOUtmAmazonKey = "-UTM-SHOP-AMAZON", kJALRITOUtmIosKey = "-UTM-SHOP-IOS";

	public GetFullVersionCanvasWithCarCityWorld()
	{

	}

	/// <summary>
	/// Loads the atlas by its Resources path and hides the image when it is missing; pages then
	/// keep a null sprite. Every page but the first is faded out, each button gets a click
	/// listener, and page 0 is shown at once because m_selectedPage is null after an unload.
	/// </summary>
	void InitJALRITOPages()
	{
		m_atlas = Resources.Load<SpriteAtlas>(jalritoImagesAtlasResourcesPath);
		if(!m_atlas)
		{
			Debug.LogError("Atlas could not be found in resources path: " + jalritoImagesAtlasResourcesPath);
		}
		jalritoImage.gameObject.SetActive(m_atlas != null);

		for(int i = 0; i < pages.Length; ++i)
		{
			if(m_atlas)
			{
				pages[i].LoadSprite(m_atlas);
			}
			if(i > 0)
			{
				pages[i].FadeOutGroups();
			}
			// A copy per iteration, so each lambda selects its own page rather than the loop's
			// final value of i.
			int index = i;
			if(pages[i].button != null)
			{
				pages[i].button.onClick.AddListener(() => { SelectJALRITOPage(pages[index]); });
			}
		}
		SelectJALRITOPage(pages[0]);
	}

	/// <summary>
	/// Balances InitJALRITOPages: listeners are removed so reopening the panel does not add
	/// duplicates, and the atlas is unloaded only after the image stops referencing its sprite.
	/// </summary>
	void UnloadJALRITOPages()
	{
		for(int i = 0; i < pages.Length; ++i)
		{
			pages[i].sprite = null;
			if(pages[i].button != null)
			{
				pages[i].button.onClick.RemoveAllListeners();
			}
		}
		if(m_atlas != null)
		{
			jalritoImage.sprite = null;
			Resources.UnloadAsset(m_atlas);
			m_atlas = null;
		}
		m_selectedPage = null;
	}

	/// <summary>
	/// Wraps to the start; for example, with 3 pages, index 2 leads to page 0. Does nothing before
	/// a first selection.
	/// </summary>
	void SelectNextPage()
	{
		if(m_selectedPage != null)
		{
			int next = m_selectedPage.index + 1;
			if(next >= pages.Length)
			{
				next = 0;
			}
			SelectJALRITOPage(pages[next]);
		}
	}

	/// <summary>
	/// The first selection fades in immediately. A change fades the image out over 0.25 s and then
	/// calls FadeInSelectedPage, which reads m_selectedPage. It therefore shows the new page,
	/// because the assignment below runs before the tween completes. Choosing the current page
	/// again only resets the timer.
	/// </summary>
	void SelectJALRITOPage(JALRITOPage page)
	{
		m_changePageTimer = 0;
		if(m_selectedPage == null)
		{
			m_selectedPage = page;
			FadeInSelectedPage();
		}
		else
		{
			if(m_selectedPage != page)
			{
				jalritoImage.DOFade(0, .25f).SetEase(Ease.OutSine).OnComplete(FadeInSelectedPage);
				if(!string.IsNullOrEmpty(m_selectedPage.subtitleLocalizedKey))
				{
					subtitleText.DOFade(0, .25f).SetEase(Ease.OutSine);
				}
				
				m_selectedPage.FadeOutGroups();
				m_selectedPage = page;
			}
		}
	}

	void FadeInSelectedPage()
	{
		// A page without a sprite keeps showing the previous image.
		if(m_selectedPage.sprite != null)
		{
			jalritoImage.sprite = m_selectedPage.sprite;
		}
		if(!string.IsNullOrEmpty(m_selectedPage.subtitleLocalizedKey))
		{
			subtitleText.text = m_selectedPage.GetLocalizedKey();
			subtitleText.DOFade(1, .25f).SetEase(Ease.OutSine);
		}
		jalritoImage.DOFade(1, .25f).SetEase(Ease.OutSine);
		m_selectedPage.FadeInGroups();
	}

	public override void OnAwake()
	{
		// Returns before setting the sorting order when either manager is missing.
		if(Singleton<IAPManager>.Instance == null || Singleton<UIManager>.Instance == null)
		{
			Debug.LogError("Needed managers not initialized for jalrito iap panel!");
			return;
		}

		//On top of everything (in default left hamburger menu case)
		GetComponent<Canvas>().sortingOrder = 10;
	}

	void Start()
	{
		if(jalritoButton != null)
		{
			jalritoButton.onClick.AddListener(OpenJALRITOLink);
		}
		// The catalogue is initialized before the store setup, which receives this panel as its
		// IIapAppHandler and can call AddProductsToBuilder.
		IAPCatalogue.Initialize();
		Singleton<IAPManager>.Instance.InitializeStore(this);
		Singleton<UIManager>.Instance.SetGetFullVersionCanvas(this);
		Localization.Instance.AddOnLocalizeEvent(this);
	}

	void OnDestroy()
	{
		Localization.Instance.RemoveOnLocalizeEvent(this);
	}

	protected override void OnPanelOpened()
	{
		// Drawing last among siblings puts the panel above them.
		transform.SetAsLastSibling();
		if(loadingMangoCanvasGroup)
		{
			loadingMangoCanvasGroup.gameObject.SetActive(false);
		}
		// Already built: clicking the first selector reloads products whose icons were released on
		// the last close. Otherwise InitPanel builds the categories.
		if(m_init)
		{
			if(IAPCatalogue != null)
			{
				if(m_categoriesInitialized)
				{
					m_categorySelectors[0].button.onClick.Invoke();
				}
			}
			else
			{
				Debug.LogError("PLEASE ASSIGN A IAP CATALOGUE TO SHOW GET FULL VERSION PANEL");
				Close();
			}
		}
		else
		{
			InitPanel();
		}

		InitJALRITOPages();
	}

	protected override void OnPanelClosed()
	{
		// Releasing must run while m_lastCategoryIndex and IAPCatalogue still describe the loaded
		// category.
		ReleasePanelDataForClosing();
		Nullify();
		UnloadJALRITOPages();
		if(loadingMangoCanvasGroup)
		{
			loadingMangoCanvasGroup.gameObject.SetActive(false);
		}
	}

	public override void OnUpdate()
	{
		if(autoPlay)
		{
			m_changePageTimer += Time.deltaTime;
			if(m_changePageTimer > timeToChangeScreen)
			{
				m_changePageTimer = 0;
				SelectNextPage();
			}
		}
		// The bump timer runs whether or not autoPlay is on.
		m_tweenTimer += Time.deltaTime;
		if(m_tweenTimer > m_timeToBump)
		{
			m_tweenTimer = 0;
			if (getFullVersionTweenTransform)
				getFullVersionTweenTransform.DOScale(m_targetBumpScale, m_bumpTime).SetEase(Ease.OutCirc).SetLoops(4, LoopType.Yoyo);
		}
	}

	public void InitPanel()
	{
		// Repeated calls are ignored until Nullify clears m_init.
		if(m_init)
			return;

		ConsoleProDebug.LogToFilter("Initializing IAP Canvas", "IAP");

		if (IAPCatalogue != null)
		{
			if (fadeCategories)
				m_wfs = new WaitForSeconds(categoriesChangeFadeTime);
			InitCategories();
			// Invokes the first selector's button as if tapped, so the first category's products
			// load on open.
			m_categorySelectors[0].button.onClick.Invoke();
		}
		else
		{
			Debug.LogError("PLEASE ASSIGN A IAP CATALOGUE TO SHOW GET FULL VERSION PANEL");
			Close();
		}

		if (restorePurchasesButton)
			restorePurchasesButton.onClick.AddListener(Singleton<IAPManager>.Instance.RestorePurchases);

		m_init = true;
	}

	void Nullify()
	{
		ConsoleProDebug.LogToFilter("Nullifying IAP Canvas", "IAP");
		m_init = false;
	}

	void OpenJALRITOLink()
	{
		// Builds the link from localization keys. The store key depends on IsAmazonPlatform, and
		// the UTM key is AppBundlesCode plus a suffix; for example, with code "ABC" on Amazon, the
		// key is "ABC-UTM-SHOP-AMAZON". The UTM text is appended only when its key exists and is
		// not empty.
		string utmModifier = Constants.Apps.AppBundlesCode;
		string link = Constants.Store.IsAmazonPlatform ? kJALRITOShopAmazonKey : kJALRITOShopAndroidKey;
		utmModifier += Constants.Store.IsAmazonPlatform ? kJALRITOUtmAmazonKey : kJALRITOUtmAndroidKey;

		if (!string.IsNullOrEmpty(link) && Localization.KeyExist(link))
		{
			link = Localization.Get(link);
			if (Localization.KeyExist(utmModifier))
			{
				string utmMod = Localization.Get(utmModifier);
				if (!string.IsNullOrEmpty(utmMod))
				{
					link += utmMod;
				}
			}
			Debug.Log("Opening link: " + link);
			// The URL is opened only through the first callback passed to OpenCalculator.
			UIManager.ParentsVerificationTools.OpenCalculator(()=>UIManager.OpenURL(link, false), null);
		}
		else
		{
			Debug.LogError("Broken link ");
		}
	}
	
	/// <summary>
	/// DOKill stops any earlier fade or pulse, and scale and alpha are reset before a new endless
	/// pulse between 1 and 1.33 starts.
	/// </summary>
	public void ShowLoadingMango()
	{
		if (loadingMangoCanvasGroup)
		{
			loadingMangoCanvasGroup.gameObject.SetActive(true);
			loadingMangoCanvasGroup.DOKill();
			loadingMangoCanvasGroup.transform.localScale = Constants.Vectors.One;
			loadingMangoCanvasGroup.alpha = 0;
			loadingMangoCanvasGroup.DOFade(1, 0.15f);
			loadingMangoCanvasGroup.transform.DOScale(Constants.Vectors.One * 1.33f, 0.5f).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);
		}
	}

	public void HideLoadingMango()
	{
		if (loadingMangoCanvasGroup)
		{
			// The looping scale tween is killed only after the fade-out ends, so the indicator
			// keeps pulsing while it fades.
			loadingMangoCanvasGroup.DOFade(0, 0.15f).OnComplete(() =>
			{
				loadingMangoCanvasGroup.DOKill();
				loadingMangoCanvasGroup.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>
	/// Returns true only when a category's products were loaded. Icon sprites are cleared first,
	/// then each product of that category releases its data. m_lastCategoryIndex is left as is, so
	/// a second call releases again.
	/// </summary>
	public bool ReleasePanelDataForClosing()
	{
		//Free the images memory
		if (m_lastCategoryIndex != -1)
		{
			ConsoleProDebug.LogToFilter("Releasing addressable icons for IAP Panel!", "IAP");
			//Unload sprites from addressable
			if (m_productObjects != null)
			{
				for (int i = 0; i < m_productObjects.Length; i++)
				{
					if (m_productObjects[i] != null && m_productObjects[i].iconImage != null)
					{
						m_productObjects[i].iconImage.sprite = null;
					}
				}
			}
			for (int i = IAPCatalogue.categories[m_lastCategoryIndex].products.Count, j = 0; j < i; j++)
			{
				IAPCatalogue.categories[m_lastCategoryIndex].products[j].ReleaseUnneededDataOnClose();
			}
			return true;
		}
		return false;
	}

	void InitCategories()
	{
		// Existing children are reused before any selector is instantiated. For example, with 5
		// children and 3 categories, children 3 and 4 are hidden; with 2 children and 3
		// categories, one selector is created.
		int childCount = categoriesParent.childCount;

		m_categorySelectors = new IAPCategorySelector[IAPCatalogue.categories.Length];
		int count = IAPCatalogue.categories.Length;
		if (m_stars != null)
		{
			int starsCount = m_stars.Count;
			for (int i = starsCount - 1; i >= 0; i--)
			{
				Destroy(m_stars[i]);
				m_stars.RemoveAt(i);
			}
		}

		for (int i = 0; i < count; i++)
		{
			if (i < childCount)
            {
				m_categorySelectors[i] = categoriesParent.GetChild(i).GetComponent<IAPCategorySelector>();
				categoriesParent.GetChild(i).gameObject.SetActive(true);
            }
			else
            {
				m_categorySelectors[i] = Instantiate(categorySelectorButtonPrefab);
				m_categorySelectors[i].transform.SetParent(categoriesParent);
				m_categorySelectors[i].transform.SetAsLastSibling();
			}
			if (m_categorySelectors[i] == null)
			{
				Debug.LogError("Something went wrong while initializing category!");
				continue;
			}

			m_categorySelectors[i].transform.localScale = Constants.Vectors.One;
			m_categorySelectors[i].gfvc = this;
			m_categorySelectors[i].index = i;
			m_categorySelectors[i].text.text = IAPCatalogue.categories[i].categoryId;//Depende del Idioma
			m_categorySelectors[i].categoryToOpen = IAPCatalogue.categories[i];
			m_categorySelectors[i].OnCategorySelected += OnCategoryClicked;
			// The separator is hidden only after the last category.
			m_categorySelectors[i].separator.SetActive((i != count-1));
		}

		//Add stars
		for (int i = 0; i < m_categorySelectors.Length; i++)
		{
			// Each starred category gets a star at a random angle that spins a full turn every 5 s
			// without end.
			if (m_categorySelectors[i].categoryToOpen.withStar)
			{
				RectTransform starObj = Instantiate(starPrefab).GetComponent<RectTransform>();
				starObj.SetParent(m_categorySelectors[i].transform);
				starObj.anchoredPosition = new Vector2(-21, -8);
				starObj.gameObject.SetActive(true);
				float angle = DataManager.GetRandomRange(0, 360);
				starObj.transform.eulerAngles = new Vector3(0, 0, angle);
				starObj.transform.localScale = Constants.Vectors.One;
				starObj.DORotate(new Vector3(0, 0, angle + 360), 5f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
				m_stars.Add(starObj.gameObject);
            }
        }

		// StartCoroutine fails on an inactive object.
		gameObject.SetActive(true);//Para poder poner la corrutina
		StartCoroutine(ReplaceStarsParent());

		for (int i = count; i < childCount; i++)
		{
			categoriesParent.GetChild(i).gameObject.SetActive(false);
		}

		m_categoriesInitialized = true;
	}

	IEnumerator ReplaceStarsParent()
    {
		// Waits one frame after the stars are created under their selectors. worldPositionStays
		// keeps their on-screen position when they are moved to the root.
		yield return null;

		int starsCount = m_stars.Count;
		for (int i = 0; i < starsCount; i++)
		{
			//Put it on root to not be affectd by hamburguer menu
			m_stars[i].transform.SetParent(transform.root, true);
			m_stars[i].transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Clears the other selectors' highlight and frees the previous icons. It then hides or fades
	/// out the product area, sets up the full version button and each product in order, scrolls to
	/// the top, shows the area again and hides the loading indicator.
	/// </summary>
	IEnumerator OnCategoryClickedCR()
	{
		if (currentCategorySelector)
		{
			//deactivate other categories' selected feedback
			for (int i = 0; i < m_categorySelectors.Length; i++)
			{
				if (m_categorySelectors[i] != currentCategorySelector)
				{
					m_categorySelectors[i].SetSelectedFeedback(false);
				}
			}

			//Free last category products icons to be able to load next ones
			bool releasedImages = ReleasePanelDataForClosing();
			if (releasedImages)
				yield return null;

			int currentCatIndex = currentCategorySelector.index;
			//Instantiate products depending on the category clicked
			int goCount = productsParent.childCount;
			int productsCount = IAPCatalogue.categories[currentCatIndex].products.Count;
			m_productObjects = new IAPButtonBehaviour[productsCount];
			// Set before products load, so a coroutine stopped midway still lets the next release
			// cover this category.
			m_lastCategoryIndex = currentCatIndex;

			//Fade out de las categorias
			if (fadeCategories && m_wfs != null)
			{
				fadeCanvasGroup.DOFade(0, categoriesChangeFadeTime).SetEase(Ease.InQuad);
				yield return m_wfs;
			}
			else
			{
				fadeCanvasGroup.gameObject.SetActive(false);
			}

			//Desactivar todos los gameobjects hijos de productsParent y cuando ya tengo la info de los productos resultantes instanciar o activar los gameobjects necesarios.
			for (int i = productsCount; i < goCount; i++)
			{
				productsParent.GetChild(i).gameObject.SetActive(false);
			}

			// Each Initialize result is yielded, so buttons are prepared one after another instead
			// of at the same time.
			yield return getFullVersionButton.Initialize(IAPCatalogue.fullGame);

			for (int i = 0; i < productsCount; i++)
			{
				bool b = i < goCount;
				if (b)
				{
					m_productObjects[i] = productsParent.GetChild(i).GetComponent<IAPButtonBehaviour>();
					productsParent.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
					m_productObjects[i] = Instantiate(productElementPrefab);
					m_productObjects[i].transform.SetParent(productsParent);
					m_productObjects[i].transform.SetAsLastSibling();
				}
				yield return m_productObjects[i].Initialize(IAPCatalogue.categories[currentCatIndex].products[i]);
			}
			// 1 is the top of the list, so each category starts scrolled up.
			productsScroller.verticalNormalizedPosition = 1;

			//Fade in de las categorias
			fadeCanvasGroup.gameObject.SetActive(true);
			if (fadeCategories)
				fadeCanvasGroup.DOFade(1, categoriesChangeFadeTime).SetEase(Ease.OutQuad);

			HideLoadingMango();
		}
	}

	/// <summary>
	/// Stopping the running coroutine keeps rapid taps from building two product lists over each
	/// other. The loading indicator shown here is hidden at the end of the coroutine.
	/// </summary>
	void OnCategoryClicked()
	{
		ShowLoadingMango();
		if (m_categoryRoutine != null)
			StopCoroutine(m_categoryRoutine);
		m_categoryRoutine = StartCoroutine(OnCategoryClickedCR());
	}

	public void LogEventOnProductBought(string productName)
	{
		// For example, product "coins" logs "purchase_completed_coins".
		GAManager.LogIAPEvent("purchase_completed_" + productName);
	}

	public void LogEventOnProductCanceled(string productName, string reason)
	{
		// For example, reason "UserCancelled" and product "coins" give
		// "purchase_canceled_UserCancelled_coins".
		GAManager.LogIAPEvent("purchase_canceled_" + reason + "_" + productName);
	}

	#region ILocalize implementation

	public void OnLocalize()
	{
		if (getFullVersionButton)
		{
			getFullVersionButton.OnLocalize();
		}

		if (m_productObjects != null)
		{
			for (int i = 0; i < m_productObjects.Length; i++)
			{
				// Refreshes only the buttons of the currently loaded category.
				m_productObjects[i].OnLocalize();
			}
		}
	}
	#endregion

	#region IIapAppHandler implementation

	public TypeOfUser GetTypeOfUser()
	{
		if (IAPCatalogue != null)
		{
			return IAPCatalogue.GetTypeOfUser();
		}
		// Without a catalogue, the user is reported as premium.
		return TypeOfUser.PremiumUser;
	}

	public void OnProductRecuperated()
	{
		GAManager.LogIAPEvent("restorepurchase_completed");
	}

	public void AddProductsToBuilder(ConfigurationBuilder builder)
	{
		if(IAPCatalogue)
		{
			IAPCatalogue.AddProductsToBuilder(builder);
		}
	}

	public bool OnProductBoughtComplete(Product p)
	{
		// Every shown button refreshes its bought or sale state, not only the purchased product's
		// button; the result is always true.
		getFullVersionButton.SetUIDependingOnProductBoughtAndSalesState();
		if (m_productObjects != null)
		{
			for (int i = 0; i < m_productObjects.Length; i++)
			{
				m_productObjects[i].SetUIDependingOnProductBoughtAndSalesState();
			}
		}

		return true;
	}

	public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
	{
	}
	#endregion

	#region MMM

	/// <summary>
	/// Method to respond to editor context menu to set panel to drawer
	/// </summary>
	void SetThisAsGetFullVersionPanel()
	{
		Singleton<UIManager>.Instance.SetGetFullVersionCanvas(this);
	}

	#endregion

	/// <summary>
	/// One carousel entry: its atlas sprite name, its tab button and text, an optional subtitle
	/// key, and the groups shown while the entry is selected.
	/// </summary>
	[System.Serializable]
	public class JALRITOPage
	{
		public string spriteInAtlasName;
		public int index;
		public Button button;
		public Text buttonText;
		public string subtitleLocalizedKey;
		public CanvasGroup[] selectedGroups;

		public Sprite sprite;
		public Color unselectedColor = Color.gray;

		public string GetLocalizedKey()
		{
			return Localization.Get(subtitleLocalizedKey);
		}

		public void LoadSprite(SpriteAtlas atlas)
		{
			sprite = atlas.GetSprite(spriteInAtlasName);
		}

		/// <summary>
		/// Text tints to unselectedColor. When any group's fade ends, SetSelectedGroupsInactive
		/// deactivates all groups and snaps the text color.
		/// </summary>
		public void FadeOutGroups()
		{
			if(buttonText)
			{
				buttonText.DOColor(unselectedColor, .25f).SetEase(Ease.OutSine);
			}
			for(int i = 0; i < selectedGroups.Length; ++i)
			{
				selectedGroups[i].DOFade(0, .25f).SetEase(Ease.OutSine).OnComplete(SetSelectedGroupsInactive);
			}
		}

		public void FadeInGroups()
		{
			if(buttonText)
			{
				buttonText.DOColor(Constants.Colors.White, .25f).SetEase(Ease.OutSine);
			}
			for(int i = 0; i < selectedGroups.Length; ++i)
			{
				// Activated before fading, because a previous fade-out left the groups inactive.
				selectedGroups[i].gameObject.SetActive(true);
				selectedGroups[i].DOFade(1, .25f).SetEase(Ease.OutSine);
			}
		}

		public void SetSelectedGroupsInactive()
		{
			if(buttonText)
			{
				buttonText.color = unselectedColor;
			}
			for(int i = 0; i < selectedGroups.Length; ++i)
			{
				selectedGroups[i].gameObject.SetActive(false);
			}
		}
	}
}
