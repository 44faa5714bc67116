/*
 * Singleton panel shown at the start of each year. It fills in the localized year title and the
 * tax for the round, and from year 2 on it also shows the new-house notice. Callers yield on
 * ShowAndWait, which resumes only after Continue sets the choice flag. The negative execution
 * order makes this Awake run before scripts with default order, so Instance is set before they
 * read it.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

[DefaultExecutionOrder(-300)]
public class BeginYearPanelManager : MonoBehaviour
{
    [Header("Reference")]
    public GameObject panel;
    public GameObject gainANewHouse;
    public TextMeshProUGUI yearText;
    public TextMeshProUGUI taxOfTheYearText;
    public LocalizedString yearTitleLocalized; // "Year {0}" / "Année {0}"
    public Button continueButton;

    /// <summary>
    /// Set by Continue and cleared at the start of each ShowAndWait.
    /// </summary>
    private bool choiceMade;

    public static BeginYearPanelManager Instance { get; private set; }

    private void Awake()
    {
        // Singleton Pattern
        if (Instance != null && Instance != this)
        {
            // Any second instance destroys itself and returns, so Instance keeps pointing at the
            // first one.
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }


    public IEnumerator ShowAndWait()
    {
        continueButton.interactable = false;
        panel.SetActive(true);
        choiceMade = false;
        gainANewHouse.SetActive(false);


        // Update the year text
        int yearNumber = TurnManager.Instance.year;

        // The "year_title" entry of "general_ui" is used as a format string with the year in slot
        // {0}. For example, "Year {0}" with year 3 gives "Year 3".
        yearText.text = string.Format(
            LocalizationSettings.StringDatabase.GetLocalizedString(
                "general_ui",
                "year_title"),
            yearNumber);

        taxOfTheYearText.text = string.Format(
        LocalizationSettings.StringDatabase.GetLocalizedString(
            "general_ui",
            "kings_tax_of_the_round"), 
        TurnManager.Instance.Taxes);

        // if this is not the year one, you may new get more cards
        if (yearNumber > 1)
        {
            // In year 1 the notice stays hidden, because it was switched off above.
            gainANewHouse.SetActive(true);
        }

        continueButton.interactable = true;
        // Because the flag is reset at the top of this method, a Continue call made before
        // ShowAndWait starts does not end this wait.
        yield return new WaitUntil(() => choiceMade);
    }

    public void Continue()
    {
        choiceMade = true;
        panel.SetActive(false);
    }
}
