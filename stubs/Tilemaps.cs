// Stand-in for Unity's UnityEngine.Tilemaps: a grid of cells of size one, each holding a tile or
// nothing. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    public class Tile : TileBase
    {
        public Tile(string name) => this.name = name;
    }

    public struct BoundsInt
    {
        public Vector3Int min, max;
    }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        /// <summary>A null tile clears the cell.</summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase tile) ? tile : null;

        public void ClearAllTiles() => tiles.Clear();

        public Vector3Int WorldToCell(Vector3 p) => new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y));

        /// <summary>Over the cells that hold a tile; max is left out.</summary>
        public BoundsInt cellBounds => tiles.Count == 0 ? new BoundsInt() : new BoundsInt
        {
            min = new Vector3Int(tiles.Keys.Min(p => p.x), tiles.Keys.Min(p => p.y)),
            max = new Vector3Int(tiles.Keys.Max(p => p.x) + 1, tiles.Keys.Max(p => p.y) + 1, 1),
        };
    }
}
