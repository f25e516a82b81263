using UnityEngine;
using Xunit;

public class ChunkTests : EngineTest
{
    static Chunk MakeChunk(Vector3 position, float yaw, int length)
    {
        Chunk chunk = new GameObject("chunk").AddComponent<Chunk>();
        chunk.Length = length;
        chunk.transform.position = position;
        chunk.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return chunk;
    }

    [Fact]
    public void PlacementIsRefusedOnATakenTileUntilTheChunkIsRemoved()
    {
        ChunkMap map = new ChunkMap();
        Chunk road = MakeChunk(Vector3.zero, 0, 2);
        Chunk crossing = MakeChunk(new Vector3(16, 0, 16), -90, 2);

        Assert.True(map.TestChunkPlacement(road));
        map.PlaceChunk(road);
        Assert.Same(road, map.GetChunk(0, 1));
        Assert.False(map.TestChunkPlacement(crossing));

        map.RemoveChunk(road);
        Assert.Null(map.GetChunk(0, 0));
        Assert.Null(map.GetChunk(0, 1));
        Assert.True(map.TestChunkPlacement(crossing));
    }

    [Fact]
    public void FootprintAndExitFollowTheTransformWithoutUpdatePosition()
    {
        // Turned -90 degrees its forward is -x, so three tiles from (2,1) run back to (0,1).
        Chunk chunk = MakeChunk(new Vector3(32, 0, 16), -90, 3);

        Assert.Equal(new[] { 0, 1, 2, 1 }, new[] { chunk.Min.x, chunk.Min.y, chunk.Max.x, chunk.Max.y });
        Assert.Equal(new[] { 0, 1 }, new[] { chunk.ExitTilePos.x, chunk.ExitTilePos.y });

        chunk.transform.position = new Vector3(0, 0, -16);
        chunk.transform.rotation = Quaternion.identity;
        Assert.Equal(new[] { 0, -1, 0, 1 }, new[] { chunk.Min.x, chunk.Min.y, chunk.Max.x, chunk.Max.y });
        Assert.Equal(new[] { 0, 1 }, new[] { chunk.ExitTilePos.x, chunk.ExitTilePos.y });
    }
}
