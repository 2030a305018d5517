/*
 * Helpers, kept in a serializable object, that open, configure and close the parents' verification
 * calculator owned by the UIManager singleton. OpenCalculator shows the panel and installs the
 * success and failure callbacks. OpenCalculatorAndSetToOpenCanvas builds a success callback that
 * brings another canvas to the front and shows it. Cancel and close callbacks are set on the same
 * verifier through separate calls.
 */
using UnityEngine;
using UnityEngine.Events;
using ELLEDEX;

[System.Serializable]
public class VerificationPanelTools
{
	public CanvasGroup GetCanvasGroup()
	{
		return Singleton<UIManager>.Instance.ParentsVerificator.CanvasGroup;
	}
    
    public void OpenCalculator(UnityAction onGoodReponseAction, UnityAction onBadAnswerAction = null)
	{
		Singleton<UIManager>.Instance.ShowPanel(Singleton<UIManager>.Instance.ParentsVerificator.CanvasGroup, null, UIManager.CanvasTween.none);
		// Both callbacks are replaced on every open. Omitting the failure action assigns null,
		// which clears any earlier one.
		Singleton<UIManager>.Instance.ParentsVerificator.OnGoodAnswerCallback = onGoodReponseAction;
		Singleton<UIManager>.Instance.ParentsVerificator.OnBadAnwerCallback = onBadAnswerAction;

		if(SoundManager.Settings)
		{
			SoundManager.Settings.PlayOpenMenuButtonSound();	
		}

        // Logs an analytics start event and sets the current screen for the calculator.
        GAManager.LogStartEvent("calculator", true, true);
        GAManager.SetCurrentScreen(ScreenType.calculator_screen);
    }

	public void OpenCalculatorAndSetToOpenCanvas(CanvasGroup canvasToOpen, UnityAction onPanelOpenedAction = null, UIManager.CanvasTween tween = UIManager.CanvasTween.none)
	{
		UnityAction onActionOpened = delegate ()
		{
			// Moving the canvas to the last sibling makes it draw above its siblings before it is
			// shown.
			canvasToOpen.transform.SetAsLastSibling();
			Singleton<UIManager>.Instance.ShowPanel(canvasToOpen, null, tween);
		};

		// Appended to the delegate's invocation list, so the extra action runs after the canvas
		// has been shown.
		if (onPanelOpenedAction != null)
			onActionOpened += onPanelOpenedAction;

		OpenCalculator(onActionOpened, null);
	}

	public void SetOnCanceledCalculatorAction(UnityAction action)
	{
		Singleton<UIManager>.Instance.ParentsVerificator.OnCanceled = action;
	}

	public void SetOnCloseCalculatorAction(UnityAction action)
	{
		Singleton<UIManager>.Instance.ParentsVerificator.OnClose = action;
	}

	public void CloseCalculator()
	{
		Singleton<UIManager>.Instance.ParentsVerificator.Close();
	}
}
