/*
 * Holds the look and content settings of one loaded environment and runs its start and end
 * behaviour. Awake sets the ambiance sound, finds the character, starts the props' idle loops and
 * picks the material used by the game controller's shared particles. AnimateEnding plays a timed
 * sequence of particles, character and props. GetObjectToInstantiate hands out prefabs so that the
 * same one is not returned twice in a row.
 */
using UnityEngine;

namespace FENROREX
{
	public class ABCEnvironmentSettings : MonoBehaviour
	{
		#region FIELDS
		public Color backgroundColor = Color.white;

		public Material primaryMaterial;

		public Material secondaryMaterial;

		public Color letterColor = Color.white;

		public LineTextureMode lineTextureMode = LineTextureMode.Tile;

		public GameObject[] objectsToInstantiate;

		public ParticleSystem fingerParticles;

		public Material endingParticleMaterials;

		public ShapeType environmentShape = ShapeType.LineRenderer;

		public Gradient lineRendererGradient;

		public bool useLetterColorForFeedbackGradient;
		public Gradient feedbacksGradient;

		public bool tweenLineCurve;

		public int lineRendererEndCapVertices = 6;
		public int instantiationSeparations = 1;
		public Vector2 instantiationMinMaxScales = new Vector2( 0.5f, 1.0f );
		public bool instantiateAtStartAndEnd = true;
		public bool rotateAlongCurve = true;
		public AnimationCurve widthCurve = AnimationCurve.Linear(0, 1, 1, 1);
		public bool setInstantiationObjectSortingOrderSameAsLineRenderer;

		public bool useSecondaryLineRenderer;
		public int secondLineEndCapVertices = -1;
		public float secondLineWidthSum = 1.0f;
		public bool secondLineGoesBack = true;
		public Gradient secondaryLineRendererGradient;

		public ParticleSystem endingParticles;

		public ABCCharacter character;

		public string ambianceClipName;

		private bool m_firstInstantiation = true;

		private ABCEnvironmentPropsSettings m_propsSettings;

		private GameObject m_lastObjectInstantiated;

		/// <summary>
		/// Pool of every prefab except the last one returned, rebuilt on each call; it has one slot
		/// fewer than objectsToInstantiate.
		/// </summary>
		private GameObject[] m_objectPosibilities;

		#endregion

		#region METHODS

		private void Awake()
		{
			if ( objectsToInstantiate != null && objectsToInstantiate.Length >= 1 )
			{
				m_objectPosibilities = new GameObject[ objectsToInstantiate.Length - 1 ];
			}

			// The ambiance name is compared against string.Empty. Any other value is passed to the
			// sound manager to play, and the empty string stops the current ambiance.
			if ( ambianceClipName != string.Empty )
			{
				ELLEDEX.SoundManager.PlayAmbiance( ambianceClipName );
			}
			else
			{
				ELLEDEX.SoundManager.StopAmbiance();
			}

			// Includes inactive children, because the character stays hidden until the ending
			// sequence activates it.
			character = GetComponentInChildren<ABCCharacter>( true );

			m_propsSettings = GetComponent<ABCEnvironmentPropsSettings>();

			if ( m_propsSettings )
			{
				m_propsSettings.PlayIdleLoopAnimations();
			}

			// When there is no ending material, the controller's shared particles are reset to its
			// default material, so the previous environment's material does not carry over.
			if ( endingParticleMaterials != null )
			{
				if ( Singleton<ABCGameController>.Instance.connectedParticles )
				{
					Singleton<ABCGameController>.Instance.connectedParticles.GetComponent<Renderer>().material = endingParticleMaterials;
				}

				if ( endingParticles )
				{
					endingParticles.GetComponent<Renderer>().material = endingParticleMaterials;
				}
			}
			else if ( Singleton<ABCGameController>.Instance.connectedParticles )
			{
				Singleton<ABCGameController>.Instance.connectedParticles.GetComponent<Renderer>().material = Singleton<ABCGameController>.Instance.defaultParticlesMaterial;
			}
		}

		/// <summary>
		/// A character is required, because the ending sequence activates and animates it.
		/// </summary>
		public void AnimateEnding()
		{
			if ( character == null )
			{
				Debug.LogError( "No character found!" );
				return;
			}

			StartCoroutine( AnimateEndingCR() );
		}

		public void PlayPropsTouchAnimationIfTouched( Vector3 worldTouchPos )
		{
			if ( m_propsSettings )
			{
				m_propsSettings.PlayTouchAnimationOnObjectTouched( worldTouchPos );
			}
		}

		/// <summary>
		/// The steps run 0.1, 0.35 and 0.5 seconds after the call: ending particles first, then the
		/// character, then the props' ending animations.
		/// </summary>
		private System.Collections.IEnumerator AnimateEndingCR()
		{
			yield return new WaitForSeconds( 0.1f );

			if ( endingParticles )
			{
				endingParticles.Play();
			}

			yield return new WaitForSeconds( 0.25f );

			character.gameObject.SetActive( true );

			character.AnimateCharacter();

			yield return new WaitForSeconds( 0.15f );

			if ( m_propsSettings )
			{
				m_propsSettings.PlayEndingAnimations();
			}
		}

		public bool HasObjectToInstantiate()
		{
			return objectsToInstantiate != null && objectsToInstantiate.Length > 0;
		}

		/// <summary>
		/// Expects at least one prefab; HasObjectToInstantiate reports whether there is one.
		/// </summary>
		public GameObject GetObjectToInstantiate()
		{
			if ( objectsToInstantiate.Length == 1 )
			{
				return objectsToInstantiate[ 0 ];
			}
			else
			{
				// The first call draws from every prefab. Later calls draw from the pool built
				// below, which leaves out the previous result.
				int selectedIndex = m_firstInstantiation ? ELLEDEX.DataManager.GetRandomRange( 0, objectsToInstantiate.Length ) : ELLEDEX.DataManager.GetRandomRange( 0, m_objectPosibilities.Length );

				if ( m_firstInstantiation )
				{
					m_lastObjectInstantiated = objectsToInstantiate[ selectedIndex ];
				}

				int currentIndex = 0;

				// Example: with prefabs A, B, C and B returned last, the pool becomes A, C. The
				// next result is then A or C, and it is remembered as the new last.
				for ( int i = 0; i < objectsToInstantiate.Length; i++ )
				{
					if ( m_lastObjectInstantiated != objectsToInstantiate[ i ] )
					{
						m_objectPosibilities[ currentIndex ] = objectsToInstantiate[ i ];

						currentIndex++;
					}
				}

				if ( m_firstInstantiation )
				{
					m_firstInstantiation = false;

					return objectsToInstantiate[ selectedIndex ];
				}
				else
				{
					m_lastObjectInstantiated = m_objectPosibilities[ selectedIndex ];

					return m_objectPosibilities[ selectedIndex ];
				}
			}
		}

		#endregion
	}

}
