using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game, built from the example's scene and played through its commands, with its own save folder.
public sealed class Session : IDisposable
{
    /// <summary>
    /// A fresh Guid gives each session its own folder, so saves from different tests never mix.
    /// </summary>
    public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly Host Host;

    public Session(string saveDir = null)
    {
        if (saveDir != null) SaveDir = saveDir;
        // Set before the Host is created, so the folder is in place when the game starts.
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
        // The first locale is fixed so text assertions do not depend on the machine's language.
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale =
            UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[0];
        Host = new Host();
    }

    public string Run(params string[] commands)
    {
        string answer = "";
        // Commands run in order. Only the last answer is returned.
        foreach (var c in commands) answer = Host.Run(c);
        return answer;
    }

    public string Ui() => Host.Run("ui");

    // The id of the first line of the ui listing that contains the text.
    public string Id(string text)
    {
        var line = Ui().Split('\n').FirstOrDefault(l => l.Contains(text));
        Assert.True(line != null, $"nothing on screen shows {text}:\n{Ui()}");
        // The id is the first space-separated word of the line.
        return line.Split(' ')[0];
    }

    public string Click(string text) => Run("click " + Id(text));

    // Help closed, Year 1 panel closed, first artifact taken: the first turn waits for the player.
    public Session Start()
    {
        Run("click HelpClose", "click BeginYearContinue");
        Click("ArtifactChoiceName");
        Assert.Equal(GameState.Idle, GameManager.Instance.gameState);
        return this;
    }

    // Selects the card showing that name and builds it on the first tile that takes it.
    public TileNode Build(string card)
    {
        Click($"card {card}");
        var bd = MapClickHandler.Instance.cardSelected.Card.GetBuildingData();
        // First throws if no tile accepts the building.
        var node = MapManager.Instance.graph.Values.First(n => MapManager.Instance.CanPlaceHere(bd, n));
        Run($"tile {node.cellPosition.x} {node.cellPosition.y}");
        return node;
    }

    public void Dispose()
    {
        Engine.Shutdown();
        // Only IO and permission errors during cleanup are ignored. Any other exception surfaces.
        try { Directory.Delete(SaveDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}
