/*
 * Checks the screens and helpers around the map: card details and the chain viewer, the deck
 * viewer, deck drawing and discarding, card choice, buying, the menu, restart, languages,
 * tooltips, the camera, analytics output, map snapshots, scoring, data lookups, and the artifact
 * and animation helpers. Most checks read the session's "ui" listing, whose lines show an object's
 * id or name followed by its text, button flags or sprite. Manager coroutines are started directly
 * and advanced through Play or the "wait" command, so their delays elapse before the asserts run.
 * Find looks up scene objects by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class UiToolTests
{
    /// <summary>
    /// Builds a resource card from the database building of that name; First throws if no building
    /// has it.
    /// </summary>
    static CardBuildingResource Card(string building)
    {
        var c = ScriptableObject.CreateInstance<CardBuildingResource>();
        c.Init(BuildingDatabase.Instance.buildings.First(b => b.buildingName == building));
        return c;
    }

    /// <summary>
    /// Lists the cards in the deck panel as "name state" pairs joined by commas, such as "Farm
    /// FaceUp". An empty panel gives an empty string.
    /// </summary>
    static string Grid() => string.Join(",", DeckManager.Instance.deckPanel.GetComponentsInChildren<CardUI>().Select(c => $"{c.Card.GetName()} {c.State}"));

    /// <summary>
    /// Returns the first scene object with that name, and throws if there is none.
    /// </summary>
    static GameObject Find(string name) => Engine.SceneObjects.First(g => g.name == name);

    static void Play(Session game, System.Collections.IEnumerator routine)
    {
        // Runs the routine on DeckManager, then advances the session with "wait 5" so the 0.1
        // delays used here play out before the asserts.
        DeckManager.Instance.StartCoroutine(routine);
        game.Run("wait 5");
    }

    [Fact]
    public void HoveringACardShowsItsDetailsAndTheChainViewerMovesAlongTheChain()
    {
        using var game = new Session().Start();
        // A non-House card is hovered so its building has an output resource to show in the chain
        // viewer.
        var line = game.Ui().Split('\n').First(l => l.Contains(": card ") && !l.Contains("House"));
        game.Run("hover " + line.Split(' ')[0]);
        var bd = CardDetails.Instance.buildingData;
        var output = bd.outputResources[0].resourceName;
        Assert.Contains($"CardTitle: \"{bd.buildingName}\"", game.Ui());
        Assert.Contains($"ChainMainIcon: sprite {bd.buildingName}", game.Ui());
        Assert.Contains($"ChainDown1Icon: sprite {output}", game.Ui());

        // Stepping down puts the output resource in the main slot, with its producing building
        // above it.
        game.Run("click ChainDown1Button", "hover ChainMain");
        Assert.Contains($"ChainMainName: \"{output}\"", game.Ui());
        Assert.Contains($"ChainUp1Icon: sprite {bd.buildingName}", game.Ui());

        game.Run("click ChainUp1Button");
        Assert.Contains($"ChainMainIcon: sprite {bd.buildingName}", game.Ui());
        // Leaving the viewer hides its details.
        game.Run("leave ChainMain");
        Assert.DoesNotContain("ChainMainName", game.Ui());

        var outline = Find("ShowDeck").AddComponent<Outline>(); // offsets (1, -1)
        Find("ShowDeck").AddComponent<ButtonOutlineHighlight>();
        game.Run("hover ShowDeck", "leave ShowDeck");
        // Hovering and leaving must return the outline's offset to what it was.
        Assert.Equal(new Vector2(1, -1), outline.effectDistance);
    }

    [Fact]
    public void TheDeckViewerShowsTheDeckOrTheDiscardAndCloses()
    {
        using var game = new Session().Start();
        DeckManager.Instance.AddToDeck(Card("Farm"));
        DeckManager.Instance.discardedCards.Add(Card("Mill"));
        // One card goes into the deck and one straight into the discard list.
        Assert.Contains("DeckCount: \"1\"", game.Ui());

        // The deck view is still open after D is pressed twice.
        game.Run("key D", "key D"); // D again while it shows
        var ui = game.Ui();
        Assert.Equal(GameState.ViewDeck, GameManager.Instance.gameState);
        Assert.Contains("DeckTitle: \"Deck\"", ui);
        Assert.Equal("Farm FaceUp", Grid());
        // Clicking the first card of the grid opens its details.
        game.Run("click " + DeckManager.Instance.deckPanel.transform.GetChild(0).gameObject.GetInstanceID());
        Assert.Contains("CardTitle: \"Farm\"", game.Ui());

        game.Run("click DeckClose", "click ShowDiscard");
        ui = game.Ui();
        Assert.Contains("DeckTitle: \"Discard\"", ui);
        Assert.Equal("Mill FaceUp", Grid());

        game.Run("click DeckClose");
        Assert.DoesNotContain("DeckTitle", game.Ui());
        // Closing empties the grid and returns the game to the idle state.
        Assert.Equal("", Grid());
        Assert.Equal(GameState.Idle, GameManager.Instance.gameState);

        game.Run("click ShowDeck");
        Assert.Contains("DeckTitle: \"Deck\"", game.Ui());
    }

    [Fact]
    public void DeckManagerDrawsHousesFirstDiscardsAndRefillsFromTheDiscard()
    {
        using var game = new Session().Start();
        var deck = DeckManager.Instance;
        CardBase house = ScriptableObject.CreateInstance<CardBuildingHouse>(), farm = Card("Farm"), mill = Card("Mill");
        // The deck order is farm, mill, house. DrawCardPreferHouse still takes the house, and
        // DrawCard takes the named mill, leaving the farm in the deck.
        deck.AddToDeck(farm); deck.AddToDeck(mill); deck.AddToDeck(house);
        deck.DrawCardPreferHouse();
        deck.DrawCard(mill);
        Assert.Equal(new[] { house, mill }, deck.handCards.Select(c => c.Card));
        Assert.Equal(new[] { farm }, deck.deckCards);

        // Only cards marked toDiscard leave the hand.
        mill.cardState = CardBase.CardState.toDiscard;
        Play(game, deck.DiscardMarkedCardsWithDelay(0.1f));
        Assert.Equal(new[] { mill }, deck.discardedCards);
        // The house stayed in hand, so the hand was not all discarded.
        Assert.False(deck.LastTurnAllHandWasDiscarded);
        Assert.Contains("DiscardCount: \"1\"", game.Ui());

        // The deck holds only the farm, so drawing three refills from the discard. This leaves
        // house, farm and mill in hand, with both piles empty.
        Play(game, deck.DrawWithRefill(3, 0.1f));
        Assert.Equal(new[] { house, farm, mill }, deck.handCards.Select(c => c.Card));
        Assert.Empty(deck.deckCards);
        Assert.Empty(deck.discardedCards);
        Assert.Contains("HandCount: \"3 / 7\"", game.Ui());

        // Resetting moves the whole hand of 3 to the discard. The next routine moves them back to
        // the deck and clears the discard area's card UIs.
        Play(game, deck.ResetHandAndDeck());
        Assert.Empty(deck.handCards);
        Assert.Equal(3, deck.discardedCards.Count);
        Play(game, deck.MoveCardFromDiscardToDeckWithDelay(0.1f));
        Assert.Equal(3, deck.deckCards.Count);
        Assert.Contains("DeckCount: \"3\"", game.Ui());
        Assert.Empty(Find("DiscardArea").GetComponentsInChildren<CardUI>());

        Play(game, deck.DrawMultipleCards(2, 0.1f, mill, 2)); // one mill in the deck: the second card is drawn at random
        Assert.Equal(mill, deck.handCards[0].Card);
        Assert.Equal(2, deck.handCards.Count);
    }

    [Fact]
    public void TheCardChoiceScreenAddsTheChosenCardToTheDeckOrDeletesOne()
    {
        using var game = new Session().Start();
        var farm = Card("Farm");
        DeckManager.Instance.AddToDeck(farm);
        // The game state is set to ChoiceCardUI before ShowAndWait runs.
        GameManager.Instance.ChangeState(GameState.ChoiceCardUI);
        var choice = ChoiceCardManager.Instance;
        choice.StartCoroutine(choice.ShowAndWait());
        game.Run("wait 1");
        var offered = Find("NewCards").GetComponentsInChildren<CardUI>();
        // Five cards are offered, the middle one face down but selectable. The destroy row lists
        // the deck's cards.
        Assert.Equal("FaceUp,FaceUp,FaceDownSelectable,FaceUp,FaceUp", string.Join(",", offered.Select(c => c.State)));
        Assert.Equal(new CardBase[] { farm }, Find("DestroyCards").GetComponentsInChildren<CardUI>().Select(c => c.Card));
        // The OK button is disabled before any card is picked.
        Assert.Contains("CardChoiceOk: [button, disabled]", game.Ui());

        // Picks the middle card, minimises and restores the panel, then confirms. The card joins
        // the deck after the farm, and the panel closes.
        game.Run("click " + offered[2].gameObject.GetInstanceID(), "click CardChoiceMinimize", "click CardChoiceReturn", "click CardChoiceOk");
        Assert.Equal(new[] { farm, offered[2].Card }, DeckManager.Instance.deckCards);
        Assert.False(Find("CardChoicePanel").activeSelf);
        Assert.Contains("DeckCount: \"2\"", game.Ui());

        choice.StartCoroutine(choice.ShowAndWait());
        game.Run("wait 1");
        // In the second round the farm is picked in the destroy row, and confirming removes it
        // from the deck.
        var farmUi = Find("DestroyCards").GetComponentsInChildren<CardUI>().First(c => c.Card == farm);
        game.Run("click " + farmUi.gameObject.GetInstanceID(), "click CardChoiceOk");
        Assert.Equal(new[] { offered[2].Card }, DeckManager.Instance.deckCards);
        Assert.False(Find("CardChoicePanel").activeSelf);
    }

    [Fact]
    public void TheBuyButtonBuysTheCardIntoTheDeckOnlyWhenGoldSuffices()
    {
        using var game = new Session().Start();
        // A buy button is built by hand under a card on the canvas: a child named Buy with an
        // image and a text label, whose click calls CardUIBuyButton.Buy. Setup then writes the
        // price into the label.
        var card = Object.Instantiate(DeckManager.Instance.cardUIPrefab, Find("Canvas").transform).GetComponent<CardUI>();
        card.Populate(Card("Mill"));
        var buy = new GameObject("Buy");
        buy.transform.SetParent(card.transform, false);
        buy.AddComponent<Image>();
        new GameObject("BuyLabel").AddComponent<TextMeshProUGUI>().transform.SetParent(buy.transform, false);
        var buyer = buy.AddComponent<CardUIBuyButton>();
        buyer.buyButton = buy;
        buy.AddComponent<Button>().onClick.AddListener(buyer.Buy);
        buyer.Setup();
        // The price is the sum of the building's output gold; outputs worth 4 and 2 would give
        // "Buy (6)".
        int price = card.Card.GetBuildingData().outputResources.Sum(r => r.goldGain);
        Assert.Equal($"Buy ({price})", buy.GetComponentInChildren<TextMeshProUGUI>().text);

        GameManager.Instance.Gold = price - 1;
        // With one gold short, the click changes nothing.
        game.Run("click Buy");
        Assert.Equal(price - 1, GameManager.Instance.Gold);
        Assert.Empty(DeckManager.Instance.deckCards);

        GameManager.Instance.Gold = price + 2;
        // With the price plus 2, the purchase leaves 2 gold and puts the card in the deck.
        game.Run("click Buy");
        Assert.Equal(2, GameManager.Instance.Gold);
        Assert.Equal(new[] { card.Card }, DeckManager.Instance.deckCards);
        // Unity's boolean test on a destroyed object is false, so this shows the card UI is gone
        // after buying.
        Assert.False(card);
    }

    [Fact]
    public void TheMenuOpensWithEscapeShowsTheVersionOpensFeedbackAndExits()
    {
        using var game = new Session().Start();
        // Escape opens the menu, which shows the version with a "v" prefix, and a second Escape
        // closes it.
        game.Run("key Escape");
        var ui = game.Ui();
        Assert.Contains("Restart: [button]", ui);
        Assert.Contains($"Version: \"v{Application.version}\"", ui);
        game.Run("key Escape");
        Assert.DoesNotContain("Restart", game.Ui());

        game.Run("click ShowAllBuildings");
        Assert.Contains("AllBuildingsTitle", game.Ui());
        game.Run("click HideAllBuildings");
        Assert.DoesNotContain("AllBuildingsTitle", game.Ui());

        game.Run("key Escape");
        var output = new StringWriter();
        var stdout = Console.Out;
        // Standard output is captured because opening the feedback page is reported there as an
        // OpenURL line.
        Console.SetOut(output);
        try { game.Run("click Feedback"); }
        finally { Console.SetOut(stdout); }
        Assert.Equal("[OpenURL] https://feedback.example/forms/viewform", output.ToString().Trim());

        Assert.False(Engine.QuitRequested);
        game.Run("click Exit");
        // Exit sets the engine's quit flag, which is checked before and after the click.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void RestartLoadsANewScene()
    {
        using var game = new Session().Start();
        var before = GameManager.Instance;
        // Restart destroys the old GameManager, which then tests false, and the new scene opens on
        // the help screen with no artifacts and the menu closed.
        game.Run("key Escape", "click Restart");
        Assert.False(before);
        Assert.True(GameManager.Instance);
        Assert.Contains("HelpClose: [button]", game.Ui());
        Assert.Empty(ArtifactManager.Instance.OwnedArtifacts);
        Assert.False(Find("MenuPanel").activeSelf);
    }

    [Fact]
    public void SwitchingLanguageTranslatesCardAndArtifactNames()
    {
        using var game = new Session().Start();
        // An artifact is owned so its icon's name can be checked in both languages.
        ArtifactManager.Instance.AddArtifact(ArtifactsDatabase.Instance.artifacts.First(a => a.id == ArtifactId.TaxFlatReduction));
        // Looks up the House card's label on each call, so the text read is always the current
        // one.
        TextMeshProUGUI House() => Object.FindObjectsByType<CardUI>(FindObjectsSortMode.None).First(c => c.Card is CardBuildingHouse).TextReference.GetComponent<TextMeshProUGUI>();
        Assert.Equal("House", House().text);
        game.Run("key Escape", "click French");
        Assert.Equal("Maison", House().text);
        Assert.Contains("ArtifactIconName: \"Faveur royale\"", game.Ui());
        game.Run("click English");
        Assert.Equal("House", House().text);
        Assert.Contains("ArtifactIconName: \"Royal favour\"", game.Ui());
    }

    [Fact]
    public void HoveringACalendarOrArtifactIconShowsItsTooltipAndLeavingHidesIt()
    {
        using var game = new Session().Start();
        ArtifactManager.Instance.AddArtifact(ArtifactsDatabase.Instance.artifacts.First(a => a.id == ArtifactId.TaxFlatReduction));
        // Calendar icons are found by their turn-number text: turn 6 shows the tax tooltip and
        // turn 3 the reward tooltip.
        game.Run("hover " + game.Id("TurnNumber: \"6\""));
        Assert.Contains("TooltipText: \"Tax turn: the king collects his tax.\"", game.Ui());
        game.Run("hover " + game.Id("TurnNumber: \"3\""));
        Assert.Contains("TooltipText: \"Reward turn: choose an artifact.\"", game.Ui());
        game.Run("leave " + game.Id("TurnNumber: \"3\""));
        Assert.DoesNotContain("TooltipText", game.Ui());

        game.Run("hover " + game.Id("Royal favour"));
        Assert.Contains("TooltipText: \"The tax is 10% lower.\"", game.Ui());
        game.Run("leave " + game.Id("Royal favour"));
        Assert.DoesNotContain("TooltipText", game.Ui());
    }

    [Fact]
    public void DraggingMovesTheCameraAndScrollingZoomsAroundTheMouse()
    {
        using var game = new Session().Start();
        var cam = Camera.main;
        var start = cam.transform.position;
        // This is the number of world units per screen pixel for the orthographic camera. For
        // example, size 10 on a 1000-pixel screen gives 0.02, so dragging 200 pixels moves the
        // camera 0.5 × 200 × 0.02 = 2 units the other way.
        float pixel = 2f * cam.orthographicSize / Screen.height;
        game.Run("drag 200 100");
        Assert.Equal(start.x - 0.5f * 200 * pixel, cam.transform.position.x, 3);
        Assert.Equal(start.y - 0.5f * 100 * pixel, cam.transform.position.y, 3);

        // Puts the pointer over map cell (5, 4) so the zoom has a fixed point to check.
        game.Run("tile 5 4");
        var under = cam.ScreenToWorldPoint(Input.mousePosition);
        // Zooming keeps the world point under the pointer in place.
        game.Run("scroll -1");
        Assert.Equal(12f, cam.orthographicSize);
        Assert.Equal(under.x, cam.ScreenToWorldPoint(Input.mousePosition).x, 3);
        Assert.Equal(under.y, cam.ScreenToWorldPoint(Input.mousePosition).y, 3);
        game.Run("scroll 3");
        // Large scrolls stop at the size limits of 5 and 20.
        Assert.Equal(5f, cam.orthographicSize);
        game.Run("scroll -9");
        Assert.Equal(20f, cam.orthographicSize);
        game.Run("drag -100000 0");
        // A huge leftward drag pushes the camera right until it stops at x = 50.
        Assert.Equal(50f, cam.transform.position.x);
    }

    [Fact]
    public void AnalyticsEventsOfTheRunAreWrittenToTheSaveFolder()
    {
        using var game = new Session().Start();
        // Ending a turn and quitting writes the run's events, one JSON object per line, to
        // analytics.jsonl in the session's save folder.
        game.Run("key E", "quit");
        var events = File.ReadAllLines(Path.Combine(game.SaveDir, "analytics.jsonl")).Select(Newtonsoft.Json.Linq.JObject.Parse).ToList();
        Assert.Subset(events.Select(e => (string)e["name"]).ToHashSet(), new HashSet<string> { "card_offered", "artifact_offered", "artifact_chosen", "turn_end" });
        // session_length is the last event, and every event carries the current run id.
        Assert.Equal("session_length", (string)events[^1]["name"]);
        Assert.All(events, e => Assert.Equal(GameAnalyticsManager.Instance.RunId, (string)e["params"]["run_id"]));
        Assert.Equal(ArtifactManager.Instance.OwnedArtifacts[0].id.ToString(), (string)events.First(e => (string)e["name"] == "artifact_chosen")["params"]["artifact_id"]);
        // The first turn_end event reports the ResourceBuilding turn type.
        Assert.Equal("ResourceBuilding", (string)events.First(e => (string)e["name"] == "turn_end")["params"]["turn_type"]);
    }

    [Fact]
    public void AMapSnapshotRestoresTypesStatesAndBuildings()
    {
        using var game = new Session().Start();
        var built = game.Build("House");
        var snap = MapSnapshotUtility.CaptureCurrentMap();
        var map = MapManager.Instance;
        var cell = built.cellPosition;
        var other = map.graph.Values.First(n => n != built);
        // Another tile's type and state are saved and then changed (water and forest swap, cursed
        // and idle swap), and the house is destroyed. Applying the snapshot must undo all three
        // changes.
        var (type, state) = (other.tileType, other.state);
        map.PaintTile(type == TileType.Water ? TileType.Forest : TileType.Water, other.cellPosition);
        other.state = state == TileState.Cursed ? TileState.Idle : TileState.Cursed;
        Object.DestroyImmediate(built.buildingGameObject);

        MapSnapshotUtility.ApplyMapSnapshot(snap);
        Assert.Equal(type, map.graph[other.cellPosition].tileType);
        Assert.Equal(state, map.graph[other.cellPosition].state);
        Assert.Equal("House", map.graph[cell].buildingGameObject.name);
        string Tiles(MapSnapshot m) => string.Join(";", m.tiles.OrderBy(t => (t.x, t.y)).Select(t => $"{t.x} {t.y} {t.tileType} {t.tileState} {t.buildingName}"));
        // A second capture, sorted by (x, y), must match the first tile for tile.
        Assert.Equal(Tiles(snap), Tiles(MapSnapshotUtility.CaptureCurrentMap()));
    }

    [Fact]
    public void AnnualScoreAddsCappedDiversityEfficiencyAndChainBonusesToTheGold()
    {
        using var game = new Session();
        var score = ScoreManager.Instance;
        // The first argument is the gold. With the other four at 0 the score equals it, and
        // negative gold gives 0 whatever the bonuses.
        Assert.Equal(100, score.CalculateAnnualScore(100, 0, 0, 0, 0));
        Assert.Equal(175, score.CalculateAnnualScore(100, 3, 1, 2, 2));
        Assert.Equal(270, score.CalculateAnnualScore(100, 12, 5, 5, 9));
        Assert.Equal(0, score.CalculateAnnualScore(-50, 3, 1, 1, 4));
    }

    [Fact]
    public void DataHelpersCloneLookUpChainsAndFilterTiles()
    {
        using var game = new Session();
        var bread = ResourceDatabase.Instance.resources.First(r => r.resourceName == "Bread");
        // The clone is a separate object with equal fields, so changing it leaves the original
        // alone.
        var clone = ScriptableObjectCloner.Clone(bread);
        Assert.NotSame(bread, clone);
        Assert.Equal((bread.resourceName, bread.goldGain, bread.ResourceLevel, bread.resourceIcon), (clone.resourceName, clone.goldGain, clone.ResourceLevel, clone.resourceIcon));
        clone.goldGain++;
        Assert.NotEqual(clone.goldGain, bread.goldGain);

        ResourceData R(string name) => ResourceDatabase.Instance.resources.First(r => r.resourceName == name);
        var chains = ResourceBuildingDatabase.Instance;
        Assert.Equal("Bakery", chains.buildingsGeneratingResource[bread].Single().buildingName);
        Assert.Equal("Banquet hall", chains.buildingsUsingResource[bread].Single().buildingName);
        // No building uses Feast, so it has no key in the users map, and
        // FindBuildingsUsingResource returns an empty result.
        Assert.False(chains.buildingsUsingResource.ContainsKey(R("Feast")));
        Assert.Equal(new[] { "Mill" }, chains.FindBuildingsUsingResource(R("Wheat")).Select(b => b.buildingName));
        Assert.Equal(new[] { "Banquet hall" }, chains.FindBuildingsGeneratingResource(R("Feast")).Select(b => b.buildingName));
        Assert.Empty(chains.FindBuildingsUsingResource(R("Feast")));

        var tiles = TileDatabase.Instance;
        // Both excluded types are dropped from the sprite map, giving two fewer entries, with the
        // rest kept in order.
        var kept = tiles.GetTilesExcluding(TileType.All, TileType.Water);
        Assert.Equal(tiles.tilesSprites.Where(kv => kv.Key != TileType.All && kv.Key != TileType.Water), kept);
        Assert.Equal(tiles.tilesSprites.Count - 2, kept.Count);
    }

    [Fact]
    public void GiveRandomArtifactAddsAnUnownedOneUntilAllAreOwned()
    {
        using var game = new Session().Start();
        var artifacts = ArtifactManager.Instance;
        // One artifact is already owned from Start, so `all` calls are one more than needed. The
        // last call, with every artifact owned, must add nothing, and Distinct confirms there are
        // no duplicates.
        var first = artifacts.OwnedArtifacts[0];
        int all = ArtifactsDatabase.Instance.artifacts.Count;
        for (int i = 1; i <= all; i++) artifacts.GiveRandomArtifact();
        Assert.Equal(all, artifacts.OwnedArtifacts.Count);
        Assert.Equal(all, artifacts.OwnedArtifacts.Distinct().Count());
        Assert.Same(first, artifacts.OwnedArtifacts[0]);
        // After a short wait, the artifact panel shows one icon per owned artifact.
        game.Run("wait 0.1");
        Assert.Equal(all, Find("Artifacts").transform.childCount);
    }

    [Fact]
    public void ShakeAndHoverEffectActOnTheirTarget()
    {
        using var game = new Session().Start();
        // Shake on null returns null rather than a routine.
        Assert.Null(AnimationUtils.Shake(null));
        var target = new GameObject("Shaken");
        var start = target.transform.position;
        Assert.NotNull(AnimationUtils.Shake(target, 1f));
        game.Run("wait 0.5");
        // Midway through, the target is displaced; after the 1-second shake it is back at its
        // start.
        Assert.NotEqual(start, target.transform.position);
        game.Run("wait 1");
        Assert.Equal(start, target.transform.position);

        var hover = target.AddComponent<HoverEffect>();
        // Entering before elementToShow is set must not throw. Once it is set, entering shows it
        // and exiting hides it.
        hover.OnPointerEnter();
        hover.elementToShow = new GameObject("Shown");
        hover.elementToShow.SetActive(false);
        hover.OnPointerEnter();
        Assert.True(hover.elementToShow.activeSelf);
        hover.OnPointerExit();
        Assert.False(hover.elementToShow.activeSelf);
    }
}
