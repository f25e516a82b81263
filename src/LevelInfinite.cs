/*
 * Generates a road course one chunk at a time ahead of the cameras and fills the area around it
 * with ground tiles. Awake sorts template Chunk children into per-type pools. Each LevelUpdate may
 * place one road chunk next to the previous chunk's exit, turning the heading left or right, and
 * then fills empty tiles around every camera with random ground. A ChunkMap records which chunk
 * owns each tile: road replaces any ground it overlaps, but a chunk that would hit other road is
 * discarded. Unless IsInfinite is set, a goal chunk is placed once more than CourseLength chunks
 * exist, and generation stops there.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInfinite : Level
{
    public int CourseLength = 30;
    public int TileSize = Chunk.TileSize;
    public bool IsInfinite;

    public GameObject RoadCapPrefab;

    protected override void Awake()
    {
        base.Awake();

        // One list per ChunkType, indexed by the enum's int value; the Count member gives the
        // array length.
        chunkPrefabs = new List<Chunk>[(int)Chunk.ChunkType.Count];

        for (int i = 0; i < (int)Chunk.ChunkType.Count; i++)
        {
            chunkPrefabs[i] = new List<Chunk>();
        }

        Chunk[] chunks = GetComponentsInChildren<Chunk>();
        for (int i = 0; i < chunks.Length; ++i)
        {
            // A template is added Frequency times, which weights the random picks: Frequency 3 is
            // drawn three times as often as Frequency 1, and Frequency 0 is never drawn.
            for (int j = 0; j < chunks[i].Frequency; j++)
            {
                chunkPrefabs[(int)chunks[i].Type].Add(chunks[i]);
            }

            // Templates stay hidden, and generated copies are activated after Instantiate.
            chunks[i].gameObject.SetActive(false);
        }

    }

    protected override void Start()
    {
        random = new System.Random();

        base.Start();

        // Parent for all generated ground tiles.
        groundRoot = new GameObject("ground-root");
        groundRoot.transform.SetParent(transform);
    }

    public override void LevelUpdate()
    {
        if (ShouldGenerateNext())
        {            
            Chunk.TilePos tile = new Chunk.TilePos();

            // The next tile is one step from the previous exit in the direction currentAngle + 90
            // degrees, and the int cast truncates tiny float residues to zero. Heading 0 gives (0,
            // +1), 90 gives (-1, 0) and -90 gives (+1, 0). The first chunk starts at tile (0, 0).
            if (currentChunk != null)
            {
                tile = currentChunk.ExitTilePos;
                tile.x += (int)Mathf.Cos((currentAngle + 90f) * Mathf.Deg2Rad);
                tile.y += (int)Mathf.Sin((currentAngle + 90f) * Mathf.Deg2Rad);
            }


            var straights = chunkPrefabs[(int)Chunk.ChunkType.Straight];
            var goalPrefab = chunkPrefabs[(int)Chunk.ChunkType.Goal];
                
            Chunk selectedChunkOverride = null;

            // The course always opens with the first straight template. On a finite course with
            // more than CourseLength chunks, a random goal template is forced if any exist.
            if (currentChunk == null)
            {
                selectedChunkOverride = straights[0];
            }
            else if(!IsInfinite && currentCourseLength > CourseLength && goalPrefab.Count > 0)
            {
                selectedChunkOverride = PickPrefab(goalPrefab).GetComponent<Chunk>();
            }

            Chunk newchunk = GenerateChunk(Chunk.GetWorldPos(tile), currentAngle, selectedChunkOverride);
            newchunk.transform.SetParent(transform);

            // A new chunk may not overlap any tile that is not ground. If it does, it is destroyed
            // and nothing is placed this frame, and the next frame tries again with a fresh random
            // pick. Ground tiles it overlaps are removed to make room.
            bool testChunk = true;
            for (int i = newchunk.Min.x; i <= newchunk.Max.x; i++)
            {
                for (int j = newchunk.Min.y; j <= newchunk.Max.y; j++)
                {
                    Chunk c = tileMap.GetChunk(i, j);
                    if (c != null && c.Type != Chunk.ChunkType.Ground)
                    {
                        testChunk = false;
                    }
                }
            }

            if (!testChunk)
            {
                Destroy(newchunk.gameObject);
                Debug.Log("Throwing away tile");
                return;
            }
            else
            {
                for (int i = newchunk.Min.x; i <= newchunk.Max.x; i++)
                {
                    for (int j = newchunk.Min.y; j <= newchunk.Max.y; j++)
                    {
                        Chunk c = tileMap.GetChunk(i, j);
                        if (c != null)
                        {
                            tileMap.RemoveChunk(c);
                            currentChunks.Remove(c);
                            Destroy(c.gameObject);
                        }
                    }
                }
            }

            // The map's final placement check, made after the overlapped ground has been cleared.
            if (!tileMap.TestChunkPlacement(newchunk))
            {
                Destroy(newchunk.gameObject);
                return;
            }

            // numStraights counts consecutive straights and gates turns in GenerateChunk, while
            // currentAngle changes by +90 for Left and -90 for Right.
            currentCourseLength++;

            if(newchunk.Type == Chunk.ChunkType.Straight)
            {
                numStraights++;
            }
            else
            {
                numStraights = 0;
            }
            
            if (newchunk.Type == Chunk.ChunkType.Left)
            {
                currentAngle += 90f;
            }
            else if (newchunk.Type == Chunk.ChunkType.Right)
            {
                currentAngle -= 90f;
            }

            newchunk.gameObject.name = string.Format("road {0},{1}", tile.x, tile.y);

            // Caps mark the ends of a stretch of NeedsCaps chunks. Entering such a stretch puts a
            // cap on the chunk's back edge, half a tile behind its centre, and the first chunk
            // after it without caps gets a cap turned 180 degrees. capActive records whether the
            // road is inside such a stretch.
            if (newchunk.NeedsCaps && !capActive)
            {
                GameObject obj = Instantiate(RoadCapPrefab);
                obj.transform.SetParent(newchunk.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localPosition -= Vector3.forward * TileSize * 0.5f;

                capActive = true;
            }

            if (!newchunk.NeedsCaps && capActive)
            {
                GameObject obj = Instantiate(RoadCapPrefab);
                obj.transform.SetParent(newchunk.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.Euler(0, 180f, 0);
                obj.transform.localPosition -= Vector3.forward * TileSize * 0.5f;

                capActive = false;
            }

            currentChunks.Add(newchunk);
            currentChunk = newchunk;
            tileMap.PlaceChunk(newchunk);
        }

        // Ground is topped up every frame, whether or not a road chunk was placed.
        for (int i = 0; i < Camera.allCameras.Length; i++)
        {
            GenerateGroundAroundPosition(Camera.allCameras[i].transform.position);
        }
    }

    public override string GetLevelTypeName()
    {
        return "classic";
    }

    /// <summary>
    /// Generation goes on while any camera is within generateDistance (60 units) of the last chunk.
    /// It always runs for the very first chunk and never runs after a goal chunk.
    /// </summary>
    private bool ShouldGenerateNext()
    {
        if (!currentChunk)
        {
            return true;
        }

        if (currentChunk.Type == Chunk.ChunkType.Goal)
        {
            return false;
        }
        
        for (int i = 0; i < Camera.allCameras.Length; i++)
        {
            Transform camTransform = Camera.allCameras[i].transform;
            float distance = Vector3.Distance(camTransform.position, currentChunk.transform.position);
            if (distance < generateDistance)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fills each empty tile of a 16 by 16 block around pos, at offsets -8 to 7 on each axis, with
    /// a random ground template turned by a random multiple of 90 degrees. Tiles that are already
    /// owned are skipped, so repeated calls only add missing ground.
    /// </summary>
    private void GenerateGroundAroundPosition(Vector3 pos)
    {
        Chunk.TilePos center = Chunk.GetTilePos(pos);
        int size = 8;

        Chunk.TilePos nextTile;
        for (int x = -size; x < size; x++)
        {
            for (int y = -size; y < size; y++)
            {
                nextTile.x = center.x + x;
                nextTile.y = center.y + y;

                Chunk chunk = tileMap.GetChunk(nextTile.x, nextTile.y);
                if (chunk == null)
                {
                    GameObject newObj = Instantiate(PickPrefab(chunkPrefabs[(int)Chunk.ChunkType.Ground]));
                    Chunk newChunk = newObj.GetComponent<Chunk>();

                    newObj.SetActive(true);
                    newObj.transform.position = Chunk.GetWorldPos(nextTile);
                    newObj.transform.Rotate(0, random.Next(0, 4) * 90f, 0);
                    newObj.transform.SetParent(groundRoot.transform);
                    newObj.name = string.Format("ground {0},{1}", nextTile.x, nextTile.y);

                    if (tileMap.TestChunkPlacement(newChunk))
                    {
                        currentChunks.Add(newChunk);
                        tileMap.PlaceChunk(newChunk);
                    }
                    else
                    {
                        Destroy(newObj);
                    }
                }
            }
        }
    }

    private Chunk GenerateChunk(Vector3 startPos, float angle, Chunk chunkOverride = null)
    {
        List<Chunk> roadPrefabs = chunkPrefabs[(int)Chunk.ChunkType.Straight];
        List<Chunk> cornerLeftPrefab = chunkPrefabs[(int)Chunk.ChunkType.Left];
        List<Chunk> cornerRightPrefab = chunkPrefabs[(int)Chunk.ChunkType.Right];

        // After at least minStraightsBetweenTurns straights, there is a 30% chance to try a turn,
        // split evenly between left and right. A left is refused at heading 90 and a right at -90,
        // which keeps the heading at -90, 0 or 90 so the road never doubles back. A refused turn,
        // or an empty corner pool, leaves a straight.
        if (numStraights >= minStraightsBetweenTurns && random.NextDouble() < 0.3f)
        {
            double item = random.NextDouble();

            if (item > 0.5 && currentAngle < 90 && cornerLeftPrefab.Count > 0)
            {
                roadPrefabs = cornerLeftPrefab;
            }
            else if (item < 0.5 && currentAngle > -90 && cornerRightPrefab.Count > 0)
            {
                roadPrefabs = cornerRightPrefab;
            }
        }

        // A chunkOverride skips the random choice. The chunk is rotated by -currentAngle about Y,
        // and UpdatePosition runs after placement and rotation, before the caller reads the
        // chunk's Min, Max and exit tile.
        GameObject obj = (chunkOverride != null) ? chunkOverride.gameObject : PickPrefab(roadPrefabs);
        GameObject newObj = Instantiate(obj);
        newObj.SetActive(true);
        newObj.transform.position = startPos;
        newObj.transform.rotation = Quaternion.Euler(0, -currentAngle, 0);

        Chunk newChunk = newObj.GetComponent<Chunk>();
        newChunk.UpdatePosition();

        return newChunk;
    }

    /// <summary>
    /// A uniform pick from the list; the duplicates added for Frequency provide the weighting.
    /// </summary>
    private GameObject PickPrefab(List<Chunk> prefabs)
    {        
        return prefabs[random.Next(0, prefabs.Count)].gameObject;
    }



    private List<Chunk> currentChunks = new List<Chunk>();

    private ChunkMap tileMap = new ChunkMap();

    private Chunk currentChunk;
    private float currentAngle = 0;

    private List<Chunk>[] chunkPrefabs;

    private GameObject groundRoot;

    const float generateDistance = 60f;

    const int minStraightsBetweenTurns = 1;

    private bool capActive = false;
    private int currentCourseLength = 0;
    private int numStraights = 0;

    private System.Random random;
}
