/*
 * Runs a one-time pick of a starting artifact. ShowAndWait fills the container with unowned
 * artifacts, fades the panel in, then suspends the caller until OnChoiceClicked records a pick.
 * The pick adds the artifact through ArtifactManager, sets choiceMade and fades the panel out.
 * Reroll replaces the offer up to two times, and analytics are sent for each offered artifact, the
 * pick and each reroll.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactChoiceFirstManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform NewArtifactContainer;
    [SerializeField] private GameObject Panel;
    private CanvasGroup panelCg;
    [SerializeField] private Button rerollButton;

    [Header("Prefab")]
    [SerializeField] private GameObject artifactUiChoiceDisplayPrefab;
    private ArtifactUiChoiceDisplay selectedNewArtifact;

    public static ArtifactChoiceFirstManager Instance { get; private set; }
    bool choiceMade = false;

    /// <summary>
    /// Counts the rerolls left. After two calls to Reroll the label reads Reroll (0) and the button
    /// is disabled.
    /// </summary>
    private int rerollChanceLeft = 2;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        panelCg = Panel.GetComponent<CanvasGroup>();
        if (panelCg == null) panelCg = Panel.AddComponent<CanvasGroup>();
        // The panel starts invisible and does not block input until FadeInPanel runs.
        panelCg.alpha = 0f;
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
    }

    public IEnumerator ShowAndWait()
    {
        // génération + affichage
        GenerateNewArtifactList();
        yield return FadeInPanel();

        // attend que l’artefact soit choisi
        yield return new WaitUntil(() => choiceMade);
    }

    private IEnumerator FadeInPanel()
    {
        Panel.SetActive(true);
        // Input stays off during the 0.5 s fade, so a choice can only be clicked once the panel is
        // fully visible.
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
        panelCg.alpha = 0;
        yield return panelCg.DOFade(1, 0.5f).SetEase(Ease.OutSine).WaitForCompletion();
        panelCg.interactable = true;
        panelCg.blocksRaycasts = true;
    }

    private IEnumerator FadeOutPanel()
    {
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
        yield return panelCg.DOFade(0, 0.2f).SetEase(Ease.InSine).WaitForCompletion();
        Panel.SetActive(false);
    }

    public void GenerateNewArtifactList()
    {
        // Supprimer les précédentes choix
        foreach (Transform child in NewArtifactContainer)
            GameObject.Destroy(child.gameObject);

        // et générer les nouveaux
        int nbArtifactToGenerate = 4;
        // One display is created for each artifact returned, however many that is.
        var choices = ArtifactManager.Instance.DrawUnownedArtifacts(nbArtifactToGenerate);

        foreach (var art in choices)
        {
            var a = Instantiate(artifactUiChoiceDisplayPrefab, NewArtifactContainer).GetComponent<ArtifactUiChoiceDisplay>();
            a.SetUp(art);
            a.firstTime = true;
            GameAnalyticsManager.Instance.TrackArtifactOffered(art.id.ToString(), "first");
        }
    }

    public void OnChoiceClicked(ArtifactUiChoiceDisplay choice)
    {
        GameAnalyticsManager.Instance.TrackArtifactChosen(choice.Data.id.ToString(), "first");
        ArtifactManager.Instance.AddArtifact(choice.Data);
        choiceMade = true;
        StartCoroutine(FadeOutPanel());
    }

    public void Reroll()
    {   GameAnalyticsManager.Instance.TrackArtifactReroll();
        rerollChanceLeft--;
        GenerateNewArtifactList();
        rerollButton.GetComponentInChildren<TextMeshProUGUI>().text = $"Reroll ({rerollChanceLeft})";
        if (rerollChanceLeft <= 0)
        {
            rerollButton.interactable = false;
        }
    }
}
