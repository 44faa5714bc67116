/*
 * Runs the reward screen shown between turns: building cards the player can add to the deck, and
 * current deck cards the player can remove. The player picks one card or skips. ShowAndWait clears
 * both containers, fills both lists, fades the panel in, and waits until choiceMade is set by a
 * skip, the add flow or the delete flow. ClickCard keeps track of the one selected card, OK is
 * enabled only while a card is selected, and Ok chooses add or delete from the container that
 * holds the card. TurnManager's nextRewardHasOneLessCard flag cuts both lists from five cards to
 * four, and GenerateDestroyCardList clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceCardManager : MonoBehaviour
{
    [Header("Reference")]
    [SerializeField]
    Transform NewCardContainer;
    [SerializeField]
    Transform DestroyCardContainer;
    [SerializeField]
    GameObject Panel;
    [SerializeField]
    Transform DeleteTarget;


    [Header("Prefab")]
    [SerializeField]
    public GameObject cardUIPrefab;

    [Header("Selected Card")]
    [SerializeField]CardUI cardSelected;

    [Header("Button")]
    [SerializeField]
    Button SkipButton;

    [SerializeField]
    Button OKButton;

    [SerializeField]
    Button ReturnMinimizeButton;

    /// <summary>
    /// Read in Start. ClickCard restores it so the skip button no longer looks picked.
    /// </summary>
    private Color skipNormalColor;
    private bool skipButtonSelected;



    [Header("Wait coroutine")]
    bool choiceMade;

    public static ChoiceCardManager Instance { get; private set; }
    // Singleton

    CanvasGroup panelCg;

    void Awake()
    {
        // Set up singleton pattern
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Instance = this;
        }

        // The panel starts fully transparent and ignores input until FadeInPanel runs.
        panelCg = Panel.GetComponent<CanvasGroup>();
        panelCg.alpha = 0;
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
    }

    void Start()
    {
        skipNormalColor = SkipButton.colors.normalColor;
    }

    public IEnumerator ShowAndWait()
    {
        ResetChoiceState();
        //make panel active
        Panel.SetActive(true);

        //clean
        // Clear cards in NewCardContainer
        foreach (Transform child in NewCardContainer.transform)
        {
            // Destroy takes effect at the end of the frame, so for this frame the old children sit
            // alongside the new cards created below.
            GameObject.Destroy(child.gameObject);
        }

        // Clear cards in DestroyCardContainer
        foreach (Transform child in DestroyCardContainer.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        // Reset skip button
        var colors = SkipButton.colors;
        SkipButton.targetGraphic.color = colors.normalColor;
        UpdateOKButtonState();

        // Order matters: GenerateNewCardList reads nextRewardHasOneLessCard and
        // GenerateDestroyCardList clears it. Swapped, only the removal list would get the shorter
        // count.
        GenerateNewCardList();
        GenerateDestroyCardList();

        //make panel appear
        yield return FadeInPanel();

        //wait until choise is made
        yield return new WaitUntil(() => choiceMade);
    }

    IEnumerator FadeInPanel()
    {
        Panel.SetActive(true);
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;
        panelCg.alpha = 0;

        yield return panelCg
            .DOFade(1, 0.5f)
            .SetEase(Ease.OutSine)
            .WaitForCompletion();

        // Input is enabled only after the 0.5s fade has finished.
        panelCg.interactable = true;
        panelCg.blocksRaycasts = true;

    }
    IEnumerator FadeOutPanel(bool whithResetChoise = true)
    {
        panelCg.interactable = false;
        panelCg.blocksRaycasts = false;

        yield return panelCg
            .DOFade(0, 0.2f)
            .SetEase(Ease.InSine)
            .WaitForCompletion();

        // Minimize passes false, so the current selection and choice flag are kept until Maximize.
        if (whithResetChoise) ResetChoiceState();

        Panel.SetActive(false);
    }

    public void GenerateNewCardList()
    {

        //create a shuffled list of buildings
        List<BuildingData> shuffledBuildings = BuildingDatabase.Instance.buildings.ToList();
        // The shuffle works on a copy made by ToList, and the first cardRemains entries are
        // offered.
        GameRng.Shuffle(shuffledBuildings);

        //Number of cards according them to the reward has one less card
        int cardRemains = 5;
        if (TurnManager.Instance.nextRewardHasOneLessCard)
        {
            cardRemains--;
        }


        //Generate FiveCard according to the cardRemains
        for (int i = 0; i < cardRemains && i < shuffledBuildings.Count; i++)
        {
            // Each offered building gets a card instance created at runtime, so accepting one adds
            // that new object to the deck.
            CardBuildingResource newBuildingCard = ScriptableObject.CreateInstance<CardBuildingResource>();
            newBuildingCard.Init(shuffledBuildings[i]);




            GameObject cardUI = Instantiate(cardUIPrefab, NewCardContainer);
            CardUI script = cardUI.GetComponent<CardUI>();
            script.Populate(newBuildingCard);

            // The third card is dealt face down, and ResolveAddFlow flips it before adding it.
            // With fewer than three buildings, no card is face down.
            if (i == 2)
            {
                script.ShowFaceDownSelectable();
            }
            else
            {
                script.ShowFaceUp();
            }
            // Analytics: Track what building was offered as choice
            GameAnalyticsManager.Instance.TrackCardOffered(
                newBuildingCard.buildingData.buildingName,
                "reward"
            );

        }
    }

    [ContextMenu("GenerateDestroyCardList")]
    public void GenerateDestroyCardList()
    {

        //create a shuffled list of deck card
        List<CardBase> shuffledCards = DeckManager.Instance.GetAllCards(false, true);
        GameRng.Shuffle(shuffledCards);


        //Number of cards according them to the reward has one less card
        int cardRemains = 5;
        if (TurnManager.Instance.nextRewardHasOneLessCard)
        {
            cardRemains--;
            // The flag applies to one reward only and is cleared once both lists have used it.
            TurnManager.Instance.nextRewardHasOneLessCard = false;
        }


        //Generate FiveCard according to the cardRemains
        for (int i = 0; i < cardRemains && i < shuffledCards.Count; i++)
        {
            GameObject cardUI = Instantiate(cardUIPrefab, DestroyCardContainer);
            cardUI.GetComponent<CardUI>().Populate(shuffledCards[i]);
            cardUI.GetComponent<CardUI>().ShowFaceUp();
        }
    }

    public void ClickCard(CardUI cardUI)
    {
        // Uses Unity's object truth test, so a destroyed previous selection is skipped rather than
        // deselected.
        if (cardSelected)
            cardSelected.SetUnselectedEndTurnUI();

        cardSelected = cardUI;
        cardSelected.SetSelectedEndTurnUI();
        SkipButton.targetGraphic.color = skipNormalColor;
        skipButtonSelected = false;
        UpdateOKButtonState();
    }

    public void SkipButtonClick()
    {

        // Set before the 0.2s fade, so ShowAndWait resumes while the panel is still fading out.
        choiceMade = true;

        GameAnalyticsManager.Instance.TrackCardSkipped("reward");
        StartCoroutine(FadeOutPanel(true));
    }

    public void UpdateOKButtonState()
    {
        OKButton.interactable = cardSelected != null;
    }


    public void Ok()
    {
        CardDetails.Instance.Close();

        if (cardSelected == null)
            return;

        // Add or delete is decided by which container holds the selected card.
        if (cardSelected.transform.IsChildOf(NewCardContainer))
        {
            // Both buttons are disabled so that another click can't start a second flow.
            // ResetChoiceState enables them again on the next ShowAndWait.
            OKButton.interactable = false;
            SkipButton.interactable = false;
            StartCoroutine(ResolveAddFlow(cardSelected));
            GameAnalyticsManager.Instance.TrackCardChosen(
            cardSelected.Card.GetBuildingData().buildingName,
             "reward"
            );
        }
        else if (cardSelected.transform.IsChildOf(DestroyCardContainer))
        {
            OKButton.interactable = false;
            SkipButton.interactable = false;
            StartCoroutine(ResolveDeleteFlow(cardSelected));
            GameAnalyticsManager.Instance.TrackCardDeleted(
                cardSelected.Card.GetBuildingData().buildingName,
                "reward"
            );
        }
    }

    IEnumerator ResolveAddFlow(CardUI ui)
    {
        // Si elle est face down, qu’on la retourne d’abord
        if (ui.State == VisualState.FaceDownSelectable)
        {
            // Waits for the flip plus a 0.5s pause so the revealed building can be seen before it
            // is added.
            yield return ui.AnimationFlip(true); 
            yield return new WaitForSeconds(0.5f);
        }

        DeckManager.Instance.AddToDeck(ui.Card);

        ui.SendCardToDeckAnimation();
        yield return new WaitForSeconds(0.5f);
        DeckManager.Instance.UpdateNumberOfRemainingCardsDisplay();


        choiceMade = true;
        // The add path hides the panel at once, with no fade and no state reset. The reset happens
        // on the next ShowAndWait.
        Panel.SetActive(false);

    }

    IEnumerator ResolveDeleteFlow(CardUI ui)
    {
        // 1) Trouver si la carte est "active" (en main, visible)
        CardUI inHand = DeckManager.Instance.handCards
            .FirstOrDefault(h => h && h.Card == ui.Card);

        // 2) Déterminer la cible visuelle à animer
        CardUI targetCardUI = null;
        bool isTempClone = false;


        if (inHand != null)
        {
            // Cas simple : animer la vraie UI en main
            targetCardUI = inHand;
        }
        else if (DeckManager.Instance.deckCards.Contains(ui.Card))
        {
            // Elle est dans le pioche (pile du dessous)
            // On crée un clone visuel temporaire au dessus de la pile
            Vector3 startPos = DeckManager.Instance.deckArea.position;
            // Cards in the draw pile have no UI of their own, so a temporary clone is created at
            // the pile's position under Panel just for the animation.
            GameObject go = Instantiate(cardUIPrefab, startPos, Quaternion.identity, Panel.transform);
            CardUI clone = go.GetComponent<CardUI>();
            clone.Populate(ui.Card);
            clone.ShowFaceUp();


            targetCardUI = clone;
            isTempClone = true;
        }
        else if (DeckManager.Instance.discardedCards.Contains(ui.Card))
        {
            // Elle est en défausse
            Vector3 startPos = DeckManager.Instance.discardArea.position;
            GameObject go = Instantiate(cardUIPrefab, startPos, Quaternion.identity, Panel.transform);
            CardUI clone = go.GetComponent<CardUI>();
            clone.Populate(ui.Card);
            clone.ShowFaceUp();


            targetCardUI = clone;
            isTempClone = true;
        }

        // If the card is in none of the three collections, nothing is animated and the removal
        // steps below find nothing.
        if (targetCardUI != null)
            yield return targetCardUI.AnimateFlyToAndFade(DeleteTarget);

        if (inHand != null)
        {
            DeckManager.Instance.handCards.Remove(inHand);
            GameObject.Destroy(inHand.gameObject);
            DeckManager.Instance.RefreshHandCardsPosition();
        }

        // Each list is checked on its own, and Remove takes out only the first matching entry in
        // each list.
        if (DeckManager.Instance.deckCards.Contains(ui.Card))
        {
            DeckManager.Instance.deckCards.Remove(ui.Card);
        }
        if (DeckManager.Instance.discardedCards.Contains(ui.Card))
        {
            DeckManager.Instance.discardedCards.Remove(ui.Card);
        }


        DeckManager.Instance.UpdateNumberOfRemainingCardsDisplay();

        // Only a temporary clone is destroyed here. A hand card's UI was already destroyed above.
        if (isTempClone && targetCardUI != null)
            Destroy(targetCardUI.gameObject);



        

        // Set before the fade-out, so the waiting caller resumes during the 0.2s fade.
        choiceMade = true;
        yield return FadeOutPanel(true);
    }

    private void ResetChoiceState()
    {
        SkipButton.interactable = true;
        OKButton.interactable = false;
        choiceMade = false;
        skipButtonSelected = false;
        cardSelected = null;

        var colors = SkipButton.colors;
        SkipButton.targetGraphic.color = colors.normalColor;

        UpdateOKButtonState();
    }

    public void Minimize()
    {
        // Hides the panel but keeps the selection, and shows the button that brings the panel
        // back.
        ReturnMinimizeButton.gameObject.SetActive(true);
        CardDetails.Instance.Close();
        StartCoroutine(FadeOutPanel(false));
    }
    public void Maximize()
    {
        ReturnMinimizeButton.gameObject.SetActive(false);
        CardDetails.Instance.Close();
        // After restoring, the cards take input again only once the 0.5s fade has finished.
        StartCoroutine(FadeInPanel());
    }
}
