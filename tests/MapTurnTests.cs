/*
 * Plays one game per test through text commands such as "click", "tile x y", "map" and "key E". It
 * then checks tile placement, production bindings, carousel freezing and the end of turn against
 * the singleton managers. The static helpers of MapTurnTests are shared with MapRuleTests: they
 * look up graph nodes by cell, repaint and reveal tiles, spawn buildings straight onto a node, and
 * find or prepare a tile a building may stand on. Each test opens its Session with using, so
 * Dispose shuts the engine down. Most tests begin with Start, which leaves the first turn idle.
 * MapRuleTests mix direct edits of tiles and buildings with commands to check the map rules one at
 * a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Build, production chains, freeze, end of turn.
public class MapTurnTests
{
    internal static MapManager M => MapManager.Instance;
    /// <summary>
    /// Cells are keyed with z fixed at 0, so N(5, 4) reads the node at (5, 4, 0).
    /// </summary>
    internal static TileNode N(int x, int y) => M.graph[new Vector3Int(x, y, 0)];
    /// <summary>
    /// The GameObject's instance id is the handle that the ui listing prints first on each line and
    /// that commands such as "click" and "hover" accept.
    /// </summary>
    internal static string Id(Component c) => c.gameObject.GetInstanceID().ToString();
    /// <summary>
    /// Builds the command that clicks a map cell: node (5, 4) gives "tile 5 4", the same form
    /// Session.Build sends.
    /// </summary>
    internal static string At(TileNode n) => $"tile {n.cellPosition.x} {n.cellPosition.y}";
    /// <summary>
    /// Finds the node's row in the "map" listing by its leading "x y " prefix. The trailing space
    /// keeps (5, 4) from matching a row for (5, 40). First throws when no row matches.
    /// </summary>
    internal static string Line(string map, TileNode n) => map.Split('\n').First(l => l.StartsWith($"{n.cellPosition.x} {n.cellPosition.y} "));

    /// <summary>
    /// True when any line after the first two of the map listing ends with " highlight". It is used
    /// to check that no tile stays highlighted once a selection is placed or dropped.
    /// </summary>
    internal static bool Lit(string map) => map.Split('\n').Skip(2).Any(l => l.EndsWith(" highlight"));

    /// <summary>
    /// The House is read from its own database field rather than searched for in the buildings
    /// list. Any other name must exist in that list, or First throws.
    /// </summary>
    internal static BuildingData B(string name) =>
        name == "House" ? BuildingDatabase.Instance.house : BuildingDatabase.Instance.buildings.First(b => b.buildingName == name);

    /// <summary>
    /// Repaints the cell, then sets its state and reveals it. It returns the same node so calls
    /// nest, as in Spawn(Prep(...)). Neighbours are not touched.
    /// </summary>
    internal static TileNode Prep(TileNode n, TileType type, TileState state = TileState.Idle)
    {
        M.PaintTile(type, n.cellPosition);
        n.state = state;
        n.isHidden = false;
        return n;
    }

    /// <summary>
    /// Places the building directly through BuildingBase.Spawn, with no card involved; the cast
    /// throws if the spawned component is not a T.
    /// </summary>
    internal static T Spawn<T>(TileNode n, string name) where T : BuildingBase => (T)BuildingBase.Spawn(n.cellPosition, B(name), n);

    internal static void NoArtifacts()
    {
        // The owned list is copied first, so removing artifacts does not alter the collection
        // being enumerated. Emptying it keeps artifact effects out of the gold and binding checks.
        foreach (var a in ArtifactManager.Instance.OwnedArtifacts.ToList()) ArtifactManager.Instance.RemoveArtifact(a);
    }

    /// <summary>
    /// Adds the database artifact with that id; First throws if no artifact has it.
    /// </summary>
    internal static void Give(ArtifactId id) => ArtifactManager.Instance.AddArtifact(ArtifactsDatabase.Instance.artifacts.First(a => a.id == id));

    // A tile where the building can stand, painted for it when the map has none.
    internal static TileNode Spot(BuildingData bd)
    {
        // A tile the map already accepts is preferred, so the map is left unchanged when one
        // exists.
        var n = M.graph.Values.FirstOrDefault(t => M.CanPlaceHere(bd, t));
        if (n != null) return n;
        // Otherwise, the first revealed empty tile is repainted with the lowest flag of the
        // allowed types. The expression x & -x keeps only the lowest set bit, so allowed flags
        // 0b0110 give 0b0010.
        n = Prep(M.graph.Values.First(t => !t.isHidden && !t.buildingGameObject), (TileType)((int)bd.allowedTileTypes & -(int)bd.allowedTileTypes));
        // The first neighbour is painted and revealed with the required type, so the neighbour
        // rule holds as well.
        if (bd.requiredNeighborTileType != TileType.None) Prep(n.neighbors[0], bd.requiredNeighborTileType);
        return n;
    }

    internal static string Logged(Session game, string command)
    {
        // Console.Error is swapped for a StringWriter for one command and restored in finally, so
        // even a throwing command leaves the console as it was. The method returns what the
        // command wrote there.
        var log = new StringWriter();
        var err = Console.Error;
        Console.SetError(log);
        try { game.Run(command); }
        finally { Console.SetError(err); }
        return log.ToString();
    }

    [Fact]
    public void ASelectedCardHighlightsWhereItCanStandAndPlacingItBuildsAndExplores()
    {
        using var game = new Session().Start();
        var house = B("House");
        // After the House card is selected, every map row is compared: a tile is highlighted
        // exactly when CanPlaceHere accepts it.
        game.Click("card House");
        var map = game.Run("map");
        Assert.All(M.graph.Values, n => Assert.Equal(M.CanPlaceHere(house, n), Line(map, n).EndsWith(" highlight")));

        // A click on a tile the House cannot take builds nothing and keeps the card selected.
        var bad = M.graph.Values.First(n => !M.CanPlaceHere(house, n));
        game.Run(At(bad));
        Assert.Null(bad.buildingGameObject);
        Assert.NotNull(MapClickHandler.Instance.cardSelected);

        // A legal tile next to hidden ones is chosen, so placing there must also reveal them.
        var node = M.graph.Values.First(n => M.CanPlaceHere(house, n) && n.neighbors.Any(h => h.isHidden));
        var hidden = node.neighbors.Where(h => h.isHidden).ToList();
        game.Run(At(node));
        map = game.Run("map");
        Assert.EndsWith(" House -", Line(map, node));
        Assert.False(Lit(map));
        Assert.All(hidden, h => Assert.Contains(" visible ", Line(map, h)));
        // Each hidden neighbour counts once toward the year's reveal total.
        Assert.Equal(hidden.Count, M.RevealedTilesThisYear);
        Assert.DoesNotContain("card House", game.Ui()); // one house a year: its card is used up

        // A carousel card can still be built in the same turn as the House. Spot makes sure some
        // tile accepts it.
        var card = CarouselManager.Instance.carouselCards[0];
        var bd = card.Card.GetBuildingData();
        var spot = Spot(bd);
        game.Run("click " + Id(card), At(spot));
        Assert.Equal(bd.buildingName, spot.buildingGameObject.name);
        // After placement, the used carousel card is shown face down.
        Assert.Contains($"{Id(card)} Card(Clone): card {bd.buildingName}, FaceDown", game.Ui());
    }

    [Fact]
    public void ProducersBindToANeighbourAndAClickOnTheBuildingCyclesItsConsumer()
    {
        using var game = new Session().Start();
        var farm = Spawn<ResourceBuilding>(Prep(N(5, 4), TileType.CropField), "Farm");
        var mill = Spawn<ResourceBuilding>(Prep(N(6, 4), TileType.Prairie), "Mill");
        var house = Spawn<HouseBuilding>(Prep(N(5, 5), TileType.Prairie), "House");
        // Producers are bound to consumers by this refresh, so the assertions below read fresh
        // bindings.
        TurnManager.Instance.RefreshAllTilesConsumption(true);

        // One slot: the farm feeds the mill (green dot) or the house (yellow: the mill would be better)
        bool toMill = farm.ProvidesOutputTo(mill);
        // The loop makes two passes. The first checks the state after the refresh; the second
        // checks the state after one click on the farm's tile, which must move its single slot to
        // the other consumer. toMill flips at each pass.
        for (int click = 0; click < 2; click++, toMill = !toMill)
        {
            // The farm feeds exactly one of the two consumers.
            Assert.NotEqual(toMill, farm.ProvidesOutputTo(house));
            // The mill produces, and passes its output to the house, only while the farm feeds it.
            Assert.Equal(toMill, mill.isProducing && mill.ProvidesOutputTo(house));
            var map = game.Run("map");
            Assert.EndsWith($" Farm({(toMill ? "green" : "yellow")}) -", Line(map, farm.tileNode));
            // A mill with no input is listed as gray.
            Assert.EndsWith($" Mill({(toMill ? "green" : "gray")}) -", Line(map, mill.tileNode));
            game.Run(At(farm.tileNode));
        }
    }

    [Fact]
    public void AFrozenCarouselCardSurvivesTheNextTurnsReroll()
    {
        using var game = new Session().Start();
        var cards = CarouselManager.Instance.carouselCards;
        // Card 0 is forced to be a House card so its colour can be checked against the house
        // colour.
        cards[0].Populate(ScriptableObject.CreateInstance<CardBuildingHouse>());
        var drawn = cards.Select(c => c.Card).ToList();
        game.Run("rclick " + Id(cards[0]), "rclick " + Id(cards[1])); // freezing is exclusive
        // Card 0 keeps the house colour after its freeze passes to card 1.
        Assert.Equal(Constants.COLOR_HOUSE_BUILDING, cards[0].GetComponent<UnityEngine.UI.Image>().color);
        Assert.Single(game.Ui().Split('\n'), l => l.EndsWith(", frozen"));
        Assert.Contains($"{Id(cards[1])} Card(Clone): card {drawn[1].GetName()}, FaceUp, frozen", game.Ui());

        // Ending the turn rerolls every card except the frozen one, and all cards end face up.
        game.Run("key E");
        Assert.Same(drawn[1], cards[1].Card);
        Assert.All(new[] { 0, 2, 3 }, i => Assert.NotSame(drawn[i], cards[i].Card));
        Assert.All(cards, c => Assert.Equal(VisualState.FaceUp, c.State));
    }

    [Fact]
    public void EndingATurnPaysTheHousesMovesTheCalendarRerollsAndMilestonesStrike()
    {
        using var game = new Session().Start();
        // Without artifacts, the house's income is its base value alone.
        NoArtifacts();
        game.Build("House");
        var drawn = CarouselManager.Instance.carouselCards.Select(c => c.Card).ToList();

        // The error log is captured to see whether this end of turn triggered an event.
        var log = Logged(game, "key E");
        Assert.Equal(5, GameManager.Instance.Gold); // the house's base income
        var ui = game.Ui();
        Assert.Contains("Gold: \"5 G\"", ui);
        // The calendar listing must show the outlined icon followed by the turn number 2.
        Assert.Matches("CalendarIcon\\(Clone\\): \\(outlined\\)\\n\\d+ TurnNumber: \"2\"", ui);
        Assert.All(CarouselManager.Instance.carouselCards, (c, i) => Assert.NotSame(drawn[i], c.Card));
        Assert.DoesNotContain("Triggering event", log);

        GameManager.Instance.Gold = 15; // the house's 5 reach half of the 40 tax
        log = Logged(game, "click EndTurn");
        // The 15 gold held plus the house's 5 gives 20.
        Assert.Equal(20, GameManager.Instance.Gold);
        Assert.Contains("Triggering event", log);
        // The second end of turn, which triggers the event, leaves the turn counter at 2.
        Assert.Equal(2, TurnManager.Instance.currentNumberTurn);
    }
}

// The rules the map, tiles and buildings rest on.
public class MapRuleTests
{
    static MapManager M => MapManager.Instance;
    /// <summary>
    /// These forward to the MapTurnTests helpers, so both classes prepare tiles the same way.
    /// </summary>
    static TileNode N(int x, int y) => MapTurnTests.N(x, y);
    static TileNode Prep(TileNode n, TileType t, TileState s = TileState.Idle) => MapTurnTests.Prep(n, t, s);
    static T Spawn<T>(TileNode n, string name) where T : BuildingBase => MapTurnTests.Spawn<T>(n, name);

    [Fact]
    public void PlacementNeedsARevealedEmptyTileOfAnAllowedTypeAndARevealedRequiredNeighbour()
    {
        using var game = new Session().Start();
        var n = Prep(N(5, 4), TileType.CropField);
        // All six neighbours become mountains, so the only rule in play is the centre tile's type.
        foreach (var x in n.neighbors) Prep(x, TileType.Mountain);
        BuildingData farm = MapTurnTests.B("Farm"), fishery = MapTurnTests.B("Fishery");
        Assert.True(M.CanPlaceHere(farm, n));

        Prep(n, TileType.Prairie);
        // A farm needs a crop field, so repainting the centre to prairie rules it out.
        Assert.False(M.CanPlaceHere(farm, n));
        Assert.False(M.CanPlaceHere(fishery, n)); // no water around

        // A water neighbour counts only while it is revealed.
        var water = Prep(n.neighbors[0], TileType.Water);
        water.isHidden = true;
        Assert.False(M.CanPlaceHere(fishery, n));
        water.isHidden = false;
        Assert.True(M.CanPlaceHere(fishery, n));

        // The tile itself must also be revealed and empty.
        n.isHidden = true;
        Assert.False(M.CanPlaceHere(fishery, n));
        n.isHidden = false;
        Spawn<HouseBuilding>(n, "House");
        Assert.False(M.CanPlaceHere(fishery, n));
    }

    [Fact]
    public void OneCarouselCardATurnWhileTheHouseStillBuildsAndTheNextTurnAllowsAnother()
    {
        using var game = new Session().Start();
        var cards = CarouselManager.Instance.carouselCards;
        var first = MapTurnTests.Spot(cards[0].Card.GetBuildingData());
        game.Run("click " + MapTurnTests.Id(cards[0]), MapTurnTests.At(first));
        Assert.NotNull(first.buildingGameObject);

        // A second carousel card in the same turn is refused. The card stays face up and selected
        // until the right button drops it.
        var second = MapTurnTests.Spot(cards[1].Card.GetBuildingData());
        game.Run("click " + MapTurnTests.Id(cards[1]), MapTurnTests.At(second));
        Assert.Null(second.buildingGameObject);
        Assert.Contains(", FaceUp", game.Ui().Split('\n').First(l => l.StartsWith(MapTurnTests.Id(cards[1]) + " ")));
        game.Run("rmb"); // the right button drops the selection
        Assert.Null(MapClickHandler.Instance.cardSelected);
        Assert.False(MapTurnTests.Lit(game.Run("map")));

        // The House is still placeable after the carousel card has been used.
        Assert.NotNull(game.Build("House").buildingGameObject);
        game.Run("key E");
        // After the end of turn, the used card is face up again and another carousel placement
        // succeeds.
        Assert.Equal(VisualState.FaceUp, cards[0].State);
        second = MapTurnTests.Spot(cards[1].Card.GetBuildingData());
        game.Run("click " + MapTurnTests.Id(cards[1]), MapTurnTests.At(second));
        Assert.NotNull(second.buildingGameObject);
    }

    [Fact]
    public void PlacingRevealsHiddenNeighboursCountedPerYearAndEachTaxStepCountsOnce()
    {
        using var game = new Session().Start();
        MapTurnTests.NoArtifacts();
        MapTurnTests.Give(ArtifactId.TaxPerReveal); // 5% off the tax per 10 tiles revealed
        // Hides all neighbours of a cell, leaving the cell itself as it was, and returns that
        // cell.
        TileNode Fog(int x, int y)
        {
            foreach (var h in N(x, y).neighbors) h.isHidden = true;
            return N(x, y);
        }
        TileNode a = Fog(2, 2), b = Fog(7, 6);

        // Revealing around a cell uncovers its six hidden neighbours and adds them to the year's
        // count.
        M.RevealAround(a);
        Assert.All(a.neighbors, h => Assert.False(h.isHidden));
        Assert.Equal(6, M.RevealedTilesThisYear);
        // Six tiles are under the 10 needed for one 5% step, so there is no reduction yet.
        Assert.Equal(0f, TurnManager.Instance.TaxReductionRatio);
        M.RevealAround(b);
        // Cell b adds 6 more, for 12. Revealing around a again adds nothing, because its
        // neighbours are already visible.
        M.RevealAround(a);
        Assert.Equal(12, M.RevealedTilesThisYear);
        // Twelve revealed tiles make one full step of 10, so the ratio is 0.05.
        Assert.Equal(0.05f, TurnManager.Instance.TaxReductionRatio, 3);

        // With exploration blocked for the year, revealing leaves the neighbours hidden.
        TurnManager.Instance.explorationBlockedThisYear = true;
        var c = Fog(2, 6);
        M.RevealAround(c);
        Assert.All(c.neighbors, h => Assert.True(h.isHidden));
        // The count is kept per year, so moving to the next year brings it back to 0.
        TurnManager.Instance.year++;
        Assert.Equal(0, M.RevealedTilesThisYear);
    }

    [Fact]
    public void SpawnJoinsBuildingAndTileAndHonoursEmpoweredAndCursedTiles()
    {
        using var game = new Session().Start();
        MapTurnTests.NoArtifacts();
        // The mill and house are spawned before the empowered farm, so the farm finds both
        // consumers when it is placed.
        var mill = Spawn<ResourceBuilding>(Prep(N(6, 4), TileType.Prairie), "Mill");
        var house = Spawn<HouseBuilding>(Prep(N(5, 5), TileType.Prairie), "House");
        var farm = Spawn<ResourceBuilding>(Prep(N(5, 4), TileType.CropField, TileState.Empowered), "Farm");
        Assert.Same(farm.gameObject, farm.tileNode.buildingGameObject);
        Assert.Equal("Farm", farm.name);
        // Spawn records the current turn and year, here 1 for both.
        Assert.Equal(1, farm.PlacedOnTurn);
        Assert.Contains(farm, TurnManager.Instance.GetBuiltInYear(1));
        Assert.Equal(2, farm.BoundConsumersCount); // empowered: two consumers

        var neighbour = Spawn<HouseBuilding>(Prep(N(2, 2), TileType.Prairie), "House");
        // A cursed farm neither produces nor binds, and a cursed house earns nothing.
        var cursedFarm = Spawn<ResourceBuilding>(Prep(N(3, 2), TileType.CropField, TileState.Cursed), "Farm");
        var cursedHouse = Spawn<HouseBuilding>(Prep(N(8, 6), TileType.Prairie, TileState.Cursed), "House");
        TurnManager.Instance.RefreshAllTilesConsumption(true);
        var map = game.Run("map");
        Assert.True(farm.ProvidesOutputTo(mill) && farm.ProvidesOutputTo(house));
        Assert.EndsWith(" Farm(green,green) -", MapTurnTests.Line(map, farm.tileNode));
        Assert.False(cursedFarm.isProducing);
        Assert.Equal(0, cursedFarm.BoundConsumersCount);
        Assert.EndsWith(" Farm() -", MapTurnTests.Line(map, cursedFarm.tileNode));
        Assert.Equal(0, cursedHouse.ComputeGoldBreakdown().finalGoldIncome);

        // This artifact makes cursed tiles act as empowered. The cursed farm then feeds the house
        // beside it, and the cursed house earns the base 5.
        MapTurnTests.Give(ArtifactId.GameplayCursedActAsEmpowered);
        TurnManager.Instance.RefreshAllTilesConsumption(true);
        Assert.True(cursedFarm.ProvidesOutputTo(neighbour));
        Assert.Equal(5, cursedHouse.ComputeGoldBreakdown().finalGoldIncome);
    }

    [Fact]
    public void HouseAdjacencyRulesReadTheSixNeighbours()
    {
        using var game = new Session().Start();
        var c = Prep(N(5, 4), TileType.Prairie);
        var nb = c.neighbors;
        // All neighbours are plain idle prairie, so every adjacency query starts out false.
        foreach (var n in nb) Prep(n, TileType.Prairie);
        Assert.False(c.IsAdjacentToWater() || c.IsAdjacentToEmpower() || c.IsAdjacentToCurse() || c.IsAdjacentToHouse()
            || c.IsAdjacentToXBuildings(1) || c.IsAdjacentToAllTileTypes(TileType.Forest, TileType.Water));

        Prep(nb[0], TileType.Water);
        Prep(nb[1], TileType.Forest, TileState.Empowered);
        Prep(nb[2], TileType.Prairie, TileState.Cursed);
        Assert.True(c.IsAdjacentToWater() && c.IsAdjacentToEmpower() && c.IsAdjacentToCurse()
            && c.IsAdjacentToAllTileTypes(TileType.Forest, TileType.Water));
        // IsAdjacentToAllTileTypes needs every listed type among the neighbours; there is no
        // mountain, so it returns false.
        Assert.False(c.IsAdjacentToAllTileTypes(TileType.Forest, TileType.Water, TileType.Mountain));

        // A mill counts as a building but not as a house.
        Spawn<ResourceBuilding>(nb[3], "Mill");
        Assert.True(c.IsAdjacentToXBuildings(1));
        Assert.False(c.IsAdjacentToHouse());
        Spawn<HouseBuilding>(nb[4], "House");
        Assert.True(c.IsAdjacentToHouse() && c.IsAdjacentToXBuildings(2));
        Assert.False(c.IsAdjacentToXBuildings(3));

        // A cursed tile is empowered-like only when the artifact context lets cursed tiles act as
        // empowered.
        c.state = TileState.Cursed;
        Assert.False(c.IsEmpoweredLike(new ArtifactContext()));
        Assert.True(c.IsEmpoweredLike(new ArtifactContext { gameplayCursedActAsEmpowered = true }));
    }

    [Fact]
    public void AFarmMillHouseChainPaysTheFlourAtTheEndOfTurn()
    {
        using var game = new Session().Start();
        MapTurnTests.NoArtifacts();
        Spawn<ResourceBuilding>(Prep(N(5, 4), TileType.CropField), "Farm");
        Spawn<ResourceBuilding>(Prep(N(6, 4), TileType.Prairie), "Mill");
        var house = Spawn<HouseBuilding>(Prep(N(7, 4), TileType.Prairie), "House");
        // The farm feeds the mill and the mill's flour feeds the house, so ending the turn pays
        // both the base income and the flour.
        game.Run("key E");
        Assert.Equal(5 + 4, GameManager.Instance.Gold); // base income and the Flour's gold gain
        Assert.Equal(4, house.ComputeGoldBreakdown().resourceLevel2Gold);
    }
}
