using UnityEngine;

public class HelpPanelManager : MonoBehaviour
{
    [Header("Reference")]
    public GameObject panel;

    public static HelpPanelManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void Display()
    {
        // GameManager waits until this panel is inactive before starting the game, so Hide is what
        // lets it begin.
        panel.SetActive(true);
    }

    // Close button
    public void Hide()
    {
        panel.SetActive(false);
    }
}
