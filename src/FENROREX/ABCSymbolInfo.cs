/*
 * Holds a serializable code string, an integer index and an isFree flag.
 */
using UnityEngine;

namespace FENROREX {
    [System.Serializable]
    public class ABCSymbolInfo {
        public string code;
        public int index;
        public bool isFree;
    }

}
