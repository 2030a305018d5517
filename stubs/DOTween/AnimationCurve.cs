// Stand-in for Unity's AnimationCurve and Keyframe: keys with tangents, kept sorted by time (nothing evaluates them here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys, sorted by time; setting it replaces them all.</summary>
        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int AddKey(Keyframe key)
        {
            if (m_Keys.Exists(k => k.time == key.time))
            {
                return -1;
            }
            int index = m_Keys.FindIndex(k => k.time > key.time);
            index = index < 0 ? m_Keys.Count : index;
            m_Keys.Insert(index, key);
            return index;
        }

        /// <summary>Replaces the key at index with the given key and returns where it lands once sorted.</summary>
        public int MoveKey(int index, Keyframe key)
        {
            m_Keys.RemoveAt(index);
            int at = AddKey(key);
            if (at < 0)
            {
                m_Keys.Insert(index, key);
                return index;
            }
            return at;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }
}
