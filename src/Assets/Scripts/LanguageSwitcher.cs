/*
 * Switches the active locale to French or English from UI buttons, then asks every scene object
 * implementing ILocalizedUI to refresh its texts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class LanguageSwitcher : MonoBehaviour
{
    public void SetFrench()
    {
        SetLanguage("fr");
    }

    public void SetEnglish()
    {
        SetLanguage("en");
    }

    private void SetLanguage(string code)
    {
        if (LocalizationSettings.SelectedLocale != null)
        {
            // Choosing the language that is already selected returns early, without refreshing any
            // text.
            if (LocalizationSettings.SelectedLocale.Identifier.Code == code) return;
        }

        // If no available locale has the code, the selection stays as it is, but the texts are
        // still refreshed.
        foreach (var locale in LocalizationSettings.AvailableLocales.Locales)
        {
            if (locale.Identifier.Code == code)
            {
                LocalizationSettings.SelectedLocale = locale;
                break;
            }
        }

        foreach (ILocalizedUI uiElement in FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None).OfType<ILocalizedUI>())
        {
            uiElement.RefreshLocalizedTexts();
        }
    }
}
