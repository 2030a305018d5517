/*
 * Names integer constants for sorting layers so code can refer to them by name; Default is zero.
 */
using UnityEngine;

namespace JALRITO.Constants
{
    public class SortingLayers
    {
        public const int FarBackground = -1335631343;
        public const int NearBackground = 485611753;
        public const int Default = 0;
        public const int Player = 429796591;
        public const int Foreground = 128732895;
        public const int Effects = 793064729;
    }
}
