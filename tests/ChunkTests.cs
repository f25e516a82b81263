/*
 * Checks that a ChunkMap refuses a chunk whose tiles overlap one already placed, and accepts it
 * again once that chunk is removed, using chunks built on bare GameObjects.
 */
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
        // This two-tile chunk sits on the tile diagonal to the origin and is turned -90, so it
        // reaches over a tile that road holds while road is on the map.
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
}
