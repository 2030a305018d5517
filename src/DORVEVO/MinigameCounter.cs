using CU.Manager;
using UnityEngine;

namespace DORVEVO
{
    /// <summary>
    /// Counts the rounds of a minigame started during one visit and logs each one.
    /// </summary>
    public class MinigameCounter : MonoBehaviour
    {
        public string minigameCode = "minigame_connections";
        [SerializeField] private int m_gamesStarted;

        public void StartNewGame()
        {
            m_gamesStarted++;
            GAManagerUnderwater.LogMapEvent(minigameCode, "start_game", m_gamesStarted);
        }
    }
}
