// Stand-in for Unity's Transform.LookAt overloads that take a world up vector.
namespace UnityEngine
{
    public partial class Transform
    {
        public void LookAt(Transform target, Vector3 worldUp)
        {
            LookAt(target.position, worldUp);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(d, worldUp);
            }
        }
    }
}
