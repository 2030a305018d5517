// Stand-in for the ZippyTerrain2D asset: a 2D ground generator; CreateGround builds no mesh here, it only records that
// the ground was made.
using UnityEngine;

public class ZippyTerrain2D : MonoBehaviour
{
    bool m_GroundCreated;

    public void CreateGround()
    {
        m_GroundCreated = true;
    }
}
