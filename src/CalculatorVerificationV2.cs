using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;

/// <summary>
/// The parents' gate: asks a multiplication that a small child cannot answer, takes the number
/// typed on its keys and on OK calls OnGoodAnswerCallback (right) or OnBadAnwerCallback (wrong),
/// closing itself either way. A new question is drawn each time the panel is shown.
/// </summary>
public class CalculatorVerificationV2 : ParentsVerification
{
    /// <summary>
    /// The answer has at most this many digits.
    /// </summary>
    public const int kMaxDigits = 3;

    public Text questionText;
    public Text answerText;

    [Tooltip("Keys 0 to 9, in that order")]
    public Button[] numberButtons = new Button[0];
    public Button deleteButton;
    public Button okButton;

    private int m_firstOperand;
    private int m_secondOperand;
    private string m_typed = string.Empty;

    void Start()
    {
        for (int i = 0; i < numberButtons.Length; i++)
        {
            int digit = i;
            numberButtons[i].onClick.AddListener(() => TypeDigit(digit));
        }
        if (deleteButton != null)
        {
            deleteButton.onClick.AddListener(DeleteDigit);
        }
        if (okButton != null)
        {
            okButton.onClick.AddListener(Submit);
        }
    }

    void OnEnable()
    {
        NewQuestion();
    }

    /// <summary>
    /// Draws two factors from 3 to 9 and clears the typed answer.
    /// </summary>
    public void NewQuestion()
    {
        m_firstOperand = Random.Range(3, 10);
        m_secondOperand = Random.Range(3, 10);
        m_typed = string.Empty;
        if (questionText != null)
        {
            questionText.text = m_firstOperand + " x " + m_secondOperand;
        }
        UpdateAnswerText();
    }

    public override bool IsGoodAnswer(int result)
    {
        return result == m_firstOperand * m_secondOperand;
    }

    public void TypeDigit(int digit)
    {
        if (m_typed.Length >= kMaxDigits)
        {
            return;
        }
        m_typed += digit.ToString();
        UpdateAnswerText();
        if (SoundManager.Settings)
        {
            SoundManager.Settings.PlayCalculatorNumberClickedSound();
        }
    }

    public void DeleteDigit()
    {
        if (m_typed.Length > 0)
        {
            m_typed = m_typed.Substring(0, m_typed.Length - 1);
            UpdateAnswerText();
        }
    }

    /// <summary>
    /// Checks the typed number, closes the gate, then calls the good or the bad callback.
    /// Nothing typed does nothing.
    /// </summary>
    public void Submit()
    {
        if (m_typed.Length == 0)
        {
            return;
        }
        bool good = IsGoodAnswer(int.Parse(m_typed));
        GAManager.LogCalculatorEvent(good ? "good_answer" : "bad_answer");
        Close();
        if (good)
        {
            if (OnGoodAnswerCallback != null)
            {
                OnGoodAnswerCallback.Invoke();
            }
        }
        else if (OnBadAnwerCallback != null)
        {
            OnBadAnwerCallback.Invoke();
        }
    }

    private void UpdateAnswerText()
    {
        if (answerText != null)
        {
            answerText.text = m_typed;
        }
    }
}
