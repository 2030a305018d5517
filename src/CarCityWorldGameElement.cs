/*
 * Holds a gameId string on a GameObject; no per-frame logic runs.
 */
using UnityEngine;

public class CarCityWorldGameElement : MonoBehaviour
{
    public string gameId = string.Empty;

    void Start()
    {
    }

    void Update()
    {
    }
}
