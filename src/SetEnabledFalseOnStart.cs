/*
 * Deactivates the whole GameObject in Start, not only this component.
 */
using UnityEngine;

public class SetEnabledFalseOnStart : MonoBehaviour 
{
    void Start () 
    {
        gameObject.SetActive(false);
    }
}
