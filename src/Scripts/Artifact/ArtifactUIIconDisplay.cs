/*
 * Shows an artifact the player owns: a label with the artifact's localized name, a tooltip keyed
 * by the artifact id while the pointer is over it, and a yellow background flash on request. SetUp
 * stores the data, then refreshes the label and clears any flash. Awake must run first, because it
 * captures the background color that resets and flashes return to. ResetVisual and
 * HighlightForSeconds share one coroutine handle, so only one flash runs at a time and a reset
 * cancels it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// Display artifact icons and their localized texts.
/// </summary>
public class ArtifactUIIconDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ILocalizedUI
{
    [SerializeField]
    private TextMeshProUGUI displayText;

    [SerializeField]
    private ArtifactData artifactData;

    public ArtifactData Data { get { return artifactData; } }

    [SerializeField] private Image backgroundImage;
    /// <summary>
    /// Color captured in Awake. Every reset and every finished flash restores it.
    /// </summary>
    private Color _baseColor;
    /// <summary>
    /// Handle of the running flash, or null when none is running. A new flash or a reset uses it to
    /// stop the old one.
    /// </summary>
    private Coroutine _flashRoutine;

    private void Awake()
    {
        if (backgroundImage == null)
            backgroundImage = GetComponent<Image>();

        // Falls back to white when no Image is found. In that case HighlightForSeconds returns
        // early and nothing flashes.
        _baseColor = backgroundImage != null ? backgroundImage.color : Color.white;
    }

    public void SetUp(ArtifactData data)
    {
        artifactData = data;
        // The label reads the "artifacts_names" table, keyed by the id's string form, so the data
        // must be assigned before this call.
        RefreshLocalizedTexts();
        ResetVisual();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SimpleTooltipManager.Instance.ShowTooltip(artifactData.id.ToString());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SimpleTooltipManager.Instance.HideTooltip();
    }

    public void ResetVisual()
    {
        if (_flashRoutine != null)
        {
            StopCoroutine(_flashRoutine);
            _flashRoutine = null;
        }

        if (backgroundImage != null)
            backgroundImage.color = _baseColor;
    }

    /// <summary>
    /// Changes the background color for <paramref name="duration"/>
    /// seconds before returning to normal.
    /// </summary>
    public void HighlightForSeconds(float duration = 2f)
    {
        if (backgroundImage == null)
            return;

        // The earlier timer is stopped first, or it would restore the base color in the middle of
        // a newer flash. For example, a 2s flash started at 0s and another started at 1s keep the
        // background yellow until 3s.
        if (_flashRoutine != null)
            StopCoroutine(_flashRoutine);

        _flashRoutine = StartCoroutine(HighlightRoutine(duration));
    }

    private System.Collections.IEnumerator HighlightRoutine(float duration)
    {
        if (backgroundImage == null)
            yield break;

        backgroundImage.color = Color.yellow;
        yield return new WaitForSeconds(duration);
        backgroundImage.color = _baseColor;
        // Cleared when the flash finishes, so a later reset does not try to stop a coroutine that
        // has already ended.
        _flashRoutine = null;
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
