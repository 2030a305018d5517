using FENROREX;
using JALRITO.Managers;
using ELLEDEX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace FENROREX
{
    /// <summary>
    /// assigns the symbol code which will be loaded
    /// </summary>
    public class ABCSelectSymbolAndLoadGame : MonoBehaviour
    {
        public int symbolIndex;

        public string letterOrNumberCode = "A";

        public TMP_FontAsset blockedFontAsset;
        public Color blockedColor = Color.gray;
        public string onButtonClickedSound = "VOX/abc_game_selected.mp3";

        private Button m_button;
        private TextMeshProUGUI m_text;

        private TMP_FontAsset m_originalFontAsset;
        private Color m_originalColor;

        private bool m_addedOnSubscribedListener;

        /// <summary>
        /// Finds its text and button, shows the code on the label and greys out the label when the
        /// symbol is paid and the user is not premium.
        /// </summary>
        private void Start()
        {
            if (m_text == null)
            {
                m_text = GetComponentInChildren<TextMeshProUGUI>();
            }

            m_text.text = letterOrNumberCode;

            if (m_button == null)
            {
                m_button = GetComponent<Button>();
            }

            // Falls back to a child button when the button is not on this object itself.
            if (m_button == null)
            {
                m_button = GetComponentInChildren<Button>();
            }

            if (m_button)
            {
                m_button.onClick.AddListener(OnButtonClicked);
            }
            else
            {
                Debug.LogError("missing button", gameObject);
            }

            //if theres gameManagerABC instance and sets the blocked ui if the symbol is not free and the user is not subscribed
            if (GameManagerAppABC.Instance)
            {
                // symbolIndex must be a valid index into the manager's Symbols list, or this
                // throws.
                if (!GameManagerAppABC.IsPremiumUser() && !GameManagerAppABC.Instance.Symbols[symbolIndex].isFree)
                {
                    SetUnavailableUI();
                }
            }
            else
            {
                //wait for the gamemanager before assigning the blocked ui
                GameManagerAppABC.OnInitializedSingleton += SetUnavailableUI;
            }
        }

        /// <summary>
        /// Applies the locked look only.
        /// </summary>
        void SetUnavailableUI()
        {
            SetUIBlocked();

            NotImplementedLogs.Log("Add IAP listener here!");
        }

        /// <summary>
        /// Unsubscribes only when the subscription flag is set.
        /// </summary>
        private void OnDestroy()
        {
            if (m_addedOnSubscribedListener)
            {
                IAPCarCityWorld.OnSubscribed -= OnSubscribed;
            }
        }

        void OnSubscribed()
        {
            SetUIUnblocked();
        }

        /// <summary>
        /// Loads the game scene for a free or premium symbol, otherwise opens the full version
        /// screen; the manager must already exist when this runs.
        /// </summary>
        void OnButtonClicked()
        {
            if (!string.IsNullOrEmpty(onButtonClickedSound))
            {
                SoundManager.PlaySound(onButtonClickedSound, false);
            }

            //checking founded text
            bool found = GameManagerAppABC.Instance.AssignSymbolByCode(letterOrNumberCode);

            //if found text component and text matchs with argument | so we dont load the game if a button does not have the proper texts
            if (found)
            {
                //verifying if user is premium or the current symbol is free, then it will load the game scene
                if (GameManagerAppABC.IsPremiumUser() || GameManagerAppABC.Instance.GetCurrentABCSymbol().isFree)
                {
                    ScenesManager.Instance.FadeAndLoadSceneAddressable("ABC_Game");
                }
                else
                //call purchase screen
                {
                    UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
                }
            }
            else
            {
                Debug.LogError("the button has assigned a wrong code!");
            }
        }

        /// <summary>
        /// if the user is not subscribed and the symbol is blocked, set the button to the locked ui
        /// </summary>
        public void SetUIBlocked()
        {
            if (m_text == null)
            {
                m_text = GetComponentInChildren<TextMeshProUGUI>(true);
            }

            if (m_text)
            {
                m_originalColor = m_text.color;
                m_originalFontAsset = m_text.font;

                m_text.color = blockedColor;
                m_text.font = blockedFontAsset;
            }
        }

        /// <summary>
        /// Restores what SetUIBlocked saved; before any blocking those fields still hold default
        /// values.
        /// </summary>
        public void SetUIUnblocked()
        {
            if (m_text == null)
            {
                m_text = GetComponentInChildren<TextMeshProUGUI>(true);
            }

            if (m_text)
            {
                m_text.color = m_originalColor;
                m_text.font = m_originalFontAsset;
            }
        }
    }
}
