using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prilarix
{
    /// <summary>
    /// Sets the Text beside it from a language key, and again when the language changes.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class UIStringController : MonoBehaviour
    {
        // The lobby scene sets the help message's first text.
        public int StringID = 5400010;

        /// <summary>
        /// Raised once the text has been set for the first time.
        /// </summary>
        public event Action OnInitialized = delegate { };

        Text text;
        Action langCancel;

        void Start()
        {
            text = GetComponent<Text>();
            applyWord();
            langCancel = App.Instance.OnChangeLang.Subscribe(lang => applyWord());
            OnInitialized();
        }

        public void ChangeStringID(int stringID)
        {
            StringID = stringID;
            applyWord();
        }

        void applyWord()
        {
            text.text = App.Instance.Lang.Word(StringID);
        }

        void OnDestroy()
        {
            if (langCancel != null)
                langCancel();
        }
    }
}
