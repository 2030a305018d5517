/*
 * Runs the alphabet game loop as a singleton. Each round loads a random environment prefab and
 * then a letter prefab through the addressables manager, and parents both under this object. The
 * steps are chained through callbacks. LoadNewGame requests the environment. OnEnvironmentLoaded
 * removes the old letter, advances the letter counter and requests the new letter.
 * OnLetterRetrievedCompleted initializes the shape and hides the waiting canvas. The environment's
 * character calls StartNewGame when it finishes, which fades the waiting canvas in before the next
 * load.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.ResourceManagement.AsyncOperations;
using ELLEDEX;

namespace FENROREX
{
	public class ABCGameController : Singleton<ABCGameController>
	{
		#region FIELDS

		public Environments currentEnvironment = Environments.Road;

		/// <summary>
		/// The environment left out of the next random pick, so the same environment never loads
		/// twice in a row.
		/// </summary>
		private Environments m_lastEnvironment = Environments.Countryside;

		public int numberOfLettersToDo = 3;

		/// <summary>
		/// How many rounds the current letter has been played; once it reaches numberOfLettersToDo,
		/// the next round moves to another letter.
		/// </summary>
		public int currentNumberOfLettersDone;

		public const float kPathUnitTime = 0.005f;

		public string musicAdress = "M_APP_ABC_Loop_01.ogg";

		public ParticleSystem connectedParticles;

		public Material defaultParticlesMaterial;

		public CanvasGroup waitingCanvas;

		public ABCEnvironmentSettings environmentSettings;

		private const string abcEnvironmentsPath = "ABC/Addressable_Resources/Prefabs/Environments/";

		private const string abcLettersPath = "ABC/Addressable_Resources/Prefabs/Letters/";

		private ABCCharacter m_currentCharacter;

		private ABCShape m_abcShape;

		#endregion

		#region METHODS

		// Use this for initialization
		void Start()
		{
			Init();

			// When the left-out environment equals the starting one, it moves to the next enum
			// value, capped at Countryside, before the first random pick.
			if ( m_lastEnvironment == currentEnvironment )
			{
				var newEnv = ( int )currentEnvironment;
				newEnv++;
				newEnv = Mathf.Clamp( newEnv, 0, ( int )Environments.Countryside );

				m_lastEnvironment = ( Environments )newEnv;
			}

			// Environment and letter instances already in the scene are destroyed, so only the
			// ones loaded below remain.
			var environmentSettingsInstances = FindObjectsOfType<ABCEnvironmentSettings>();
			for ( int i = environmentSettingsInstances.Length - 1; i >= 0; i-- )
			{
				Destroy( environmentSettingsInstances[ i ].gameObject );
			}

			var abcShapesInstances = FindObjectsOfType<ABCShape>();
			for ( int i = abcShapesInstances.Length - 1; i >= 0; i-- )
			{
				Destroy( abcShapesInstances[ i ].gameObject );
			}

			// The first round loads directly, without fading the waiting canvas in.
			StartNewGame( false );

			SoundManager.PlayMusic( musicAdress );
		}

		public void StartNewGame()
		{
			StartNewGame( true );
		}

		public void StartNewGame( bool showWaitingCanvas )
		{
			if ( showWaitingCanvas )
			{
				ShowWaitingCanvasAndLoadNewGame();
			}
			else
			{
				LoadNewGame();
			}
		}

		private void LoadNewGame()
		{
			AssignEnvironment();

			// The prefab address is built from the enum name, so each Environments value needs a
			// prefab with that name under this path.
			var path = abcEnvironmentsPath + currentEnvironment.ToString() + ".prefab";

			AddressablesManager.Instantiate( path, OnEnvironmentLoaded );
		}

		private void AssignEnvironment()
		{
			if ( environmentSettings != null )
			{
				// The previous environment is released from the addressables manager and destroyed
				// before a new one is picked.
				AddressablesManager.ReleaseInstance( environmentSettings.gameObject );

				Destroy( environmentSettings.gameObject );
			}

			var selectedEnvironment = m_lastEnvironment;

			// Draws again until the pick differs from the last environment.
			while ( selectedEnvironment == m_lastEnvironment )
			{
				selectedEnvironment = ( Environments )ELLEDEX.DataManager.GetRandomRange( 0, ( int )Environments.Countryside + 1 );
			}

			currentEnvironment = selectedEnvironment;

			m_lastEnvironment = currentEnvironment;
		}

		private void InstantiateABCShapeAsync()
		{
			var symbol = GameManagerAppABC.Instance.SelectedSymbolCode;

			AddressablesManager.Instantiate( abcLettersPath + symbol + ".prefab", OnLetterRetrievedCompleted );
		}

		private void OnEnvironmentLoaded( IAsyncOperation<GameObject> operation )
		{
			if ( operation.Result != null )
			{
				environmentSettings = operation.Result.GetComponent<ABCEnvironmentSettings>();
				environmentSettings.gameObject.SetActive( true );
				environmentSettings.transform.position = ELLEDEX.Constants.Vectors.Zero;
				environmentSettings.transform.SetParent( transform );

				m_currentCharacter = environmentSettings.character;

				if ( m_currentCharacter != null )
				{
					// Uses the parameterless overload, so when the character finishes, the waiting
					// canvas shows before the next load.
					m_currentCharacter.onFinishedCallback = StartNewGame;
				}
				else
				{
					Debug.LogError( "please assign a character to environment settings instance" );
				}

				// The previous letter is removed before the new one is requested.
				if ( m_abcShape != null )
				{
					AddressablesManager.ReleaseInstance( m_abcShape.gameObject );

					Destroy( m_abcShape.gameObject );
					m_abcShape = null;
				}

				// change letter
				if ( currentNumberOfLettersDone < numberOfLettersToDo )
				{
					currentNumberOfLettersDone++;
				}
				else
				{
					currentNumberOfLettersDone = 1;

					var newSymbolIndex = GameManagerAppABC.Instance.SelectedSymbolIndex;

					newSymbolIndex++;

					if ( newSymbolIndex >= GameManagerAppABC.Instance.Symbols.Length )
					{
						newSymbolIndex = 0;
					}

					// Non-premium users skip letters not marked free, wrapping past the end of the
					// list.
					if ( !GameManagerAppABC.IsPremiumUser() )
					{
						while ( !GameManagerAppABC.Instance.Symbols[ newSymbolIndex ].isFree )
						{
							newSymbolIndex++;

							if ( newSymbolIndex >= GameManagerAppABC.Instance.Symbols.Length )
							{
								newSymbolIndex = 0;
							}
						}
					}

					GameManagerAppABC.Instance.AssignSymbolByIndex( newSymbolIndex );
				}

				Debug.Log( "Instantiating letter: " + GameManagerAppABC.Instance.SelectedSymbolCode );

				InstantiateABCShapeAsync();
			}
			else
			{
				Debug.LogError( "Something wrong happened while retrieving ABC Environment" );
			}
		}

		private void OnLetterRetrievedCompleted( IAsyncOperation<GameObject> op )
		{
			if ( op.Status == AsyncOperationStatus.Succeeded && op.Result != null )
			{
				m_abcShape = op.Result.GetComponent<ABCShape>();

				if ( m_abcShape )
				{
					m_abcShape.transform.localPosition = ELLEDEX.Constants.Vectors.Zero;
					m_abcShape.transform.SetParent( transform );
					m_abcShape.gameObject.SetActive( true );

					m_abcShape.Initialize( environmentSettings );
				}
				else
				{
					// A missing shape or a failed load returns to the selection menu scene; the
					// waiting canvas is hidden in either case.
					Singleton<ScenesManager>.Instance.FadeAndLoadScene( "ABC_Selection_Menu" );

					Debug.LogError( "abc shape is null" );
				}
			}
			else
			{
				Singleton<ScenesManager>.Instance.FadeAndLoadScene( "ABC_Selection_Menu" );

				Debug.LogError( "Could not retrieve letter or number" );
			}

			HideWaitingCanvas();
		}

		public void ShowWaitingCanvasAndLoadNewGame()
		{
			// The canvas starts fully transparent and fades in over 0.25 seconds. The load starts
			// only when the fade finishes, so the canvas covers the swap.
			waitingCanvas.alpha = 0.0f;

			waitingCanvas.gameObject.SetActive( true );

			waitingCanvas.DOFade( 1.0f, 0.25f ).SetEase( Ease.InOutSine ).OnComplete( LoadNewGame );
		}

		private void HideWaitingCanvas()
		{
			waitingCanvas.DOFade( 0.0f, 0.25f ).SetEase( Ease.InOutSine ).OnComplete( SetWaitingCanvasFalse );
		}

		private void SetWaitingCanvasFalse()
		{
			waitingCanvas.gameObject.SetActive( false );
		}

		#endregion
	}

}
