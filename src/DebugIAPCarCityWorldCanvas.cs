/*
 * Shows IAP subscription state on screen for debugging and mirrors log lines into a text panel;
 * LogText only reaches the panel after Awake has stored an instance, and otherwise just sends to
 * the console filter.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugIAPCarCityWorldCanvas : MonoBehaviour
{
    public Text text;

    public Text logsText;

    static DebugIAPCarCityWorldCanvas Instance; 

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if(text)
        {
            // Rebuilt every frame; PlayerPrefs.GetInt yields 0 for a missing key, and "/n" acts as
            // a line-break token that the next line swaps for real newlines.
            text.text = string.Format("IsSubscribed: {0} /nMonthly: {1} /nYear: {2} /nLifetime: {3}",
                JALRITO.Managers.IAPCarCityWorld.IsSubscribed.ToString(),
                PlayerPrefs.GetInt(JALRITO.Constants.IAP.kSubscriptionMonth).ToString(),
                PlayerPrefs.GetInt(JALRITO.Constants.IAP.kSubscriptionYear).ToString(),
                PlayerPrefs.GetInt(JALRITO.Constants.IAP.kSubscriptionLifetime).ToString());

            text.text = text.text.Replace("/n", System.Environment.NewLine);
        }
    }

    public static void LogText(string text)
    {
        ConsoleProDebug.LogToFilter(text, "IAP");

        if(Instance != null && Instance.logsText != null)
        {
            Instance.logsText.text += text;
            Instance.logsText.text += System.Environment.NewLine;
        }
    }
}
