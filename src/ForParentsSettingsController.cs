/*
 * Wires two optional settings buttons: one reopens onboarding through UIManager, the other starts
 * the user survey through DataManager; a missing button is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForParentsSettingsController : MonoBehaviour {

    public Button openOnBoardingButton;
    public Button openStartSurveyButton;

	void Start ()
	{
        if (openOnBoardingButton)
            openOnBoardingButton.onClick.AddListener(OpenOnBoardingButtonClicked);

        if (openStartSurveyButton)
            openStartSurveyButton.onClick.AddListener(OpenStartSurvey);
    }

    void OpenOnBoardingButtonClicked()
    {
        Singleton<ELLEDEX.UIManager>.Instance.OpenOnBoardingScreen();
    }

    void OpenStartSurvey()
    {
        Singleton<ELLEDEX.DataManager>.Instance.StartUserSurvey();
    }
}
