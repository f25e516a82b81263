using UnityEngine;

/// <summary>
/// A piece of an infinite level on the 16-unit tile grid. It covers Length tiles along its
/// forward axis, starting at the tile of its position.
/// </summary>
public class Chunk : MonoBehaviour
{
    public enum ChunkType
    {
        Straight,
        Left,
        Right,
        Goal,
        Ground,

        /// <summary>
        /// Keep Count last; it equals the number of chunk types before it.
        /// </summary>
        Count
    }

    public struct TilePos
    {
        public int x;
        public int y;
    }

    public const int TileSize = 16;

    public ChunkType Type;
    public int Frequency = 1;
    public bool NeedsCaps;
    public int Length = 1;

    private TilePos min;
    private TilePos max;
    private TilePos exitTilePos;

    /// <summary>
    /// The footprint is read from the transform each time, so chunks that were never passed to
    /// UpdatePosition, such as ground, report it too.
    /// </summary>
    public TilePos Min
    {
        get { UpdatePosition(); return min; }
    }

    public TilePos Max
    {
        get { UpdatePosition(); return max; }
    }

    /// <summary>
    /// The last tile the chunk covers, from which the next chunk carries on.
    /// </summary>
    public TilePos ExitTilePos
    {
        get { UpdatePosition(); return exitTilePos; }
    }

    public void UpdatePosition()
    {
        TilePos start = GetTilePos(transform.position);
        exitTilePos = GetTilePos(transform.position + transform.forward * TileSize * (Length - 1));

        min.x = Mathf.Min(start.x, exitTilePos.x);
        min.y = Mathf.Min(start.y, exitTilePos.y);
        max.x = Mathf.Max(start.x, exitTilePos.x);
        max.y = Mathf.Max(start.y, exitTilePos.y);
    }

    public static Vector3 GetWorldPos(TilePos tile)
    {
        return new Vector3(tile.x * TileSize, 0, tile.y * TileSize);
    }

    public static TilePos GetTilePos(Vector3 position)
    {
        TilePos tile;
        tile.x = Mathf.RoundToInt(position.x / TileSize);
        tile.y = Mathf.RoundToInt(position.z / TileSize);
        return tile;
    }
}
