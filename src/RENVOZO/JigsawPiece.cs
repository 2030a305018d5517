/*
 * Moves a single puzzle piece under PuzzleGameController's touch callbacks. OnDragBegan pulls the
 * piece forward in z, SetTouchPosition supplies the touch x and y, and Update copies that target
 * onto the transform while the drag lasts. When deck scale and board scale differ, the piece tests
 * about every 0.15 s whether it is over the container collider and tweens between the two sizes.
 * OnDragEnded either snaps it to its start position and reports to the controller, or sends it
 * back to its deck slot.
 */
using RENVOZO.Managers;
using DG.Tweening;
using ELLEDEX;
using static ELLEDEX.Constants;
using UnityEngine;

namespace RENVOZO
{
    public class JigsawPiece : PuzzlePieceBehaviourBase
    {
        [SerializeField]
        private SVGImporter.SVGRenderer[] m_outliners;

        public string onSelectedSound = "puzzles_piece_taken.mp3";
        public string onPlacedSound = "puzzles_piece_placed_correct.mp3";
        public string onBadlyPlacedSound = "puzzles_piece_placed_error.mp3";

        /// <summary>
        /// Drag target; its z is set when the drag begins and SetTouchPosition changes only x and
        /// y, so the depth holds for the whole drag.
        /// </summary>
        private Vector3 m_dragPos;

        private bool m_isDragging = false;

        /// <summary>
        /// Adds up frame time so the overlap test runs about every 0.15 s instead of every frame.
        /// </summary>
        private float m_tickTimer = 0;

        private Collider2D m_containerCollider;

        private int m_layerID;
        /// <summary>
        /// Only the TransparentFX bit is set, so OverlapPoint hits only colliders on that layer;
        /// StartNewGame moves the container collider onto it.
        /// </summary>
        private int m_layerMask;

        /// <summary>
        /// False when startScale is exactly 1, which skips all size switching in Update.
        /// </summary>
        private bool m_differentSizes = true;

        private void Start()
        {
            m_layerID = LayerMask.NameToLayer("TransparentFX");
            m_layerMask = 1 << m_layerID;

            m_dragPos = transform.position;
            m_dragPos.z = -2.6f;
            transform.position = m_dragPos; //to make sorting always work fine

            allowTouch = true;
            // A piece begins in its deck slot at deck scale, so it counts as small.
            m_isSmall = true;

            m_differentSizes = (piece.startScale != 1);
        }

        private void Update()
        {
            if (m_isDragging)
            {
                transform.position = m_dragPos;

                if (m_differentSizes)
                {
                    m_tickTimer += Time.deltaTime;

                    if (m_tickTimer > 0.15f)
                    {
                        // A null result means the piece is outside the container and grows to full
                        // size; a hit shrinks it back to deck scale. m_isSmall keeps each tween
                        // from restarting on every tick.
                        m_containerCollider = Physics2D.OverlapPoint(transform.position, m_layerMask);
                        
                        if (m_isSmall && m_containerCollider == null)
                        {
                            transform.DOScale(Vectors.One, 0.2f).
                                SetEase(Ease.InOutSine);
                            m_isSmall = false;
                        }
                        else if(!m_isSmall && m_containerCollider != null)
                        {
                            transform.DOScale(piece.startScale, 0.2f).
                                SetEase(Ease.InOutSine);
                            m_isSmall = true;
                        }

                        m_tickTimer = 0;

                        m_containerCollider = null;
                    }   
                }
            }
        }


        public void SetTouchPosition(Vector3 position)
        {
            m_dragPos.x = position.x;
            m_dragPos.y = position.y;
        }

        /// <summary>
        /// Compares local x and y only against the threshold, so with the default of 1 a piece 0.8
        /// units from its start counts as placed.
        /// </summary>
        private bool IsInGoodPosition()
        {
            return (Vector2.Distance(transform.localPosition, piece.startLocalPosition) < distanceToConsiderInPosition);
        }

        private void PlaceToGoodPosition()
        {
            SoundManager.PlaySound(onPlacedSound);

            Vector3 pos = piece.startLocalPosition;
            pos.z = 10f;

            transform.DOLocalMove(pos, 0.5f).SetEase(Ease.InOutSine);
            transform.DOScale(Vectors.One, 0.2f).SetEase(Ease.InOutSine);
            // OnTouchBegan skips pieces with allowTouch false, so a placed piece can't be picked
            // up again.
            allowTouch = false;

            PuzzleGameController.Instance.PiecesPlacedCounterPlusOne();
            // Hands over this piece's slot so the next queued piece can fill it.
            PuzzleGameController.Instance.PlacePieceToDeckIfAvailable(deckPosition);

            PuzzleGameController.Instance.PlayStartParticles(transform.position);

            if (m_outliners != null)
            {
                for (int i = 0; i < m_outliners.Length; i++)
                {
                    if (m_outliners[i] != null)
                    {
                        m_outliners[i].DOFade(0f, 0.33f).SetEase(Ease.InOutSine);
                    }
                }
            }
        }

        private void ReplaceToDeck()
        {
            SoundManager.PlaySound(onBadlyPlacedSound);

            // Stops any running scale tween first; otherwise the tween would overwrite the scale
            // that SetSmall resets.
            transform.DOKill();
            SetSmall();

            transform.position = deckPosition;
        }

        public void OnDragBegan()
        {
            SoundManager.PlaySound(onSelectedSound);

            m_isDragging = true;
            m_dragPos = transform.position;
            // A lower z than the -10 of deck slots and the -2.6 set in Start, so the dragged piece
            // sorts ahead of the others.
            m_dragPos.z = -12f;
            transform.position = m_dragPos;
        }

        public void OnDragEnded()
        {
            m_isDragging = false;

            if (IsInGoodPosition())
            {
                PlaceToGoodPosition();
            }
            else
            {
                ReplaceToDeck();
            }
        }
    }
}
