/*
 * Makes a button open the full-version panel from the bottom, passing useCalculator through. When
 * UIManager has no GetFullVersionTools, it opens an error panel through PopupTools instead, if
 * that exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class OpenGetFullVersion : MonoBehaviour {

	[Header("Refs & Params")]
	public bool useCalculator = false;
	public Button suscribeButton;


	[Header("Car City World Specifics")]
	public bool updateSubscriptionValues = false;
	public Image subscribeColoredImage;
	public GameObject notSubscribedPanel;
	public GameObject subscribedPanel;
	public Text subscribeText;
    

	void Start(){

		// Falls back to this object's own Button, which RequireComponent makes sure exists.
		if (suscribeButton == null)
			suscribeButton = GetComponent<Button>();

		if (suscribeButton)
			suscribeButton.onClick.AddListener(OpenGetFullVersionPanel);
	}

	void OnDestroy() {
		
    }

    void UpdateSubscriptionUI(){
    }

	void OpenGetFullVersionPanel(){

		// Unity's boolean check on the object fails both when it is null and when it has been
		// destroyed.
		if (ELLEDEX.UIManager.GetFullVersionTools)
        {
            ELLEDEX.UIManager.GetFullVersionTools.Open (useCalculator, ELLEDEX.UIManager.CanvasTween.fromBottom);
        }
		else if(ELLEDEX.UIManager.PopupTools != null)
            ELLEDEX.UIManager.PopupTools.OpenErrorPanel("", null, null);
    }
}
