using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The root of every level scene, menus included. Current is the level whose scene is loaded; its
/// Start raises OnLevelLoaded and its OnDestroy raises OnLevelUnloaded.
/// </summary>
public class Level : MonoBehaviour
{
    public static Level Current { get; private set; }

    public static event Action<Level> OnLevelLoaded;
    public static event Action<Level> OnLevelUnloaded;

    public Music.TrackName TrackNumber;

    /// <summary>
    /// The level's overview camera, shown while no player has a view of their own.
    /// </summary>
    public Camera Camera;

    public bool SpawnImmediately;
    public bool TimeEnabled;
    public bool CanLoseCoins;
    public bool RespawnEnabled = true;

    /// <summary>
    /// A rider whose bike falls below this height dies.
    /// </summary>
    public float Bottom = -100;

    public bool PlayerRecordingEnabled;
    public List<CustomControlUI> CustomControls = new List<CustomControlUI>();

    /// <summary>
    /// The coins placed in the level; a collected coin's object is gone.
    /// </summary>
    public GameObject[] Coins = new GameObject[0];

    public int CoinCount
    {
        get { return Coins.Length; }
    }

    /// <summary>
    /// True when the scene was not loaded through LevelController, for example when it is played
    /// on its own.
    /// </summary>
    public bool PlayingInEditMode { get; private set; }

    public bool HasCoin(int i)
    {
        return Coins[i] == null;
    }

    protected virtual void Awake()
    {
        Current = this;

        LevelController controller = Singleton<LevelController>.Instance;
        PlayingInEditMode = controller == null || controller.CurrentScene != gameObject.scene.name;
    }

    protected virtual void Start()
    {
        Save.SaveLevelCoinCount(gameObject.scene.name, CoinCount);

        if (OnLevelLoaded != null)
        {
            OnLevelLoaded(this);
        }
    }

    void Update()
    {
        LevelUpdate();
    }

    void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }

        if (OnLevelUnloaded != null)
        {
            OnLevelUnloaded(this);
        }
    }

    public virtual void LevelUpdate()
    {
    }

    public virtual string GetLevelTypeName()
    {
        return "race";
    }
}
