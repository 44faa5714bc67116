/*
 * Deals building cards into a centered carousel row and a separate house row. Each card is created
 * from a prefab at the deck, the newest card animates in from the highlight point, and earlier
 * cards slide to their new slots. Rerolling swaps the contents of every non-frozen carousel card
 * in place with a DOTween down-and-back move. Replacements come from TurnManager, and when none of
 * them fits on the map, one placeable building is forced into the first slot. Freezing is
 * exclusive: toggling a card first unfreezes every other carousel card. The coroutines wait fixed
 * times so callers can sequence deals.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class CarouselManager : MonoBehaviour
{
    public static CarouselManager Instance;
    [Header("Carousel config")]
    [SerializeField] private int carouselSize = 4;
    [SerializeField] private int maxFrozenCards = 1;
    [Header("Areas")]
    public Transform carouseldArea;
    public Transform drawHighlight;
    public Transform deckArea;
    [SerializeField] private float spacingHandCards = 160f;
    [SerializeField] public List<CardUI> carouselCards = new List<CardUI>();
    [Header("House")]
    [SerializeField] private Transform houseArea;
    [SerializeField] public List<CardUI> housesCards = new List<CardUI>();
    public GameObject cardUIPrefab;

    private void Awake()
    {
        // A second instance destroys its own GameObject so the static Instance keeps pointing at
        // the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
    private void Start()
    {
    }

    /// <summary>
    /// Draws the house card held by TurnManager, then holds the caller for one second. With no
    /// house card it logs an error and ends without waiting.
    /// </summary>
    public IEnumerator DrawHouseWithWaitingTime()
    {
        CardBuildingHouse houseCard = TurnManager.Instance.houseCard;
        if (houseCard == null)
        {
            Debug.LogError("[CarouselManager] TurnManager.Instance.houseCard est NULL, impossible de draw la house.");
            yield break;
        }

        DrawHouse(houseCard);

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Deals the cards in array order with a one-second pause after each draw, including the last.
    /// An empty array finishes at once.
    /// </summary>
    public IEnumerator DrawCardsWithWaitingTime(CardBase[] cards)
    {
        foreach (CardBase c in cards)
        {
            DrawCardToCarousel(c);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The new card is parented under the carousel area, but its target positions are laid out
    /// around houseArea.
    /// </summary>
    private void DrawHouse(CardBase card)
    {
        // Drops entries whose GameObject was destroyed (Unity null) so they neither widen the
        // layout nor get moved.
        housesCards.RemoveAll(c => c == null);

        CardUI cardUI = Instantiate(cardUIPrefab, carouseldArea.transform).GetComponent<CardUI>();
        cardUI.transform.position = deckArea.position;
        cardUI.Populate(card);
        housesCards.Add(cardUI);

        float scaledCardSpacing = GetScaledCardSpacing(spacingHandCards);
        // Centers the row on the area. With 3 cards and spacing 160 at 1920 wide, startX is -160,
        // so the cards sit at -160, 0 and +160.
        float startX = -((housesCards.Count - 1) * scaledCardSpacing) / 2;
        for (int i = 0; i < housesCards.Count; i++)
        {
            Vector3 targetPos = houseArea.position + new Vector3(startX + i * scaledCardSpacing, 0f, 0f);
            // Only the newly added last card plays the draw animation from the highlight point.
            // The earlier cards just shift to their new slots.
            if (i == housesCards.Count - 1)
            {
                housesCards[i].DrawCardAnimation(drawHighlight.transform.position, targetPos);
            }
            else
            {
                housesCards[i].Move(targetPos); // decalage sans animation pour les autres cartes de la main
            }
        }
    }

    public void DrawCardToCarousel(CardBase card)
    {
        Debug.Log("DrawCardToCarousel");
        Debug.Log(card);
        CardUI cardUI = Instantiate(cardUIPrefab, carouseldArea.transform).GetComponent<CardUI>();
        cardUI.transform.position = deckArea.position;
        cardUI.Populate(card);
        cardUI.isCarouselCard = true;
        // Only building-resource cards are reported to analytics, tagged as a carousel draw.
        CardBuildingResource br = card as CardBuildingResource;
        if (br != null) {
            GameAnalyticsManager.Instance.TrackCardOffered(
           br.buildingData.buildingName, "carousel_draw");}
        carouselCards.Add(cardUI);

        float scaledCardSpacing = GetScaledCardSpacing(spacingHandCards);
        float startX = -((carouselCards.Count - 1) * scaledCardSpacing) / 2;
        for (int i = 0; i < carouselCards.Count; i++)
        {
            Vector3 targetPos = carouseldArea.position + new Vector3(startX + i * scaledCardSpacing, 0f, 0f);
            if (i == carouselCards.Count - 1)
            {
                carouselCards[i].DrawCardAnimation(drawHighlight.transform.position, targetPos);
            }
            else
            {
                carouselCards[i].Move(targetPos); // decalage sans animation pour les autres cartes de la main
            }
        }
    }

    private float GetScaledCardSpacing(float baseSpacing, float referenceWidth = 1920f)
    {
        // Screen.width is divided by a float so the ratio is not truncated. At 1280 wide, a base
        // spacing of 160 becomes about 106.7.
        float scaleFactor = Screen.width / referenceWidth;
        return baseSpacing * scaleFactor;
    }

    public void ToggleFreezeExclusive(CardUI clickedCard)
    {
        // Null cards and cards not in the carousel list are ignored.
        if (clickedCard == null) return;
        if (!carouselCards.Contains(clickedCard)) return;

        // The frozen state is read before everything is unfrozen. Clicking the frozen card
        // therefore only unfreezes it, while clicking another card moves the freeze to that card.
        bool wasFrozen = clickedCard.Card != null && clickedCard.Card.cardState == CardBase.CardState.frozen;

        foreach (var cUI in carouselCards)
            cUI.Unfreeze();

        if (!wasFrozen)
            clickedCard.Freeze();
    }

    /// <summary>
    /// Asks TurnManager for count cards. If the map is ready and none of them can be placed
    /// anywhere, all buildings are shuffled and the first card is overwritten with a new instance
    /// of the first building that has a valid placement. If the map is not ready or no building
    /// fits, the raw draw is returned.
    /// </summary>
    private CardBase[] GetNewCarouselCardsEnsuringPlayable(int count)
    {
        if (MapManager.Instance == null || MapManager.Instance.graph == null)
        {
            Debug.LogWarning("[Carousel] MapManager pas prêt, RNG brute.");
            return TurnManager.Instance.GetCarouselCards(count);
        }

        CardBase[] cards = TurnManager.Instance.GetCarouselCards(count);
        // Null or empty draws are returned unchanged, since there is no slot 0 to overwrite.
        if (cards == null || cards.Length == 0) return cards;

        // One placeable card is enough to keep the raw draw.
        if (cards.Any(c => IsCardPlayableOnMap(c)))
            return cards;

        List<BuildingData> candidates = BuildingDatabase.Instance.buildings.Where(b => b != null).ToList();
        // Shuffling makes the forced building random among the placeable ones rather than always
        // the earliest in the database.
        GameRng.Shuffle(candidates);

        foreach (BuildingData bd in candidates)
        {
            if (MapManager.Instance.HasAnyValidPlacement(bd))
            {
                CardBuildingResource forced = ScriptableObject.CreateInstance<CardBuildingResource>();
                forced.Init(bd);
                cards[0] = forced;
                Debug.Log("[Carousel] Injection d'une carte posable (anti soft-lock).");
                return cards;
            }
        }

        Debug.LogWarning("[Carousel] Aucun bâtiment posable trouvé, on garde la RNG brute.");
        return cards;
    }

    /// <summary>
    /// Collects the carousel cards that are not frozen, skipping null entries. Each one gets a
    /// staggered sequence: wait i*0.08 s, move away over 0.8 s, swap in the new card face up in
    /// idle state, hold 0.1 s, then return over 0.8 s.
    /// </summary>
    public IEnumerator RerollNonFrozenCardsInPlace()
    {
        List<CardUI> toReroll = new List<CardUI>();
        foreach (var cUI in carouselCards)
        {
            if (cUI == null || cUI.Card == null) continue;
            if (cUI.Card.cardState != CardBase.CardState.frozen)
                toReroll.Add(cUI);
        }
        if (toReroll.Count == 0) yield break;

        float flipDur = 0.8f;
        float dealDelayStep = 0.08f;
        float holdTime = 0.1f;

        // newCards is indexed by position, so it must hold at least toReroll.Count entries.
        CardBase[] newCards = GetNewCarouselCardsEnsuringPlayable(toReroll.Count);

        for (int i = 0; i < toReroll.Count; i++)
        {
            CardUI ui = toReroll[i];
            CardBase nextCard = newCards[i];
            // The rest position is captured before any tween starts, so each card returns to where
            // it was.
            Vector3 rest = ui.transform.position;
            float moveUpDist = Screen.height * 0.6f;
            // The card travels down by 60% of the screen height before its contents are swapped.
            Vector3 up = rest + Vector3.down * moveUpDist;

            ui.isCarouselCard = true;

            Sequence seq = DOTween.Sequence();

            seq.AppendInterval(i * dealDelayStep);
            seq.Append(ui.transform.DOMove(up, flipDur).SetEase(Ease.InOutQuad));
            // The swap runs in a callback while the card is away from its rest position, so the
            // content change is not visible in place.
            seq.AppendCallback(() =>
            {
                ui.Populate(nextCard);
                nextCard.cardState = CardBase.CardState.idle;

                CardBuildingResource br = nextCard as CardBuildingResource;
                if (br != null)
                    GameAnalyticsManager.Instance.TrackCardOffered(
                        br.buildingData.buildingName, "carousel_reroll");

                ui.ShowFaceUp();
            });
            seq.AppendInterval(holdTime);
            seq.Append(ui.transform.DOMove(rest, flipDur).SetEase(Ease.OutQuad));
        }

        // Waits until the last card's sequence ends. With 3 cards this is 2*0.08 + 0.8 + 0.1 + 0.8
        // = 1.86 s, plus a 0.1 s margin.
        float totalTime = (toReroll.Count - 1) * dealDelayStep + flipDur + holdTime + flipDur;
        yield return new WaitForSeconds(totalTime + 0.1f);
    }

    private bool IsCardPlayableOnMap(CardBase card)
    {
        // Only building-resource cards that have building data count as playable, and only when
        // MapManager exists.
        CardBuildingResource br = card as CardBuildingResource;
        if (br == null) return false;

        BuildingData bd = br.GetBuildingData();
        if (bd == null) return false;
        if (MapManager.Instance == null) return false;

        return MapManager.Instance.HasAnyValidPlacement(bd);
    }

    public bool NoCardsMarkedForFrozen()
    {
        // Returns true when no carousel card is frozen. An empty carousel also returns true.
        return carouselCards.All(c => c.Card.cardState != CardBase.CardState.frozen);
    }
}
