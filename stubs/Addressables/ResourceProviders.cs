// Stand-in for the old (0.x) ResourceManager's InstantiationParameters (UnityEngine.ResourceManagement.ResourceProviders):
// how Addressables.Instantiate places the clone of a prefab.
namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct InstantiationParameters
    {
        readonly Transform m_Parent;
        readonly bool m_InstantiateInWorldPosition;
        readonly bool m_SetPositionRotation;
        readonly Vector3 m_Position;
        readonly Quaternion m_Rotation;

        public InstantiationParameters(Transform parent, bool instantiateInWorldSpace)
        {
            m_Parent = parent;
            m_InstantiateInWorldPosition = instantiateInWorldSpace;
            m_SetPositionRotation = false;
            m_Position = Vector3.zero;
            m_Rotation = Quaternion.identity;
        }

        public TObject Instantiate<TObject>(TObject source) where TObject : Object
        {
            // Always false here: this stub lacks the constructor taking position and rotation that
            // Addressables offers.
            if (m_SetPositionRotation)
            {
                return Object.Instantiate(source, m_Position, m_Rotation, m_Parent);
            }
            return Object.Instantiate(source, m_Parent, m_InstantiateInWorldPosition);
        }
    }
}
