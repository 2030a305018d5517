using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX
{
    /// <summary>
    /// Plays the app's sounds, music and ambiance. Clips are loaded by address through
    /// AddressablesManager and played on AudioSources of this object; a clip that cannot be
    /// loaded is logged and skipped.
    /// </summary>
    public class SoundManager : Singleton<SoundManager>
    {
        /// <summary>
        /// It is created only while an instance exists, so Settings returns null before that.
        /// CreateInstance leaves every address empty until one is assigned.
        /// </summary>
        private static SoundManagerSettings m_settings;

        private AudioSource m_musicSource;
        private AudioSource m_ambianceSource;
        private readonly List<SMSound> m_sounds = new List<SMSound>();
        private readonly List<SMLoopSound> m_loopSounds = new List<SMLoopSound>();

        /// <summary>
        /// The shared interface sounds (button, popup, calculator) and the selection music.
        /// </summary>
        public static SoundManagerSettings Settings
        {
            get
            {
                if (m_settings == null && Instance != null)
                {
                    m_settings = ScriptableObject.CreateInstance<SoundManagerSettings>();
                }
                return m_settings;
            }
        }

        protected override void OnAwake()
        {
            // Music and ambiance each keep one looping source for the object's life. Every other
            // sound adds a source of its own.
            m_musicSource = gameObject.AddComponent<AudioSource>();
            m_musicSource.loop = true;
            m_ambianceSource = gameObject.AddComponent<AudioSource>();
            m_ambianceSource.loop = true;
        }

        void Update()
        {
            // IsFinished also destroys a finished sound's source, so removal and cleanup happen
            // together. A sound whose clip is still loading stays in the list.
            m_sounds.RemoveAll(s => s.IsFinished());
            // The loop runs backwards so that RemoveAt does not skip the following item.
            for (int i = m_loopSounds.Count - 1; i >= 0; i--)
            {
                if (m_loopSounds[i].UpdateFade())
                {
                    m_loopSounds.RemoveAt(i);
                }
            }
        }

        private static void LoadClip(string clipAddress, System.Action<AudioClip> onLoaded)
        {
            if (string.IsNullOrEmpty(clipAddress))
            {
                return;
            }
            // The load is asynchronous. The callback may run after the caller has returned, or
            // after the sound was stopped.
            AddressablesManager.LoadAsset<AudioClip>(clipAddress, op =>
            {
                if (op.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded && op.Result != null)
                {
                    onLoaded(op.Result);
                }
                else
                {
                    Debug.LogWarning("Sound not found: " + clipAddress);
                }
            });
        }

        #region Sounds

        /// <summary>
        /// Plays a clip once. Pausable sounds stop with StopAllPausableSounds.
        /// </summary>
        public static SMSound PlaySound(string clipAddress, bool pausable = true)
        {
            if (Instance == null || string.IsNullOrEmpty(clipAddress))
            {
                return null;
            }
            AudioSource source = Instance.gameObject.AddComponent<AudioSource>();
            SMSound sound = new SMSound(source, pausable);
            Instance.m_sounds.Add(sound);
            // The sound is returned before its clip loads. Stopping it first keeps it from ever
            // playing, because SMSound.Play checks m_stopped.
            LoadClip(clipAddress, clip => sound.Play(clip));
            return sound;
        }

        public static void PlaySoundWithDelay(string clipAddress, float delay, bool pausable = true, bool ignoreIfLoading = true)
        {
            if (Instance == null)
            {
                return;
            }
            Instance.StartCoroutine(Instance.PlaySoundWithDelayCR(clipAddress, delay, pausable, ignoreIfLoading));
        }

        private IEnumerator PlaySoundWithDelayCR(string clipAddress, float delay, bool pausable, bool ignoreIfLoading)
        {
            // WaitForSeconds counts scaled time, so a time scale of 0 holds the sound back.
            yield return new WaitForSeconds(delay);
            // A delayed sound is dropped if a scene is loading when the delay ends.
            if (ignoreIfLoading && ScenesManager.Instance != null && ScenesManager.Instance.IsLoadingScene)
            {
                yield break;
            }
            PlaySound(clipAddress, pausable);
        }

        public static void StopAllPausableSounds()
        {
            if (Instance == null)
            {
                return;
            }
            // Stopped sounds are removed, and their sources destroyed, on the next Update.
            foreach (SMSound sound in Instance.m_sounds)
            {
                if (sound.Pausable)
                {
                    sound.Stop();
                }
            }
        }

        /// <summary>
        /// Plays a clip in a loop whose volume and pitch move toward their targets each frame.
        /// </summary>
        public static SMLoopSound PlayLoopSound(string clipAddress)
        {
            if (Instance == null)
            {
                return null;
            }
            // Unlike PlaySound, an empty address still adds a source and a loop sound. LoadClip
            // then does nothing, so it stays silent until stopped.
            AudioSource source = Instance.gameObject.AddComponent<AudioSource>();
            source.loop = true;
            SMLoopSound sound = new SMLoopSound(source);
            Instance.m_loopSounds.Add(sound);
            LoadClip(clipAddress, clip => sound.Play(clip));
            return sound;
        }

        /// <summary>
        /// Fades a loop sound out, or stops it at once.
        /// </summary>
        public static void StopLoopSound(SMLoopSound sound, bool immediately = false)
        {
            if (sound == null)
            {
                return;
            }
            if (immediately)
            {
                sound.Stop();
            }
            else
            {
                // The volume falls by the fade step each frame. From 1 at the default 0.05 that
                // takes 20 frames, after which Update drops the sound.
                sound.SetTargetVolume(0f);
                sound.StopWhenSilent = true;
            }
        }

        #endregion

        #region Music and ambiance

        public static void PlayMusic(string clipAddress)
        {
            if (Instance == null)
            {
                return;
            }
            // The clip replaces whatever plays when the load finishes. Two quick calls play
            // whichever clip loads last.
            LoadClip(clipAddress, clip =>
            {
                Instance.m_musicSource.clip = clip;
                Instance.m_musicSource.Play();
            });
        }

        public static void StopMusic()
        {
            if (Instance != null)
            {
                Instance.m_musicSource.Stop();
            }
        }

        public static float GetMusicVolume()
        {
            return Instance != null ? Instance.m_musicSource.volume : 0f;
        }

        public static void SetMusicVolume(float volume)
        {
            if (Instance != null)
            {
                Instance.m_musicSource.volume = volume;
            }
        }

        public static void PlayAmbiance(string clipAddress)
        {
            if (Instance == null)
            {
                return;
            }
            LoadClip(clipAddress, clip =>
            {
                Instance.m_ambianceSource.clip = clip;
                Instance.m_ambianceSource.Play();
            });
        }

        public static void StopAmbiance()
        {
            if (Instance != null)
            {
                Instance.m_ambianceSource.Stop();
            }
        }

        #endregion
    }

    /// <summary>
    /// One sound played by SoundManager.
    /// </summary>
    public class SMSound
    {
        private readonly AudioSource m_source;
        /// <summary>
        /// The pitch is kept here so that a SetPitch made before the clip loads still applies in
        /// Play.
        /// </summary>
        private float m_pitch = 1f;
        private bool m_started;
        private bool m_stopped;

        public bool Pausable { get; private set; }

        public SMSound(AudioSource source, bool pausable)
        {
            m_source = source;
            Pausable = pausable;
        }

        public void Play(AudioClip clip)
        {
            // Nothing plays if the sound was stopped before its clip loaded, or if its source is
            // gone.
            if (m_stopped || m_source == null)
            {
                return;
            }
            m_started = true;
            m_source.clip = clip;
            m_source.pitch = m_pitch;
            m_source.Play();
        }

        public void SetPitch(float pitch)
        {
            m_pitch = pitch;
            if (m_source != null)
            {
                m_source.pitch = pitch;
            }
        }

        public void Stop()
        {
            m_stopped = true;
            if (m_source != null)
            {
                m_source.Stop();
            }
        }

        public bool IsFinished()
        {
            // A sound whose clip is still loading is not finished, unless it was stopped or its
            // source is gone.
            bool finished = m_source == null || m_stopped || (m_started && !m_source.isPlaying);
            if (finished && m_source != null)
            {
                Object.Destroy(m_source);
            }
            return finished;
        }
    }

    /// <summary>
    /// A looping sound whose volume and pitch move toward targets by a fade step each frame.
    /// </summary>
    public class SMLoopSound
    {
        private readonly AudioSource m_source;
        private float m_targetVolume = 1f;
        private float m_targetPitch = 1f;
        /// <summary>
        /// The step is applied per frame, so the fade speed follows the frame rate.
        /// </summary>
        private float m_fadeStep = 0.05f;

        public bool StopWhenSilent { get; set; }

        public SMLoopSound(AudioSource source)
        {
            m_source = source;
        }

        public void Play(AudioClip clip)
        {
            if (m_source == null)
            {
                return;
            }
            m_source.clip = clip;
            m_source.Play();
        }

        public SMLoopSound SetTargetValues(float volume, float pitch, float fadeStep)
        {
            m_targetVolume = volume;
            m_targetPitch = pitch;
            m_fadeStep = fadeStep;
            return this;
        }

        public void SetTargetVolume(float volume)
        {
            m_targetVolume = volume;
        }

        public void SetTargetPitch(float pitch)
        {
            m_targetPitch = pitch;
        }

        public float GetVolume()
        {
            return m_source != null ? m_source.volume : 0f;
        }

        public void Stop()
        {
            // After Destroy, m_source compares equal to null, so the next UpdateFade reports the
            // sound as over.
            if (m_source != null)
            {
                m_source.Stop();
                Object.Destroy(m_source);
            }
        }

        /// <summary>
        /// Moves volume and pitch one step; true when the sound is over.
        /// </summary>
        public bool UpdateFade()
        {
            if (m_source == null)
            {
                return true;
            }
            // MoveTowards never passes the target, so a volume target of 0 ends exactly at 0.
            m_source.volume = Mathf.MoveTowards(m_source.volume, m_targetVolume, m_fadeStep);
            m_source.pitch = Mathf.MoveTowards(m_source.pitch, m_targetPitch, m_fadeStep);
            // A target volume of 0 without StopWhenSilent keeps the sound silent but alive.
            if (StopWhenSilent && m_source.volume <= 0f)
            {
                Stop();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The shared interface sounds, by clip address; an empty address plays nothing.
    /// </summary>
    public class SoundManagerSettings : ScriptableObject
    {
        public string openMenuButtonSound;
        public string closeMenuButtonSound;
        public string goBackButtonSound;
        public string openPositivePopupSound;
        public string openNegativePopupSound;
        public string calculatorNumberClickedSound;
        public string gameSelectionMusic;

        /// <summary>
        /// These are not pausable, so StopAllPausableSounds leaves the interface sounds playing.
        /// </summary>
        public void PlayOpenMenuButtonSound() { SoundManager.PlaySound(openMenuButtonSound, false); }
        public void PlayCloseMenuButtonSound() { SoundManager.PlaySound(closeMenuButtonSound, false); }
        public void PlayGoBackButtonSound() { SoundManager.PlaySound(goBackButtonSound, false); }
        public void PlayOpenPositivePopupSound() { SoundManager.PlaySound(openPositivePopupSound, false); }
        public void PlayOpenNegativePopupSound() { SoundManager.PlaySound(openNegativePopupSound, false); }
        public void PlayCalculatorNumberClickedSound() { SoundManager.PlaySound(calculatorNumberClickedSound, false); }
        public void PlayGameSelectionMusic() { SoundManager.PlayMusic(gameSelectionMusic); }
    }
}
