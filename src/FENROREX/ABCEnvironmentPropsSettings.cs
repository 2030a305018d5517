/*
 * Drives touch and ending reactions for an environment's decorative props. Spine skeletons play
 * named animations and sounds, while sprite props run DOTween motions chosen from an enum. The
 * sibling environment component calls PlayIdleLoopAnimations when it wakes, passes each touch
 * position to PlayTouchAnimationOnObjectTouched, and calls PlayEndingAnimations at the end of a
 * round. Each element keeps its own busy flag, which is set when an animation starts and cleared
 * by a completion callback, so repeated touches do not restart a running animation. Start also
 * builds the ground of up to two terrain components.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using ELLEDEX;

namespace FENROREX
{
	[RequireComponent( typeof( ABCEnvironmentSettings ) )]
	public class ABCEnvironmentPropsSettings : MonoBehaviour
	{
		#region CLASSES

		[System.Serializable]
		public class SpineEnvironmentElement
		{
			/// <summary>
			/// Every method of this element drives track 0 of this skeleton, and each method does
			/// nothing while the skeleton is null.
			/// </summary>
			public SkeletonAnimation skeleton;

			[SpineAnimation( dataField = "skeleton" )]
			public string idleLoopAnimation;

			[SpineAnimation( dataField = "skeleton" )]
			public string touchAnimation;

			public string touchSound;

			[SpineAnimation( dataField = "skeleton" )]
			public string endingAnimation;

            public string endingSound;

			[SpineAnimation( dataField = "skeleton" )]
			public string afterEndingLoopAnimation;

			public string afterEndingSound;

			private bool m_playingAnimation;

			public void PlayIdleAnimationLoop()
			{
				if ( skeleton != null )
				{
					// An empty name, or one containing "None", counts as no idle animation, and
					// the track then eases to empty over 0.25 seconds instead.
					if ( !string.IsNullOrEmpty( idleLoopAnimation ) && !idleLoopAnimation.Contains( "None" ) )
					{
						skeleton.AnimationState.SetAnimation( 0, idleLoopAnimation, true );
					}
					else
					{
						skeleton.AnimationState.SetEmptyAnimation( 0, 0.25f );
					}
				}
			}

			public void PlayTouchAnimation()
			{
				// The flag blocks new touches until the touch animation's Complete event runs
				// SetNotPlayingAnimation.
				if ( skeleton != null && !m_playingAnimation )
				{
					m_playingAnimation = true;

					skeleton.AnimationState.SetAnimation( 0, touchAnimation, false ).Complete += SetNotPlayingAnimation;

					if ( !string.IsNullOrEmpty( touchSound ) )
					{
						ELLEDEX.SoundManager.PlaySound( touchSound );
					}

					// Queued behind the one-shot touch animation on the same track, so the prop
					// goes back to idling once the touch finishes.
					if ( !string.IsNullOrEmpty( idleLoopAnimation ) && !idleLoopAnimation.Contains( "None" ) )
					{
						skeleton.AnimationState.AddAnimation( 0, idleLoopAnimation, true, 0.0f );
					}
				}
			}

			public void PlayEndingAnimation()
			{
				if ( skeleton != null )
				{
					if ( !string.IsNullOrEmpty( endingSound ) )
					{
						ELLEDEX.SoundManager.PlaySound( endingSound );
					}

					// When a follow-up loop is named, the ending plays once and the loop is queued
					// after it. Otherwise the ending animation itself loops.
					if ( !string.IsNullOrEmpty( afterEndingLoopAnimation ) )
					{
						skeleton.AnimationState.SetAnimation( 0, endingAnimation, false ).Complete += ( Spine.TrackEntry entry ) =>
						{
							if ( !string.IsNullOrEmpty( afterEndingSound ) )
							{
								ELLEDEX.SoundManager.PlaySound( afterEndingSound );
							}
						};

						// A looping entry raises Complete at the end of each pass, so
						// afterEndingSound plays once after the ending and again after every loop.
						skeleton.AnimationState.AddAnimation( 0, afterEndingLoopAnimation, true, 0.0f ).Complete += ( Spine.TrackEntry entry ) =>
						{
							if ( !string.IsNullOrEmpty( afterEndingSound ) )
							{
								ELLEDEX.SoundManager.PlaySound( afterEndingSound );
							}
						};
					}
					else
					{
						// endingSound already played when the ending began, and this handler plays
						// it again after every completed loop.
						skeleton.AnimationState.SetAnimation( 0, endingAnimation, true ).Complete += ( Spine.TrackEntry entry ) =>
						{
							if ( !string.IsNullOrEmpty( endingSound ) )
							{
								ELLEDEX.SoundManager.PlaySound( endingSound );
							}
						};
					}
				}
			}

			private void SetNotPlayingAnimation( Spine.TrackEntry entry )
			{
				m_playingAnimation = false;
			}
		}

		[System.Serializable]
		public class SpriteEnvironmentElement
		{
			public enum AnimationType { none, jump, rotate360, scale, shake, rotate, jumpAndRotate360, playParticles }

			public Transform transform;

			public SpriteRenderer spriteRend;

			public AnimationType touchAnimation;

			public string touchAnimationSound;

			/// <summary>
			/// For jump this is the jump height, for shake the rotation strength, for scale and
			/// playParticles the target uniform scale, and for rotate the absolute z angle.
			/// </summary>
			public float touchAnimationValue = 1.0f;

			public float touchAnimationTime = 0.75f;

			public AnimationType endingAnimation;

			public float endingAnimationValue = 1.0f;

			public float endingAnimationTime = 0.75f;

			/// <summary>
			/// Only the ending animation can loop; touch animations always run once.
			/// </summary>
			public bool loopEndingAnimation = true;

			public ParticleSystem particles;

			private bool m_playingAnimation;

			public void PlayTouchAnimation()
			{
				if ( !string.IsNullOrEmpty( touchAnimationSound ) )
				{
					ELLEDEX.SoundManager.PlaySound( touchAnimationSound );
				}

				PlayAnimation( touchAnimation, touchAnimationValue, touchAnimationTime );
			}

			public void PlayEndingAnimation()
			{
				PlayAnimation( endingAnimation, endingAnimationValue, endingAnimationTime, loopEndingAnimation );
			}

			private void PlayAnimation( AnimationType animation, float value, float time, bool loop = false )
			{
				// A sprite renderer's transform takes precedence over the plain transform, both
				// here and in the touch-distance check.
				Transform trans = spriteRend != null ? spriteRend.transform : transform;

				// Calls made before an earlier tween completes are ignored. A tween set to loop -1
				// times never raises OnComplete, so after a looping ending the element stays busy
				// and ignores touches.
				if ( trans && !m_playingAnimation )
				{
					m_playingAnimation = true;

					Tweener tweener = null;

					switch ( animation )
					{
						case AnimationType.none:

							// Nothing is tweened, so the busy flag is cleared at once.
							SetNotPlayingAnimation();
							break;

						case AnimationType.jump:

							// Jumps once and lands back at the current position.
							var nSeq = trans.DOJump( trans.position, value, 1, time, false ).SetEase( Ease.InOutCirc ).OnComplete( SetNotPlayingAnimation );

							if ( loop )
							{
								nSeq.SetLoops( -1, LoopType.Yoyo );
							}
							break;

						case AnimationType.jumpAndRotate360:

							nSeq = trans.DOJump( trans.position, value, 1, time, false ).SetEase( Ease.Flash ).OnComplete( SetNotPlayingAnimation );
							// The spin waits a third of the time and runs for the remaining two
							// thirds, so both tweens end together. With time 0.75 the spin starts
							// at 0.25 and lasts 0.5. Only the jump is looped.
							trans.DORotate( new Vector3( 0, 0, trans.eulerAngles.z + 360 ), time - time / 3, RotateMode.FastBeyond360 ).SetEase( Ease.InOutSine ).SetDelay( time / 3 );

							if ( loop )
							{
								nSeq.SetLoops( -1, LoopType.Yoyo );
							}
							break;

						case AnimationType.rotate360:

							tweener = trans.DORotate( new Vector3( 0, 0, trans.eulerAngles.z + 360 ), time, RotateMode.FastBeyond360 ).SetEase( Ease.InOutSine ).OnComplete( SetNotPlayingAnimation );

							if ( loop )
							{
								// A looping spin restarts on each turn with linear easing, so
								// consecutive turns join without slowing down.
								tweener.SetLoops( -1, LoopType.Restart ).SetEase( Ease.Linear );
							}
							break;

						case AnimationType.scale:

							// Grows to value times unit scale in half the time and yoyos back, so
							// one pass lasts the full time. With value 1.2 and time 0.75, the
							// scale reaches 1.2 after 0.375 seconds.
							tweener = trans.DOScale( ELLEDEX.Constants.Vectors.One * value, time / 2 ).SetLoops( 2, LoopType.Yoyo ).SetEase( Ease.InOutBack ).OnComplete( SetNotPlayingAnimation );

							if ( loop )
							{
								tweener.SetLoops( -1, LoopType.Yoyo );
							}
							break;

						case AnimationType.shake:

							// Shakes the rotation for time seconds with strength value, vibrato 10
							// and randomness 90, fading out.
							tweener = trans.DOShakeRotation( time, value, 10, 90, true ).OnComplete( SetNotPlayingAnimation );

							if ( loop )
							{
								tweener.SetLoops( -1, LoopType.Restart );
							}
							break;

						case AnimationType.rotate:

							// Turns to the absolute z angle value and yoyos back to the starting
							// angle within the full time.
							tweener = trans.DORotate( new Vector3( 0, 0, value ), time / 2, RotateMode.Fast ).SetLoops( 2, LoopType.Yoyo ).SetEase( Ease.InOutSine ).OnComplete( SetNotPlayingAnimation );

							if ( loop )
							{
								tweener.SetLoops( -1, LoopType.Yoyo );
							}
							break;

						case AnimationType.playParticles:

							if ( particles != null )
							{
								particles.Play();
							}

							// The loop flag is ignored here. Particles, a scale pulse and a
							// fixed-strength shake play together, and only the scale tween clears
							// the busy flag.
							tweener = trans.DOScale( ELLEDEX.Constants.Vectors.One * value, time / 2 ).SetLoops( 2, LoopType.Yoyo ).SetEase( Ease.InOutBack ).OnComplete( SetNotPlayingAnimation );

							trans.DOShakeRotation( time, 15, 8, 60, true );
							break;
					}

				}
			}

			private void SetNotPlayingAnimation()
			{
				m_playingAnimation = false;
			}

		}

		#endregion

		#region FIELDS

		public SpineEnvironmentElement[] spineAnimations;

		public SpriteEnvironmentElement[] spriteAnimations;

		public ZippyTerrain2D zippyTerrain;

		public ZippyTerrain2D secondaryZippyTerrain;

		/// <summary>
		/// Largest distance, in world units, at which a touch can reach a prop.
		/// </summary>
		public float touchMinDistance = 3.0f;
		#endregion

		#region METHODS


		private void Start()
		{
			InitZippyTerrain();
		}

		private void OnDestroy()
		{
			ELLEDEX.SoundManager.StopAllPausableSounds();
		}

		public void PlayIdleLoopAnimations()
		{
			if ( spineAnimations != null )
			{
				for ( int i = 0; i < spineAnimations.Length; i++ )
				{
					spineAnimations[ i ].PlayIdleAnimationLoop();
				}
			}
		}

		public void PlayEndingAnimations()
		{
			if ( spineAnimations != null )
			{
				for ( int i = 0; i < spineAnimations.Length; i++ )
				{
					spineAnimations[ i ].PlayEndingAnimation();
				}
			}

			if ( spriteAnimations != null )
			{
				for ( int i = 0; i < spriteAnimations.Length; i++ )
				{
					spriteAnimations[ i ].PlayEndingAnimation();
				}
			}
		}

		public void PlayTouchAnimationOnObjectTouched( Vector3 touchWorldPos )
		{
			SpineEnvironmentElement spineToInteract = null;
			// The best distance starts at the limit, so the inclusive comparison below both
			// rejects props farther than touchMinDistance and keeps the nearest one.
			float spineDistToTouch = touchMinDistance;

			if ( spineAnimations != null )
			{
				for ( int i = 0; i < spineAnimations.Length; i++ )
				{
					if ( spineAnimations[ i ] == null || spineAnimations[ i ].skeleton == null )
					{
						continue;
					}

					// Vector2.Distance drops the z coordinates, so only separation in the x-y
					// plane counts.
					float dist = Vector2.Distance( touchWorldPos, spineAnimations[ i ].skeleton.transform.position );

					if ( spineAnimations[ i ] != null && dist <= spineDistToTouch )
					{
						spineToInteract = spineAnimations[ i ];
						spineDistToTouch = dist;
					}
				}
			}

			SpriteEnvironmentElement spriteToInteract = null;
			float spriteDistToTouch = touchMinDistance;

			if ( spriteAnimations != null )
			{
				for ( int i = 0; i < spriteAnimations.Length; i++ )
				{
					Transform trans = spriteAnimations[ i ].spriteRend != null ? spriteAnimations[ i ].spriteRend.transform : spriteAnimations[ i ].transform;

					if ( trans != null )
					{
						float dist = Vector2.Distance( touchWorldPos, trans.position );

						if ( spriteAnimations[ i ] != null && dist <= spriteDistToTouch )
						{
							spriteToInteract = spriteAnimations[ i ];
							spriteDistToTouch = dist;
						}
					}
				}
			}

			// When both kinds have a candidate, the nearer one plays and a tie goes to the Spine
			// prop. For example, a skeleton 1.5 away loses to a sprite 1.2 away.
			if ( spriteToInteract != null && spineToInteract != null )
			{
				if ( spineDistToTouch <= spriteDistToTouch )
				{
					spineToInteract.PlayTouchAnimation();
				}
				else
				{
					spriteToInteract.PlayTouchAnimation();
				}
			}
			else if ( spineToInteract != null )
			{
				spineToInteract.PlayTouchAnimation();
			}
			else if ( spriteToInteract != null )
			{
				spriteToInteract.PlayTouchAnimation();
			}

			spineToInteract = null;
			spriteToInteract = null;
		}

		/// <summary>
		/// Builds the ground of each terrain that is assigned.
		/// </summary>
		public void InitZippyTerrain()
		{
			if ( zippyTerrain )
			{
				zippyTerrain.CreateGround();
			}

			if ( secondaryZippyTerrain )
			{
				secondaryZippyTerrain.CreateGround();
			}
		}

		#endregion
	}

}
