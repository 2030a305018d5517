/*
 * Tracks analytics for one map and reports them through GAManagerUnderwater. It measures time
 * spent in the map-select and minigame-select menus and the score gained since the map started.
 * Open methods reset a timer and log an entry event, ignoring repeated opens. Close methods log
 * elapsed whole seconds and optionally a return event, ignoring closes without an open. On
 * destroy, QuitMap logs the collected stars and closes any open menu without a return event, then
 * the score listener is removed.
 */
using System;
using CU.Manager;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;

namespace CU
{
    public class MapCounter : MonoBehaviour
    {
        public string mapCode = "map_";
        public float timeInSelectMinigamesMenu = 0;
        public float timeInSelectMapMenu = 0;
        public int collectedStars = 0;

        private bool m_inMapMenu = false;
        private bool m_inMinigameMenu = false;
        private int m_startStars = 0;

        // Start is called before the first frame update
        void Start()
        {
            timeInSelectMinigamesMenu = 0;
            timeInSelectMapMenu = 0;
            collectedStars = 0;
            
            // Each score change updates collectedStars.
            ScoreManager.OnScoreChanged += SetCollectedStars;
            // The baseline is the saved score value, not the stars value.
            m_startStars = PlayerPrefs.GetInt(ScoreManager.kScore, 0);
        }

        private void OnDestroy()
        {
            QuitMap();
            ScoreManager.OnScoreChanged -= SetCollectedStars;
        }

        // Update is called once per frame
        void Update()
        {
            // Only one timer advances per frame; if both menus are open, the map menu takes
            // precedence.
            if (m_inMapMenu)
            {
                timeInSelectMapMenu += Time.deltaTime;
            }
            else if (m_inMinigameMenu)
            {
                timeInSelectMinigamesMenu += Time.deltaTime;
            }
        }

        public void SetCollectedStars(int currentScore)
        {
            // Example: baseline 40, OnScoreChanged(55) gives 15. A score below the baseline gives
            // a negative count.
            collectedStars = currentScore - m_startStars;
        }

        public void MapMenuOpened()
        {
            if(m_inMapMenu) return;
            timeInSelectMapMenu = 0;
            m_inMapMenu = true;
            GAManagerUnderwater.LogMapEvent(mapCode, "goto_mapscreen", 0);
        }

        public void MapMenuClosed(bool returned)
        {
            if (!m_inMapMenu)
                return;
            m_inMapMenu = false;
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour: 2.5 seconds logs 2 and 3.6 logs 4.
            GAManagerUnderwater.LogMapEvent(mapCode, "time_mapsscreen", Convert.ToInt32(timeInSelectMapMenu));
            
            if(returned)
                GAManagerUnderwater.LogMapEvent(mapCode, "return_mapscreen", 0);
        }

        public void MinigameMenuOpened()
        {
            if(m_inMinigameMenu) return;
            timeInSelectMinigamesMenu = 0;
            m_inMinigameMenu = true;
            GAManagerUnderwater.LogMapEvent(mapCode, "goto_minigamescreen", 0);
        }

        public void MinigameMenuClosed(bool returned)
        {
            if (!m_inMinigameMenu)
                return;
            m_inMinigameMenu = false;
            GAManagerUnderwater.LogMapEvent(mapCode, "time_minigamesscreen", Convert.ToInt32(timeInSelectMinigamesMenu));
            
            if(returned)
                GAManagerUnderwater.LogMapEvent(mapCode, "return_minigamescreen", 0);
        }

        private void QuitMap()
        {
            // Skips all logging when destroyed outside play mode.
            if (!Application.isPlaying) return;
            GAManagerUnderwater.LogMapCollectedStars(mapCode, collectedStars);
            
            // The close methods return early for menus that are not open, so only open menus log
            // their time here.
            MinigameMenuClosed(false);
            MapMenuClosed(false);
        }

    }
}
