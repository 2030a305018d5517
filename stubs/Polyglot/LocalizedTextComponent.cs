// Stand-in for Polyglot's LocalizedTextComponent<T>: a component that shows the string of its key on a T and follows
// language changes.
using UnityEngine;

namespace Polyglot
{
    public abstract class LocalizedTextComponent<T> : MonoBehaviour, ILocalize where T : Component
    {
        [SerializeField] private T text;
        [SerializeField] private bool maintainTextAlignment;
        [SerializeField] private string key;

        protected abstract void SetText(T component, string value);

        protected abstract void UpdateAlignment(T component, LanguageDirection direction);

        public void OnEnable()
        {
            if (text == null)
            {
                text = GetComponent<T>();
            }
            Localization.Instance.AddOnLocalizeEvent(this);
        }

        public void OnDisable()
        {
            Localization.Instance.RemoveOnLocalizeEvent(this);
        }

        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            SetText(text, Localization.Get(key));
            if (!maintainTextAlignment)
            {
                UpdateAlignment(text, Localization.Instance.SelectedLanguageDirection);
            }
        }
    }
}
