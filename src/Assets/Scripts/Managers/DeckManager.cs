/*
 * Manages the player's cards in three piles: the hand (spawned CardUI objects laid out around
 * handArea), and the deck and discard (CardBase lists). Draw methods take a CardBase out of
 * deckCards and pass it to AddCardToHand, which spawns its CardUI and lays the hand out again.
 * Discard coroutines move hand cards into discardedCards, while the refill and dump coroutines
 * move whole piles between deck and discard using short-lived face-down cards for the animation.
 * Most pile changes call UpdateNumberOfRemainingCardsDisplay to refresh the two counters. A pile
 * can also be shown in a browse panel, which switches GameManager to ViewDeck and restores the
 * earlier state when hidden.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeckManager : MonoBehaviour
{
    public static DeckManager Instance; // singleton

    [SerializeField]
    public List<CardUI> handCards = new List<CardUI>();

    [SerializeField]
    public List<CardBase> deckCards = new List<CardBase>();
    public List<CardBase> discardedCards = new List<CardBase>();

    public GameObject inventoryPanel;
    public GameObject cardUIPrefab;

    public float spacingHandCards = 160f;

    [Header("Display the Deck")]
    public GameObject deckPanel;
    public GameObject deckPanelBg;
    public GameObject deckPanelCloseButton;
    public GameObject deckPanelTitle;

    public GameObject mousePreviewBuilding;

    [Header("Remainign cards display")]
    public TextMeshProUGUI remainingCardsInDeck;
    public TextMeshProUGUI remainingCardsInDiscard;

    [Header("Areas")]
    public Transform handArea;

    public Transform drawHighlight;
    public Transform deckArea;
    public Transform discardArea;

    /// <summary>
    /// Scratch list reused by both hand-discard coroutines: it is cleared at their start and filled
    /// before any card leaves handCards, so the loops that remove cards never iterate the list they
    /// change.
    /// </summary>
    public List<CardUI> cardsToDiscard = new List<CardUI>();

    /// <summary>
    /// The state to go back to when the browse panel closes, read by HideDeckUiCo.
    /// </summary>
    private GameState gameStateBeforeDisplay;

    // " Perfect discard " help to count if the player discard his hand at the end of the turn
    public int LastDiscardedCount = 0;
    /// <summary>
    /// LastDiscardedCount keeps adding across calls of both discard coroutines and is not reset in
    /// this class; LastTurnAllHandWasDiscarded is only ever set to true here.
    /// </summary>
    public bool LastTurnAllHandWasDiscarded = false;

    /// <summary>
    /// A second instance destroys its own GameObject, so Instance keeps pointing at the first one
    /// that woke.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public void ShowDeck()
    {
        DisplayCardCollection(deckCards, "Deck");
    }

    public void ShowDiscard()
    {
        DisplayCardCollection(discardedCards, "Discard");
    }

    public void AddToDeck(CardBase card)
    {
        deckCards.Add(card);
        UpdateNumberOfRemainingCardsDisplay();
    }

    /// <summary>
    /// These wrappers only return the private coroutine; nothing runs until the caller passes it to
    /// StartCoroutine or yields it.
    /// </summary>
    public IEnumerator DiscardMarkedCardsWithDelay(float delayBetweenDiscards)
    {
        return DiscardMarkedCardsCoroutine(delayBetweenDiscards);
    }

    // Move the discard pile back into the deck with a delay
    public IEnumerator MoveCardFromDiscardToDeckWithDelay(float delayBetweenDiscards)
    {
        return MoveCardFromDiscardToDeckCoroutine(delayBetweenDiscards);
    }

    /// <summary>
    /// Each pass draws one card: when the deck is empty it first pulls the whole discard back in
    /// and shuffles, then draws with House preference. Example: deck 1, discard 4, count 3 draws
    /// the last deck card, refills 4, then draws 2 more.
    /// </summary>
    public IEnumerator DrawWithRefill(int count, float delayBetweenDraws)
    {
        for (int i = 0; i < count; i++)
        {
            // Automatically refill if needed
            if (deckCards.Count == 0)
            {
                // With both piles empty the loop ends early, so fewer than count cards may be
                // drawn.
                if (discardedCards.Count == 0)
                    yield break; // nothing to draw

                // Refill and shuffle to keep the deck random
                yield return RefillDeckFromDiscard(animate: true, perCardDelay: 0.3f);
                // The refill appends the discard in reverse order; the shuffle runs after it so
                // that order doesn't carry into the draws.
                GameRng.Shuffle(deckCards);
            }

            // Draw a card, a House first if there is one
            DrawCardPreferHouse();

            if (delayBetweenDraws > 0f)
                yield return new WaitForSeconds(delayBetweenDraws);
        }
    }

    /// <summary>
    /// Example: count 5 with a specific card and specificCount 2 draws that card up to twice while
    /// it is still in the deck, then 3 random cards.
    /// </summary>
    public IEnumerator DrawMultipleCards(int count, float delayBetweenDraws, CardBase specificCard = null, int specificCount = 1)
    {
        return DrawCardsWithOptionalFirst(specificCard, specificCount, count, delayBetweenDraws);
    }

    public void DestroyACardFromHand(CardUI sourceCard = null)
    {
        // Unity's bool operator is false for null and for an already destroyed object, so both
        // return here.
        if (!sourceCard) return;

        Destroy(sourceCard.gameObject);
        // Destroy takes effect at the end of the frame, so the card is taken out of handCards now
        // and the others are laid out at once.
        handCards.Remove(sourceCard);
        RefreshHandCardsPosition();
    }

    /// <summary>
    /// The hand is discarded before the deck is dumped, so afterwards every card is in
    /// discardedCards and the deck is empty.
    /// </summary>
    public IEnumerator ResetHandAndDeck()
    {
        yield return DiscardEntireHand(0.25f);
        yield return DumpDeckToDiscard(0.05f, animate: true);
    }

    public void UpdateNumberOfRemainingCardsDisplay()
    {
        remainingCardsInDeck.text = $"{deckCards.Count}";
        remainingCardsInDiscard.text = $"{discardedCards.Count}";
    }

    /// <summary>
    /// Joins hand (each CardUI's CardBase), deck and discard in that order. noHouse drops
    /// BuildingHouse cards, and orderByResourceLevel sorts by the highest output level.
    /// </summary>
    public List<CardBase> GetAllCards(bool noHouse = false, bool orderByResourceLevel = false)
    {
        IEnumerable<CardBase> allCards = handCards.Select(c => c.Card)
                                        .Concat(deckCards)
                                        .Concat(discardedCards);

        if (noHouse)
        {
            allCards = allCards.Where(card => card.cardType != CardBase.CardType.BuildingHouse);
        }

        if (orderByResourceLevel)
        {
            // OrderBy is a stable sort: cards that aren't CardBuildingResource, or have no
            // building data or outputs, get key 0, so they come first and keep their relative
            // order.
            allCards = allCards.OrderBy(card =>
            {
                if (card is CardBuildingResource building && building.buildingData != null && building.buildingData.outputResources != null && building.buildingData.outputResources.Length > 0)
                {
                    return building.buildingData.outputResources.Max(r => r.ResourceLevel);
                }
                return 0;
            });
        }

        return allCards.ToList();
    }

    public void DisplayCardCollection(List<CardBase> source, string title)
    {
        // The state is saved only when not already in ViewDeck, so opening Discard while Deck is
        // shown still restores the state from before the first opening.
        if (GameManager.Instance.gameState != GameState.ViewDeck) gameStateBeforeDisplay = GameManager.Instance.gameState;
        GameManager.Instance.ChangeState(GameState.ViewDeck);

        CardDetails.Instance.Close();

        // display bakcground panel
        deckPanelBg.SetActive(true);
        deckPanelCloseButton.SetActive(true);
        deckPanelTitle.gameObject.SetActive(true);

        deckPanelTitle.GetComponent<TextMeshProUGUI>().text = title;

        // Display deck panel
        deckPanel.SetActive(true);

        // clear grid
        foreach (Transform child in deckPanel.transform)
        {
            // Old cards are destroyed only at the end of the frame, so for that frame they sit in
            // the grid beside the new ones.
            UnityEngine.Object.Destroy(child.gameObject);
        }
        // A null source still opens the panel with its title and an empty grid.
        if (source != null)
        {
            foreach (CardBase card in source)
            {
                GameObject cardGO = Instantiate(cardUIPrefab, deckPanel.transform);
                CardUI cardUI = cardGO.GetComponent<CardUI>();
                cardUI.Populate(card);
                cardUI.ShowFaceUp();
            }
        }
    }

    public void HideDeckUi()
    {
        StartCoroutine(HideDeckUiCo());
    }

    /// <summary>
    /// Converts the mouse position to world space and sets z to 0 so the preview sprite lies on the
    /// z = 0 plane, then asks MapManager to highlight where this building can go.
    /// </summary>
    public void SelectBuildingToBuild(BuildingData buildingData)
    {
        Vector3 mouseScreenPosition = Input.mousePosition;
        Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(mouseScreenPosition);
        mouseWorldPosition.z = 0;

        mousePreviewBuilding.transform.position = mouseWorldPosition;
        mousePreviewBuilding.SetActive(true);

        mousePreviewBuilding.GetComponent<SpriteRenderer>().sprite = buildingData.buildingIcon;

        MapManager.Instance.HighlightPossibleBuildingLocation(buildingData);
    }

    // Pass a specific card to draw a particular card.
    public void DrawCard(CardBase specific = null)
    {
        // A specific card must already be in the deck (IndexOf uses Equals); when it isn't there,
        // nothing is drawn and there is no random fallback.
        if (deckCards.Count == 0) return;

        if (specific != null)
        {
            int idx = deckCards.IndexOf(specific);
            if (idx < 0) return;

            CardBase chosen = deckCards[idx];
            deckCards.RemoveAt(idx);
            UpdateNumberOfRemainingCardsDisplay();

            AddCardToHand(chosen);
            return;
        }
        DrawCardRandom();
    }

    public void DrawCardRandom()
    {
        // Takes the card at a GameRng index out of the deck and hands it to AddCardToHand.
        if (deckCards.Count == 0) return;

        int i = GameRng.Next(deckCards.Count);
        CardBase chosen = deckCards[i];
        deckCards.RemoveAt(i);
        UpdateNumberOfRemainingCardsDisplay();

        AddCardToHand(chosen);
    }

    public void DrawCardPreferHouse()
    {
        if (deckCards.Count == 0) return;

        // Try to find a House in deck
        int idx = deckCards.FindIndex(c => c.cardType == CardBase.CardType.BuildingHouse);

        CardBase chosen;
        // FindIndex returns the first House in list order, so while the deck holds any House the
        // draw is not random.
        if (idx >= 0)
        {
            chosen = deckCards[idx];
            deckCards.RemoveAt(idx);
        }
        else
        {
            // No House available → draw random (deterministic)
            int i = GameRng.Next(deckCards.Count);
            chosen = deckCards[i];
            deckCards.RemoveAt(i);
        }

        UpdateNumberOfRemainingCardsDisplay();
        AddCardToHand(chosen);
    }

    /// <summary>
    /// Spawns the card at deckArea and centres the hand around handArea. Example: spacing 160 at
    /// 1920 wide gives 160; with 3 cards totalWidth = 320 and startX = -160, so the x offsets are
    /// -160, 0 and 160.
    /// </summary>
    private void AddCardToHand(CardBase card)
    {
        GameObject cardGO = Instantiate(cardUIPrefab, inventoryPanel.transform);
        CardUI cardUi = cardGO.GetComponent<CardUI>();
        cardGO.transform.position = deckArea.position; // starting position
        cardUi.Populate(card);

        handCards.Add(cardUi);

        float scaledSpacingHandCards = GetScaledCardSpacing(spacingHandCards);

        float totalWidth = (handCards.Count - 1) * scaledSpacingHandCards;
        float startX = -totalWidth / 2f;

        for (int i = 0; i < handCards.Count; i++)
        {
            Vector3 posInHand = handArea.position + new Vector3(startX + i * scaledSpacingHandCards, 0f, 0f);

            // Highlight effect
            if (i == handCards.Count - 1) // the one you just drew
            {
                handCards[i].DrawCardAnimation(drawHighlight.transform.position, posInHand);
            }
            else
            {
                handCards[i].Move(posInHand);
            }
        }
    }

    /// <summary>
    /// Uses the same centred layout as AddCardToHand, but every card just moves; it runs after any
    /// removal so the hand closes the gap.
    /// </summary>
    public void RefreshHandCardsPosition()
    {
        float scaledSpacingHandCards = GetScaledCardSpacing(spacingHandCards);

        for (int i = 0; i < handCards.Count; i++)
        {
            float totalWidth = (handCards.Count - 1) * scaledSpacingHandCards;
            float startX = -totalWidth / 2f;

            Vector3 posInHand = handArea.position + new Vector3(startX + i * scaledSpacingHandCards, 0f, 0f);
            handCards[i].Move(posInHand);
        }
    }

    /// <summary>
    /// Moves every hand card to the discard one at a time, waiting perCardDelay after each; a delay
    /// of 0 or less moves them all in the same frame.
    /// </summary>
    public IEnumerator DiscardEntireHand(float perCardDelay = 0.25f)
    {
        cardsToDiscard.Clear();
        cardsToDiscard.AddRange(handCards);

        LastDiscardedCount += cardsToDiscard.Count;

        foreach (CardUI card in cardsToDiscard)
        {
            handCards.Remove(card);
            card.SendCardToDiscardAnimation(0.5f);
            RefreshHandCardsPosition();
            // Cards are set back to idle before entering the discard, so a later hand does not
            // start with the old mark.
            card.Card.cardState = CardBase.CardState.idle;
            discardedCards.Add(card.Card);

            UpdateNumberOfRemainingCardsDisplay();
            if (perCardDelay > 0f) yield return new WaitForSeconds(perCardDelay);
        }
    }

    // Animate deck cards going to the discard pile (top-of-deck first).
    public IEnumerator DumpDeckToDiscard(float perCardDelay = 0.05f, bool animate = true)
    {
        while (deckCards.Count > 0)
        {
            CardBase card = deckCards[deckCards.Count - 1];
            deckCards.RemoveAt(deckCards.Count - 1);

            // When the prefab or either area is missing, the card is moved with no animation.
            if (animate && cardUIPrefab && deckArea && discardArea)
            {
                GameObject ghost = Instantiate(cardUIPrefab, deckArea.position, Quaternion.identity, discardArea);
                CardUI ghostUI = ghost.GetComponent<CardUI>();
                ghostUI.Populate(card);
                ghostUI.ShowFaceDown();

                ghostUI.SendCardToDiscardAnimation(0.5f);

                if (perCardDelay > 0f) yield return new WaitForSeconds(perCardDelay);

                Destroy(ghost);
            }

            discardedCards.Add(card);

            UpdateNumberOfRemainingCardsDisplay();
            if (perCardDelay > 0f) yield return new WaitForSeconds(perCardDelay);
        }
    }


    // Take discard pile and put it back into the deck.
    public IEnumerator RefillDeckFromDiscard(bool animate, float perCardDelay)
    {
        // We’ll move from the end to keep order natural
        while (discardedCards.Count > 0)
        {
            // Removing from the end and appending reverses the order: discard [A, B, C] becomes
            // deck [C, B, A].
            int last = discardedCards.Count - 1;
            CardBase card = discardedCards[last];
            discardedCards.RemoveAt(last);

            if (animate)
            {
                // spawn a ghost to animate movement back to deck
                GameObject ghost = Instantiate(cardUIPrefab, discardArea);
                CardUI ghostUI = ghost.GetComponent<CardUI>();
                ghostUI.Populate(card);
                ghostUI.ShowFaceDown();

                ghostUI.SendCardToDeckAnimation(0.5f);

                if (perCardDelay > 0f) yield return new WaitForSeconds(perCardDelay);

                UpdateNumberOfRemainingCardsDisplay();

                Destroy(ghost);
            }

            deckCards.Add(card);
        }
    }

    private IEnumerator HideDeckUiCo()
    {
        // Waits one frame before hiding anything.
        yield return null;

        deckPanel.SetActive(false);

        deckPanelBg.SetActive(false);
        deckPanelCloseButton.SetActive(false);

        deckPanelTitle.gameObject.SetActive(false);

        // clear deck panel
        foreach (Transform child in deckPanel.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        // Goes back to the state saved in DisplayCardCollection; the browse panel's clearing and
        // the CardDetails close both happen first.
        GameManager.Instance.ChangeState(gameStateBeforeDisplay);

        CardDetails.Instance.Close();
    }

    private IEnumerator DiscardMarkedCardsCoroutine(float delay)
    {
        cardsToDiscard.Clear();

        // The hand size is captured before any removal for the full-discard test. Example:
        // LastDiscardedCount 0, 5 cards all marked gives 5 == 5, so the flag becomes true; an
        // empty hand never sets it.
        int handCountBeforeDiscard = handCards.Count;

        // Marked cards are collected first because removing from handCards inside a foreach over
        // it would throw.
        foreach (CardUI card in handCards)
        {
            if (card.Card.cardState == CardBase.CardState.toDiscard)
            {
                cardsToDiscard.Add(card);
            }
        }

        LastDiscardedCount += cardsToDiscard.Count;
        if (LastDiscardedCount == handCountBeforeDiscard && handCountBeforeDiscard > 0)
            LastTurnAllHandWasDiscarded = true;

        foreach (CardUI card in cardsToDiscard)
        {
            GameAnalyticsManager.Instance.TrackCardDiscarded(card.Card.GetBuildingData().buildingName, "end_turn");

            handCards.Remove(card);
            card.SendCardToDiscardAnimation(0.5f);
            RefreshHandCardsPosition();
            card.Card.cardState = CardBase.CardState.idle;
            discardedCards.Add(card.Card);
            yield return new WaitForSeconds(delay);
            // The counters refresh after the wait, so the shown numbers trail the lists by one
            // delay.
            UpdateNumberOfRemainingCardsDisplay();
        }
    }

    private IEnumerator MoveCardFromDiscardToDeckCoroutine(float delay)
    {
        // Iterates a copy so cards can be removed from discardedCards in the loop; unlike
        // RefillDeckFromDiscard, the deck receives them in the discard's order.
        List<CardBase> discardedSnapshot = discardedCards.ToList();

        foreach (CardBase cardBase in discardedSnapshot)
        {
            discardedCards.Remove(cardBase);
            GameObject ghost = Instantiate(cardUIPrefab, discardArea.transform);
            CardUI cardUi = ghost.GetComponent<CardUI>();
            cardUi.transform.position = deckArea.position; // starting position
                                                           // populate ghost with same card data if needed
            cardUi.Populate(cardBase);
            cardUi.ShowFaceDown();

            cardUi.SendCardToDeckAnimation(0.5f);

            deckCards.Add(cardUi.Card);

            yield return new UnityEngine.WaitForSeconds(delay);
            UpdateNumberOfRemainingCardsDisplay();
        }
    }

    /// <summary>
    /// Draws the specific card up to specificCount times, stopping once the deck no longer holds
    /// it, then fills the rest of totalCount randomly.
    /// </summary>
    private IEnumerator DrawCardsWithOptionalFirst(CardBase specificCard, int specificCount, int totalCount, float delay)
    {
        int drawn = 0;

        if (specificCard != null)
        {
            for (int i = 0; i < specificCount; i++)
            {
                if (!deckCards.Contains(specificCard)) break;
                DrawCard(specificCard);
                drawn++;
                yield return new WaitForSeconds(delay);
            }
        }

        // Draw the remaining randomly
        int remaining = totalCount - drawn;
        // When drawn exceeds totalCount, remaining is negative and no random draws happen; a
        // random draw on an empty deck draws nothing but still waits the delay.
        for (int i = 0; i < remaining; i++)
        {
            DrawCardRandom();
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Scales spacing linearly with screen width against a 1920 reference: 160 at 1280 wide gives
    /// about 106.7.
    /// </summary>
    private float GetScaledCardSpacing(float baseSpacing, float referenceWidth = 1920f)
    {
        float screenWidth = Screen.width;
        float scaleRatio = screenWidth / referenceWidth;
        return baseSpacing * scaleRatio;
    }

    public bool IsEntireHandMarkedForDiscard()
    {
        // All returns true for an empty sequence, so an empty hand is checked first and counts as
        // not fully marked.
        if (handCards.Count == 0) return false;

        return handCards.All(c => c.Card.cardState == CardBase.CardState.toDiscard);
    }

    public bool NoCardsMarkedForDiscard()
    {
        // Unlike the check above, an empty hand returns true here.
        return handCards.All(c => c.Card.cardState != CardBase.CardState.toDiscard);
    }

    public int GetTotalCardCount()
    {
        return handCards.Count + deckCards.Count + discardedCards.Count;
    }
}
