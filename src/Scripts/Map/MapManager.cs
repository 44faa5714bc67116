/*
 * Generates a random hex map on Start and keeps a TileNode graph in step with the tilemap. It also
 * owns tile colouring, placement rules, fog reveal and random map events. PaintTile sets a cell's
 * tile and, once a node exists, the node's type. UpdateGraph builds nodes and neighbour lists from
 * the painted cells. A tile's colour shows its state (gray hidden, yellow empowered, purple
 * cursed, white otherwise) unless a placement highlight overrides it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

// The hex map (offset rows: odd rows sit half a cell to the right) and its graph of TileNodes
public class MapManager : MonoBehaviour
{
    public static MapManager Instance { get; private set; }

    [Header("Map")]
    public Tilemap tilemap;
    [SerializeField] private int width = 11;
    [SerializeField] private int height = 9;
    public Color highlightColor = Color.green;

    public Dictionary<Vector3Int, TileNode> graph = new Dictionary<Vector3Int, TileNode>();
    public bool IsReady { get; private set; }

    /// <summary>
    /// One Tile per type, created on first paint. UpdateGraph maps a tilemap tile back to its type
    /// by searching this cache.
    /// </summary>
    private readonly Dictionary<TileType, Tile> tiles = new Dictionary<TileType, Tile>();
    /// <summary>
    /// Every cell painted so far; UpdateGraph reads back only these cells.
    /// </summary>
    private readonly HashSet<Vector3Int> painted = new HashSet<Vector3Int>();
    /// <summary>
    /// The per-year count is reset lazily: RevealedTilesThisYear reads 0 once the stored year
    /// differs from the current one.
    /// </summary>
    private int revealedYear, revealedCount;

    // The six directions: E, W, NE, NW, SE, SW
    private static readonly int[] DxEven = { 1, -1, 0, -1, 0, -1 };
    /// <summary>
    /// Odd rows sit half a cell right, so their diagonal neighbours are at x and x+1, and an even
    /// row's are at x-1 and x. For example, NE of (2,1) is (3,2), and NE of (2,2) is (2,3).
    /// </summary>
    private static readonly int[] DxOdd = { 1, -1, 1, 0, 1, 0 };
    private static readonly int[] Dy = { 0, 0, 1, 1, -1, -1 };

    /// <summary>
    /// Prairie appears twice, so it is drawn with chance 2/8 and each other type with 1/8.
    /// </summary>
    private static readonly TileType[] RandomTypes =
    {
        TileType.Prairie, TileType.Prairie, TileType.Water, TileType.CropField,
        TileType.Grapes, TileType.Mountain, TileType.Forest, TileType.SugarCane
    };

    public int RevealedTilesThisYear => revealedYear == TurnManager.Instance.year ? revealedCount : 0;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        // No nodes exist yet, so PaintTile only fills the tilemap here; UpdateGraph then creates
        // every node at once.
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                PaintTile(RandomTypes[GameRng.Next(RandomTypes.Length)], new Vector3Int(x, y, 0));
        UpdateGraph();

        // The middle (two rings around the centre) is revealed, the rest hidden
        foreach (var node in graph.Values) node.isHidden = true;
        // The neighbours of the centre's neighbours include the centre and its first ring, so the
        // centre plus two rings (up to 19 cells) are revealed.
        foreach (var node in graph[new Vector3Int(width / 2, height / 2, 0)].neighbors.SelectMany(n => n.neighbors))
            node.isHidden = false;

        // The four empowered tiles are drawn from the whole map, hidden tiles included.
        foreach (var node in Pick(graph.Values, 4)) node.state = TileState.Empowered;

        foreach (var node in graph.Values) Tint(node);
        IsReady = true;
        Debug.Log($"[MapManager] Map {width}x{height} ready");
    }

    public static Vector3Int Step(Vector3Int cell, int direction)
    {
        // Only the row's parity picks the x offsets; y & 1 gives that parity for negative rows
        // too.
        int dx = ((cell.y & 1) == 0 ? DxEven : DxOdd)[direction];
        return new Vector3Int(cell.x + dx, cell.y + Dy[direction], cell.z);
    }

    public void PaintTile(TileType type, Vector3Int cell)
    {
        if (!tiles.TryGetValue(type, out var tile))
        {
            tile = ScriptableObject.CreateInstance<Tile>();
            tile.name = type.ToString();
            tile.sprite = TileDatabase.Instance.tilesSprites[type];
            tiles[type] = tile;
        }
        tilemap.SetTile(cell, tile);
        painted.Add(cell);

        // Before UpdateGraph has made a node for the cell, only the tilemap changes.
        if (graph.TryGetValue(cell, out var node))
        {
            node.tileType = type;
            Tint(node);
        }
    }

    // A node for each painted cell; existing nodes (and their buildings) are kept
    public void UpdateGraph()
    {
        foreach (var cell in painted.ToList())
        {
            var tile = tilemap.GetTile(cell);
            // A cell whose tile has been removed from the tilemap loses its painted mark and its
            // node.
            if (tile == null)
            {
                painted.Remove(cell);
                graph.Remove(cell);
                continue;
            }
            if (!graph.TryGetValue(cell, out var node))
            {
                node = new TileNode { cellPosition = cell, position = tilemap.GetCellCenterWorld(cell) };
                graph[cell] = node;
            }
            // First throws if the tilemap holds a tile that PaintTile did not create.
            node.tileType = tiles.First(kv => kv.Value == tile).Key;
        }

        foreach (var node in graph.Values)
        {
            // Neighbours are found by stepping in all six directions, so an edge cell simply has
            // fewer than six.
            node.neighbors = Enumerable.Range(0, 6)
                .Select(d => graph.TryGetValue(Step(node.cellPosition, d), out var n) ? n : null)
                .Where(n => n != null)
                .ToList();
            Tint(node);
        }
    }

    #region Placement
    public bool CanPlaceHere(BuildingData bd, TileNode node)
    {
        if (bd == null || node == null || node.isHidden || node.buildingGameObject != null) return false;
        // Tile types are flags: a building fits when its allowed mask shares a bit with the tile's
        // type.
        if ((bd.allowedTileTypes & node.tileType) == 0) return false;
        // With a required type, at least one revealed neighbour must match it; hidden neighbours
        // never count.
        return bd.requiredNeighborTileType == TileType.None
            || node.neighbors.Any(n => !n.isHidden && (n.tileType & bd.requiredNeighborTileType) != 0);
    }

    public bool HasAnyValidPlacement(BuildingData bd) => graph.Values.Any(n => CanPlaceHere(bd, n));

    public void HighlightPossibleBuildingLocation(BuildingData bd)
    {
        foreach (var node in graph.Values) Tint(node, CanPlaceHere(bd, node));
    }

    public void ClearHighlight()
    {
        foreach (var node in graph.Values) Tint(node);
    }

    private void Tint(TileNode node, bool highlighted = false)
    {
        // Priority: highlight, then hidden, cursed, empowered, and plain white.
        Color color = highlighted ? highlightColor
            : node.isHidden ? Color.gray
            : node.state == TileState.Cursed ? new Color(0.6f, 0.4f, 0.8f, 1f)
            : node.state == TileState.Empowered ? Color.yellow
            : Color.white;
        tilemap.SetColor(node.cellPosition, color);
    }
    #endregion

    #region Exploration
    // A building placed reveals the hidden neighbours of its tile
    public void RevealAround(TileNode node)
    {
        // In a year when exploration is blocked, a new building reveals nothing and adds nothing
        // to the count.
        if (TurnManager.Instance.explorationBlockedThisYear) return;

        var hidden = node.neighbors.Where(n => n.isHidden).ToList();
        if (hidden.Count == 0) return;

        int before = RevealedTilesThisYear;
        foreach (var n in hidden)
        {
            n.isHidden = false;
            Tint(n);
        }
        revealedYear = TurnManager.Instance.year;
        revealedCount = before + hidden.Count;
        Debug.Log($"[MapManager] Revealed {hidden.Count} tiles ({revealedCount} this year)");

        // Each whole step of revealTilesPerTaxStep counts once
        int step = ArtifactManager.Instance.BuildContext().revealTilesPerTaxStep;
        // For example, with a step of 3, 2 tiles revealed before and 4 now: 4/3 - 2/3 = 1 whole
        // step was crossed, so the reduction is 3. A step of 0 or less gives no reduction.
        if (step > 0)
            TurnManager.Instance.ApplyRevealTaxReduction((revealedCount / step - before / step) * step);
    }
    #endregion

    #region Events
    public void PaintFrontierInRandomDirection(TileType type)
    {
        int direction = GameRng.Next(6);
        // The frontier is every revealed, unbuilt tile whose neighbour in the chosen direction is
        // off the map or hidden.
        var frontier = graph.Values.Where(n => IsEmpty(n) &&
            (!graph.TryGetValue(Step(n.cellPosition, direction), out var next) || next.isHidden)).ToList();
        foreach (var node in frontier) PaintTile(type, node.cellPosition);
        Debug.Log($"[MapManager] Frontier {direction}: {frontier.Count} tiles -> {type}");
    }

    public void CurseRandomEmptyTiles(int count)
    {
        // Only revealed tiles without a building can be cursed; with fewer candidates than count,
        // all of them are.
        foreach (var node in Pick(graph.Values.Where(IsEmpty), count))
        {
            node.state = TileState.Cursed;
            Tint(node);
        }
    }

    public void HideRandomEmptyTiles(int count)
    {
        foreach (var node in Pick(graph.Values.Where(IsEmpty), count))
        {
            node.isHidden = true;
            Tint(node);
        }
    }

    /// <summary>
    /// Revealed and without a building; a tile's state does not matter.
    /// </summary>
    private static bool IsEmpty(TileNode node) => !node.isHidden && node.buildingGameObject == null;

    private static List<TileNode> Pick(IEnumerable<TileNode> nodes, int count)
    {
        // The shuffle runs on a copy, and Take returns every candidate when count exceeds the
        // list.
        var list = nodes.ToList();
        GameRng.Shuffle(list);
        return list.Take(count).ToList();
    }
    #endregion
}
