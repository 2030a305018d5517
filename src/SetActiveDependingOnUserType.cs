/*
 * In Start, deactivates the object when IAPManager.IsPremiumUser disagrees with
 * activeIfPremiumOrSubscribedUser, never activates it, and then removes this component so the
 * check runs once.
 */
using UnityEngine;
using ELLEDEX.IAP;

public class SetActiveDependingOnUserType : MonoBehaviour
{
    public bool activeIfPremiumOrSubscribedUser = true;

    void Start()
    {
        bool premiumOrSubscribedUser = IAPManager.IsPremiumUser();

        if (activeIfPremiumOrSubscribedUser && !premiumOrSubscribedUser)
        {
            gameObject.SetActive(false);
        }
        else if (!activeIfPremiumOrSubscribedUser && premiumOrSubscribedUser)
        {
            gameObject.SetActive(false);
        }

        Destroy(this);
    }
}
