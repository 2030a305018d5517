/*
 * Fills the attached Text on Start, or whenever Localize is called, from a Polyglot key built from
 * the app bundle code, and maps three line-break markers to the platform newline.
 */
using ELLEDEX;

using Polyglot;

using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class LocalizedTextAppSpecific : MonoBehaviour
{
    public string key;

    private void Start()
    {
        Localize();
    }

    public void Localize()
    {
        Text t = GetComponent<Text>();
        if (t)
        {
            // A key of "title" becomes the bundle code, a hyphen, then "title".
            string completeKey = Constants.Apps.AppBundlesCode + "-" + key;
            string result = Localization.Get(completeKey);
            result = result.Replace("[ENTER]", System.Environment.NewLine);
            result = result.Replace("[NEWLINE]", System.Environment.NewLine);
            result = result.Replace("[RETURN]", System.Environment.NewLine);
            t.text = result;
        }
        else
        {
            Debug.LogError(string.Format("could not localize {0}. Text component missing", gameObject.name));
        }
    }
}
