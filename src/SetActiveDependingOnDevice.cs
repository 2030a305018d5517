/*
 * In Start, shows or hides its GameObject by platform, with iPhone, macOS player and tvOS sharing
 * the activeOnIosDevice flag. With destroyGameobject set, a platform whose flag is false destroys
 * the GameObject and any other platform activates it. Otherwise the Android or Apple flag is
 * applied with SetActive, other platforms such as the editor are left as they are, and the
 * component removes itself.
 */
using UnityEngine;

public class SetActiveDependingOnDevice : MonoBehaviour 
{
    public bool destroyGameobject;

    public bool activeOnIosDevice = true;
    public bool activeOnAndroidDevice = true;

    void Start () 
    {
        if (destroyGameobject)
        {
            if ((Application.platform == RuntimePlatform.Android) && (!activeOnAndroidDevice))
            {
                Destroy(gameObject);
            }
            else
            {
                if (!activeOnIosDevice)
                {
                    if ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.OSXPlayer) || (Application.platform == RuntimePlatform.tvOS))
                    {
                        Destroy(gameObject);
                        return;
                    }
                }
                gameObject.SetActive(true);
            }
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                gameObject.SetActive(activeOnAndroidDevice);
            }
            else if ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.OSXPlayer) || (Application.platform == RuntimePlatform.tvOS))
            {
                gameObject.SetActive(activeOnIosDevice);
            }
            Destroy(this);
        }
	}
}
