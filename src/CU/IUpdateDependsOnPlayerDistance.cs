using UnityEngine;

namespace CU
{
    /// <summary>
    /// An object that UpdateOnPlayerDistanceManager updates only while the player is near it.
    /// </summary>
    public interface IUpdateDependsOnPlayerDistance
    {
        Transform Transform();
        bool IsUpdating();
        void SetUpdating(bool update);
        void OnStartUpdating();
        void OnUpdate();
        void OnEndedUpdating();
        float CurrentDistanceFromPlayer();
        void SetCurrentDistance(float distance);
    }
}
