using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A category tab of the shop panel: a click makes it the panel's current category and tells the
/// panel to show its products.
/// </summary>
public class IAPCategorySelector : MonoBehaviour
{
    public Button button;
    public Text text;
    public GameObject separator;
    public GameObject selectedFeedback;

    [HideInInspector] public GetFullVersionCanvasWithCarCityWorld gfvc;
    [HideInInspector] public int index;
    [HideInInspector] public IAPGameProductsListScriptableObject.Category categoryToOpen;

    public UnityAction OnCategorySelected;

    void Awake()
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        button.onClick.AddListener(Select);
    }

    public void Select()
    {
        if (gfvc != null)
        {
            gfvc.currentCategorySelector = this;
        }
        SetSelectedFeedback(true);
        if (OnCategorySelected != null)
        {
            OnCategorySelected.Invoke();
        }
    }

    public void SetSelectedFeedback(bool selected)
    {
        if (selectedFeedback != null)
        {
            selectedFeedback.SetActive(selected);
        }
    }
}
