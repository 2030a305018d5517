/*
 * Handles a puzzle piece in swap mode. On release the piece trades places with the nearest
 * overlapping piece that is not yet solved. Start lifts the piece to z -2, scales it to 0.95 and
 * records its local position as both the last and current slot. When a drag ends with nothing to
 * swap with, the piece tweens back to its last slot. A swap moves each piece into the other's last
 * slot through Place and then commits current to last for both. Place marks a piece as solved when
 * its new slot lies within distanceToConsiderInPosition of its start position.
 */
using UnityEngine;
using DG.Tweening;
using RENVOZO.Managers;
using ELLEDEX;
using static ELLEDEX.Constants;
using ELLEDEX.Interfaces;

namespace RENVOZO {
  public class SwapPiece : PuzzlePieceBehaviourBase, ITouchDraggable {

    public string onSelectedSound = "puzzles_piece_taken.mp3";
    public string onPlacedSound = "puzzles_piece_placed_correct.mp3";
    public string onSwappedSound = "puzzles_pieces_swap.mp3";
    public string onBadlyPlacedSound = "puzzles_piece_placed_error.mp3";

    private Vector3 m_lastLocalPosition;
    private Vector3 m_dragPos;
    /// <summary>
    /// This is the slot the piece is heading to, while m_lastLocalPosition is the committed slot
    /// that a failed drop returns to.
    /// </summary>
    [SerializeField] private Vector3 m_currentLocalPosition;

    /// <summary>
    /// This static buffer is shared by all pieces; it is filled at each drop and set to null once
    /// the drop is handled.
    /// </summary>
    static Collider2D[] colliders2D;

    private void Start() {
      m_dragPos = transform.position;
      m_dragPos.z = -2f;
      transform.position = m_dragPos;
      m_lastLocalPosition = transform.localPosition;
      m_currentLocalPosition = m_lastLocalPosition;
      transform.localScale = Vectors.One * 0.95f;
      allowTouch = true;
    }

    #region INTERFACE ITOUCHDRAGGABLE

    public void OnDragBegan() {
      if (inGoodPosition) { return; }
      SoundManager.PlaySound(onSelectedSound);
      m_dragPos = transform.position;
      // Lowering z slightly keeps the dragged piece apart in depth from the resting pieces at -2.
      m_dragPos.z -= 0.05f;
      transform.position = m_dragPos;
    }

    public void OnDragEnded(float velocityXScreen, float velocityYScreen) {
      if (inGoodPosition) { return; }
      colliders2D = Physics2D.OverlapPointAll(transform.position);
      // The piece's own collider is always among the hits, so at least two hits are needed before
      // another piece can be present.
      if (colliders2D != null && colliders2D.Length >= 2) {
        // Hits whose centre is 1000 units or more away are never chosen.
        float minDistance = 1000f;
        SwapPiece closestPiece = null;
        for (int i = 0; i < colliders2D.Length; i++) {
          if (colliders2D[i].gameObject != this.gameObject) {
            if (Vector2.Distance(transform.position, colliders2D[i].transform.position) < minDistance) {
              SwapPiece piece = colliders2D[i].GetComponent<SwapPiece>();
              if (piece != null && !piece.inGoodPosition) {
                closestPiece = piece;
                minDistance = Vector2.Distance(transform.position, colliders2D[i].transform.position);
              }
            }
          }
        }
        // closestPiece is still null if every other hit is solved or has no SwapPiece, in which
        // case SwapPieces sends this piece back.
        SwapPieces(closestPiece);
      } else {
        SoundManager.PlaySound(onBadlyPlacedSound);
        ReplaceToLastPosition();
      }
      colliders2D = null;
    }

    public void OnDragUpdated() {
      m_dragPos = transform.position;
    }

    public Transform Transform() {
      return transform;
    }

    public bool UseRigidbody2D() {
      return false;
    }

    public bool AllowDrag() {
      return allowTouch;
    }

    private void ReplaceToLastPosition() {
      allowTouch = false;
      transform.DOLocalMove(GetLastLocalPosition(), 0.25f).SetEase(Ease.InOutSine).OnComplete(OnMoveTweenCompleted);
    }

    private void SwapPieces(SwapPiece otherPiece) {
      if (otherPiece != null) {
        SoundManager.PlaySound(onSwappedSound);
        // Both Place calls read last positions before either is overwritten, so each piece
        // receives the other's slot from before the swap.
        otherPiece.Place(GetLastLocalPosition());
        Place(otherPiece.GetLastLocalPosition());
        SetLastPositionEqualToCurrent();
        otherPiece.SetLastPositionEqualToCurrent();
      } else {
        SoundManager.PlaySound(onBadlyPlacedSound);
        ReplaceToLastPosition();
      }
    }

    #endregion

    private Vector3 GetLastLocalPosition() {
      return m_lastLocalPosition;
    }

    private void Place(Vector3 position) {
      m_currentLocalPosition = position;
      allowTouch = false;
      transform.DOLocalMove(position, 0.25f).SetEase(Ease.InOutSine).SetDelay(0.01f).OnComplete(OnMoveTweenCompleted);
      // The check uses the target slot set above rather than the tween's position, so the success
      // sound and counter start as the move begins.
      if (InGoodPosition()) {
        SoundManager.PlaySoundWithDelay(onPlacedSound, 0.2f, true);
        PuzzleGameController.Instance.PiecesPlacedCounterPlusOne();
        FeedbackOnGoodPosition();
      }
    }

    private void SetLastPositionEqualToCurrent() {
      m_lastLocalPosition = m_currentLocalPosition;
    }

    private void OnMoveTweenCompleted() {
      if (!inGoodPosition) {
        // A solved piece never gets touch back and plays particles instead.
        allowTouch = true;
      }
      else {
        PuzzleGameController.Instance.PlayStartParticles(transform.position);
      }
    }

    private bool InGoodPosition() {
      // The positions are compared as Vector2, so z is ignored.
      return Vector2.Distance(m_currentLocalPosition, piece.startLocalPosition) < distanceToConsiderInPosition;
    }

    private void FeedbackOnGoodPosition() {
      // Once this is set, both drag handlers return early, and the scale goes from 0.95 back to
      // full size.
      inGoodPosition = true;
      transform.DOScale(1f, 0.25f).SetEase(Ease.InOutSine);
      allowTouch = false;
    }


  }
}
