/*
 * Places a pizza ingredient with a random spin and offset, and can fly its sprite in from a
 * distance.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ELLEDEX;

namespace FENROREX
{
	public class ABCInstantiatePizzaIngredient : MonoBehaviour
	{
		#region FIELDS

		private SpriteRenderer spriteRend;

		public bool animateOnStart = true;

		public float randomUnitCircle = 0.2f;

		public float startDistance = 5.0f;

		public float startTweenTime = 0.5f;

		#endregion

		#region METHODS

		// Use this for initialization
		void Start()
		{
			spriteRend = GetComponentInChildren<SpriteRenderer>();

			var rndRotation = ELLEDEX.Constants.Vectors.Zero;
			rndRotation.z = DataManager.GetRandomRange( 0, 360 );
			transform.eulerAngles = rndRotation;

			// The final local offset, a random point within randomUnitCircle of the root.
			Vector3 randomPos = Random.insideUnitCircle * randomUnitCircle;
			if ( animateOnStart )
			{
				var targetRotation = spriteRend.transform.eulerAngles;
				targetRotation.z += 360;

				// The sprite starts startDistance along the root's right axis and invisible. It
				// then fades in over a third of startTweenTime while moving to the offset and
				// spinning one full turn; with 0.5 the fade takes about 0.17 seconds.
				spriteRend.transform.localPosition = transform.right * startDistance;
				spriteRend.color = ELLEDEX.Constants.Colors.Invisible;

				spriteRend.DOFade( 1, startTweenTime / 3 ).SetEase( Ease.InOutSine );
				spriteRend.transform.DOLocalMove( randomPos, startTweenTime ).SetEase( Ease.InOutSine );
				spriteRend.transform.DORotate( targetRotation, startTweenTime, RotateMode.FastBeyond360 );
			}
			else
			{
				spriteRend.transform.localPosition = randomPos;
			}
		}

		#endregion
	}
}
