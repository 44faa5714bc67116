/*
 * Drives a started game session through text commands and checks the artifact reward, the yearly
 * tax, scoring and the leaderboard, and the move and reroll actions, by reading the UI dump, the
 * singleton managers and the save folder. All tests but the tooltip one begin from Fresh, which
 * removes every owned artifact so that only the artifacts a test adds change taxes, income or
 * mana. Helpers filter the dump line by line: Lines keeps the lines holding a text, Shown takes a
 * line's quoted value, and Tile names a map cell to click. Timed checks press a key and then run
 * seconds of play, so that popups and messages are seen while they are still up.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArtifactYearActionTests
{
    // Started, with the first artifact given back so that no effect is left to chance.
    static Session Fresh()
    {
        var g = new Session().Start();
        // ToList copies the owned artifacts first, so removing them does not change the collection
        // being walked.
        foreach (var a in ArtifactManager.Instance.OwnedArtifacts.ToList()) ArtifactManager.Instance.RemoveArtifact(a);
        return g;
    }

    /// <summary>
    /// Looks up the database entry by id; First throws if no artifact has that id.
    /// </summary>
    static ArtifactData Art(ArtifactId id) => ArtifactsDatabase.Instance.artifacts.First(a => a.id == id);

    /// <summary>
    /// Ends n turns, one key E command each.
    /// </summary>
    static void EndTurns(Session g, int n) => g.Run(Enumerable.Repeat("key E", n).ToArray());

    // Ends the turns up to the tax turn, skipping the reward.
    static void ToTaxTurn(Session g)
    {
        // Three turn ends bring up the reward with the counter at 3, the skip closes it, and two
        // more turn ends give turn 5, the tax turn.
        EndTurns(g, 3);
        g.Run("click ArtifactSkip", "key E", "key E");
        Assert.Equal(5, TurnManager.Instance.currentNumberTurn);
    }

    /// <summary>
    /// Lines of the UI dump that contain the text anywhere, in dump order.
    /// </summary>
    static string[] Lines(Session g, string text) => g.Ui().Split('\n').Where(l => l.Contains(text)).ToArray();

    /// <summary>
    /// The text between the first two double quotes of a dump line; a line without a quote throws.
    /// </summary>
    static string Shown(string line) => line.Split('"')[1];

    // Two revealed tiles without a building, of different types.
    static (TileNode, TileNode) TwoFree()
    {
        // Revealed tiles with no building; free[0] throws if none is free, and First throws if all
        // free tiles share one type.
        var free = MapManager.Instance.graph.Values.Where(n => !n.isHidden && !n.buildingGameObject).ToList();
        return (free[0], free.First(n => n.tileType != free[0].tileType));
    }

    /// <summary>
    /// A click command on a map cell by its grid x and y.
    /// </summary>
    static string Tile(TileNode n) => $"tile {n.cellPosition.x} {n.cellPosition.y}";

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheRewardTurnOffersFourArtifactsToPickOrSkipAndCanBeMinimized(bool pick)
    {
        using var g = Fresh();
        EndTurns(g, 3);
        // Four choices are listed, and OK stays disabled until one of them is selected.
        Assert.Equal(4, Lines(g, "ArtifactChoiceName").Length);
        Assert.Contains("ArtifactOk: [button, disabled]", g.Ui());

        // Minimizing hides the choices; Return brings them back and then is gone itself.
        g.Run("click ArtifactMinimize");
        Assert.Empty(Lines(g, "ArtifactChoiceName"));
        g.Run("click ArtifactReturn");
        Assert.DoesNotContain("ArtifactReturn", g.Ui());

        var name = Shown(Lines(g, "ArtifactChoiceName")[0]);
        if (pick)
        {
            // g.Id gives the clickable id of the first choice line, so both clicks hit the same
            // choice, and g.Click selects it again before OK.
            g.Run("click " + g.Id("ArtifactChoiceName"), "click " + g.Id("ArtifactChoiceName"));
            Assert.Contains("ArtifactOk: [button, disabled]", g.Ui()); // a second click deselects
            g.Click("ArtifactChoiceName");
            g.Run("click ArtifactOk");
        }
        else g.Run("click ArtifactSkip");

        Assert.Empty(Lines(g, "ArtifactChoiceName"));
        // The icon bar holds exactly the picked name, or nothing when skipped, since Fresh left no
        // artifact.
        Assert.Equal(pick ? new[] { name } : new string[0], Lines(g, "ArtifactIconName").Select(Shown));
        // Picking or skipping ends no further turn: the counter stays at 3 and play returns to
        // Idle.
        Assert.Equal(3, TurnManager.Instance.currentNumberTurn);
        Assert.Equal(GameState.Idle, GameManager.Instance.gameState);
    }

    [Fact]
    public void AtTwelveArtifactsTheNewOneReplacesOneGivenUp()
    {
        using var g = Fresh();
        // Twelve owned artifacts is the case where a new one must replace one given up.
        for (int i = 0; i < 12; i++) ArtifactManager.Instance.GiveRandomArtifact();
        EndTurns(g, 3);
        var owned = Lines(g, "ArtifactIconName").Select(Shown).ToList();

        var lines = g.Ui().Split('\n');
        // The dump lists the offered choices above the give-up text and the owned artifacts below
        // it, so this index splits the two groups.
        int split = System.Array.FindIndex(lines, l => l.Contains("DestroyArtifactText"));
        var offered = lines.Take(split).Where(l => l.Contains("ArtifactChoiceName")).ToList();
        var toGive = lines.Skip(split).Where(l => l.Contains("ArtifactChoiceName")).ToList();
        Assert.Equal(4, offered.Count);
        Assert.Empty(offered.Select(Shown).Intersect(owned));
        // The give-up list is the owned artifacts in icon order.
        Assert.Equal(owned, toGive.Select(Shown));
        var events = System.IO.File.ReadAllLines(System.IO.Path.Combine(g.SaveDir, "analytics.jsonl"));
        // Each of the four offers is logged as an artifact_offered event tagged reward in the save
        // folder's analytics file.
        Assert.Equal(4, events.Count(e => e.Contains("\"artifact_offered\"") && e.Contains("\"reward\"")));

        // The first word of a dump line is the clickable id; choosing only an offer keeps OK
        // disabled until an artifact to give up is chosen too.
        g.Run("click " + offered[0].Split(' ')[0]);
        Assert.Contains("ArtifactOk: [button, disabled]", g.Ui());
        g.Run("click " + toGive[0].Split(' ')[0], "click ArtifactOk");

        var now = Lines(g, "ArtifactIconName").Select(Shown).ToList();
        // The count stays at 12: one given up, one gained.
        Assert.Equal(12, now.Count);
        Assert.DoesNotContain(Shown(toGive[0]), now);
        Assert.Contains(Shown(offered[0]), now);
    }

    [Fact]
    public void ArtifactsLowerTheTaxAndRaiseAHousesIncome()
    {
        using var g = Fresh();
        g.Build("House");
        ArtifactManager.Instance.AddArtifact(Art(ArtifactId.TaxFlatReduction));
        // The flat reduction takes the tax from 40 to 36, and the tax label shows the lowered
        // figure.
        Assert.Equal(36, TurnManager.Instance.EffectiveTaxes);
        Assert.Contains("Tax: <b>36 G</b>", g.Ui());

        ArtifactManager.Instance.AddArtifact(Art(ArtifactId.HouseBaseIncome));
        ArtifactManager.Instance.AddArtifact(Art(ArtifactId.HouseNotAdjacentToHouse));
        g.Run("key E");
        Assert.Equal(8, GameManager.Instance.Gold); // (5 + 2) x 1.2

        ArtifactManager.Instance.RemoveArtifact(Art(ArtifactId.TaxFlatReduction));
        // Giving the artifact back restores the full tax of 40 at once, without a turn end.
        Assert.Equal(40, TurnManager.Instance.EffectiveTaxes);
    }

    [Fact]
    public void APaidTaxScoresTheYearSavesTheBestScoreAndStartsTheNextYearWithAHouse()
    {
        using var g = Fresh();
        ArtifactManager.Instance.AddArtifact(Art(ArtifactId.TaxFlatReduction));
        // Gold is set on the tax turn itself, so the next turn end pays the tax from it.
        ToTaxTurn(g);
        GameManager.Instance.Gold = 36; // the tax of 40, less 10%
        g.Run("key E");

        var ui = g.Ui();
        // 36 gold against the tax of 40 is the 90% shown.
        Assert.Contains("EndYearTitle: \"Well done!\\nYear 1: 90% of the tax paid.\"", ui);
        Assert.Contains("YearScore: \"29\"", ui); // 36 x 0.8: nothing built, so no efficiency
        // The best score goes to PlayerPrefs and to ScoreManager at once; the second Session
        // below, on the same save folder, reads it back.
        Assert.Equal(29, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(29, ScoreManager.Instance.bestScore);

        g.Run("click EndYearContinue");
        Assert.Contains("YearTitle: \"Year 2\"", g.Ui());
        Assert.Contains("NewHouse", g.Ui());
        Assert.Equal(54, TurnManager.Instance.EffectiveTaxes); // 40 x 1.5, less 10%
        // The new year starts with no gold.
        Assert.Equal(0, GameManager.Instance.Gold);

        g.Run("click BeginYearContinue");
        // Year 2 starts with two House cards and the turn counter back at 0.
        Assert.Equal(2, Lines(g, "card House").Length);
        Assert.Equal(0, TurnManager.Instance.currentNumberTurn);

        // A second Session on the same save folder checks that the best score outlives a restart.
        using var next = new Session(g.SaveDir);
        Assert.Equal(29, ScoreManager.Instance.bestScore);
    }

    [Fact]
    public async System.Threading.Tasks.Task AnUnpaidTaxLosesListsTheTopTenAndRestarts()
    {
        using var g = Fresh();
        var leaderboard = LeaderboardManager.Instance;
        // Eleven anonymous players submit the scores 1 to 11, one sign-in each; the sign-in after
        // the loop makes the player of this game a twelfth entry.
        for (int i = 1; i <= 11; i++)
        {
            await leaderboard.SignInAnonymouslyAsync();
            await leaderboard.SubmitScoreAsync(i);
        }
        await leaderboard.SignInAnonymouslyAsync();
        ToTaxTurn(g);
        GameManager.Instance.Gold = 30;
        var manager = GameManager.Instance;
        g.Run("key E");

        Assert.Contains("You lose", g.Ui());
        Assert.Contains("EndYearContinue: [button] \"Restart\"", g.Ui());
        var board = EndYearPanelManager.Instance.leaderboardText.text.Trim().Split('\n');
        // Only the top ten are listed: this player's 24 first, then 11 down to 3, so the scores 2
        // and 1 drop out.
        Assert.Equal(10, board.Length);
        Assert.Matches(@"^1\. <b>.* \(you\)</b> - <b>24</b>", board[0]); // 30 x 0.8
        // The tenth line is numbered 10 and ends with the score 3.
        Assert.EndsWith("10. ", board[9].Split("Player")[0]);
        Assert.EndsWith("- 3", board[9].TrimEnd());

        g.Run("click EndYearContinue");
        // Restart builds a new GameManager and shows the help panel; the current score resets
        // while the best score of 24 stays.
        Assert.NotSame(manager, GameManager.Instance);
        Assert.Contains("HelpClose: [button]", g.Ui());
        Assert.Equal(0, ScoreManager.Instance.actualScore);
        Assert.Equal(24, ScoreManager.Instance.bestScore);
    }

    [Fact]
    public void MoveTileSwapsTwoTilesAndRerollTileSetsTheChosenTypeForMana()
    {
        using var g = Fresh();
        var (a, b) = TwoFree();
        var hidden = MapManager.Instance.graph.Values.First(n => n.isHidden);
        (var ta, var tb) = (a.tileType, b.tileType);
        (a.state, b.state) = (TileState.Empowered, TileState.Idle);

        g.Run("click MoveTile");
        Assert.Equal(GameState.ActionMoveTile, GameManager.Instance.gameState);
        // The hidden tile is clicked first, yet the swap still takes place between a and b.
        g.Run(Tile(hidden), Tile(a), Tile(b));
        Assert.Equal((tb, ta), (a.tileType, b.tileType));
        // Tile states travel with the swap: the empowered state moves from a to b.
        Assert.Equal((TileState.Idle, TileState.Empowered), (a.state, b.state));
        // Moving costs 30 of the 100 mana.
        Assert.Contains("Mana: \"70\"", g.Ui());
        Assert.Equal(GameState.Idle, GameManager.Instance.gameState);

        Engine.SceneObjects.First(o => o.name == "Canvas").GetComponent<Canvas>().worldCamera = null; // overlay: no camera
        g.Run("click RerollTile", Tile(a));
        var panel = Engine.SceneObjects.First(o => o.name == "RerollTileChoices").transform.position;
        var screen = Camera.main.WorldToScreenPoint(a.position);
        // With no canvas camera, the reroll panel sits 40 screen pixels above the tile's screen
        // point.
        Assert.Equal((screen.x, screen.y + 40f), (panel.x, panel.y));
        var choices = Lines(g, "RerollTileButton");
        // Six choices, none of them a's current type.
        Assert.Equal(6, choices.Length);
        Assert.DoesNotContain(choices, l => l.EndsWith("tile_" + a.tileType));
        // a now has b's old type, so Forest is picked unless that type is Forest, and then Water;
        // either way the pick differs from a's type.
        var type = tb == TileType.Forest ? TileType.Water : TileType.Forest;
        g.Click("tile_" + type);
        Assert.Equal(type, a.tileType);
        Assert.Empty(Lines(g, "RerollTileButton"));
        // Reroll costs 20: 70 less 20 is 50.
        Assert.Equal(50, GameManager.Instance.CurrentMana);
    }

    [Fact]
    public void AFreeChanceArtifactAtChanceOneSparesTheManaOfItsOwnActionOnly()
    {
        using var g = Fresh();
        var free = Art(ArtifactId.ActionMoveFreeChance);
        // With the chance at 1, the move is free.
        free.value = 1f;
        ArtifactManager.Instance.AddArtifact(free);
        var (a, b) = TwoFree();

        g.Run("click MoveTile", Tile(a), Tile(b));
        Assert.Equal(100, GameManager.Instance.CurrentMana);
        Assert.Contains("TooltipText: \"Free action: no mana spent!\"", g.Ui());

        g.Run("click RerollTile", Tile(a));
        g.Click("RerollTileButton");
        // The chance covers only moving: the reroll still costs 20, taking 100 down to 80.
        Assert.Equal(80, GameManager.Instance.CurrentMana);
    }

    [Fact]
    public void ABlockedActionOrTooLittleManaDisablesItsButtonUntilItIsFreed()
    {
        using var g = Fresh();
        // Blocks moving for one turn; the turn end below frees it again.
        ActionManager.Instance.blockedActions["movetile"] = 1;
        // A short wait lets the buttons refresh before the dump is read.
        g.Run("wait 0.1");
        Assert.Contains("MoveTile: [button, disabled]", g.Ui());
        Assert.Contains("RerollTile: [button]", g.Ui());
        Assert.Equal("MoveTile is not interactable", g.Run("click MoveTile"));

        g.Run("key E");
        Assert.Contains("MoveTile: [button]", g.Ui());

        // Spending 75 leaves 25, below the 30 a move costs but enough for the 20 of a reroll.
        GameManager.Instance.TrySpendMana(75);
        g.Run("wait 0.1");
        Assert.Contains("MoveTile: [button, disabled]", g.Ui());
        Assert.Contains("RerollTile: [button]", g.Ui());
    }

    [Fact]
    public void TheRightButtonCancelsAnActionWithoutSpendingMana()
    {
        using var g = Fresh();
        var (a, b) = TwoFree();
        (var ta, var tb) = (a.tileType, b.tileType);

        // Selecting a alone highlights it in the map dump while the move waits for a second tile.
        g.Run("click MoveTile", Tile(a));
        Assert.Matches($"\n{a.cellPosition.x} {a.cellPosition.y} {ta} \\w+ visible - highlight", g.Run("map"));
        // The right button cancels: state back to Idle, no current command, highlight cleared, and
        // the later click on b swaps nothing.
        g.Run("rmb");
        Assert.Equal(GameState.Idle, GameManager.Instance.gameState);
        Assert.Null(ActionManager.Instance.CurrentCommand);
        Assert.DoesNotContain("- highlight", g.Run("map"));
        g.Run(Tile(b));
        Assert.Equal((ta, tb), (a.tileType, b.tileType));

        g.Run("click RerollTile", Tile(a));
        Assert.NotEmpty(Lines(g, "RerollTileButton"));
        g.Run("rmb");
        Assert.Empty(Lines(g, "RerollTileButton"));
        // Mana is untouched after both cancels.
        Assert.Equal(100, GameManager.Instance.CurrentMana);

        // A command run and waited for ends its wait when it is cancelled
        bool ended = false;
        IEnumerator RunAndWait()
        {
            yield return ActionManager.Instance.RunInstantAndWait(new RerollTile());
            ended = true;
        }
        // The coroutine waits on the command; cancelling it with the right button ends that wait
        // within the same run.
        ActionManager.Instance.StartCoroutine(RunAndWait());
        g.Run("rmb");
        Assert.True(ended);
    }

    [Fact]
    public void AGoldMilestoneShowsARandomEventThroughMainTextOnce()
    {
        using var g = Fresh();
        GameManager.Instance.Gold = 25; // past half the tax of 40
        // The key is pressed and one second of play is run, so the message is checked while it is
        // still on screen.
        Input.PressKey(KeyCode.E);
        g.Run("wait 1");
        Assert.Single(Lines(g, "MainText(Clone): \"Milestone reached! "));
        // Five more seconds and the message is gone.
        g.Run("wait 5");
        Assert.Empty(Lines(g, "MainText"));

        Input.PressKey(KeyCode.E);
        g.Run("wait 1");
        // The next turn end, at the same gold, shows no message: the milestone fires once.
        Assert.Empty(Lines(g, "MainText"));
        Assert.Equal(2, TurnManager.Instance.currentNumberTurn);
    }

    [Fact]
    public void AnActionTooltipShowsInEnglishThenInFrench()
    {
        using var g = new Session().Start();
        g.Run("hover MoveTile");
        Assert.Contains("TooltipText: \"Move tile: swap two empty tiles.\"", g.Ui());
        // Escape and then French switch the language while the pointer stays on MoveTile, and the
        // tooltip already shown follows.
        g.Run("key Escape", "click French");
        Assert.Contains("TooltipText: \"Déplacer : échangez deux tuiles vides.\"", g.Ui());
        // Leaving the button hides the tooltip.
        g.Run("leave MoveTile");
        Assert.DoesNotContain("TooltipText", g.Ui());
    }

    [Fact]
    public void AHouseShowsItsGoldGainWhileTheTurnEnds()
    {
        using var g = Fresh();
        g.Build("House");
        // One second into the turn end, the house's +5 popup is up and the gold already counts it.
        Input.PressKey(KeyCode.E);
        g.Run("wait 1");
        Assert.Contains("GoldPopup(Clone): \"+5\"", g.Ui());
        Assert.Equal(5, GameManager.Instance.Gold);
        // Four seconds later the popup is gone.
        g.Run("wait 4");
        Assert.Empty(Lines(g, "GoldPopup"));
    }
}
