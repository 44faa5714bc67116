using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Gold popup over a house at the end of a turn
public class HouseGainGold : MonoBehaviour
{
    [Header("Reference")]
    public TextMeshProUGUI text;
    public Image icon;

    [SerializeField] private float rise = 80f;

    // Shows "+gain" (and the icon, if any) for duration seconds
    public void ShowText(int gain, Sprite iconSprite, float duration)
    {
        text.text = $"+{gain}";
        if (icon)
        {
            icon.sprite = iconSprite;
            // A null sprite hides the icon instead of showing an empty image.
            icon.gameObject.SetActive(iconSprite != null);
        }
        StartCoroutine(HideAfter(duration));
    }

    private IEnumerator HideAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        // Only the text and icon are hidden; the object itself goes only when the MoveUpInSeconds
        // tween completes.
        text.enabled = false;
        if (icon) icon.gameObject.SetActive(false);
    }

    // Floats up, then destroys itself
    public void MoveUpInSeconds(float seconds)
    {
        // rise is added to the current world position, 80 units by default.
        transform.DOMove(transform.position + Vector3.up * rise, seconds)
            .SetEase(Ease.OutQuad)
            .OnComplete(() => Destroy(gameObject));
    }
}
