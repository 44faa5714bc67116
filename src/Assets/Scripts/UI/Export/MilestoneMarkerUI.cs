/*
 * Marks one gold threshold on a progress display. The marker and label are colored pending or
 * achieved, and the marker pulses when it becomes achieved. Init sets the threshold and resets
 * without animation, and Evaluate is then called with the current gold.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class MilestoneMarkerUI : MonoBehaviour
{
    [SerializeField] private Image marker;
    [SerializeField] private TextMeshProUGUI label;

    [Header("Style")]
    [SerializeField] private Color pendingColor = new Color(0f, 0f, 0f, 0.7f);
    [SerializeField] private Color achievedColor = new Color(0.11f, 0.71f, 0.45f, 1f);
    [SerializeField] private float pulseScale = 1.15f;
    [SerializeField] private float pulseDuration = 0.12f;

    private bool achieved;

    public float ThresholdGold { get; private set; }

    public void Init(float thresholdGold, string labelText)
    {
        ThresholdGold = thresholdGold;
        if (label)
        {
            label.text = labelText;
        }
        SetAchieved(false, instant: true);
    }

    public void Evaluate(float currentGold)
    {
        SetAchieved(currentGold >= ThresholdGold);
    }

    private void SetAchieved(bool value, bool instant = false)
    {
        // Evaluations that leave the state unchanged are ignored, but instant calls always reapply
        // the colors.
        if (achieved == value && !instant)
            return;

        achieved = value;
        if (marker)
        {
            marker.color = value ? achievedColor : pendingColor;
        }
        if (label)
        {
            label.color = value ? achievedColor : pendingColor;
        }
        // Stops any running tween first, so the scale always starts from one.
        transform.DOKill();
        if (value && !instant)
        {
            transform.localScale = Vector3.one;
            // Scales up to pulseScale and back once through a two-loop yoyo.
            transform.DOScale(pulseScale, pulseDuration).SetEase(Ease.OutBack).SetLoops(2, LoopType.Yoyo);
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }
}
