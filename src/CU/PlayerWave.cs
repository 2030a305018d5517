/*
 * Drives a wave effect that follows the player's x position and fades through a
 * WaveAlphaController on a child object. Start waits for the player singleton, registers with the
 * player's animation and leaves the wave hidden; ShowWave switches the child on, and Update then
 * fades alpha up to targetAlpha or down until the child is switched off.
 */
using System.Collections;
using CU.Manager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CU {
    public class PlayerWave : MonoBehaviour {
        public float targetAlpha = .8f;
        public float fadeInSpeed = .5f;
        public float fadeOutSpeed = 1f;
        private bool m_showWave;
        private WaveAlphaController m_waveController;

        private bool m_init;

        private System.Collections.IEnumerator Start() {
            
            // Make sure player has a value
            int count=0;
            // Polls once per frame; after 50000 frames without a player the object destroys
            // itself.
            while (Singleton<PlayerControllerUnderwater>.Instance == null) {
                count++;
                if (count > 50000) {
                    Debug.LogError("Could not initialize player!");
                    Destroy(this.gameObject);
                    yield break;
                }
                yield return null;
            }

            PlayerControllerUnderwater.Animation.TopWave = this;

            m_waveController = this.GetComponentInChildren<WaveAlphaController>();
            if (m_waveController == null)
                m_waveController = this.transform.GetChild(0).gameObject.AddComponent<WaveAlphaController>();

            m_waveController.alpha = 0;
            m_waveController.UpdateShader();
            ELLEDEX.Tween.Launch(LeanTween.rotateZ(this.gameObject, this.transform.rotation.z + 2, 1.5f).setEaseInOutSine().setLoopPingPong(-1));

            m_init = true;
            m_waveController.gameObject.SetActive(false);
        }

        void Update() {

            if (!m_init || m_waveController == null || !m_waveController.gameObject.activeInHierarchy)
                return;

            Vector3 pos = transform.position;
            pos.x = PlayerControllerUnderwater.Transform.position.x;
            transform.position = pos;
            
            if (m_showWave && m_waveController.alpha < targetAlpha) {
                m_waveController.alpha += Time.deltaTime * fadeInSpeed;
                // Snaps to the target once within 0.1: with defaults alpha passes 0.7 after about
                // 1.4 seconds and jumps to 0.8.
                if (m_waveController.alpha > targetAlpha - .1f)
                    m_waveController.alpha = targetAlpha;
            }
            else if (!m_showWave) {
                m_waveController.alpha -= Time.deltaTime * fadeOutSpeed;

                // Fades past zero to -0.1 before switching off; from 0.8 at speed 1 that takes
                // about 0.9 seconds. Once inactive, Update returns early, so the next fade-in
                // starts from that value.
                if (m_waveController.alpha <= -.1f)
                    m_waveController.gameObject.SetActive(false);
            }

            m_waveController.UpdateShader(false);
        }

        public void ShowWave(bool show) {
            
            if(m_waveController != null)
                m_waveController.gameObject.SetActive(true);

            m_showWave = show;
        }
    }
}
