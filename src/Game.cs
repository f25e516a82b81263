/*
 * Drives the game's flow between menus, levels and rounds. Start enters the editor state, queues a
 * level already open in edit mode, or loads the main menu. OnLevelLoaded then turns GameStarting
 * into LevelPreview for a grand prix or into Game for a single race. StartGame and GoToNextLevel
 * walk LevelQueue via currentLevelIndex, StartRound spawns bikes once active players are ready,
 * and GoalReached runs the RoundWrapUp coroutine, which slows time, scores the round, banks coins
 * and advances. At the queue's end MatchWrapUp names the winner or adds a tie-break level, and
 * static events let components such as GhostPlayback follow rounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using Rewired;

public class Game : Singleton<Game>
{

    #region Events
    /// <summary>
    /// Raised by StartMatchEnd before the match-end scene loads; the argument is true when the
    /// current world's Name is "Remix".
    /// </summary>
    public static event System.Action<bool> GrandPrixComplete;
    /// <summary>
    /// Raised by StartRound after the bikes are spawned; GhostPlayback listens to it to spawn its
    /// ghost.
    /// </summary>
    public static event System.Action RoundStart;
    /// <summary>
    /// Raised near the end of RoundWrapUp with the coins banked that round across active players; a
    /// return to the level editor exits before it fires.
    /// </summary>
    public static event System.Action<int> RoundCoinsAwarded;
    /// <summary>
    /// Raised first thing in RoundWrapUp; GhostPlayback listens to it to destroy its ghosts.
    /// </summary>
    public static event System.Action RoundEnd;
    #endregion

    /// <summary>
    /// The value OnLevelLoaded reads to decide what a freshly loaded scene means: GameStarting
    /// marks a level that should begin play or a preview, and Cutscene covers RoundWrapUp.
    /// </summary>
    public enum State
    {
        Menu,
        GameStarting,
        LevelPreview,
        Game,
        Cutscene,
        Editor
    }
    public enum GameModeType
    {
        SingleRace,
        GrandPrix
    }
    /// <summary>
    /// Count follows the three modes, so its integer value is 3, the number of modes before it.
    /// </summary>
    public enum AIMode
    {
        None,
        Ghosts,
        AI,

        Count
    }

    /** Score a player receives for winning a round */
    public static int RoundWinScore = 10;

    /** Linked Assets */
    public GameObject LevelSelectPrefab;
    public GameObject GenericTextPrefab;
    public GameObject GenericTextBillboardPrefab;
    public GameObject NotEnoughPlayersPrefab;
    public GameObject ScreenShakePrefab;

    /** Audio clips */
    public AudioClip ScoreWinSound;
    /// <summary>
    /// Played once per banking pass in RoundWrapUp, including the final pass that moves no coins.
    /// </summary>
    public AudioClip ScoreCoinSound;
    public AudioClip LevelIntro;
    /// <summary>
    /// RoundWrapUp plays VictoryIntro and queues VictoryLoop to follow it.
    /// </summary>
    public AudioClip VictoryIntro;
    public AudioClip VictoryLoop;
    public AudioClip MenuSelectSound;

    /// <summary>
    /// Scene names played in order through currentLevelIndex. Within this class it grows in Start
    /// (a level open in edit mode), in RoundWrapUp (an edit-mode level queued again) and in
    /// MatchWrapUp (a tie-break level).
    /// </summary>
    public List<string> LevelQueue = new List<string>();

    /// <summary>
    /// When true, RoundWrapUp removes players and loads the "level-editor" scene instead of
    /// advancing, then clears this flag.
    /// </summary>
    public bool PlayingFromLevelEditor { get; set; }
    /// <summary>
    /// Set by MatchWrapUp when one active player alone holds the top score.
    /// </summary>
    public Player WinningPlayer { get; set; }
    /// <summary>
    /// GhostPlayback spawns a ghost only in single-player rounds where this is Ghosts.
    /// </summary>
    public AIMode CurrentAIMode = AIMode.None;
    public GameModeType GameMode = GameModeType.GrandPrix;
    public State CurrentState = State.Menu;
    /// <summary>
    /// StartRound sets RoundStarted. GoalReached sets RoundOver and clears RoundStarted, and
    /// RoundOver makes later goal hits in the same round return early. StartGame and RestartLevel
    /// clear both.
    /// </summary>
    public bool RoundStarted { get; set; }
    public bool RoundOver { get; set; }

    public bool IsPaused { get { return isPaused; } }
    public ListSelector CurrentMenuSelector { get; set; }

    AudioSource audioSource;
    /// <summary>
    /// Position in LevelQueue of the level being played; StartLevelSelect, StartGame and the end of
    /// the queue reset it to 0.
    /// </summary>
    int currentLevelIndex;
    /// <summary>
    /// Set by StartCustomLevel and consumed by OnLevelLoaded once the "custom-level" scene has
    /// loaded.
    /// </summary>
    string pendingCustomLevelName;
    bool isPaused;
    /// <summary>
    /// Time scale saved by Pause for Unpause to restore.
    /// </summary>
    float lastTimeScale;

    /// <summary>
    /// There are three start-up paths. With a LevelEditor singleton present, the game only loads
    /// options and enters Editor state. With a level already playing in edit mode, it queues that
    /// scene. Otherwise it opens the main menu.
    /// </summary>
    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        // Clear the LSD
        Shader.SetGlobalFloat("_LSDMod", 0);

        // Unsubscribed in OnDestroy so a destroyed Game is not called on later loads.
        Level.OnLevelLoaded += OnLevelLoaded;

        LevelEditor FoundEditor = Singleton<LevelEditor>.Instance;
        if (FoundEditor != null)
        {
            Save.LoadOptions();

            CurrentState = State.Editor;
            // This early return also skips the additive prefab-store load below, so the editor
            // path does not load it from here.
            return;
        }
        else
        {
            Cursor.visible = false;

            // Queuing the scene here lets StartGame start the open level as the first entry of
            // LevelQueue.
            if (Level.Current != null && Level.Current.PlayingInEditMode)
            {
                Save.LoadOptions();

                // Queue the edit level
                LevelQueue.Add(Level.Current.gameObject.scene.name);
            }
            else
            {
                StartMainMenu();
            }
        }

        // Additive loading keeps the scenes that are already open.
        SceneManager.LoadSceneAsync("prefab-store", LoadSceneMode.Additive);
    }

    void OnDestroy()
    {
        Shader.SetGlobalFloat("_LSDMod", 0);
        Level.OnLevelLoaded -= OnLevelLoaded;
    }

    void OnApplicationQuit()
    {
        // Writes the recording manager's data once, at application quit.
        PlayerRecorder.PlayerRecordManager.Instance.Save();
    }

    /// <summary>
    /// Runs for every level load. Music and the shader global are set before the SpawnImmediately
    /// early exit, so they apply to every level.
    /// </summary>
    void OnLevelLoaded(Level level)
    {
        Singleton<Music>.Instance.PlayTrack(level.TrackNumber);

        // Clear the LSD
        Shader.SetGlobalFloat("_LSDMod", 0);

        if (Level.Current.SpawnImmediately)
        {
            return;
        }

        // StartCustomLevel first loads the "custom-level" scene, and the named level is loaded
        // into it only now that the scene is ready. The name is then cleared so later loads don't
        // repeat it.
        if(!string.IsNullOrEmpty(pendingCustomLevelName))
        {
            LevelEditor.LoadLevel(pendingCustomLevelName, false);
            pendingCustomLevelName = null;
        }

        // Levels started through StartLevel or StartMatchEnd arrive here. A grand prix hides
        // player viewports and shows the level's own camera and level panel as a preview; a single
        // race respawns players and plays at once.
        if (CurrentState == State.GameStarting)
        {
            if (GameMode == GameModeType.GrandPrix)
            {
                CurrentState = State.LevelPreview;

                Singleton<Players>.Instance.HidePlayerViewports();
                Level.Current.Camera.enabled = true;

                Singleton<UIManager>.Instance.ShowLevelPanel(false);
            }
            else
            {
                CurrentState = State.Game;

                Singleton<Players>.Instance.RespawnAllPlayers();

                Singleton<UIManager>.Instance.HideLevelPanel();
            }

            Singleton<Music>.Instance.LowPass.enabled = false;
        }
        else if (CurrentState == State.Game)
        {
            Singleton<Players>.Instance.ResetPlayerCoins();
            Singleton<Players>.Instance.RespawnAllPlayers();
        }
    }

    #region Interaction
    /// <summary>
    /// The isPaused guard matters: a second Pause would otherwise save the current scale of 0 into
    /// lastTimeScale, and Unpause would then leave time stopped.
    /// </summary>
    public void Pause()
    {
        if (!isPaused)
        {
            isPaused = true;

            // The prior scale is restored on unpause.
            lastTimeScale = Time.timeScale;
            Time.timeScale = 0;

            Singleton<UIManager>.Instance.ShowPauseScreen();
        }
    }

    /// <summary>
    /// Restores whatever scale Pause saved; for example, a pause taken at 0.5 resumes at 0.5 rather
    /// than 1.
    /// </summary>
    public void Unpause()
    {
        if (isPaused)
        {
            isPaused = false;

            Time.timeScale = lastTimeScale;

            Singleton<UIManager>.Instance.HidePauseScreen();
        }
    }

    public void TogglePause()
    {
        if (isPaused)
        {
            Unpause();
        }
        else
        {
            Pause();
        }
    }
    #endregion

    #region Navigation

    /// <summary>
    /// Reloads saved options before entering the main menu and, like OnLevelLoaded's GameStarting
    /// branch, turns off the music low-pass filter.
    /// </summary>
    public void StartMainMenu()
    {
        Save.LoadOptions();

        CurrentState = State.Menu;
        Singleton<LevelController>.Instance.LoadLevel("main-menu", false);
        Singleton<UIManager>.Instance.JoinPrompt.SetActive(false);
        Singleton<UIManager>.Instance.HideLevelPanel();
        Singleton<Music>.Instance.LowPass.enabled = false;
    }

    public void StartWorldSelect()
    {
        CurrentState = State.Menu;
        Singleton<LevelController>.Instance.LoadLevel("world-select", false);
        Singleton<UIManager>.Instance.JoinPrompt.SetActive(false);
        Singleton<UIManager>.Instance.HideLevelPanel();
    }

    /// <summary>
    /// Setting GameStarting before loading the world's MatchEndScene sends that scene through
    /// OnLevelLoaded's GameStarting branch. When reached from MatchWrapUp, which runs only in grand
    /// prix mode, it becomes a LevelPreview.
    /// </summary>
    public void StartMatchEnd()
    {
        GrandPrixComplete?.Invoke(Singleton<LevelController>.Instance.CurrentWorld.Name == "Remix");

        CurrentState = State.GameStarting;
        Singleton<LevelController>.Instance.LoadLevel(Singleton<LevelController>.Instance.CurrentWorld.MatchEndScene, false);
        Singleton<UIManager>.Instance.JoinPrompt.SetActive(false);
        Singleton<UIManager>.Instance.HideLevelPanel();
    }
    #endregion

    #region Levels

    /// <summary>
    /// The name is held until OnLevelLoaded, because the "custom-level" scene must finish loading
    /// before the named level can be loaded into it.
    /// </summary>
    public void StartCustomLevel(string levelName)
    {
        pendingCustomLevelName = levelName;
        StartLevel("custom-level");
    }

    /// <summary>
    /// Unloads the current level rather than loading a menu scene, and reuses a LevelSelector
    /// already in the scene or spawns LevelSelectPrefab. The default -1 restores the saved world
    /// and level; any other value sets only the world and leaves LevelIndex as it was.
    /// </summary>
    public void StartLevelSelect(int worldIndex = -1)
    {

        CurrentState = State.Menu;
        Singleton<LevelController>.Instance.UnloadLevel();
        Singleton<UIManager>.Instance.JoinPrompt.SetActive(false);

        LevelSelector levelSel = FindObjectOfType<LevelSelector>();
        if (levelSel == null)
        {
            levelSel = Instantiate(LevelSelectPrefab).GetComponent<LevelSelector>();
        }

        if (worldIndex == -1)
        {
            levelSel.WorldIndex = Save.GetLastSelectedWorld(); // may not be valid
            levelSel.LevelIndex = Save.GetLastSelectedLevel();

        }
        else
        {
            levelSel.WorldIndex = worldIndex;
        }
        CurrentMenuSelector = levelSel;
        currentLevelIndex = 0;
    }

    public void StartOptions()
    {
        CurrentState = State.Menu;
        Singleton<LevelController>.Instance.LoadLevel("options", false);
        Singleton<UIManager>.Instance.JoinPrompt.SetActive(false);
    }

    public void StartCredits()
    {
        CurrentState = State.Menu;
        Singleton<LevelController>.Instance.LoadLevel("credits", false);
        Singleton<UIManager>.Instance.JoinPrompt.SetActive(false);
    }

    /// <summary>
    /// In edit mode only players are respawned and the scene stays as it is. Otherwise the round
    /// flags are cleared so StartRound can run again, the level is reloaded, coins are reset and
    /// the join prompt is shown.
    /// </summary>
    public void RestartLevel()
    {
        if (Level.Current.PlayingInEditMode)
        {
            Singleton<Players>.Instance.RespawnAllPlayers();

        }
        else
        {
            RoundStarted = false;
            RoundOver = false;

            Singleton<LevelController>.Instance.ReloadLevel();

            Singleton<Players>.Instance.ResetPlayerCoins();
            Singleton<Players>.Instance.RespawnAllPlayers();
            Singleton<UIManager>.Instance.JoinPrompt.SetActive(true);
        }
    }

    /// <summary>
    /// CurrentState is set to GameStarting before the load so OnLevelLoaded treats the new scene as
    /// a level start. Drug effects are removed from active players, and an analytics event records
    /// the level name and player count.
    /// </summary>
    void StartLevel(string levelName)
    {
        CurrentState = State.GameStarting;
        Singleton<LevelController>.Instance.LoadLevel(levelName, true);
        Singleton<UIManager>.Instance.JoinPrompt.SetActive(true);
        for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
        {
            Singleton<Players>.Instance.ActivePlayerList[i].RemoveAllDrugEffects();
        }

        //Analytics event
        Analytics.CustomEvent("level-started", new Dictionary<string, object>
        {
            { "level-name", levelName },
            { "player-count", Singleton<Players>.Instance.ActivePlayerList.Count }
        });
    }

    /// <summary>
    /// LevelQueue must hold at least one name; on an empty list the indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void StartGame()
    {
        RoundStarted = false;
        RoundOver = false;

        currentLevelIndex = 0;
        StartLevel(LevelQueue[currentLevelIndex]);
    }

    /// <summary>
    /// Example: with three queued levels, finishing the third raises the index to 3, which fails
    /// the bound, so the index resets to 0. A grand prix then runs MatchWrapUp, and a single race
    /// removes players and returns to level select.
    /// </summary>
    public void GoToNextLevel()
    {

        currentLevelIndex++;
        if (currentLevelIndex < LevelQueue.Count)
        {
            StartLevel(LevelQueue[currentLevelIndex]);
        }
        else
        {
            currentLevelIndex = 0;
            if (GameMode == GameModeType.GrandPrix)
            {
                MatchWrapUp();
            }
            else if (GameMode == GameModeType.SingleRace)
            {
                Singleton<Players>.Instance.ResetAllPlayers();
                Singleton<Players>.Instance.RemoveAllPlayers();
                StartLevelSelect();
            }
        }
    }

    /// <summary>
    /// Ready means no Active player is still not Ready; inactive entries in PlayerList are ignored.
    /// If any active player is not ready, nothing happens. The RoundStarted guard stops a second
    /// call from spawning bikes again.
    /// </summary>
    public void StartRound()
    {
        if (!RoundStarted)
        {
            bool ready = true;
            for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; i++)
            {
                if (!Singleton<Players>.Instance.PlayerList[i].Ready && Singleton<Players>.Instance.PlayerList[i].Active)
                {
                    ready = false;
                }
            }

            if (ready)
            {
                for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; i++)
                {
                    if (Singleton<Players>.Instance.PlayerList[i].Active)
                    {
                        Singleton<Players>.Instance.PlayerList[i].SpawnBike();
                    }
                }
                Singleton<UIManager>.Instance.JoinPrompt.SetActive(false);

                RoundStarted = true;
                RoundOver = false;

                RoundStart?.Invoke();
            }
        }
    }

    /// <summary>
    /// The first goal of a round wins, because RoundOver makes later hits return early. Unlike the
    /// list overload, this one calls OnLevelWin on the player before wrapping it in a one-item
    /// list.
    /// </summary>
    public void GoalReached(Player player)
    {
		if(RoundOver)
		{
			return;
		}

		player.OnLevelWin ();
		RoundOver = true;
		RoundStarted = false;

		List<Player> winningPlayers = new List<Player>();
		winningPlayers.Add(player);

		StartCoroutine(RoundWrapUp(winningPlayers));
    }

    /// <summary>
    /// Takes several winners at once and skips OnLevelWin. An empty list is accepted; RoundWrapUp
    /// then uses an infinite time and moves no cameras.
    /// </summary>
    public void GoalReached(List<Player> players)
    {
        if (RoundOver)
        {
            return;
        }
        RoundOver = true;
        RoundStarted = false;

        StartCoroutine(RoundWrapUp(players));
    }

    /// <summary>
    /// Runs the round's end sequence: slow motion, win UI, round score, coin banking, time restore
    /// and player reset, then either a return to the editor or GoToNextLevel. Waits use
    /// Time.unscaledTime because timeScale drops to 0.05 here.
    /// </summary>
    IEnumerator RoundWrapUp(List<Player> winningPlayers)
    {
        RoundEnd?.Invoke();

        // Analytics records a win only when at least one winner is not AI controlled.
        bool winnerIsHuman = false;
        for (int i = 0; i < winningPlayers.Count; i++)
        {
            if (!winningPlayers[i].AIControlled)
            {
                winnerIsHuman = true;
            }
        }

        if (winnerIsHuman)
        {
            Analytics.CustomEvent("level-won", new Dictionary<string, object>
            {
                { "level-name", Level.Current.gameObject.scene.name }
            });
        }

        CurrentState = State.Cutscene;
        // No one can unpause in a cutscene, so a pause taken in the round's last frame ends here,
        // before the slow motion sets the time scale.
        Unpause();

        Singleton<Music>.Instance.PlayTrack(VictoryIntro);
        Singleton<Music>.Instance.AddToQueue(VictoryLoop);

        // Save score and get old time

        float oldTime = 0.0f;
        bool newBest = false;

        // The first winner's TimeAlive is the time that gets saved and compared; with no winners
        // it is positive infinity.
        float newTime = winningPlayers.Count > 0 ? winningPlayers[0].TimeAlive : float.PositiveInfinity;

        // Times and coins are saved only for a single player, outside edit mode, on a timed level.
        // SaveLevelTime's result becomes newBest, which later decides whether the winner's UI
        // shows the best time; otherwise newBest stays false.
        if (!Level.Current.PlayingInEditMode &&
            Singleton<Players>.Instance.SinglePlayer &&
            Level.Current.TimeEnabled)
        {
            oldTime = Save.GetLevelTime(Level.Current.gameObject.scene.name);
            newBest = Save.SaveLevelTime(Level.Current.gameObject.scene.name, newTime);

            // Coin indices run from 0 to CoinCount - 1, and each one for which HasCoin is true is
            // saved.
            for (int i = 0; i < Level.Current.CoinCount; i++)
            {
                if (Level.Current.HasCoin(i))
                {
                    Save.SaveLevelCoin(Level.Current.gameObject.scene.name, i);
                }
            }
        }

        // Move the camera for all players without a win to focus on the winner
        if (winningPlayers.Count > 0)
        {
            for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
            {
                Player player = Singleton<Players>.Instance.ActivePlayerList[i];
                if (!winningPlayers.Contains(player))
                {
                    // Non-winners' BikeCameras follow the first winner only, even when several
                    // players won.
                    player.Camera.GetComponent<BikeCamera>().FollowPlayer = winningPlayers[0];
                }
            }
        }

        // Slow down time
        float fixedDeltaTimeOriginal = Time.fixedDeltaTime;
        // Over 0.5 s of real time the scale falls linearly from 1 to 0.05, and fixedDeltaTime is
        // scaled with it so physics steps keep pace in real time. Example: at 0.25 s, t is 0.5,
        // timeScale is 0.525, and a 0.02 fixedDeltaTime becomes 0.0105.
        float startTime = Time.unscaledTime;
        float endTime = startTime + 0.5f;
        while (Time.unscaledTime < endTime)
        {
            float t = Mathf.Clamp01((Time.unscaledTime - startTime) / (endTime - startTime));
            Time.timeScale = Mathf.Lerp(1, 0.05f, t);
            Time.fixedDeltaTime = fixedDeltaTimeOriginal * Time.timeScale;

            if (winningPlayers.Count > 0)
            {
                for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
                {
                    Player player = Singleton<Players>.Instance.ActivePlayerList[i];
                    if (!winningPlayers.Contains(player))
                    {
                        // The blend uses unscaled delta, so at 60 frames per second each camera
                        // closes about 6.7% of the remaining gap per frame, regardless of slow
                        // motion.
                        player.Camera.transform.position = Vector3.Lerp(player.Camera.transform.position, winningPlayers[0].Camera.transform.position, Time.unscaledDeltaTime * 4);
                        player.Camera.transform.rotation = Quaternion.Lerp(player.Camera.transform.rotation, winningPlayers[0].Camera.transform.rotation, Time.unscaledDeltaTime * 4);

                    }
                }
            }

            yield return null;
        }

        // Show and update the win UI
        for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
        {
            Player player = Singleton<Players>.Instance.ActivePlayerList[i];

            RoundEndUI roundUI = player.UI.RoundEndUI.GetComponent<RoundEndUI>();
            roundUI.Player = player;
            // IsWinner comes from membership in winningPlayers, so tied winners all have it set.
            roundUI.IsWinner = winningPlayers.Contains(player);

            player.UI.RoundEndUI.gameObject.SetActive(true);

            //If timer display is on, show best time
            if (newBest && roundUI.IsWinner && Level.Current.TimeEnabled)
            {
                roundUI.ShowBestTime(newTime, oldTime);
            }
            else
            {
                // Non-winners get BestTimeText hidden, and so does every player when no new best
                // was saved (newBest false).
                roundUI.BestTimeText.enabled = false;
            }
        }

        // A 1 s real-time pause before any score changes.
        endTime = Time.unscaledTime + 1;
        while (Time.unscaledTime < endTime)
        {
            yield return null;
        }

        // Each winner gains RoundWinScore, 10 by default; in a tie, every listed winner gets it.
        for (int i = 0; i < winningPlayers.Count; i++)
        {
            winningPlayers[i].Score += RoundWinScore;
        }
        audioSource.PlayOneShot(ScoreWinSound);

        endTime = Time.unscaledTime + 1;
        while (Time.unscaledTime < endTime)
        {
            yield return null;
        }

        // Bank coins
        int totalCoinsEarned = 0;

        // Each pass moves one coin to score for every active player still holding coins, plays the
        // coin sound and waits 0.15 s; the loop ends after a pass moves nothing. Example: players
        // with 3 and 1 coins give passes moving 2, 1, 1 and 0 coins, which is four passes and a
        // total of 4.
        bool done = false;
        while (!done)
        {
            done = true;
            for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
            {
                Player player = Singleton<Players>.Instance.ActivePlayerList[i];
                if (player.Coins > 0)
                {
                    player.Coins--;
                    player.Score++;
                    ++totalCoinsEarned;

                    done = false;
                }

            }
            audioSource.PlayOneShot(ScoreCoinSound);
            endTime = Time.unscaledTime + 0.15f;
            while (Time.unscaledTime < endTime)
            {
                yield return null;
            }
        }

        // After a final 2 s hold, timeScale and fixedDeltaTime are put back before players are
        // reset and the next level loads.
        endTime = Time.unscaledTime + 2;
        while (Time.unscaledTime < endTime)
        {
            yield return null;
        }

        Time.fixedDeltaTime = fixedDeltaTimeOriginal;
        Time.timeScale = 1;

        // Hide the Round UI
        for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
        {
            Player player = Singleton<Players>.Instance.ActivePlayerList[i];
            player.UI.RoundEndUI.gameObject.SetActive(false);
        }

        // Reset players
        Singleton<Players>.Instance.ResetAllPlayers();

        // The scene is captured before UnloadSceneAsync so its name can be queued again. Example:
        // with a queue holding just this level at index 0, the name becomes entry 1, and
        // GoToNextLevel starts the same level again.
        if (Level.Current.PlayingInEditMode)
        {
            Scene displayedScene = Level.Current.gameObject.scene;
            SceneManager.UnloadSceneAsync(Level.Current.gameObject.scene);
            LevelQueue.Add(displayedScene.name);
        }

        // Returning to the editor exits the coroutine here, so RoundCoinsAwarded is not raised and
        // GoToNextLevel is not called.
        if (PlayingFromLevelEditor)
        {
            Singleton<Players>.Instance.RemoveAllPlayers();
            SceneManager.LoadScene("level-editor");

            PlayingFromLevelEditor = false;
            yield break;
        }

        RoundCoinsAwarded?.Invoke(totalCoinsEarned);

        GoToNextLevel();
    }

    /// <summary>
    /// The top score starts at 0, and every active player holding it counts as a winner. Example:
    /// scores of 30, 30 and 12 tie two players, so a tie-break level is played. With no active
    /// players the list is empty and neither branch runs.
    /// </summary>
    void MatchWrapUp()
    {
        int topScore = 0;
        for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
        {
            Player player = Singleton<Players>.Instance.ActivePlayerList[i];
            topScore = Mathf.Max(player.Score, topScore);
        }

        List<Player> winningPlayers = new List<Player>();
        for (int i = 0; i < Singleton<Players>.Instance.ActivePlayerList.Count; i++)
        {
            Player player = Singleton<Players>.Instance.ActivePlayerList[i];
            if (player.Score == topScore)
            {
                winningPlayers.Add(player);
            }
        }

        // Single Winner
        if (winningPlayers.Count == 1)
        {
            WinningPlayer = winningPlayers[0];
            StartMatchEnd();
        }
        // Add an extra level for a tie
        else if (winningPlayers.Count > 1)
        {
            // Random.Range with int bounds excludes the upper bound, so the index lies in 0 to
            // Count - 1 of Worlds[3].LevelNames.
            int randIndex = Random.Range(0, Singleton<LevelController>.Instance.Worlds[3].LevelNames.Count);
            string levelName = Singleton<LevelController>.Instance.Worlds[3].LevelNames[randIndex];
            LevelQueue.Add(levelName);
            // Pointing the index at the appended entry means the next GoToNextLevel passes the end
            // of the queue and runs MatchWrapUp again, so tie-breaks repeat until one player
            // leads.
            currentLevelIndex = LevelQueue.Count - 1;
            StartLevel(levelName);
        }
    }
    #endregion
}
