/*
 * PuzzlePieceData records a piece's transform at the moment it is built, plus its scramble slot.
 * PuzzlePieceBehaviourBase is the component the controller looks for on each piece, holding its
 * deck slot, touch flags and deck scale.
 */
using ELLEDEX;
using static ELLEDEX.Constants;
using UnityEngine;

namespace RENVOZO
{
    [System.Serializable]
    public class PuzzlePieceData
    {
        public Transform piece;
        public int startIndex;
        public Vector3 startLocalPosition;
        public Vector3 startPosition;

        public int disorderedIndex;
        public Vector3 disorderedPosition;

        public float startScale;

        /// <summary>
        /// Captures local and world positions at construction, so it must be built before the piece
        /// is moved.
        /// </summary>
        public PuzzlePieceData(int startIndex, Transform piece)
        {
            this.piece = piece;
            this.startIndex = startIndex;

            startLocalPosition = piece.localPosition;
            startPosition = piece.position;
        }
    }

    public class PuzzlePieceBehaviourBase : MonoBehaviour
    {
        public PuzzlePieceData piece;

        public bool inGoodPosition;
        public Vector3 deckPosition;

        public bool allowTouch = true;

        public float distanceToConsiderInPosition = 1;

        internal bool m_isSmall = true;

        /// <summary>
        /// Applies startScale evenly on all axes: 0.5 gives (0.5, 0.5, 0.5).
        /// </summary>
        public void SetSmall()
        {
            transform.localScale = Vectors.One * piece.startScale;
            m_isSmall = true;
        }
    }
}
