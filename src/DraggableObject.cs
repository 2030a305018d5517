using ELLEDEX.Interfaces;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An object the finger drags through TouchManager (it needs a Collider2D). When it is let go it
/// reports itself and the finger's screen velocity, so its owner can fling it.
/// </summary>
public class DraggableObject : MonoBehaviour, ITouchDraggable
{
    public bool allowDrag = true;
    public bool isDragging;

    /// <summary>
    /// The dragged object and the finger's screen velocity (pixels per second) on release.
    /// </summary>
    public UnityAction<GameObject, float, float> OnDragEndedAction;

    private Rigidbody2D m_body;

    void Awake()
    {
        m_body = GetComponent<Rigidbody2D>();
    }

    public void OnDragBegan()
    {
        isDragging = true;

        // The finger holds it now: whatever speed it had is dropped.
        if (m_body != null)
        {
            m_body.velocity = Vector2.zero;
            m_body.angularVelocity = 0f;
        }
    }

    public void OnDragUpdated()
    {
    }

    public void OnDragEnded(float velocityXScreen, float velocityYScreen)
    {
        isDragging = false;

        if (OnDragEndedAction != null)
        {
            OnDragEndedAction(gameObject, velocityXScreen, velocityYScreen);
        }
    }

    public Transform Transform()
    {
        return transform;
    }

    public bool UseRigidbody2D()
    {
        return m_body != null;
    }

    public bool AllowDrag()
    {
        return allowDrag && isActiveAndEnabled;
    }
}
