/*
 * Runs a small toy scene on a loading screen. The background fades in at once; after about 5.5 s
 * child draggable objects and tap-to-animate Spine objects appear, and the Spine objects pop in
 * one after another. Released draggables are thrown with their drag speed and spun, and those that
 * stray are put back periodically. A tap locks all tap objects for 0.5 s, after which the tapped
 * one is reset, moved and scaled back in.
 */
using DG.Tweening;
using ELLEDEX;
using static ELLEDEX.Constants;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

public class LoadingMinigameControllerCarCityWorld : MonoBehaviour
{
    public SpriteRenderer background;

    bool isDragging = false;

    DraggableObject[] draggableObjects;
    LaunchAnimationOnTap[] spineTapObjects;

    DraggableObject m_draggingObject;

    bool m_lastDragging = false;

    /// <summary>
    /// Material taken from the dragged object's collider and put back once no object is being
    /// dragged, so the object has no material while held.
    /// </summary>
    PhysicsMaterial2D physicMaterial;

    void Start()
    {
        draggableObjects = this.GetComponentsInChildren<DraggableObject>();
        spineTapObjects = this.GetComponentsInChildren<LaunchAnimationOnTap>();

        // Pop-in tweens start 0.3 s after the objects are enabled at 5.5 s and are 0.45 s apart:
        // the first at 5.8 s, the second at 6.25 s, the third at 6.7 s.
        float delay = 5.8f;

        foreach (DraggableObject draggable in draggableObjects)
        {
            draggable.OnDragEndedAction += this.OnDraggableObjectFinished;
            draggable.gameObject.SetActive(false);
        }

        foreach (LaunchAnimationOnTap laot in spineTapObjects)
        {
            laot.transform.localScale = Vectors.Zero;
            laot.transform.DOScale(1.4f, 0.33f).SetEase(Ease.InOutSine).SetDelay(delay);
            delay += 0.45f;
            laot.OnTappedCallback += this.OnSpineTapped;
            laot.gameObject.SetActive(false);
        }

        // Fades the background from transparent up to the alpha it was authored with, over 0.5 s.
        if (background)
        {
            Color targetColor = background.color;
            float targetAlpha = targetColor.a;

            targetColor.a = 0.0f;
            background.color = targetColor;

            background.DOFade(targetAlpha, 0.5f).SetEase(Ease.InOutSine);
        }

        // Called by name, so renaming EnableMinigameObjects would silently stop the objects from
        // appearing.
        Invoke("EnableMinigameObjects", 5.5f);
    }

    public void EnableMinigameObjects()
    {
        if (draggableObjects != null)
        {
            foreach (DraggableObject draggable in draggableObjects)
            {
                draggable.gameObject.SetActive(true);
            }
        }

        if (spineTapObjects != null)
        {
            foreach (LaunchAnimationOnTap laot in spineTapObjects)
            {
                laot.gameObject.SetActive(true);
            }
        }
    }

    private void OnDestroy()
    {
        if (draggableObjects != null)
        {
            foreach (DraggableObject draggable in draggableObjects)
            {
                draggable.OnDragEndedAction -= this.OnDraggableObjectFinished;
            }
        }

        if (spineTapObjects != null)
        {
            foreach (LaunchAnimationOnTap laot in spineTapObjects)
            {
                laot.OnTappedCallback -= this.OnSpineTapped;
            }
        }
    }

    float m_timer = 0.0f;

    void Update()
    {
        m_timer += Time.deltaTime;

        // About every 3 s, any draggable whose local position is more than 16 units from the
        // origin is stopped, unrotated and dropped from world position (0, 15, 0).
        if (m_timer > 3.0f)
        {
            for (int i = 0; i < draggableObjects.Length; ++i)
            {
                if (Vector2.Distance(Vectors.Zero, draggableObjects[i].transform.localPosition) > 16.0f)
                {
                    Rigidbody2D dRb = draggableObjects[i].GetComponent<Rigidbody2D>();
                    dRb.velocity = Vectors.Zero;
                    dRb.angularVelocity = 0.0f;
                    draggableObjects[i].transform.rotation = Quaternions.Identity;
                    draggableObjects[i].transform.position = new Vector3(0.0f, 15.0f, 0.0f);
                }
            }

            m_timer = 0.0f;
        }

        // Half a second after a tap, the tapped object shrinks to nothing, returns to its looping
        // idle animation, moves, grows to 1.5 over 0.5 s and unlocks taps on every object.
        if (m_lastTappedObject != null)
        {
            m_tapTimer += Time.deltaTime;

            if (m_tapTimer > 0.5f)
            {
                m_tapTimer = 0.0f;

                m_lastTappedObject.transform.localScale = Vectors.Zero;
                m_lastTappedObject.skeleton.AnimationState.SetAnimation(0, m_lastTappedObject.idleAnimation, true);

                m_placer = m_lastTappedObject.GetComponent<PlaceObjectInScreenSpace>();

                // With a PlaceObjectInScreenSpace component, the object is placed from random
                // values in 5 to 90 and 10 to 70; without one, it goes to a random local point
                // within 4.5 units.
                if (m_placer)
                {
                    m_placer.SetXPosition(DataManager.GetRandomRange(5, 90));
                    m_placer.SetYPosition(DataManager.GetRandomRange(10, 70));
                    m_placer.enabled = true;
                    m_placer.UpdatePosition();
                }
                else
                {
                    m_lastTappedObject.transform.localPosition = UnityEngine.Random.insideUnitCircle * 4.5f;
                }


                m_lastTappedObject.transform.DOScale(1.5f, 0.5f).SetEase(Ease.InOutSine);
                m_lastTappedObject = null;

                for (int i = 0; i < spineTapObjects.Length; ++i)
                {
                    spineTapObjects[i].allowTouch = true;
                }
            }
        }

        // Finds the first draggable that reports it is held and clears its collider and body
        // materials while it is held.
        if (isDragging == false)
        {
            for (int i = 0; i < draggableObjects.Length; ++i)
            {
                if (draggableObjects[i].isDragging)
                {
                    this.isDragging = true;

                    m_draggingObject = draggableObjects[i];

                    physicMaterial = m_draggingObject.GetComponent<Collider2D>().sharedMaterial;

                    m_draggingObject.GetComponent<Collider2D>().sharedMaterial = null;
                    m_draggingObject.GetComponent<Rigidbody2D>().sharedMaterial = null;
                    break;
                }
                else
                {
                    isDragging = false;
                }
            }
        }

        // On the first frame with nothing held after a drag, put the saved material back;
        // m_lastDragging is compared with the previous frame and updated at the end.
        if (isDragging == false)
        {
            if (m_lastDragging && m_draggingObject && physicMaterial != null)
            {
                m_draggingObject.GetComponent<Collider2D>().sharedMaterial = physicMaterial;
                m_draggingObject.GetComponent<Rigidbody2D>().sharedMaterial = physicMaterial;
            }
        }

        m_lastDragging = this.isDragging;
    }

    /// <summary>
    /// Ends the drag and throws the released object.
    /// </summary>
    void OnDraggableObjectFinished(GameObject draggable, float velocityXScreen, float velocityYScreen)
    {
        this.isDragging = false;

        // Subtracting the world point of screen origin from the world point of the velocity turns
        // the screen-space speed into a world-space velocity, with no camera offset added.
        Vector3 origin = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 impulse = Camera.main.ScreenToWorldPoint(new Vector3(velocityXScreen, velocityYScreen, 0.0f));

        Vector3 finalImpulse = impulse - origin;

        Rigidbody2D rb = draggable.GetComponent<Rigidbody2D>();

        if (rb == null)
        {
            rb = draggable.gameObject.AddComponent<Rigidbody2D>();
        }

        rb.velocity = finalImpulse;

        // Rigidbody2D angular velocity is in degrees per second, so a throw spins at 300 to 800
        // degrees each second.
        rb.angularVelocity = UnityEngine.Random.Range(300.0f, 800.0f);
    }

    LaunchAnimationOnTap m_lastTappedObject;

    /// <summary>
    /// Only the first tap counts: it locks every tap object and records the tapped one, and Update
    /// unlocks them all after 0.5 s.
    /// </summary>
    void OnSpineTapped(LaunchAnimationOnTap laot, Vector3 worldPos)
    {
        if (laot.allowTouch)
        {
            for (int i = 0; i < spineTapObjects.Length; ++i)
            {
                spineTapObjects[i].allowTouch = false;
            }

            m_lastTappedObject = laot;
        }

    }

    PlaceObjectInScreenSpace m_placer;

    float m_tapTimer = 0.0f;
}
