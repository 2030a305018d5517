/*
 * Runs the first-launch questionnaire for the user's gender and age, keeps the answers in a
 * UserData, and plays an exit animation before destroying itself. Start restores earlier answers
 * from PlayerPrefs or starts blank, wires every button, and after one second starts the cake and
 * candle animation. A new gender choice moves the monster under the chosen button; choosing the
 * same gender again plays a Spine jump. blockGenderChange rejects taps until the tween or jump
 * delay ends. Ages are clamped to 0..maxAge and shown as one candle per year. Skip and Confirm
 * both end in Close, which saves, raises OnAnswered and fades everything out.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ELLEDEX;

public class WelcomeQuestionsController : MonoBehaviour {

	[Header("Main")]
	[SerializeField] RectTransform[] panels;
	[SerializeField] CanvasGroup background;
	[SerializeField] QuestionEndingAnimationType endingAnimation;
	[SerializeField] Button startButton;
	[SerializeField] Button confirmButton;
	[SerializeField] Button[] skipButtons;
	[SerializeField] Button AddAgeButton;
	[SerializeField] Button SubstractAgeButton;
	[SerializeField] Text AgeText;
	[SerializeField] RectTransform cake;
	[SerializeField] HorizontalLayoutGroup candlesGroup;
	[SerializeField] Button nextAgeButton;
	[SerializeField] Button previousAgeButton;
	[Header("Gender Panel")]
	[SerializeField] RectTransform monster;
	[SerializeField] AgeButton girlButton;
	[SerializeField] AgeButton boyButton;
	[SerializeField] AgeButton otherButton;
	[SerializeField] Button nextGenderButton;
	[SerializeField] Button previousGenderButton;
	/// <summary>
	/// Working copy of the answers. It reaches DataManager only through ConfirmAndClose.
	/// </summary>
	[SerializeField] UserData selectedData;
	SkeletonGraphic monsterSpine;
	/// <summary>
	/// True while a gender tween or jump is running. SetGender returns at once while it is set,
	/// even for none.
	/// </summary>
	bool blockGenderChange;

	[Header("Sound")]
	public string[] onClickNextSounds = new string[]{"Globals/UI_Clic_Positive_1", "Globals/UI_Clic_Positive_2", "Globals/UI_Clic_Positive_3"};
	public string[] onClickBackSounds = new string[]{"Globals/UI_Clic_Negative_1", "Globals/UI_Clic_Negative_2", "Globals/UI_Clic_Negative_3"};

	/// <summary>
	/// One gender choice: its button, the anchor the monster is reparented to, and its back and
	/// highlight images.
	/// </summary>
	[System.Serializable] struct AgeButton
	{
		public Button button;
		public RectTransform monsterPosition;
		public RectTransform backImage;
		public RectTransform selectedImage;
		public bool isSelected;
	}

	[Header("Age Panel")]
	[SerializeField] int maxAge = 8;
	[SerializeField] float animationTime = 0.66f;
	[SerializeField] float yJumpSum = 200f;
	/// <summary>
	/// The sentinel -1 differs from any clamped age, so the first SetAge call always applies.
	/// </summary>
	int lastAge = -1;
	UserData.Genre lastGender = UserData.Genre.none;

	public enum QuestionEndingAnimationType
	{
		rotateDown, goUp, zoomOut, goUpStrong, fold, goUpElastic, zoomOutRotation
	}

	void Start()
	{
		monsterSpine = monster.GetComponent<SkeletonGraphic>();
		if (monsterSpine)
			monsterSpine.AnimationState.SetAnimation(0, "off", true);

		for (int i = 0; i < skipButtons.Length; i++)
		{
			skipButtons[i].onClick.AddListener(Skip);
		}

		confirmButton.onClick.AddListener(ConfirmAndClose);
        // Returning users: restore only the answers that were actually set.
        if(DataManager.UserInfo.Answered)
        {
            selectedData = UserData.FromPlayerPrefs();
            if (selectedData.Gender != UserData.Genre.none)
            {
                SetGender(selectedData.Gender, true);
            }
            if (selectedData.Age >= 0)
            {
                SetAge(selectedData.Age);
            }
        }
        else
        {
            selectedData = new UserData();
            // First-time users start with no highlight, and the monster and next button hidden.
            SetGender(UserData.Genre.none,false);
        }

        // Child i is shown when i < Age, so an age of 3 shows the first three candles.
        for (int i = 0; i < candlesGroup.transform.childCount; i++)
        {
            candlesGroup.transform.GetChild(i).gameObject.SetActive(selectedData.Age > i);
        }

        girlButton.button.onClick.AddListener(delegate () { SetGender(UserData.Genre.female); });
		boyButton.button.onClick.AddListener(delegate () { SetGender(UserData.Genre.male); });
		otherButton.button.onClick.AddListener(delegate () { SetGender(UserData.Genre.other); });

		AddAgeButton.onClick.AddListener(AddAge);
		SubstractAgeButton.onClick.AddListener(SubstractAge);

		// Extra listeners for sound only. Confirm also keeps its ConfirmAndClose listener.
		nextGenderButton.onClick.AddListener (NextSound);
		nextAgeButton.onClick.AddListener (NextSound);
		confirmButton.onClick.AddListener (NextSound);

		previousGenderButton.onClick.AddListener (BackSound);

		// First-time users see the next buttons only after choosing: SetGender shows the gender
		// one, and AddAge or SubstractAge shows the age one.
		nextGenderButton.gameObject.SetActive (DataManager.UserInfo.Answered);
		nextAgeButton.gameObject.SetActive (DataManager.UserInfo.Answered);

		Invoke ("AnimateCake", 1f);
	}

	void OnDestroy()
	{
		 
	}

	void AnimateCake()
	{
		float lastBlinkTime = 0f;
		// The cake drops to y -37 over 2 s after a 0.6 s delay. When it lands, each candle
		// ping-pongs forever to 110% of its current scale, staggered by 0.25 s, so the third
		// candle starts at 0.5 s.
		Tween.Launch (LeanTween.moveY (cake, -37f, 2f).setDelay (0.6f).setEaseInSine ().setEaseOutBounce (), delegate()
		{
			
			for (int i = 0; i < candlesGroup.transform.childCount; i++)
			{
				Tween.Launch (LeanTween.scale (candlesGroup.transform.GetChild (i).gameObject, candlesGroup.transform.GetChild(i).transform.localScale * 1.1f, 1f).setDelay(lastBlinkTime).setEaseInOutSine().setLoopPingPong(-1));
				lastBlinkTime += 0.25f;
			}
		});
	}

	void SetGender(UserData.Genre gender, bool animate = true)
	{
		if (blockGenderChange)
			return;

		var lastPos = monster.position;
		// Choosing none hides both the next button and the monster.
		nextGenderButton.gameObject.SetActive(gender != UserData.Genre.none);
		monster.gameObject.SetActive(gender != UserData.Genre.none);

		if (gender.Equals(UserData.Genre.none))
		{
            if (girlButton.selectedImage)
                girlButton.selectedImage.gameObject.SetActive(false);
            if (boyButton.selectedImage)
                boyButton.selectedImage.gameObject.SetActive(false);
            if (otherButton.selectedImage)
                otherButton.selectedImage.gameObject.SetActive(false);
            // Storing none means the next real choice counts as a change.
            lastGender = gender;
            return;
        }

        // New choice: store it, lock input, highlight only the chosen button and reparent the
        // monster under that button's anchor.
        if (lastGender != gender)
		{
			selectedData.Gender = gender;
			blockGenderChange = true;

            SoundManager.Settings.PlayCalculatorNumberClickedSound ();
            if (gender.Equals(UserData.Genre.female))
			{
				// SetParent keeps the world position by default, so the monster then slides from
				// where it was.
				monster.SetParent(girlButton.monsterPosition);
                if(girlButton.selectedImage)
                    girlButton.selectedImage.gameObject.SetActive(true);
                if (boyButton.selectedImage)
                    boyButton.selectedImage.gameObject.SetActive(false);
                if (otherButton.selectedImage)
                    otherButton.selectedImage.gameObject.SetActive(false);
            }
            else if (gender.Equals(UserData.Genre.male))
			{
				monster.SetParent(boyButton.monsterPosition);
                if (girlButton.selectedImage)
                    girlButton.selectedImage.gameObject.SetActive(false);
                if (boyButton.selectedImage)
                    boyButton.selectedImage.gameObject.SetActive(true);
                if (otherButton.selectedImage)
                    otherButton.selectedImage.gameObject.SetActive(false);
            }
            else if (gender.Equals(UserData.Genre.other))
			{
				monster.SetParent(otherButton.monsterPosition);
                if (girlButton.selectedImage)
                    girlButton.selectedImage.gameObject.SetActive(false);
                if (boyButton.selectedImage)
                    boyButton.selectedImage.gameObject.SetActive(false);
                if (otherButton.selectedImage)
                    otherButton.selectedImage.gameObject.SetActive(true);
            }
			// Animated path: slides x to 0 under the new parent and unlocks when done, while a
			// half-duration ping-pong on y adds a hop of yJumpSum.
			if (animate)
			{
                Tween.Launch(LeanTween.moveX(monster, 0, animationTime).setEaseInOutSine(), () =>
                {
                    blockGenderChange = false;
                });
                Tween.Launch(LeanTween.moveY(monster, monster.localPosition.y + yJumpSum, animationTime / 2f).setEaseInOutSine().setLoopPingPong(1));
            }
            else
			{
				// Unanimated path, used when restoring answers: snap to the anchor and unlock at
				// once.
				monster.localPosition = Constants.Vectors.Zero;
				blockGenderChange = false;
			}
		}
		else if (monsterSpine != null)
		{
			blockGenderChange = true;
            if (gender.Equals(UserData.Genre.female))
            {
                if (girlButton.selectedImage)
                    girlButton.selectedImage.gameObject.SetActive(false);
                if (girlButton.backImage)
                    girlButton.backImage.gameObject.SetActive(false);
            }
            else if (gender.Equals(UserData.Genre.male))
            {
                if (boyButton.selectedImage)
                    boyButton.selectedImage.gameObject.SetActive(false);
                if (boyButton.backImage)
                    boyButton.backImage.gameObject.SetActive(false);
            }
            else if (gender.Equals(UserData.Genre.other))
            {
                if (otherButton.selectedImage)
                    otherButton.selectedImage.gameObject.SetActive(false);
                if (otherButton.backImage)
                    otherButton.backImage.gameObject.SetActive(false);
            }
            monsterSpine.AnimationState.SetAnimation(0, "jump", false);
            monsterSpine.AnimationState.AddAnimation(0, "off", true, 0f);
            Invoke("UnblockGenderChangeAfterJump", 1.2f);
        }
		

        // Recorded on every non-none call, including repeats, so the delayed unblock knows which
        // images to restore.
        lastGender = gender;
    }

    /// <summary>
    /// Maps from's position into to's anchored space. It converts from's world position to screen
    /// space with no camera, adds from's pivot-derived rect point, converts into to's local rect,
    /// removes to's pivot offset and adds its anchoredPosition.
    /// </summary>
    public static Vector2 SwitchToRectTransform(RectTransform from, RectTransform to)
    {
        Vector2 localPoint;
        Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
        Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
        screenP += fromPivotDerivedOffset;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);
        Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
        return to.anchoredPosition + localPoint - pivotDerivedOffset;
    }

    void SetAge(int age)
	{
		// Compares the raw requested age, not the clamped one. At maxAge 8, Add calls SetAge(9):
		// it shows "8+" and stores lastAge 9. A second Add requests 9 again and does nothing, not
		// even the sound.
		if (lastAge != age)
		{
            SoundManager.Settings.PlayCalculatorNumberClickedSound();
			// Clamps the age, for example -1 becomes 0 and 12 becomes 8.
			int clampedAge = Mathf.Clamp(age, 0, maxAge);
			selectedData.Age = clampedAge;
			string ageToShow;
			if (clampedAge < maxAge)
			{
				ageToShow = "" + clampedAge;
			}
			else
			{
				ageToShow = clampedAge + "+";
			}

			AgeText.text = ageToShow;

			for (int i = 0; i < candlesGroup.transform.childCount; i++)
			{
				if(candlesGroup.transform.GetChild(i) != null)
				{
					// Candle i is shown when i < clampedAge, so age 2 lights the first two.
					candlesGroup.transform.GetChild(i).gameObject.SetActive(i < clampedAge);
				}
			}
		}
		// Stores the unclamped value; see the comparison above.
		lastAge = age;
	}

	void AddAge()
	{
		// Any age change reveals the next button.
		nextAgeButton.gameObject.SetActive(true);
		SetAge(selectedData.Age + 1);
	}

	void SubstractAge()
	{
		nextAgeButton.gameObject.SetActive(true);
		SetAge(selectedData.Age - 1);
	}

	void Skip()
	{
		// Skip marks the user as answered without copying selectedData, so choices on screen are
		// not stored. Close still saves UserInfo.
		DataManager.UserInfo.SetAnswered(true);
		Close();
	}

    public void HideSkip()
    {
        // Only the first skip button is toggled by these two methods.
        skipButtons[0].gameObject.SetActive(false);  
    }
    public void ShowSkip()
    {
        skipButtons[0].gameObject.SetActive(true);
    }

    public void NextSound()
	{
		SoundManager.Settings.PlayOpenPositivePopupSound ();
	}

	public void BackSound()
	{
		SoundManager.Settings.PlayGoBackButtonSound ();
	}

	void ConfirmAndClose()
	{
		if(DataManager.UserInfo != null)
		{
			// Marks the answers as given before copying them into DataManager.
			selectedData.Answered = true;
			DataManager.UserInfo.SetData(selectedData);
		}
		else
		{
			Debug.LogError("could not find User Data, not setting parameters");
		}

		Close();
	}

	void Close()
	{
		SoundManager.Settings.PlayOpenPositivePopupSound ();

		DataManager.UserInfo.SaveToPlayerPrefs ();
		enabled = false;
		// Listeners are told before the exit animation starts, not after the object is destroyed.
		if(DataManager.UserInfo.OnAnswered != null)
		{
			DataManager.UserInfo.OnAnswered();
		}
        // Shared duration. goUpStrong uses its own 1 s instead.
        float duration = 1.5f;
        switch (endingAnimation)
        {
            case QuestionEndingAnimationType.rotateDown:
                for (int i = 0; i < panels.Length; i++)
                {
                    // rotateDown: drops the panels to y -1900 in two thirds of the duration (1 s
                    // of 1.5) while they shrink to zero and spin -660° over the full 1.5 s.
                    Tween.Launch(LeanTween.moveY(panels[i], -1900, duration / 3f * 2f).setEaseInBack());
                    Tween.Launch(LeanTween.scale(panels[i], panels[i].localScale * 0, duration).setEaseInOutSine());
                    Tween.Launch(LeanTween.rotateAround(panels[i].gameObject, Vector3.forward, -660f, duration).setEaseInOutSine());
                }
                break;
            case QuestionEndingAnimationType.goUp:
                for (int i = 0; i < panels.Length; i++)
                {
                    Tween.Launch(LeanTween.moveY(panels[i], 1900, duration).setEaseInBack());
                }
                break;
            case QuestionEndingAnimationType.goUpStrong:
                for (int i = 0; i < panels.Length; i++)
                {
                    Tween.Launch(LeanTween.moveY(panels[i], 2800, 1f).setEaseInBack());
                }
                break;
            case QuestionEndingAnimationType.zoomOut:
                for (int i = 0; i < panels.Length; i++)
                {
                    Tween.Launch(LeanTween.scale(panels[i], panels[i].localScale * 0, duration).setEaseInOutSine());
                }
                break;
            case QuestionEndingAnimationType.zoomOutRotation:
                for (int i = 0; i < panels.Length; i++)
                {
                    Tween.Launch(LeanTween.scale(panels[i], panels[i].localScale * 0, duration).setEaseInBack().setEaseInOutSine());
                    Tween.Launch(LeanTween.rotateAround(panels[i].gameObject, Vector3.forward, -660f, duration).setEaseInOutSine());
                }
                break;
            case QuestionEndingAnimationType.fold:
                for (int i = 0; i < panels.Length; i++)
                {
                    // fold: turns each panel 90° about Y so it ends edge-on.
                    Tween.Launch(LeanTween.rotateY(panels[i].gameObject, 90f, duration).setEaseInOutSine());
                }
                break;
            case QuestionEndingAnimationType.goUpElastic:
                for (int i = 0; i < panels.Length; i++)
                {
                    // goUpElastic moves the panels to y -5000 with an elastic ease-in.
                    Tween.Launch(LeanTween.moveY(panels[i], -5000, duration).setEaseInElastic());
                }
                break;
        }

        // The background fade, not the panel tweens, decides when the whole questionnaire object
        // is destroyed: 1.5 s after Close.
        Tween.Launch(LeanTween.alphaCanvas(background, 0, duration).setEaseInOutSine(), delegate
        {
            Destroy(gameObject);
        });
    }

	/// <summary>
	/// Called by name 1.2 s after a jump. It re-enables gender taps and restores the images the
	/// jump branch hid for lastGender.
	/// </summary>
	void UnblockGenderChangeAfterJump()
	{
		blockGenderChange = false;
		if (lastGender.Equals(UserData.Genre.female))
		{
            if (girlButton.selectedImage)
                girlButton.selectedImage.gameObject.SetActive(true);
            if (girlButton.backImage)
                girlButton.backImage.gameObject.SetActive(true);
        }
		else if (lastGender.Equals(UserData.Genre.male))
        {
            if (boyButton.selectedImage) 
                boyButton.selectedImage.gameObject.SetActive(true);
            if (boyButton.backImage) 
                boyButton.backImage.gameObject.SetActive(true);
        }
		else if (lastGender.Equals(UserData.Genre.other))
        {
            if (otherButton.selectedImage) 
                otherButton.selectedImage.gameObject.SetActive(true);
            if (otherButton.backImage) 
                otherButton.backImage.gameObject.SetActive(true);
        }
	}
}
