/*
 * Marks a top and a bottom transform pair, tagged as applying to the player, the camera or
 * something else.
 */
using UnityEngine;

namespace CU
{
    public class ClamperTopBottomPositions : MonoBehaviour
    {
        public enum ClamperType
        {
            Player,
            Camera,
            Other
        }

        public Transform topPos;
        public Transform bottomPos;

        public ClamperType Type = ClamperType.Other;
    }
}
