/*
 * A singleton that mirrors GameManager's mana. It subscribes to OnManaChanged in Start, draws once
 * with the current values, then updates the fill ratio and number on each change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ManaBar : MonoBehaviour
{
    public static ManaBar Instance;
    public Image image;
    public TextMeshProUGUI text;
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
    private void Start()
    {
        GameManager.Instance.OnManaChanged += UpdateManaBar;
        UpdateManaBar(GameManager.Instance.CurrentMana, GameManager.Instance.MaxMana);
    }

    void UpdateManaBar(int current, int max)
    {
        // The float cast avoids integer division: 3 of 10 gives 0.3 instead of 0.
        image.fillAmount = (float)current / max;
        text.text = $"{current}";
    }
}
