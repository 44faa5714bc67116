/*
 * Shows one artifact option on a choice screen: its localized name, a tooltip on hover, and a
 * larger scale plus an outline while selected. Clicks are handed to one of two singleton managers,
 * depending on firstTime. Those managers call SetSelected to mark the current choice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// Event handler for artifact choice display.
/// </summary>
public class ArtifactUiChoiceDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler,ILocalizedUI
{
    public bool destroyArtifact;

    [SerializeField]
    private TextMeshProUGUI displayText;

    [SerializeField]
    private ArtifactData artifactData;

    public ArtifactData Data { get { return artifactData; } }

    //Effet de selection
    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Outline outline;

    /// <summary>
    /// When true, clicks go to ArtifactChoiceFirstManager. Otherwise they go to
    /// ArtifactChoiceManager.
    /// </summary>
    public bool firstTime;

    private void Awake()
    {
        if (backgroundImage == null)
            backgroundImage = GetComponent<Image>();

        if (outline == null)
            outline = GetComponent<Outline>();
    }

    public void SetUp(ArtifactData data)
    {
        artifactData = data;

        // The text refresh is skipped when no label is assigned, because RefreshLocalizedTexts
        // writes to the label without checking it.
        if (displayText != null)
        {
            RefreshLocalizedTexts();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SimpleTooltipManager.Instance.ShowTooltip(artifactData.id.ToString());
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        SimpleTooltipManager.Instance.HideTooltip();
    }

    public void SetSelected(bool selected)
    {
        // A selected choice is scaled up by 5% on every axis. Deselecting sets the scale back to
        // exactly one, which overwrites any other scale given to this object.
        transform.localScale = selected ? Vector3.one * 1.05f : Vector3.one;
        // The outline comes from the inspector, or from the lookup in Awake when none is assigned.
        outline.enabled = selected;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (firstTime)
            ArtifactChoiceFirstManager.Instance.OnChoiceClicked(this);
        else
            ArtifactChoiceManager.Instance.OnChoiceClicked(this);

    }

    public void RefreshLocalizedTexts()
    {
        displayText.text =
            LocalizationSettings.StringDatabase.GetLocalizedString(
                "artifacts_names",
                artifactData.id.ToString()
                );
    }
}
