/*
 * Holds references to two NewsUIElement cards shown side by side, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.Networking;
using Polyglot;

public class NewsUITwoElementsContainer : MonoBehaviour
{
    public NewsUIElement firstElement;
    public NewsUIElement secondElement;

}
