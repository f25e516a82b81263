/*
 * Records which chunk covers each grid tile, under a long key that packs both coordinates. A
 * footprint is every tile in the chunk's Min to Max rectangle, read fresh from its transform.
 * Testing, placing and removing therefore use where the chunk stands now, so a placed chunk that
 * moves before RemoveChunk leaves its old tiles held. PlaceChunk overwrites tiles without testing
 * them.
 */
using System.Collections.Generic;

/// <summary>
/// Which chunk covers each tile of the grid.
/// </summary>
public class ChunkMap
{
    private Dictionary<long, Chunk> tiles = new Dictionary<long, Chunk>();

    private static long Key(int x, int y)
    {
        // x fills the high 32 bits, and y is cast to uint so a negative y does not sign-extend
        // over x; (1, -1) gives 0x00000001FFFFFFFF.
        return ((long)x << 32) | (uint)y;
    }

    private static List<long> Footprint(Chunk chunk)
    {
        List<long> keys = new List<long>();
        // The bounds are inclusive, so a 3-long chunk from tile (0,0) facing +x covers (0,0),
        // (1,0) and (2,0).
        Chunk.TilePos min = chunk.Min, max = chunk.Max;
        for (int x = min.x; x <= max.x; x++)
        {
            for (int y = min.y; y <= max.y; y++)
            {
                keys.Add(Key(x, y));
            }
        }
        return keys;
    }

    /// <summary>
    /// Null when the tile is free.
    /// </summary>
    public Chunk GetChunk(int x, int y)
    {
        Chunk chunk;
        tiles.TryGetValue(Key(x, y), out chunk);
        return chunk;
    }

    /// <summary>
    /// True when every tile of the chunk's footprint is free.
    /// </summary>
    public bool TestChunkPlacement(Chunk chunk)
    {
        foreach (long key in Footprint(chunk))
        {
            if (tiles.ContainsKey(key))
            {
                return false;
            }
        }
        return true;
    }

    public void PlaceChunk(Chunk chunk)
    {
        foreach (long key in Footprint(chunk))
        {
            tiles[key] = chunk;
        }
    }

    public void RemoveChunk(Chunk chunk)
    {
        foreach (long key in Footprint(chunk))
        {
            Chunk held;
            // Only tiles still held by this chunk are freed, so tiles a later chunk overwrote stay
            // with that chunk.
            if (tiles.TryGetValue(key, out held) && ReferenceEquals(held, chunk))
            {
                tiles.Remove(key);
            }
        }
    }
}
