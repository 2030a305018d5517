/*
 * Plays a one-time splash on Start: it fades the group in, grows it from 0.2 to full scale with an
 * elastic ease, then fades it out. The static OnSplashScreenFinished callback fires once and the
 * object destroys itself.
 */
using System;
using DG.Tweening;
using static ELLEDEX.Constants;
using UnityEngine;

public class SplashscreenAnim : MonoBehaviour {
	public CanvasGroup splashscreenGroup;

	public static Action OnSplashScreenFinished;

	private AudioSource m_audioSource;
	private bool m_playing;



	private void Start () {
		splashscreenGroup.alpha = 0f;
		splashscreenGroup.GetComponent<RectTransform>().localScale = Vectors.One*0.2f;

		PlaySplashScreen();
	}

	public void PlaySplashScreen() {
		// Guards against a second sequence if this is called again during play.
		if (m_playing)
			return;

		m_playing = true;
		m_audioSource = GetComponent<AudioSource>();
		if (m_audioSource)
		{
			m_audioSource.Play();
		}
		var s = DOTween.Sequence();
		// Timeline: the fade-in runs from 0.5 to 0.6 s, the scale from 0.6 to 1.8 s, and the
		// fade-out inserted at 1.8 s ends at 2.2 s.
		s.Append(splashscreenGroup.DOFade(1f, .1f).SetEase(Ease.InSine).SetDelay(.5f))
			.Append(splashscreenGroup.transform.DOScale(Vectors.One, 1.2f).SetEase(Ease.OutElastic, 1f))
			.Insert(1.8f, splashscreenGroup.DOFade(0f, .4f).SetEase(Ease.InSine))
			.OnComplete(OnSplashScreenAnimationFinished);
	}
    
    public void OnSplashScreenAnimationFinished() {
		if (OnSplashScreenFinished != null)
		{
			OnSplashScreenFinished.Invoke();
			// Cleared after invoking, so a later splash does not repeat old subscribers.
			OnSplashScreenFinished = null;
		}
		Destroy(gameObject, 0.1f);
	}
}
