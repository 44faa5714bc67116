using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class SimpleTooltipManager : MonoBehaviour, ILocalizedUI
{
    [Header("Reference")]
    public GameObject panel;
    public TextMeshProUGUI text;
    [SerializeField] private string tableName = "tooltips";

    /// <summary>
    /// Key and arguments are kept so that RefreshLocalizedTexts can fetch the text again in the new
    /// language.
    /// </summary>
    private string currentKey;
    private object[] currentArgs;

    public static SimpleTooltipManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void ShowTooltip(string key)
    {
        // No arguments, so the text is fetched with an empty array.
        ShowTooltipFormatted(key);
    }

    public void ShowTooltipFormatted(string key, params object[] args)
    {
        currentKey = key;
        currentArgs = args;
        text.text = LocalizationSettings.StringDatabase.GetLocalizedString(tableName, key, args);
        panel.SetActive(true);
    }

    public void HideTooltip()
    {
        panel.SetActive(false);
    }

    // Language switch: translate the tooltip on screen again
    public void RefreshLocalizedTexts()
    {
        // A hidden tooltip is not fetched again; the next Show reads the current language anyway.
        if (panel.activeSelf) ShowTooltipFormatted(currentKey, currentArgs);
    }
}
