// Stand-in for the Unity engine's animation types: AnimationCurve (keys evaluated as Hermite splines, as
// Unity's curves are) and an Animator that keeps its parameters and speed; nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys.OrderBy(k => k.time).ToArray(); }

        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = value.OrderBy(k => k.time).ToArray(); }
        public int length => m_Keys.Length;
        public Keyframe this[int index] => m_Keys[index];

        // The value at time, held at the first and last keys' values outside them.
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
                    + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public class Animator : Behaviour
    {
        // The controller's parameters: those the host declared, and those the game has set.
        [SerializeField] List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        [SerializeField] float m_Speed = 1f;
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool isInitialized => isActiveAndEnabled;
        public AnimatorControllerParameter[] parameters => m_Parameters.ToArray();

        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            // Unity only warns that the parameter does not exist when the name is unknown, and
            // changes nothing. Here an unknown name is added as a new parameter of the given type
            // instead.
            if (!m_Parameters.Exists(p => p.name == name)) m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type });
            values[name] = value;
        }

        float Get(string name)
        {
            if (values.TryGetValue(name, out var v)) return v;
            var p = m_Parameters.Find(x => x.name == name);
            return p == null ? 0f : p.type == AnimatorControllerParameterType.Float ? p.defaultFloat
                : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.defaultBool ? 1f : 0f;
        }

        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        /// <summary>
        /// Unity keeps integer parameters as ints, but here they are stored as floats, so values
        /// above 2^24 lose precision: SetInteger with 16777217 reads back as 16777216.
        /// </summary>
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        /// <summary>
        /// A trigger stays at 1 until Rebind, because nothing here consumes it the way a transition
        /// does in Unity.
        /// </summary>
        public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 1f);
        public float GetFloat(string name) => Get(name);
        public int GetInteger(string name) => (int)Get(name);
        public bool GetBool(string name) => Get(name) != 0f;

        // Back to the controller's defaults.
        public void Rebind() => values.Clear();
    }
}
