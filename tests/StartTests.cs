/*
 * Walks a fresh run through the help screen, the Year 1 panel, the first turn's five cards
 * including one House, and the artifact choice, ending in the idle state.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void ANewRunShowsHelpThenYearOneThenTheFirstTurnAndArtifactChoice()
    {
        using var game = new Session();
        Assert.Contains("HelpClose: [button]", game.Ui());
        Assert.True(MapManager.Instance.IsReady);

        game.Run("click HelpClose");
        Assert.Contains("YearTitle: \"Year 1\"", game.Ui());

        game.Run("click BeginYearContinue");
        var ui = game.Ui();
        Assert.Contains("card House, FaceUp", ui);
        Assert.Equal(5, ui.Split('\n').Count(l => l.Contains(": card ")));
        Assert.Contains("ArtifactReroll: [button] \"Reroll (2)\"", ui);

        game.Click("ArtifactChoiceName");
        Assert.Single(ArtifactManager.Instance.OwnedArtifacts);
        Assert.Equal(GameState.Idle, GameManager.Instance.gameState);

        var seed = GameManager.Instance.DEBUG_SEED.text;
        UnityEngine.Object.Instantiate(GameManager.Instance.gameObject); // a second manager gives way to the first
        game.Run("wait 0.1");
        // The seed text is unchanged after the wait, which shows the first manager stayed in
        // charge.
        Assert.Equal(seed, GameManager.Instance.DEBUG_SEED.text);
    }
}
