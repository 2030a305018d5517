using UnityEngine;
using TMPro;
using System.Text;
using System.Text.RegularExpressions;

using Polyglot;

/**
 * This is a version for CCs where SetText doesn't always work. SetText should be the way of doing
 * it as it triggers TMPro internal events. If this is a problem, it can be used with this script.
 * Description field sometimes has problems for example.
 */ 
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextMeshProCC : MonoBehaviour, ILocalize
{
    private TextMeshProUGUI mTextMeshProUGUI;
    private string mSourceText;

    public void OnLocalize()
    {
        // The source text is captured once, so later calls re-translate the original bracketed
        // keys rather than the already translated text.
        if (!mTextMeshProUGUI)
        {
            mTextMeshProUGUI = GetComponent<TextMeshProUGUI>();
            mSourceText = mTextMeshProUGUI.text;
        }
        // SetText is used because it triggers TMPro's internal update events.
        mTextMeshProUGUI.SetText(process(mSourceText));
    }

    void Start()
    {
        Localization.Instance.AddOnLocalizeEvent(this);
    }

    public static string process(string text)
    {
        var resultString = new StringBuilder(text);

        var sb = new StringBuilder();
        // Each "[KEY]" is replaced, in all its occurrences, by Localization.Get("KEY"), the key
        // without brackets.
        foreach (Match match in Regex.Matches(text, @"\[.*?\]"))
        {
            sb.Append(match.ToString()).Replace("[", string.Empty).Replace("]", string.Empty);
            resultString.Replace(match.ToString(), Localization.Get(sb.ToString()));
            // Cleared so the next key is not appended to this one.
            sb.Remove(0, sb.Length);
        }
        resultString.Replace("[NEWLINE] ", System.Environment.NewLine).Replace("[NEWLINE]", System.Environment.NewLine);

        return resultString.ToString();
    }
}
