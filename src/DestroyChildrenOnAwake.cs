/*
 * Destroys every child GameObject on Awake, then removes this component from its object.
 */
using UnityEngine;

public class DestroyChildrenOnAwake : MonoBehaviour
{
  // Use this for initialization
  void Awake()
  {
    for (int i = transform.childCount - 1; i >= 0; i--)
    {
      Destroy(transform.GetChild(i).gameObject);
    }

    Destroy(this);
  }
}
