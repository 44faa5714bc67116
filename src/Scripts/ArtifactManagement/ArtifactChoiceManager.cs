/*
 * Runs the artifact reward screen as a coroutine. ShowAndWait clears the previous picks and builds
 * a list of up to four unowned artifacts to offer. When twelve or more are already owned, it also
 * builds a list of owned artifacts to give up. It then fades the panel in and suspends until
 * choiceMade is set. Each spawned display calls back into OnChoiceClicked, which routes it by its
 * destroyArtifact flag into one of two single-pick slots and re-evaluates OK. Ok and Skip set
 * choiceMade, which releases the waiting caller, and fade the panel out; Ok first removes and adds
 * artifacts through ArtifactManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

public class ArtifactChoiceManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform NewArtifactContainer;
    [SerializeField] private Transform DestroyArtifactContainer;
    [SerializeField] private Transform DestroyArtifactTopText;
    [SerializeField] private GameObject Panel;
    [SerializeField] private Button OKButton;
    /// <summary>
    /// Drives the fade, interactability and raycast blocking of Panel; Awake fetches it or adds
    /// one, so the fade coroutines can use it without checks.
    /// </summary>
    private CanvasGroup panelCg;
    
    [Header("Prefab")]
    [SerializeField] private GameObject artifactUiChoiceDisplayPrefab;
    
    /// <summary>
    /// The first instance to run Awake claims this; any later instance destroys its own GameObject,
    /// so callers should reach the panel only through this property.
    /// </summary>
    public static ArtifactChoiceManager Instance { get; private set; }

    /// <summary>
    /// The current pick among offered artifacts; null means nothing is picked, which keeps OK
    /// disabled.
    /// </summary>
    private ArtifactUiChoiceDisplay selectedNewArtifact;
    /// <summary>
    /// The current pick among owned artifacts to remove; it is only consulted when
    /// needToDestroyArtifact is true.
    /// </summary>
    private ArtifactUiChoiceDisplay selectedToDestroy;

    /// <summary>
    /// Polled by the WaitUntil in ShowAndWait; only Ok and Skip set it, so Minimize hides the panel
    /// without ending the wait.
    /// </summary>
    private bool choiceMade;

    /// <summary>
    /// Decided once per ShowAndWait from the owned count; when true, both enabling OK and running
    /// Ok also require a removal pick.
    /// </summary>
    private bool needToDestroyArtifact;
    /// <summary>
    /// Shown while the panel is minimized, and hidden again by Maximize.
    /// </summary>
    [SerializeField] private Button ReturnMinimizeButton;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        panelCg = Panel.GetComponent<CanvasGroup>();
        if (panelCg == null)
        {
            panelCg = Panel.AddComponent<CanvasGroup>();
        }
        
        // Initial state: pas affichés ni interactifs
        panelCg.alpha = 0f;
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
    }

    public IEnumerator ShowAndWait()
    {
        ResetChoiceState();
        // Example: with 12 owned, the removal list is built and OK needs two picks; with 11, that
        // section is hidden and one pick is enough.
        if (ArtifactManager.Instance.OwnedArtifacts.Count >= 12)
        {
            needToDestroyArtifact = true;
            GenerateDeleteArtifactList();
        }
        else
        {
            needToDestroyArtifact = false;
            DestroyArtifactContainer.gameObject.SetActive(false);
            DestroyArtifactTopText.gameObject.SetActive(false);
        }
        GenerateNewArtifactList();
        // Yielding on the fade means the panel accepts clicks only once it is fully visible, and
        // only then does the wait begin.
        yield return FadeInPanel();

        // Attend que choiceMade passe à true (à mettre à true dans la callback UI)
        yield return new WaitUntil(() => choiceMade);
    }

    private void ResetChoiceState()
    {
        selectedNewArtifact = null;
        selectedToDestroy = null;
        
        choiceMade = false;

        if (OKButton != null)
            OKButton.interactable = false;
    }

    /// <summary>
    /// The panel is activated before the tween so it can appear, and input stays blocked for the
    /// whole 0.5 s fade, so clicks during it are ignored.
    /// </summary>
    private IEnumerator FadeInPanel()
    {
        Panel.SetActive(true);
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
        panelCg.alpha = 0f;
        yield return panelCg.DOFade(1f, 0.5f).SetEase(Ease.InQuad).WaitForCompletion();
        panelCg.interactable = true;
        panelCg.blocksRaycasts = true;
    }

    /// <summary>
    /// Input is cut before the 0.2 s fade starts, and the panel is deactivated only after the tween
    /// completes, so the fade-out stays visible.
    /// </summary>
    private IEnumerator FadeOutPanel()
    {
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
        yield return panelCg.DOFade(0f, 0.2f).SetEase(Ease.OutQuad).WaitForCompletion();
        Panel.SetActive(false);    
    }

    public void GenerateNewArtifactList()
    {
        // Nettoyage
        foreach (Transform child in NewArtifactContainer)
        {
            // Unity defers Destroy to the end of the frame, so the old children still exist
            // alongside the new ones until then.
            Destroy(child.gameObject);
        }
        
        int choiceNumber = 4;
    
        // Génère aléatoirement 4 artifactId non possédés
        var drawn = ArtifactManager.Instance.DrawUnownedArtifacts(choiceNumber);

        // DrawUnownedArtifacts may return fewer than four, or none when everything is owned; with
        // none, Ok can never pass its checks and Skip is the only way to end the wait.
        foreach (var artifact in drawn)
        {
            var uiItem = Instantiate(artifactUiChoiceDisplayPrefab, NewArtifactContainer)
                .GetComponent<ArtifactUiChoiceDisplay>();

            uiItem.SetUp(artifact);
            // Marks the item as an offer, so OnChoiceClicked routes it to HandleNewSelection.
            uiItem.destroyArtifact = false;

            // Every displayed offer is reported, whether or not it is later chosen.
            GameAnalyticsManager.Instance.TrackArtifactOffered(
                artifact.id.ToString(),
                "reward"
            );
        }
    }
    public void GenerateDeleteArtifactList()
    {
        DestroyArtifactContainer.gameObject.SetActive(true);
        DestroyArtifactTopText.gameObject.SetActive(true);
        foreach (Transform child in DestroyArtifactContainer)
        {
            Destroy(child.gameObject);
        }

        // Iterates a copy of the owned list, so the loop does not read the live list while it
        // spawns displays.
        foreach (ArtifactData artifact in ArtifactManager.Instance.OwnedArtifacts.ToList())
        {
            var artifactUiChoiceDisplay = Instantiate(artifactUiChoiceDisplayPrefab, DestroyArtifactContainer)
                    .GetComponent<ArtifactUiChoiceDisplay>();
            artifactUiChoiceDisplay.SetUp(artifact);
            // Flags the item as removable, so OnChoiceClicked routes it to HandleDestroySelection.
            artifactUiChoiceDisplay.destroyArtifact = true;
        }
    }

    /// <summary>
    /// Entry point for clicks from spawned displays: a click toggles or replaces the pick in the
    /// matching slot, and then OK is re-evaluated.
    /// </summary>
    public void OnChoiceClicked(ArtifactUiChoiceDisplay choice)
    {
        if (choice == null)
            return;

        if (choice.destroyArtifact)
        {
            HandleDestroySelection(choice);
        }
        else
        {
            HandleNewSelection(choice);
        }

        UpdateOKButtonState();
    }
    
    /// <summary>
    /// Keeps at most one offer selected. Clicking A selects A; clicking B unhighlights A and
    /// selects B; clicking B again leaves nothing selected.
    /// </summary>
    private void HandleNewSelection(ArtifactUiChoiceDisplay choice)
    {
        // Si on reclique sur le même -> on le désélectionne
        if (selectedNewArtifact == choice)
        {
            selectedNewArtifact.SetSelected(false);
            selectedNewArtifact = null;
            return;
        }

        // Désélection de l'ancien
        if (selectedNewArtifact != null)
            selectedNewArtifact.SetSelected(false);

        selectedNewArtifact = choice;
        selectedNewArtifact.SetSelected(true);
    }

    private void HandleDestroySelection(ArtifactUiChoiceDisplay choice)
    {
        // Même principe pour les "à détruire"
        if (selectedToDestroy == choice)
        {
            selectedToDestroy.SetSelected(false);
            selectedToDestroy = null;
            return;
        }

        if (selectedToDestroy != null)
            selectedToDestroy.SetSelected(false);

        selectedToDestroy = choice;
        selectedToDestroy.SetSelected(true);
    }

    /// <summary>
    /// Example: when a removal is needed and only a new pick is made, OK stays disabled until an
    /// owned artifact is also picked.
    /// </summary>
    private void UpdateOKButtonState()
    {
        if (OKButton == null)
            return;

        if (!needToDestroyArtifact)
        {
            OKButton.interactable = (selectedNewArtifact != null);
        } 
        else
        {
            OKButton.interactable = (selectedNewArtifact != null && selectedToDestroy != null);
        }
    }

    /// <summary>
    /// Rechecks the same conditions as UpdateOKButtonState, so a call with incomplete picks does
    /// nothing and the wait keeps running. Removal runs before addition, so at 12 owned the count
    /// goes 12 → 11 → 12.
    /// </summary>
    public void Ok()
    {
        if (!needToDestroyArtifact && selectedNewArtifact == null)
            return;

        if (needToDestroyArtifact)
        {
            if (selectedNewArtifact == null || selectedToDestroy == null)
                return;

            ArtifactManager.Instance.RemoveArtifact(selectedToDestroy.Data);
            GameAnalyticsManager.Instance.TrackArtifactDeleted(selectedToDestroy.Data.id.ToString(), "reward");                 
        }

        if (selectedNewArtifact != null)
        {
            ArtifactManager.Instance.AddArtifact(selectedNewArtifact.Data);
            GameAnalyticsManager.Instance.TrackArtifactChosen(selectedNewArtifact.Data.id.ToString(), "reward");                 
        }

        choiceMade = true;
        StartCoroutine(FadeOutPanel());
    }

    /// <summary>
    /// Ends the wait without changing the owned artifacts.
    /// </summary>
    public void Skip()
    {
        choiceMade = true;
        GameAnalyticsManager.Instance.TrackArtifactSkipped("reward");                 

        StartCoroutine(FadeOutPanel());
    }

    /// <summary>
    /// Hides the panel without setting choiceMade, so ShowAndWait keeps waiting and the current
    /// picks remain until Maximize fades the panel back in.
    /// </summary>
    public void Minimize()
    {
        ReturnMinimizeButton.gameObject.SetActive(true);
        StartCoroutine(FadeOutPanel());
    }

    public void Maximize()
    {
        ReturnMinimizeButton.gameObject.SetActive(false);
        StartCoroutine(FadeInPanel());
    }
}
