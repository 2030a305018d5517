/*
 * Holds inspector references to a news video box's base, cover, two stars and mask.
 */
using UnityEngine;

public class NewsVideosDataGO : MonoBehaviour {
	[Header ("References")] public GameObject boxBase;
	public GameObject boxCover;
	public GameObject leftStar;
	public GameObject rightStar;
	public GameObject mask;
}
