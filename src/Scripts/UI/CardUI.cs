/*
 * Shows one card in the UI and reacts to input and animation requests for it. Populate binds a
 * CardBase and draws the card back. The three Show methods go through ApplyState, which hides
 * every child element and then redraws the card for the new VisualState, including the outline
 * colour. Pointer handlers branch on GameManager's gameState: they scale the card on hover, show
 * details through CardDetails, or pass the card to MapClickHandler/DeckManager or
 * ChoiceCardManager. DOTween sequences move, flip, fade and destroy the card. originalY is shared
 * by Freeze, Move, DrawCardAnimation and ResetYPosition so the card can return to its resting
 * height.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization;

public class CardUI : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, ILocalizedUI
{
    public CardBase Card; // CardBase is a class for the logic of cards, It's taking the card type that you want to show

    [Header("Reference")]
    public GameObject IconReference;
    public GameObject TextReference;
    public GameObject QuestionMarkReference;
    /// <summary>
    /// Fetched or created in Awake; OnDestroy and AnimateFlyToAndFade look the component up again
    /// instead of reading this field.
    /// </summary>
    private CanvasGroup cg;

    [Header("Outline")]
    public Outline OutlineReference; // It's referenced to change the color to a outline of a card when it's idle

    [Header("Construction nodes")]
    public GameObject mainNode; // Shows the tile that the building can be built on
    /// <summary>
    /// Enabled only when the building requires exactly one neighbour tile type.
    /// </summary>
    public GameObject neighborNode;

    /// <summary>
    /// Used by DrawCardAnimation's first leg, AddACardDirectToHandAnimation and Move.
    /// </summary>
    public float moveDuration = 0.5f;
    public float scaleUpDuration = 0.3f;
    /// <summary>
    /// Peak scale reached while a drawn card pauses at scaleUpPosition.
    /// </summary>
    public float scaleCardFactor = 2;

    [Header("Internal Information")]
    [SerializeField] private float originalY;
    /// <summary>
    /// Set only by Freeze, so later freezes don't capture an already raised Y.
    /// </summary>
    [SerializeField] private bool originalYInitialized = false;

    [Header("State")]
    [SerializeField] private VisualState state = VisualState.FaceDown;

    [Header("Selection")]
    [SerializeField] private bool selectedInEndTurn = false;
    public bool isCarouselCard = false; // Flag used by CarouselManager


    /// <summary>
    /// Indexed by ResourceLevel - 1, so level 1 uses element 0.
    /// </summary>
    public  List<Color> rarityColors = new List<Color> ();
    private Image cardImage;

    public VisualState State => state;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        if (cg == null)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
        }
        // Cached for Freeze and Unfreeze, which recolour the card background directly.
        cardImage = GetComponent<Image>();
    }

    private void OnDestroy()
    {
        Debug.Log("[CardUI] OnDestroy called on " + gameObject.name);
        // kills (stops if it performs) a tween associated with the cardView
        // When destroying cardView GameObject
        transform.DOKill();

        // Kill Image, Text tween
        var canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            // Stops fades started by AnimateFlyToAndFade, whose tween target is this CanvasGroup
            // rather than the transform.
            DOTween.Kill(canvasGroup);
        }

        // Kill tween for children (e.g. Question Mark)
        if (QuestionMarkReference != null)
        {
            var qmGroup = QuestionMarkReference.GetComponent<CanvasGroup>();
            if (qmGroup != null)
            {
                DOTween.Kill(qmGroup);
            }
        }
    }

    #region Construct Game Object
    /// <summary>
    /// Binds the card and draws it as a card back without changing state. The outline is updated
    /// only if state is already FaceUp. QuestionMarkReference is not touched here.
    /// </summary>
    public void Populate(CardBase card)
    {
        Card = card;

        GetComponent<Image>().color = Constants.COLOR_BACK_CARD;
        RefreshLocalizedTexts();

        // The icon sprite is set once here while hidden, so DrawFaceUpStateCard only has to toggle
        // visibility.
        IconReference.GetComponent<Image>().sprite = card.GetIcon();

        TextReference.SetActive(false);
        IconReference.SetActive(false);
        mainNode.SetActive(false);
        neighborNode.SetActive(false);

        setIdleBorderColor();
    }

    /// <summary>
    /// Uses the card's GetName() as the entry key in the "cards" string table. A missing card, text
    /// object or TMP component logs a warning and leaves the text unchanged.
    /// </summary>
    public void RefreshLocalizedTexts()
    {
        if (Card == null)
        {
            Debug.LogWarning("[CardUI] Card est null dans RefreshLocalizedTexts.");
            return;
        }

        if (TextReference == null)
        {
            Debug.LogWarning("[CardUI] TextReference est null sur " + gameObject.name);
            return;
        }

        var tmpText = TextReference.GetComponent<TextMeshProUGUI>();
        if (tmpText == null)
        {
            Debug.LogWarning("[CardUI] Aucun TextMeshProUGUI sur TextReference (" + TextReference.name + ")");
            return;
        }

        tmpText.text = LocalizationSettings.StringDatabase.GetLocalizedString(
            new TableReference("cards"),
            new TableEntryReference(Card.GetName()));
    }

    /// <summary>
    /// Acts only for a face-up building with at least one output resource and otherwise leaves the
    /// outline as it is. The face-down draw methods disable it themselves.
    /// </summary>
    private void setIdleBorderColor()
    {
        BuildingData buildingData = Card.GetBuildingData();

        // Make sure the building card have an output resources and is face up
        if (buildingData != null && buildingData.outputResources != null && buildingData.outputResources.Length > 0 && state == VisualState.FaceUp)
        {
            OutlineReference.enabled = true;

            // We set that the outline of the building card always represent the most important ressources that it generates
            int maxResourceLevel = buildingData.outputResources[0].ResourceLevel;

            // Example: ResourceLevel 2 with three colours uses rarityColors[1]. A level of 0 or 4
            // leaves the outline enabled with its previous colour.
            if (maxResourceLevel > 0 && maxResourceLevel <= rarityColors.Count) // We avoid some index error
            {
                OutlineReference.effectColor = rarityColors[maxResourceLevel - 1];
            }
        }
    }

    [ContextMenu("Show FaceUp")]
    public void ShowFaceUp() => ApplyState(VisualState.FaceUp);

    [ContextMenu("Show FaceDown")]
    public void ShowFaceDown() => ApplyState(VisualState.FaceDown);

    [ContextMenu("Show FaceDownSelectable")]
    public void ShowFaceDownSelectable() => ApplyState(VisualState.FaceDownSelectable);

    /// <summary>
    /// Each state change starts from a blank card: all optional elements are hidden, and the draw
    /// method re-enables only what the new state shows.
    /// </summary>
    private void ApplyState(VisualState newState)
    {
        state = newState;

        TextReference.SetActive(false);
        IconReference.SetActive(false);
        mainNode.SetActive(false);
        neighborNode.SetActive(false);
        QuestionMarkReference.SetActive(false);

        // Runs after state is assigned so FaceUp enables the outline. The face-down draws then
        // switch it off again.
        setIdleBorderColor();

        switch (state)
        {
            case VisualState.FaceUp:
                DrawFaceUpStateCard();
                break;
            case VisualState.FaceDown:
                DrawFaceDownStateCard();
                break;
            case VisualState.FaceDownSelectable:
                DrawFaceDownSelectableStateCard();
                break;
        }
    }

    private void DrawFaceUpStateCard()
    {
        // Reseting the rotation to avoid overlapping Icons
        transform.rotation = Quaternion.Euler(Vector3.zero);
        GetComponent<Image>().color = Card.GetBackgroundColor();
        TextReference.SetActive(true);
        IconReference.SetActive(true);

        BuildingData buildingData = Card.GetBuildingData();

        if (buildingData != null)
        {
            mainNode.SetActive(true);

            // allowedTileTypes is used directly as the sprite key, so this branch needs it to name
            // a single type. Any other count, including zero, shows the All sprite.
            if (buildingData.CountAllowedTileTypes() == 1)
            {
                // Si un seul type, afficher son sprite
                mainNode.GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[buildingData.allowedTileTypes];
            }
            else
            {
                // Sinon +
                mainNode.GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[TileType.All];
            }

            // Sets the neighbor Tile required
            if (buildingData.CountRequiredNeighborTileType() == 1)
            {
                // Otherwise the neighbour node stays hidden from ApplyState.
                neighborNode.SetActive(true);

                neighborNode.GetComponent<Image>().sprite = TileDatabase.Instance.tilesSprites[buildingData.requiredNeighborTileType];
            }
        
            // Sets the Border Color image
            setIdleBorderColor();
        }
    }

    private void DrawFaceDownStateCard()
    {
        GetComponent<Image>().color = Constants.COLOR_BACK_CARD;
        // Disabled here because setIdleBorderColor never turns the outline off for non-face-up
        // cards.
        OutlineReference.enabled = false;
    }

    private void DrawFaceDownSelectableStateCard()
    {
        GetComponent<Image>().color = Constants.COLOR_BACK_CARD;
        QuestionMarkReference.SetActive(true);
        OutlineReference.enabled = false;
    }

    #endregion Construct Game Object

    /// <summary>
    /// Keeps x and z and uses whatever originalY last held, so the result depends on which of
    /// Freeze, Move or DrawCardAnimation ran last.
    /// </summary>
    public void ResetYPosition()
    {
        transform.position = new Vector3(transform.position.x, originalY, transform.position.z);
    }


    #region Player Input

    #region Mouse

    /// <summary>
    /// During ChoiceCardUI, cards under handArea (IsChildOf also matches deeper descendants) ignore
    /// clicks. Only cards outside the hand, such as the offered choices, respond.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Prevent card interaction if in ChoiceCardUI and card is in hand
        if (GameManager.Instance.gameState == GameState.ChoiceCardUI && transform.IsChildOf(DeckManager.Instance.handArea))
            return;

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            LeftClick();
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            RightClick();
        }
    }

    /// <summary>
    /// MerchantUI reuses the view-deck handling, which only shows details. In Idle the coroutine
    /// reaches its yield break on the first step, so all its work finishes inside this call.
    /// </summary>
    public void LeftClick()
    {
        Debug.Log("LeftClick");
        switch (GameManager.Instance.gameState)
        {
            case GameState.ViewDeck:
                LeftClick_HandleViewDeck();
                break;

            case GameState.MerchantUI:
                LeftClick_HandleViewDeck();
                break;

            case GameState.Idle:
                StartCoroutine(LeftClick_HandleIdle());
                break;

            case GameState.ChoiceCardUI:
                LeftClick_HandleEndTurn();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Reacts only in Idle, ChoiceCardUI and BeginYearUI. Plain face-down cards never grow, and
    /// face-down selectable cards grow without showing details.
    /// </summary>
    public void OnPointerEnter(PointerEventData _)
    {
        if (GameManager.Instance.gameState != GameState.Idle && GameManager.Instance.gameState != GameState.ChoiceCardUI && GameManager.Instance.gameState != GameState.BeginYearUI) return;

        switch (state)
        {
            case VisualState.FaceUp:
                transform.DOScale(1.08f, 0.1f).SetEase(Ease.OutSine);
                Hover();
                break;
            case VisualState.FaceDownSelectable:
                transform.DOScale(1.08f, 0.1f).SetEase(Ease.OutSine);
                break;
        }
    }

    /// <summary>
    /// A card selected in the end-turn choice keeps its enlarged scale when the pointer leaves.
    /// </summary>
    public void OnPointerExit(PointerEventData _)
    {
        if (GameManager.Instance.gameState != GameState.Idle && GameManager.Instance.gameState != GameState.ChoiceCardUI && GameManager.Instance.gameState != GameState.BeginYearUI) return;


        if (state == VisualState.FaceUp || state == VisualState.FaceDownSelectable)
        {
            if (!selectedInEndTurn)
                transform.DOScale(1f, 0.1f).SetEase(Ease.OutSine);
        }
    }


    // when hover the card, it could show details about it
    public void Hover()
    {
        switch (GameManager.Instance.gameState)
        {
            case GameState.Idle:
                CardDetails.Instance.Generate(Card);
                break;

            case GameState.MerchantUI:
                CardDetails.Instance.Generate(Card);
                break;

            case GameState.ChoiceCardUI:
                CardDetails.Instance.Generate(Card);
                break;

            case GameState.BeginYearUI:
                CardDetails.Instance.Generate(Card);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Makes this card the pending card in MapClickHandler and tells DeckManager which building to
    /// place, so a later map click can build it. Card types other than the two building types do
    /// nothing.
    /// </summary>
    public IEnumerator LeftClick_HandleIdle()
    {
        Debug.Log("LeftClick_HandleIdle");

        switch (Card.cardType)
        {

            case CardBase.CardType.BuildingResource:
                CardBuildingResource cardBuildingResource = Card as CardBuildingResource;

                MapClickHandler.Instance.cardSelected = this;

                DeckManager.Instance.SelectBuildingToBuild(cardBuildingResource.GetBuildingData());

                CardDetails.Instance.Generate(cardBuildingResource);
                break;

            case CardBase.CardType.BuildingHouse:
                CardBuildingHouse cardBuildingHouse = Card as CardBuildingHouse;

                MapClickHandler.Instance.cardSelected = this;

                DeckManager.Instance.SelectBuildingToBuild(cardBuildingHouse.GetBuildingData());

                CardDetails.Instance.Generate(cardBuildingHouse);
                break;

            default:
                break;
        }

        yield break;
    }

    /// <summary>
    /// Details only; no building is selected, so the map is unaffected.
    /// </summary>
    public void LeftClick_HandleViewDeck()
    {
        switch (Card.cardType)
        {

            case CardBase.CardType.BuildingResource:
                CardBuildingResource cardBuildingResource = Card as CardBuildingResource;

                CardDetails.Instance.Generate(cardBuildingResource);
                break;

            case CardBase.CardType.BuildingHouse:
                CardBuildingHouse cardBuildingHouse = Card as CardBuildingHouse;

                CardDetails.Instance.Generate(cardBuildingHouse);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Scales the card up before handing it over. ChoiceCardManager decides what the click means
    /// and can call SetUnselectedEndTurnUI to reverse it.
    /// </summary>
    public void LeftClick_HandleEndTurn()
    {
        SetSelectedEndTurnUI();

        // sends it to choice manager to select the cards --> will handle the deck
        ChoiceCardManager.Instance.ClickCard(this);
    }

    public void SetSelectedEndTurnUI()
    {
        selectedInEndTurn = true;
        transform.DOScale(1.08f, 0.1f).SetEase(Ease.OutSine);
    }

    public void SetUnselectedEndTurnUI()
    {
        selectedInEndTurn = false;
        transform.DOScale(1f, 0.1f).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Only carousel cards in Idle respond. CarouselManager toggles the freeze, which ends in
    /// Freeze or Unfreeze here.
    /// </summary>
    public void RightClick()
    {
        // Block freeze inside ChoiceCardUI
        if (GameManager.Instance.gameState == GameState.ChoiceCardUI) return;

        if (isCarouselCard && GameManager.Instance.gameState == GameState.Idle)
        {
            if (CarouselManager.Instance != null)
            {
                CarouselManager.Instance.ToggleFreezeExclusive(this);
            }
            return;
        }
    }

    #endregion Mouse

    #endregion

    #region Freeze and Move Logic

    /// <summary>
    /// Each call raises the card 10 world units, but originalY is captured only once. Example:
    /// y=100 stores 100 and moves to 110, a second Freeze moves to 120, and Unfreeze returns to
    /// 100.
    /// </summary>
    public void Freeze()
    {
        if (Card == null)
        {
            return;
        }
        // Save the original y position
        if (!originalYInitialized)
        {
            originalY = transform.position.y;
            originalYInitialized = true;
        }

        Card.cardState = CardBase.CardState.frozen;
        cardImage.color = Constants.FREEZE_BG_COLOR;

        transform.position = new Vector3(transform.position.x, transform.position.y + 10, transform.position.z);
    }

    /// <summary>
    /// Face-down cards return early and keep their frozen card state and freeze colour.
    /// </summary>
    public void Unfreeze()
    {
        if (Card == null)
        {
            return;
        }

        // Only unfreeze FaceUp cards
        if (state != VisualState.FaceUp)
        {
            return;
        }

        cardImage.color = Card.GetBackgroundColor();
        Card.cardState = CardBase.CardState.idle;

        ResetYPosition();
    }

    /// <summary>
    /// originalY is set to the hand height up front so a later ResetYPosition lands in the hand.
    /// With defaults: 0.5s move to scaleUpPosition while scaling to 2 (0.3s) and rotating flat
    /// (0.5s), a 0.3s pause, then 0.5s to the hand while scaling back to 1. That totals 1.3s.
    /// </summary>
    public void DrawCardAnimation(Vector3 scaleUpPosition, Vector3 handArea)
    {
        var seq = DOTween.Sequence();

        originalY = handArea.y;

        // all on the same line with Join will happen togeteher and splited line will happen in order
        seq.Append(transform.DOMove(scaleUpPosition, moveDuration).SetEase(Ease.OutCubic))
            .Join(transform.DOScale(scaleCardFactor, scaleUpDuration).SetEase(Ease.InOutSine))
            .Join(
                transform.DORotate(new Vector3(0, 0, 0), 0.5f)
                    .SetEase(Ease.InOutSine)
                    .OnUpdate(() =>
                    {
                        // If the Y rotation is less than 45 degree reveal the face of the card
                        float rot = transform.eulerAngles.y;
                        // eulerAngles.y lies in [0, 360). Once it drops below 45, ShowFaceUp is
                        // reapplied on every later update of this tween. A card already at 0 shows
                        // its face from the first update.
                        if (rot < 45f)
                        {
                            ShowFaceUp();
                        }
                    })
                )
            .AppendInterval(0.3f)
            .Append(transform.DOMove(handArea, 0.5f).SetEase(Ease.InOutQuad))
            .Join(transform.DOScale(1f, scaleUpDuration).SetEase(Ease.InOutSine));
    }

    /// <summary>
    /// Move, half-turn and shrink run in parallel over flipDuration. The callback at the midpoint
    /// (0.25s for 0.5) swaps to the back while the card is edge-on. On completion the object is
    /// destroyed, and OnDestroy kills any tweens left on it.
    /// </summary>
    public void SendCardToDeckAnimation(float flipDuration = 0.5f)
    {
        // Hide the outline just in case the user hover the sprite before the animation ended but after clicked on it
        if (OutlineReference)
        {
            OutlineReference.enabled = false;
        }

        Sequence seq = DOTween.Sequence();

        seq.Join(transform.DOMove(DeckManager.Instance.deckArea.position, flipDuration)
                .SetEase(Ease.InOutQuad))
           .Join(transform.DORotate(new Vector3(0f, -180f, 0f), flipDuration)
                .SetEase(Ease.InOutSine))
           .InsertCallback(flipDuration / 2f, () =>
           {
               ShowFaceDown();
           })
           .Join(transform.DOScale(0.8f, flipDuration).SetEase(Ease.InOutSine))
           .OnComplete(() =>
           {
               Destroy(gameObject);
           });
    }

    /// <summary>
    /// Same timeline as SendCardToDeckAnimation, but the card ends at the discard area.
    /// </summary>
    public void SendCardToDiscardAnimation(float flipDuration = 0.5f)
    {
        // Hide the outline just in case the user hover the sprite before the animation ended but after clicked on it
        if (OutlineReference)
        {
            OutlineReference.enabled = false;
        }

        Sequence seq = DOTween.Sequence();

        seq.Join(transform.DOMove(DeckManager.Instance.discardArea.position, flipDuration)
                .SetEase(Ease.InOutQuad))
           .Join(transform.DORotate(new Vector3(0f, -180f, 0f), flipDuration)
                .SetEase(Ease.InOutSine))
           .InsertCallback(flipDuration / 2f, () =>
           {
               ShowFaceDown();
           })
           .Join(transform.DOScale(0.8f, flipDuration).SetEase(Ease.InOutSine))
           .OnComplete(() =>
           {
               Destroy(gameObject);
           });
    }

    /// <summary>
    /// Coroutine the caller must run or yield on. A visible question mark first fades out over
    /// 0.08s, so the total time is duration + 0.08. Rotation starts from flat, and the face swaps
    /// at 90° while the card is edge-on. With duration 0.5, each half takes 0.25s.
    /// </summary>
    public IEnumerator AnimationFlip(bool flipToFaceUp, float duration = 0.5f)
    {
        float half = duration * 0.5f;

        // If question mark is displayed, fade it out first (80ms), animating after that
        if (QuestionMarkReference != null && QuestionMarkReference.activeSelf)
        {
            var qmGroup = QuestionMarkReference.GetComponent<CanvasGroup>();
            if (qmGroup == null) qmGroup = QuestionMarkReference.AddComponent<CanvasGroup>();

            qmGroup.alpha = 1f;

            // Fade the question mark during first 80ms
            yield return qmGroup.DOFade(0f, 0.08f).WaitForCompletion();

            // Fully hide the question mark after fade
            QuestionMarkReference.SetActive(false);
        }

        // Reset to original rotation
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        // Animate to 90°
        yield return transform.DOLocalRotate(new Vector3(0, 90f, 0), half, RotateMode.Fast)
                             .SetEase(Ease.InOutSine)
                             .WaitForCompletion();

        // Flip the card at 90°
        if (flipToFaceUp)
        {
            ShowFaceUp();
        }
        else
        {
            ShowFaceDown();
        }

        // Animate to back to 0°
        yield return transform.DOLocalRotate(Vector3.zero, half, RotateMode.Fast)
                              .SetEase(Ease.InOutSine)
                              .WaitForCompletion();
    }

    /// <summary>
    /// Unlike Move, this leaves originalY unchanged.
    /// </summary>
    public void AddACardDirectToHandAnimation(Vector3 pointB)
    {
        Sequence seq = DOTween.Sequence();

        seq.Append(transform.DOMove(pointB, moveDuration).SetEase(Ease.OutCubic))
            .Join(transform.DOScale(1, scaleUpDuration).SetEase(Ease.InOutSine));
    }



    /// <summary>
    /// Move and scale run together over moveDur, then the fade runs over fadeDur. With defaults
    /// that is 0.35 + 0.20 = 0.55s. The object stays at alpha 0 and is not destroyed here.
    /// </summary>
    public IEnumerator AnimateFlyToAndFade(Transform target, float moveDur = 0.35f, float scaleAtEnd = 1.2f, float fadeDur = 0.20f)
    {
        var cg = GetComponent<CanvasGroup>();
        if (cg == null)
            cg = gameObject.AddComponent<CanvasGroup>();

        cg.alpha = 1f;

        var seq = DG.Tweening.DOTween.Sequence();
        seq.Join(transform.DOMove(target.position, moveDur).SetEase(Ease.OutCubic))
           .Join(transform.DOScale(scaleAtEnd, moveDur).SetEase(Ease.OutSine))
           .Append(cg.DOFade(0f, fadeDur));

        yield return seq.WaitForCompletion();
    }


    /// <summary>
    /// originalY follows the target so a later ResetYPosition or Unfreeze returns to this row, not
    /// the old one.
    /// </summary>
    public void Move(Vector3 pointB)
    {
        transform.DOMove(pointB, moveDuration).SetEase(Ease.OutCubic);
        originalY = pointB.y;
    }

    /// <summary>
    /// Only reports the choice to analytics with source "carousel". Houses and other card types
    /// send nothing.
    /// </summary>
    public void PlayFromCarousel()
    {
        if (Card == null)
        {
            return;
        }

        CardBuildingResource cardBuildingResource = Card as CardBuildingResource;

        if (cardBuildingResource != null) // if the card selected is a cardBuildingResource (We don't want to play a CardBuildingHouse)
        {
            GameAnalyticsManager.Instance.TrackCardChosen(cardBuildingResource.buildingData.buildingName, "carousel");
        }
    }

    /// <summary>
    /// FaceUp flips to the back. FaceDown and FaceDownSelectable both flip face up.
    /// </summary>
    public IEnumerator Flip()
    {
        bool isCurrentlyFaceUp = (state == VisualState.FaceUp);

        yield return AnimationFlip(!isCurrentlyFaceUp);
    }

    #endregion
}
