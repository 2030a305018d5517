// Stand-in for Fingers' FingersScript: the one component that reads UnityEngine.Input each frame (touches, or the mouse
// as finger 0 when there are none; a finger that did not move is not reported as moved) and feeds the added gesture
// recognisers.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public class FingersScript : MonoBehaviour
    {
        const int kMouseTouchId = 0;

        static FingersScript s_Instance;

        readonly List<GestureRecognizer> m_Gestures = new List<GestureRecognizer>();
        readonly Dictionary<int, Vector2> m_Previous = new Dictionary<int, Vector2>();

        public static FingersScript Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<FingersScript>();
                    if (s_Instance == null)
                    {
                        GameObject go = new GameObject("FingersScript");
                        DontDestroyOnLoad(go);
                        s_Instance = go.AddComponent<FingersScript>();
                    }
                }
                return s_Instance;
            }
        }

        public bool AddGesture(GestureRecognizer gesture)
        {
            if (gesture == null || m_Gestures.Contains(gesture))
            {
                return false;
            }
            m_Gestures.Add(gesture);
            return true;
        }

        public bool RemoveGesture(GestureRecognizer gesture)
        {
            return m_Gestures.Remove(gesture);
        }

        void Update()
        {
            List<GestureTouch> began = new List<GestureTouch>(), moved = new List<GestureTouch>(), ended = new List<GestureTouch>();
            if (Input.touchCount > 0)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Stationary)
                    {
                        continue;
                    }
                    List<GestureTouch> list = touch.phase == TouchPhase.Began ? began : touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ? ended : moved;
                    list.Add(Make(touch.fingerId, touch.position, list == began, list == ended));
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                began.Add(Make(kMouseTouchId, Input.mousePosition, true, false));
            }
            else if (Input.GetMouseButton(0) && m_Previous.ContainsKey(kMouseTouchId) && m_Previous[kMouseTouchId] != (Vector2)Input.mousePosition)
            {
                moved.Add(Make(kMouseTouchId, Input.mousePosition, false, false));
            }
            else if (Input.GetMouseButtonUp(0))
            {
                ended.Add(Make(kMouseTouchId, Input.mousePosition, false, true));
            }
            foreach (GestureRecognizer gesture in m_Gestures.ToArray())
            {
                gesture.Process(began, moved, ended, Time.unscaledDeltaTime);
            }
        }

        GestureTouch Make(int id, Vector2 position, bool isBegan, bool isEnded)
        {
            Vector2 previous;
            if (isBegan || !m_Previous.TryGetValue(id, out previous))
            {
                previous = position;
            }
            if (isEnded)
            {
                m_Previous.Remove(id);
            }
            else
            {
                m_Previous[id] = position;
            }
            return new GestureTouch(id, position.x, position.y, previous.x, previous.y);
        }
    }
}
