// Stand-in for UnityEngine.Tilemaps (Unity package, not served by any registry).
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    // Cell (x, y) covers world [x, x+1) x [y, y+1), offset by the tilemap's position.
    public class Tilemap : Component
    {
        Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        Dictionary<Vector3Int, Color> colors = new Dictionary<Vector3Int, Color>();

        // A new tile shows its own color until SetColor changes it.
        public void SetTile(Vector3Int position, TileBase tile)
        {
            colors.Remove(position);
            if (tile == null)
                tiles.Remove(position);
            else
                tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var tile) && tile != null ? tile : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public bool HasTile(Vector3Int position) => GetTile(position) != null;

        public void ClearAllTiles()
        {
            tiles.Clear();
            colors.Clear();
        }

        public void SetColor(Vector3Int position, Color color)
        {
            if (HasTile(position))
                colors[position] = color;
        }

        public Color GetColor(Vector3Int position) =>
            colors.TryGetValue(position, out var color) ? color : GetTile(position) is Tile tile ? tile.color : Color.white;

        /// <summary>
        /// Cells are fixed at one unit, and rotation, scale and a grid's cell size are ignored,
        /// unlike Unity.
        /// </summary>
        public Vector3 CellToWorld(Vector3Int cell) => transform.position + new Vector3(cell.x, cell.y, 0f);
        public Vector3 GetCellCenterWorld(Vector3Int cell) => CellToWorld(cell) + new Vector3(0.5f, 0.5f, 0f);

        public Vector3Int WorldToCell(Vector3 world)
        {
            Vector3 local = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.y), 0);
        }
    }
}
