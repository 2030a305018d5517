/*
 * Once a collider whose object has a WheelJointCarMovement (looked up through
 * ComponentUtility.GetComponentInAll) enters this trigger, the balloons are released one at a
 * time, one every timeToMove seconds. Each one is tweened to a random target. Start fills the
 * balloon list from the children when none are assigned, and Update then walks index through that
 * list until it is used up.
 */
using UnityEngine;
using ELLEDEX;

namespace CR
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class BalloonsTrigger : MonoBehaviour
    {
        public float timeToMove;
        public float tweenSpeed;
        public Vector2 targetXSumMinMaxPos;
        public Vector2 targetYMinMaxPos;
        public GameObject[] balloons;

        private bool triggerEntered;
        private float timer;
        private int index;

        void Start()
        {
            // An unassigned or empty array falls back to every direct child, in hierarchy order.
            if (balloons == null || balloons.Length <= 0)
            {
                balloons = new GameObject[transform.childCount];
                for (int i = 0; i < transform.childCount; i++)
                {
                    balloons[i] = transform.GetChild(i).gameObject;
                }
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (ELLEDEX.Functions.ComponentUtility.GetComponentInAll<WheelJointCarMovement>(other.gameObject) != null)
            {
                triggerEntered = true;
            }
        }

        void Update()
        {
            // index is never reset, so each balloon is launched at most once and entering the
            // trigger again does not restart the sequence.
            if (triggerEntered && index <= balloons.Length - 1)
            {
                timer += Time.deltaTime;
                if(timer > timeToMove)
                {
                    // The timer goes back to zero rather than subtracting timeToMove, so the time
                    // past the threshold in that frame is dropped.
                    timer = 0;
                    float xPosSum = Random.Range(targetXSumMinMaxPos.x, targetXSumMinMaxPos.y);
                    float yPos = Random.Range(targetYMinMaxPos.x, targetYMinMaxPos.y);
                    if (balloons[index] != null)
                    {
                        // X is relative and Y is absolute. For example, a balloon at x=3 with
                        // targetXSumMinMaxPos (2,4) ends between x=5 and x=7, at a height picked
                        // from targetYMinMaxPos, and z is kept.
                        Vector3 targetPos = new Vector3(balloons[index].transform.position.x + xPosSum, yPos, balloons[index].transform.position.z);
                        Tween.Launch(LeanTween.move(balloons[index], targetPos, tweenSpeed).setEaseInSine(), null);
                    }
                    // index advances even when the entry is null (destroyed), so a missing balloon
                    // does not stall the rest.
                    index++;
                }
            }
        }
    }
}
