/*
 * Shows Addressables.RuntimePath in a Text on the same GameObject, rewriting it every frame.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public class LogAddressablesPathText : MonoBehaviour
{
    Text text;

    void Start()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        // Skipped when the GameObject has no Text component.
        if (text) {
            text.text = "Runtime Path: " + Addressables.RuntimePath;
            text.text += System.Environment.NewLine;
        }
    }
}
