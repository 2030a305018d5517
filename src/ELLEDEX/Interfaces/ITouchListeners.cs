using UnityEngine;

namespace ELLEDEX.Interfaces
{
    /// <summary>
    /// Told by TouchManager of every long touch: its start, each move and its end (world points;
    /// the end also gets the touch's screen velocity in pixels per second).
    /// </summary>
    public interface ITouchLong
    {
        void OnTouchBegan(Vector3 worldPos);
        void OnTouchUpdated(Vector3 worldPos);
        void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen);
    }

    /// <summary>
    /// A collider's object that TouchManager tells of a tap on it; true when the tap was used.
    /// </summary>
    public interface ITouchTapOnObject
    {
        bool OnTapOnObject(Vector3 worldPos);
    }

    /// <summary>
    /// A collider's object that TouchManager drags with the finger while AllowDrag is true.
    /// </summary>
    public interface ITouchDraggable
    {
        void OnDragBegan();
        void OnDragUpdated();
        void OnDragEnded(float velocityXScreen, float velocityYScreen);
        Transform Transform();
        bool UseRigidbody2D();
        bool AllowDrag();
    }
}
