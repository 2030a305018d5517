/*
 * Drives the player's Spine skeleton on two tracks: track 0 holds the face and the near/spectate
 * loop, and track 1 holds the helice transitions and loops, alongside a trail particle system. On
 * each scene load, first from Start and then through ScenesManager.OnSceneLoaded, it finds the
 * skeleton and wave again and returns to the idle face and the idle helice. The walking and
 * question-mark flags guard their methods, so repeated calls do not restart a transition that is
 * already showing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using ELLEDEX;

namespace CU
{
	public class PlayerAnimation : MonoBehaviour
	{
		[Header("Spine")]
		public SkeletonAnimation spine;

		[Header("Wave")]
		public PlayerWave TopWave;

		[Header("Trail Particles")]
		public ParticleSystem particles;

		[HideInInspector]
		public Material particlesMatieral;

		[Header("Read Values")]
		[SerializeField] bool m_spectatorMode;
		public bool InSpectatorMode { get { return m_spectatorMode; } set { m_spectatorMode = value; } }

		[SerializeField] bool m_isWalking;
		public bool InWalkingLoop { get { return m_isWalking; } }

		[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation", true, false)] string m_idleFace = "face_idle";
		[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation", true, false)] string m_primaryAnimationNear = "spectate";
		[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation", true, false)] string m_heliceOff = "helice_off";
		[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation", true, false)] string m_heliceOn = "helice_on";
		[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation", true, false)] string m_heliceOffToOn = "helice_offtoon";
		[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation", true, false)] string m_heliceOnToOff = "helice_ontooff";

		/// <summary>
		/// Starts true so the first HideEnteredActiveAnimationZone call, made from the initial
		/// scene setup, passes its guard.
		/// </summary>
		private bool m_questionMarkActive = true;

		private void Awake()
		{
			// Flips the serialized value, so a default of false becomes true. This lets the first
			// SetCarlIdleLoopAnimation call pass its guard and play the on-to-off transition.
			m_isWalking = !m_isWalking;
		}

		void Start()
		{
			// Renderer.material returns this renderer's own material instance, which is kept in
			// particlesMatieral.
			ParticleSystemRenderer p = particles.GetComponent<Renderer>() as ParticleSystemRenderer;
			particlesMatieral = p.material;
			// The active scene is set up directly because the subscription below only catches
			// later loads.
			OnSceneLoaded(SceneManager.GetActiveScene().name);

			ScenesManager.OnSceneLoaded += OnSceneLoaded;
		}

		void OnDestroy()
		{
			ScenesManager.OnSceneLoaded -= OnSceneLoaded;
		}

		void OnSceneLoaded(string sceneName)
		{
			// In scenes whose name contains "Map", the wave is found if it is missing, and the
			// question-mark flag is set again so the hide call below resets track 0.
			if (sceneName.Contains("Map"))
			{
				if (TopWave == null)
				{
					TopWave = FindObjectOfType<PlayerWave>();
				}

				m_questionMarkActive = true;
			}

			if (spine == null)
			{
				spine = GetComponent<SkeletonAnimation>();
			}

			if (spine == null)
			{
				spine = GetComponentInChildren<SkeletonAnimation>();
			}

			HideEnteredActiveAnimationZone(false);
			SetCarlIdleFaceAnimation();
			SetCarlIdleLoopAnimation();
		}

		public void ChangeParticlesTexture(Texture2D texture)
		{

		}

		public void ChangeSkin(string skinName)
		{
			if (spine)
			{
				spine.skeleton.SetSkin(skinName);
			}
		}

		public void SetCarlIdleFaceAnimation()
		{
			if (spine)
			{
				spine.AnimationState.SetAnimation(0, m_idleFace, true);
			}
		}

		/// <summary>
		/// Plays the face animation once on track 0 and queues the looping idle face after it, so
		/// every one-shot face returns to idle.
		/// </summary>
		public void PlayCarlFaceAnimation(string animationName)
		{
			if (spine)
			{
				spine.AnimationState.SetAnimation(0, animationName, false);
				spine.AnimationState.AddAnimation(0, m_idleFace, true, 0f);
			}
		}

		public void PlayCarlHappyFaceAnimation()
		{
			PlayCarlFaceAnimation("face_happy");
		}

		public void PlayCarlSadFaceAnimation()
		{
			PlayCarlFaceAnimation("face_sad");
		}

		public void PlayCarlWinkAnimation()
		{
			PlayCarlFaceAnimation("face_wink");
		}

		/// <summary>
		/// Returns early while already walking. Otherwise it clears track 1 with a 0.01 second
		/// empty mix, plays the off-to-on transition and then loops helice on. Particles start only
		/// when a skeleton was found.
		/// </summary>
		public void SetCarlWalkLoopAnimation()
		{
			if (m_isWalking)
			{
				return;
			}
			m_isWalking = true;

			if (spine == null)
			{
				spine = GetComponentInChildren<SkeletonAnimation>();
			}

			if (spine != null && spine.AnimationState != null)
			{
				spine.AnimationState.SetEmptyAnimation(1, 0.01f);
				spine.AnimationState.SetAnimation(1, m_heliceOffToOn, false);
				spine.AnimationState.AddAnimation(1, m_heliceOn, true, 0f);
				particles.Play();
			}
			else
			{
				Debug.LogError("Player Animation not found!");
			}
		}

		public void SetCarlIdleLoopAnimation()
		{
			// Particles stop before the guard, so this call stops them even when the player is
			// already idle.
			particles.Stop();
			if (!m_isWalking)
			{
				return;
			}

			m_isWalking = false;

			if (spine == null)
			{
				spine = GetComponent<SkeletonAnimation>();
			}

			if (spine == null)
			{
				spine = GetComponentInChildren<SkeletonAnimation>();
			}

			if (spine != null && spine.AnimationState != null)
			{
				spine.AnimationState.SetEmptyAnimation(1, 0.01f);
				spine.AnimationState.SetAnimation(1, m_heliceOnToOff, false);
				spine.AnimationState.AddAnimation(1, m_heliceOff, true, 0f);
			}
			else
			{
				Debug.LogError("Spine player animation is null");
			}
		}

		/// <summary>
		/// Works only while hidden. It puts the near animation on track 0, which replaces the idle
		/// face until Hide runs.
		/// </summary>
		public void ShowEnteredActiveAnimationZone()
		{
			if (m_questionMarkActive)
			{
				return;
			}

			m_questionMarkActive = true;

			if (spine == null)
			{
				spine = GetComponent<SkeletonAnimation>();
			}

			if (spine != null && spine.AnimationState != null)
			{
				spine.AnimationState.SetAnimation(0, m_primaryAnimationNear, true);
			}
		}

		/// <summary>
		/// Works only while shown. It puts the idle face back on track 0 and clears the flag, so
		/// Show can run again.
		/// </summary>
		public void HideEnteredActiveAnimationZone(bool animate)
		{
			if (!m_questionMarkActive)
			{
				return;
			}

			m_questionMarkActive = false;

			if (spine == null)
			{
				spine = GetComponent<SkeletonAnimation>();
			}

			if (spine != null && spine.AnimationState != null)
			{
				spine.AnimationState.SetAnimation(0, m_idleFace, true);
			}
		}
	}
}
