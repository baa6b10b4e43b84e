using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job run through the stand-in's frame loop.
/// </summary>
public class GameTests
{
    [Fact]
    public void FloorIsBuiltStepByStep()
    {
        var gen = new GameObject("LevelGen").AddComponent<LevelGenStepSys>();
        gen.tm = new GameObject("Floor").AddComponent<Tilemap>();
        (gen.StartTile, gen.EndTile, gen.ItemTile) = (new Tile("Start"), new Tile("End"), new Tile("Item"));
        (gen.MainTile, gen.SubTile, gen.TempTile) = (new Tile("Main"), new Tile("Sub"), new Tile("Temp"));
        (gen.MainRange, gen.SubFq, gen.SubRange_Min, gen.SubRange_Max) = (30, 3, 3, 6);
        for (int i = 0; i < 1000 && gen.mode != LevelGenStepSys.Mode.Done; i++) Engine.Frame(0.02f);

        BoundsInt b = gen.tm.cellBounds;
        var tiles = (from x in Enumerable.Range(b.min.x, b.max.x - b.min.x)
                     from y in Enumerable.Range(b.min.y, b.max.y - b.min.y)
                     let t = gen.tm.GetTile(new Vector3Int(x, y))
                     where t != null
                     select t).ToList();
        Assert.Equal(LevelGenStepSys.Mode.Done, gen.mode);
        Assert.Equal(gen.StartTile, gen.tm.GetTile(new Vector3Int(0, 0)));
        Assert.Single(tiles, t => t == gen.StartTile);
        Assert.Single(tiles, t => t == gen.EndTile);
        Assert.Equal(gen.SubFq, tiles.Count(t => t == gen.ItemTile));
        Assert.DoesNotContain(gen.TempTile, tiles);
    }
}
