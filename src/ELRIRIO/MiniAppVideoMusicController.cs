using System.Collections;
using System.Collections.Generic;
using CCTV;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ELRIRIO
{
    /// <summary>
    /// The music tab: one button per song of the day, added as each song's file arrives. A tap plays
    /// that song in place of the menu music and marks its button; a tap on the playing song, or a
    /// change of tab, stops it.
    /// </summary>
    public class MiniAppVideoMusicController : MonoBehaviour
    {
        [Header("References")]
        public Transform songsParent;
        public Button songButtonPrefab;
        public AudioSource audioSource;

        [SerializeField] private float selectedScale = 1.2f;

        private MusicData[] m_songs = new MusicData[0];
        private readonly List<MiniTVMusicElement> m_songElements = new List<MiniTVMusicElement>();
        private readonly List<Button> m_songButtons = new List<Button>();
        /// <summary>
        /// -1 means no song is selected.
        /// </summary>
        private int m_selectedSong = -1;
        private Coroutine m_loadingSong;

        private void Awake()
        {
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
        }

        /// <summary>
        /// The songs of the day; their buttons come with AddSongElement.
        /// </summary>
        public void SetSongs(MusicData[] songs)
        {
            // Playback stops before the buttons are destroyed, so no song or load outlives its
            // button.
            StopPlayingSongsAndSetUnselected();

            for (int i = 0; i < m_songButtons.Count; i++)
            {
                Destroy(m_songButtons[i].gameObject);
            }
            m_songButtons.Clear();
            m_songElements.Clear();

            // A null list becomes empty, and AddSongElement then rejects every index.
            m_songs = songs ?? new MusicData[0];
        }

        /// <summary>
        /// Adds the button of the song with that index, whose file is at localPath.
        /// </summary>
        public void AddSongElement(string localPath, int songIndex)
        {
            if (songIndex < 0 || songIndex >= m_songs.Length || m_songs[songIndex] == null)
            {
                Debug.LogError("No song with index " + songIndex, gameObject);
                return;
            }

            // A second call for the same index only updates the path. It never adds a second
            // button.
            for (int i = 0; i < m_songElements.Count; i++)
            {
                if (m_songElements[i].index == songIndex)
                {
                    m_songElements[i].link = localPath;
                    return;
                }
            }

            MiniTVMusicElement element = new MiniTVMusicElement
            {
                songTitle = m_songs[songIndex].code,
                link = localPath,
                index = songIndex
            };

            Button button = Instantiate(songButtonPrefab, songsParent);
            button.name = element.songTitle;
            Text label = button.GetComponentInChildren<Text>(true);
            if (label)
            {
                label.text = element.songTitle;
            }
            // The closure holds the element, so a path updated later is the one that plays.
            button.onClick.AddListener(() => OnSongClicked(element));

            m_songElements.Add(element);
            m_songButtons.Add(button);
        }

        public void StopPlayingSongsAndSetUnselected()
        {
            if (m_loadingSong != null)
            {
                StopCoroutine(m_loadingSong);
                m_loadingSong = null;
            }

            if (audioSource)
            {
                audioSource.Stop();
            }

            m_selectedSong = -1;

            for (int i = 0; i < m_songButtons.Count; i++)
            {
                m_songButtons[i].transform.localScale = Vector3.one;
            }
        }

        private void OnSongClicked(MiniTVMusicElement element)
        {
            // This is read before the stop resets it to -1.
            bool wasPlaying = m_selectedSong == element.index;

            StopPlayingSongsAndSetUnselected();

            if (wasPlaying)
            {
                MiniTVManager.PlayMusicMenu();
                return;
            }

            m_selectedSong = element.index;
            // Buttons and elements are added together, so the same position holds in both lists.
            m_songButtons[m_songElements.IndexOf(element)].transform.localScale = Vector3.one * selectedScale;
            m_loadingSong = StartCoroutine(PlaySongCR(element));
        }

        private IEnumerator PlaySongCR(MiniTVMusicElement element)
        {
            string path = element.link.Contains("://") ? element.link : "file://" + element.link;

            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.MPEG))
            {
                yield return www.SendWebRequest();

                // This is cleared once the request is done, so a later stop does not stop a
                // finished coroutine.
                m_loadingSong = null;

                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.LogError("Song could not be read: " + path + " - " + www.error, gameObject);
                    StopPlayingSongsAndSetUnselected();
                    MiniTVManager.PlayMusicMenu();
                    yield break;
                }

                // The menu music stops only once the song has loaded, so it keeps playing during
                // the load.
                SoundManager.StopMusic();
                audioSource.clip = DownloadHandlerAudioClip.GetContent(www);
                audioSource.Play();
            }
        }
    }
}
