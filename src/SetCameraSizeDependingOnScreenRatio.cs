/*
 * Sets the attached camera's orthographic size from the screen aspect ratio, either picking the
 * small or big ratio size at a threshold or interpolating between them.
 */
using UnityEngine;
using ELLEDEX.Functions;
using static ELLEDEX.Constants;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class SetCameraSizeDependingOnScreenRatio : MonoBehaviour
{
    public bool usingSmallRatio = false; //becasue the PC with full screen, does is not getting the settings, because Awake is called before settings are arranged
	public bool useIphoneXRatio = false;

	public bool lerpBetweenRatios = false;

	public float ortographicSizeBigRatio = 12f;
    public float ortographicSizeSmallRatio = 12f;
	public float iphoneXRatio = 12f;


    private float ortographicSize = 0f;

    private Camera cam = null;

    // Use this for initialization
    void Start()
    {
		// Although the class runs in edit mode, the size is only applied in play mode.
		if (!Application.isPlaying)
            return;

        SetCameraSize();
    }


    private void SetCameraSize()
    {
        if (cam == null)
            cam = GetComponent<Camera>();

        var ratio = ScreenInfo.GetAspectRatio();

        // Overwrites the inspector value; ratios below kRatioChangeSizeValue count as small.
        usingSmallRatio = (ratio  < ScreenInfo.kRatioChangeSizeValue);


		if(lerpBetweenRatios){
			// Blends the two sizes by the current ratio, so usingSmallRatio plays no part on this
			// branch.
			ortographicSize = ELLEDEX.Functions.ScreenInfo.GetLerpedValueDependingOnRatio(ortographicSizeSmallRatio, ortographicSizeBigRatio);
		}
		else{
			ortographicSize = (usingSmallRatio) ? ortographicSizeSmallRatio : ortographicSizeBigRatio;
		}


        cam.orthographicSize = ortographicSize;
    }
}
