/*
 * Shows the parents' area canvas with three tabs (news, about, settings). Open stores which tab to
 * show and hands the opening to UIManager's ForParentsTools; OnPanelOpened then opens that tab.
 * News opens freely, while about and settings ask for the calculator unless m_checkedCalculator is
 * already true. That flag is set after a correct answer or when the panel opens straight to about
 * or settings, and cleared when the panel opens to news or closes. Each tab opener closes the
 * other two tabs before opening its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForParentsMultimenu : ForParentsBase {

    public enum SubmenuType { news, about, settings }

	public Button[] getFullVersionButtons;

    [Header("Menus")]
	public Submenu newsMenu;
	public Submenu aboutMenu;
	public Submenu settingsMenu;

	[Header("Params")]
    public Color selectedMenuColor = Color.white;
	bool m_checkedCalculator;
	/// <summary>
	/// Tab for the next panel open; it starts as about and is replaced by each Open call.
	/// </summary>
	SubmenuType m_menuToOpen = SubmenuType.about;
	

	//---------------------------------------------------------------------//
    // INITIALIZATION
    //---------------------------------------------------------------------//
	
	protected override void OnStart(){ 
		
		GetComponent<Canvas>().sortingOrder = 10;

        Singleton<ELLEDEX.UIManager>.Instance.SetThisAsForParentsCanvas(this);

        UpdateNewsTitleLocalization();
        newsMenu.SetButtonAction(OpenNewsMenu);
        aboutMenu.SetButtonAction(OpenAboutMenu);
		settingsMenu.SetButtonAction(OpenSettingsMenu);
		for (int i = 0; i < getFullVersionButtons.Length; ++i) {
			getFullVersionButtons[i].onClick.AddListener(OpenGetFullVersionCanvas);
        }
	}

	protected override void OnPanelOpened () {

		// The default case shares the news branch, so any other value opens news and clears the
		// flag, and a later about or settings click then asks for the calculator.
		switch (m_menuToOpen) {
			case SubmenuType.news:
			default:
                m_checkedCalculator = false;
                OpenNewsMenu ();
				break;
			case SubmenuType.about:
				m_checkedCalculator = true;
                OpenAboutMenu ();
				break;
			case SubmenuType.settings: 
				m_checkedCalculator = true;
                OpenSettingsMenu ();
				break;
		}
	}

	protected override void OnPanelClosed () {
		// Clearing the flag makes each new session pass the calculator again before about or
		// settings, unless it opens straight to one of them.
		m_checkedCalculator = false;
	}

    //---------------------------------------------------------------------//
    // PUBLIC METHODS
    //---------------------------------------------------------------------//
	
    public void Open(SubmenuType menuToOpen, bool useCalculator, ELLEDEX.UIManager.CanvasTween tween = ELLEDEX.UIManager.CanvasTween.none){

        // Stored here so OnPanelOpened can read it when the panel opens.
        m_menuToOpen = menuToOpen;

        ELLEDEX.UIManager.ForParentsTools.Open (useCalculator, tween);
	}
	
	public void OpenGetFullVersionCanvas(){
		ELLEDEX.GAManager.SetCurrentScreen(ELLEDEX.ScreenType.get_full_version_screen);
        ELLEDEX.UIManager.GetFullVersionTools.Open(false, ELLEDEX.UIManager.CanvasTween.fromBottom);

    }

    //---------------------------------------------------------------------//
    // PRIVATE METHODS
    //---------------------------------------------------------------------//

    void OpenNewsMenu(){
        
        aboutMenu.Close();
        settingsMenu.Close();

        newsMenu.SetSelectedColor(selectedMenuColor);
        // The title is localized again on each open, so a language change shows on the next visit.
        UpdateNewsTitleLocalization();
        newsMenu.Open();

        // News is marked read only when a NewsManager instance exists.
        if (Singleton<ELLEDEX.NewsManager>.Instance != null)
            Singleton<ELLEDEX.NewsManager>.Instance.SetNewsAsRead();
    }

    void UpdateNewsTitleLocalization()
    {
        newsMenu.titleText.text = Polyglot.Localization.Get("OTHER-GAMES-OUR_PRODUCTS");
    }

    void OpenAboutMenu(){
		
		// The calculator calls the success method only on a good answer; the null second argument
		// passes no other callback.
		if (!m_checkedCalculator) 
			ELLEDEX.UIManager.ParentsVerificationTools.OpenCalculator(OpenAboutMenuOnCalculatorGoodAnswer, null);
		else
			OpenAboutMenuOnCalculatorGoodAnswer ();

	}

	void OpenSettingsMenu(){
		
		if (!m_checkedCalculator) 
			ELLEDEX.UIManager.ParentsVerificationTools.OpenCalculator(OpenSettingsMenuOnCalculatorGoodAnswer, null);
		else
			OpenSettingsMenuOnCalculatorGoodAnswer ();
		
	}

	void OpenAboutMenuOnCalculatorGoodAnswer(){
		
        aboutMenu.SetSelectedColor(selectedMenuColor);

        settingsMenu.Close();
        newsMenu.Close();
        aboutMenu.Open();

        // Once set, further tab switches in this session skip the calculator.
        m_checkedCalculator = true;
    }

	void OpenSettingsMenuOnCalculatorGoodAnswer(){
		
        settingsMenu.SetSelectedColor(selectedMenuColor);

        newsMenu.Close();
        aboutMenu.Close();
		settingsMenu.Open();

        m_checkedCalculator = true;
	}

    [System.Serializable]
    public class Submenu{

        public RectTransform menu;
        public Button button;
        public Text titleText;
        public Image titleSelectedImage;

        /// <summary>
        /// Title colour used by Open; it stays white until SetSelectedColor is called.
        /// </summary>
        Color m_selectedColor = Color.white;

        public void SetSelectedColor(Color color){
            m_selectedColor = color;
        }

        /// <summary>
        /// AddListener adds rather than replaces, so calling this twice makes one click run the
        /// action twice.
        /// </summary>
        public void SetButtonAction(UnityEngine.Events.UnityAction action){
            button.onClick.AddListener(action);
        }

        public void Open(){
            menu.gameObject.SetActive(true);
            titleText.color = m_selectedColor;
            titleSelectedImage.enabled = true;
        }

        public void Close(){
            menu.gameObject.SetActive(false);
            // Closing resets the title to white and hides the selection image.
            titleText.color = ELLEDEX.Constants.Colors.White;
            titleSelectedImage.enabled = false;
        }

    }
}
