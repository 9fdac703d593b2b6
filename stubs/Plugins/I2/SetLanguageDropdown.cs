// Stand-in for the I2 Localization plug-in: fills a Dropdown with the languages and applies a choice.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class SetLanguageDropdown : MonoBehaviour
    {
        // The game's own addition: false while OnEnable fills the dropdown, so that the change made
        // by filling it is not taken for the player's choice.
        public bool m_Initialized;

        private void OnEnable()
        {
            Dropdown dropdown = GetComponent<Dropdown>();
            if (dropdown == null)
            {
                return;
            }
            m_Initialized = false;
            List<string> languages = LocalizationManager.GetAllLanguages();
            dropdown.onValueChanged.RemoveListener(OnValueChanged);
            dropdown.ClearOptions();
            dropdown.AddOptions(languages);
            int index = languages.IndexOf(LocalizationManager.CurrentLanguage);
            dropdown.value = index < 0 ? 0 : index;
            dropdown.onValueChanged.AddListener(OnValueChanged);
            m_Initialized = true;
        }

        private void OnValueChanged(int index)
        {
            List<string> languages = LocalizationManager.GetAllLanguages();
            if (index >= 0 && index < languages.Count)
            {
                LocalizationManager.CurrentLanguage = languages[index];
            }
        }
    }
}
