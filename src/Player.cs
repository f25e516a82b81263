/*
 * Runs one local player's cycle in a split-screen bike game: joining, choosing a bike and control
 * scheme, spawning, riding, dying and respawning. Each frame Update fetches this player's Rewired
 * input and handles the level preview, joining, pausing and hold-to-quit, then hands off to
 * DoBikeControls, which runs either the selection screen or the riding controls. StartSelection
 * places a BikeSelector at the claimed spawn point and enables the menu input maps. SpawnBike
 * swaps the selector for the chosen bike and enables the control-scheme maps, Die breaks the bike,
 * and Respawn returns to selection through Reset. Spawn points are shared with other players
 * through their Claimed flag.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Rewired;
using System.Collections.Generic;
using System.Collections;
using PlayerRecorder;

public class Player : MonoBehaviour, IPlayerRecorder {
    /// <summary>
    /// A plain static delegate field rather than an event, so any code can assign or invoke it. Die
    /// raises it after its guard and before the bike's layers change or the bike breaks.
    /// </summary>
    public static Action<Player> PlayerDied;
    /// <summary>
    /// Raised near the end of SpawnBike, after Alive and spawned are set and before any recording
    /// session starts.
    /// </summary>
    public static event Action<Player> PlayerSpawned;

    /// <summary>
    /// Each entry is used as the name of a Rewired map category. SpawnBike enables the one at
    /// controlSchemeIndex and StartSelection disables it.
    /// </summary>
    public static string[] ControlSchemes = {"Default", "PedalWithTriggers", "PedalWithTrigBump"};
    public static string[] ControlSchemeNames = {"Bumpers", "Triggers", "Weird"};
    /// <summary>
    /// Raised with the new index each time the scheme is cycled on the selection screen.
    /// </summary>
    public event Action<int> ControlSchemeChanged;

    public GameObject CoinPrefab;
    /// <summary>
    /// Looked up as the Rewired player id every frame. An id of 0 also makes this the keyboard
    /// player.
    /// </summary>
    public int PlayerID    = 0;
    public string Name     = "Bat";
    public List<Color> Colors;
    public string ExclusiveLayerName;
    /// <summary>
    /// Halved by integer division on death when the level allows coin loss.
    /// </summary>
    public int Coins       = 0;
    public int Score       = 0;
    public int Shrooms     = 0;

    /// <summary>
    /// Stays within 0 to ControlSchemes.Length - 1 because the cycling code wraps in both
    /// directions.
    /// </summary>
    private int controlSchemeIndex = 0;

    private BikeSelector bikeSelector;
    public int ControlSchemeIndex {
        get { return controlSchemeIndex; } 
    }

    public string ControlScheme {
        get { return ControlSchemes[controlSchemeIndex]; }
    }

    public bool AIControlled { get; set; }

    public PlayerUI UI { get; set; }

    public bool Disabled { get; set; }

    public bool Active { get; set; }
    public bool Ready  { get; set; }

    public bool Alive { get; set; }

    public Camera Camera { get; set; }
    public BikeCamera BikeCamera { get; set; }

    public Rewired.Player PlayerInput { get; set; }

    public Transform CurrentTransform { get; set; }

    public BikeController Bike { get; set; }
    public GameObject BikeObject { get; set; }

    public BikeSelector BikeSelector { get { return bikeSelector; } }

    /// <summary>
    /// False until the first DoBikeControls frame that has a spawn point. That frame opens
    /// selection instead of reading input. Reset, OnActivate and OnDeactivate clear it again.
    /// </summary>
    private bool joined = false;
    /// <summary>
    /// Counts unscaled seconds since death. Reset sets it back to 0, and the count runs only while
    /// the player is spawned but not alive.
    /// </summary>
    private float respawnTimer;
    private bool spawned;
    /// <summary>
    /// The spawn point this player has marked Claimed. It is released before another is taken and
    /// when the player is deactivated.
    /// </summary>
    private SpawnPoint spawnPoint;

    private float spawnTime;
    private float lastAliveTime;
    /// <summary>
    /// Shared by the pause-menu hold-to-quit and the selection-screen hold-to-leave. Each resets it
    /// on release or when it completes.
    /// </summary>
    private float quitPressedTimer;
    private const float holdToQuitTime = 1.2f;

    public bool Spawned {
        get { return spawned; }
    }

    public float TimeAlive {
        // lastAliveTime is refreshed every frame while alive, so after death this holds at the
        // length of the last life.
        get { return lastAliveTime - spawnTime; }
    }

    public bool IsKeyboardPlayer {
        get { return PlayerID == 0; }
    }

    /// <summary>
    /// Carried across respawns so that StartSelection can reopen the selector on the previously
    /// chosen bike.
    /// </summary>
    private int currentBikeSelection;

    private PlayerRecorder.Session currentRecordingSession;

    /// <summary>
    /// With no bike, returns a new PlayerState whose position and rotation are left unset.
    /// Otherwise it samples the bike frame's transform.
    /// </summary>
    public PlayerState Record()
    {
        PlayerState state = new PlayerState();
        if(Bike != null)
        {
            state.Position = Bike.Frame.transform.position;
            state.Rotation = Bike.Frame.transform.rotation;
        }
        return state;
    }

    void Start() {
        // The input player must be set before Reset, because Reset enables the menu maps through
        // it.
        PlayerInput = ReInput.players.GetPlayer(PlayerID);
        UI = GetComponentInChildren<PlayerUI>(true);

        Reset();
    }

    void Update() {
        if (!ReInput.isReady) {
            return;
        }

        // Fetched again every frame, and the method stops while Rewired is not ready or has no
        // player for this id.
        PlayerInput = ReInput.players.GetPlayer(PlayerID);
        if (PlayerInput == null) {
            return;
        }

        if (Disabled || !Game.Instance) {
            return;
        }

        // During the level preview, any button from any player switches to gameplay and shows the
        // player viewports.
        if (Game.Instance.CurrentState == Game.State.LevelPreview && PlayerInput.GetAnyButtonDown()) {
            Game.Instance.CurrentState = Game.State.Game;
            Players.Instance.ShowPlayerViewports();
            UIManager.Instance.HideLevelPanel();
        }

        if (Game.Instance.CurrentState == Game.State.Game) {
            if (!Active) {
                // Menu Back is left out so that it does not join. When nobody has joined, Menu
                // Back instead leaves the level.
                if (PlayerInput.GetAnyButtonDown() && !PlayerInput.GetButtonDown("Menu Back")) {
                    // With four active players, a joining human first removes every AI player; the
                    // loop runs from the end, so the list shrinking behind it skips no one.
                    if (Players.Instance.ActivePlayerList.Count == 4) {
                        for (int i = Players.Instance.ActivePlayerList.Count - 1; i >= 0; i--) {
                            if (Players.Instance.ActivePlayerList[i].AIControlled) {
                                Players.Instance.ActivePlayerList[i].AIControlled = false;
                                Players.Instance.ActivePlayerList[i].Die();
                                Players.Instance.RemovePlayer(Players.Instance.ActivePlayerList[i]);
                            }
                        }
                    }
                    AIControlled = false;
                    Players.Instance.AddPlayer(this);
                    UIManager.Instance.HideLevelPanel();
                }

                if (PlayerInput.GetButtonDown("Menu Back") && Players.Instance.NoPlayers) {
                    Quit();
                }
            }

            // Only a living player can pause or unpause, and the toggle happens on release.
            if (PlayerInput.GetButtonUp("Pause") && Alive) {
                Game.Instance.TogglePause();
            }

            if (Game.Instance.IsPaused) {
                if (PlayerInput.GetButton("PauseQuit") || PlayerInput.GetButton("Menu Back")) {
                    quitPressedTimer += Time.unscaledDeltaTime;
                    Color fadeColour = UIManager.Instance.PauseScreenImage.color;
                    // Worked example: after 0.6 s held, alpha is (0.2 + 0.6) / 1.2 ≈ 0.67. It
                    // reaches 1 at 1.0 s, and the quit fires at 1.2 s.
                    fadeColour.a = (0.2f + quitPressedTimer) / holdToQuitTime;
                    UIManager.Instance.PauseScreenImage.color = fadeColour;

                    if (quitPressedTimer >= holdToQuitTime) {
                        Game.Instance.Unpause();
                        Quit();

                        quitPressedTimer = 0;
                    }
                }
                
                if (PlayerInput.GetButtonUp("PauseQuit") || PlayerInput.GetButtonUp("Menu Back")) {
                    quitPressedTimer = 0;
                    Color fadeColour = UIManager.Instance.PauseScreenImage.color;
                    // With the timer just reset, the alpha drops back to 0.2 / 1.2 ≈ 0.17.
                    fadeColour.a = (0.2f + quitPressedTimer) / holdToQuitTime;
                    UIManager.Instance.PauseScreenImage.color = fadeColour;
                }
            }

            DoBikeControls();
        }
    }

    private void Quit() {
        // Clears the round and every player, then returns to the main menu for Grand Prix or to
        // level select for a single race. Other game modes only clear players.
        Game.Instance.RoundStarted = false;
        Players.Instance.ResetAllPlayers();
        Players.Instance.RemoveAllPlayers();
        if (Game.Instance.GameMode == Game.GameModeType.GrandPrix) {
            Game.Instance.StartMainMenu();
        } else if (Game.Instance.GameMode == Game.GameModeType.SingleRace) {
            Game.Instance.StartLevelSelect(-1);
        }
    }

    private void SpawnDeathText() {
        if (!Camera) {
            return;
        }

        GameObject text = Instantiate(Players.Instance.DeathTextPrefab);
        text.transform.SetParent(LevelController.Instance.LevelRoot.transform);
        // The text starts at the player's current transform facing the same way as the camera.
        // Moving it back along its own forward by 2 units brings it toward the camera.
        text.transform.position = CurrentTransform.position;
        text.transform.rotation = Camera.transform.rotation;
        text.transform.position -= text.transform.forward * 2f;
        text.transform.localScale *= 0.7f;
        
        // Random.Range with int arguments excludes the upper bound, so any entry of TotalBurns can
        // be picked.
        string randomBurnMessage = Players.Instance.TotalBurns[UnityEngine.Random.Range(0, Players.Instance.TotalBurns.Length)];
        text.GetComponent<Text>().text = randomBurnMessage;

        GameObject.Destroy(text, 3.0f);
    }

    private void DoBikeControls() {
        if (!Active || Game.Instance.IsPaused) {
            return;
        }

        // When the level spawns immediately, no spawn point is searched for here, and the method
        // waits until one has been assigned.
        if (!spawnPoint && !Level.Current.SpawnImmediately) {
            FindNewSpawnPoint();
        }
        if (!spawnPoint) {
            return;
        }

        // The first frame with a spawn point only opens bike selection. Input is read from the
        // next frame on.
        if (!joined) {
            Players.Instance.UpdateViewport();
            StartSelection();
            joined = true;
            return;
        }

        if (Alive) {
            lastAliveTime = Time.time;
        }

        if (UI.ScoreUI) {
            UI.ScoreUI.text = Coins.ToString();
        }
        if (UI.TimeUI && Alive && Level.Current.TimeEnabled && Players.Instance.SinglePlayer) {
            UI.TimeUI.transform.parent.gameObject.SetActive(true);
            UI.TimeUI.text = string.Format("{0:F1}", TimeAlive);
        } else if (UI.TimeUI) {
            UI.TimeUI.transform.parent.gameObject.SetActive(false);
        }

        // The ready label shows only between pressing Enter and spawning, and the countdown label
        // is hidden in every other state.
        if (Ready && !spawned) {
            UI.ReadyUI.gameObject.SetActive(true);
        } else {
            UI.ReadyUI.gameObject.SetActive(false);
            UI.ReadyCountdownUI.gameObject.SetActive(false);
        }
        // Any button from a human takes over an AI-controlled player: it is unreadied and rejoined
        // through SplitscreenPlayer.
        if (AIControlled && PlayerInput.GetAnyButtonDown()) {
            AIControlled = false;
            Ready = false;
            GetComponent<SplitscreenPlayer>().Join();

            Players.Instance.UpdateViewport();
        }
        // The selection screen runs while the player is neither ready nor riding.
        if (!Ready && !Alive) {
            if (PlayerInput.GetButtonDown("Menu Right") || PlayerInput.GetButtonDown("Menu Sub Right")) {
                bikeSelector.SelectRight();
            }
            if (PlayerInput.GetButtonDown("Menu Left") || PlayerInput.GetButtonDown("Menu Sub Left")) {
                bikeSelector.SelectLeft();
            }
            if (PlayerInput.GetButtonDown("Menu Option")) {
                bikeSelector.SelectSpecial();
            }

            if (PlayerInput.GetButtonDown("Menu Sub Down")) {
                // Wraps downward, so from index 0 it moves to the last scheme, for example 2 with
                // the three schemes listed.
                controlSchemeIndex--;
                if (controlSchemeIndex < 0) {
                    controlSchemeIndex = ControlSchemes.Length -1;
                }
                PlayAudio(Game.Instance.MenuSelectSound);

                if (ControlSchemeChanged != null) {
                    ControlSchemeChanged(controlSchemeIndex);
                }
            }
            if (PlayerInput.GetButtonDown("Menu Sub Up")) {
                controlSchemeIndex++;
                if (controlSchemeIndex >= ControlSchemes.Length) {
                    controlSchemeIndex = 0;
                }
                PlayAudio(Game.Instance.MenuSelectSound);

                if (ControlSchemeChanged != null) {
                    ControlSchemeChanged(controlSchemeIndex);
                }
            }

            // Before the round starts, Enter only marks this player ready. Once it has started,
            // Enter spawns the bike at once. SpawnImmediately acts as if Enter were pressed every
            // frame until the bike is spawned.
            if (PlayerInput.GetButtonDown("Menu Enter") || (LevelController.Instance.CurrentLevel.SpawnImmediately && !spawned)) {
                if (Game.Instance.RoundStarted) {
                    SpawnBike();
                    // Logged after SpawnBike, so Bike is the bike just chosen and the index is the
                    // scheme that SpawnBike enabled.
                    Analytics.CustomEvent("bike-selected", new Dictionary<string, object>() {
                        {"bike-name", Bike.Name},
                        {"control-scheme", ControlSchemeIndex}
                    });
                } else {
                    Ready = true;
                    UI.BikeSelectorUI.gameObject.SetActive(false);
                }
            }
            if (PlayerInput.GetButton("Menu Back")) {
                UI.QuitUI.gameObject.SetActive(true);

                Color fadeColour = UI.FadeUI.GetComponent<Image>().color;
                // The alpha is set before the timer grows, so it lags one frame behind. It goes
                // from 0 at first press toward 1 as the hold nears 1.2 s.
                fadeColour.a = Mathf.Lerp(0, 1, quitPressedTimer / holdToQuitTime);
                UI.FadeUI.GetComponent<Image>().color = fadeColour;
                UI.FadeUI.gameObject.SetActive(true);

                quitPressedTimer += Time.unscaledDeltaTime;

                if (quitPressedTimer > holdToQuitTime) {
                    UI.QuitUI.gameObject.SetActive(false);
                    UI.FadeUI.gameObject.SetActive(false);
                    quitPressedTimer = 0;

                    // After a hold of more than 1.2 s this player leaves. If nobody is left, the
                    // level restarts, or a single race outside edit mode goes back to level
                    // select.
                    Players.Instance.RemovePlayer(this);

                    if (Players.Instance.NoPlayers) {
                        if (Level.Current.PlayingInEditMode) {
                            Game.Instance.RestartLevel();
                        } else if (Game.Instance.GameMode == Game.GameModeType.SingleRace) {
                            Game.Instance.StartLevelSelect(-1);
                        } else {
                            Game.Instance.RestartLevel();
                        }
                    }
                }
            } else if (quitPressedTimer > 0) {
                quitPressedTimer = 0;
                UI.QuitUI.gameObject.SetActive(false);
                UI.FadeUI.gameObject.SetActive(false);
            }
        } else {
            // Runs while the player is ready or alive. Enter, or a level that spawns immediately,
            // asks the game to start the round, and Menu Back withdraws readiness.
            if (PlayerInput.GetButtonDown("Menu Enter") || LevelController.Instance.CurrentLevel.SpawnImmediately) {
                Game.Instance.StartRound();
            }

            if (PlayerInput.GetButtonDown("Menu Back")) {
                Ready = false;
                UI.BikeSelectorUI.gameObject.SetActive(true);
            }
        }

        if (Bike && !AIControlled) {
            Bike.LeanAxis = PlayerInput.GetAxis("Lean");
            // Pitch is inverted so that the bike's sign is the reverse of the input axis.
            Bike.PitchAxis = PlayerInput.GetAxis("Pitch") * -1;
            Bike.PeddleLeft = PlayerInput.GetButton("Peddle Left");
            Bike.PeddleRight = PlayerInput.GetButton("Peddle Right");

            // Reverse is latched on press and cleared on release, rather than read as a held
            // button each frame.
            if (PlayerInput.GetButtonDown("Reverse")) {
                Bike.Reverse = true;
            }
            if (PlayerInput.GetButtonUp("Reverse")) {
                Bike.Reverse = false;
            }

            if (PlayerInput.GetButtonDown("Bell")) {
                Bike.Bell();
                UI.BellUI.gameObject.SetActive(true);
                DeactivateTimer timer = UI.BellUI.gameObject.AddComponent<DeactivateTimer>();
                timer.DeactivateTime = 0.5f;
            }

            if (PlayerInput.GetButtonDown("Suicide")) {
                Die();
            }
        }

        if (!Alive && spawned && Game.Instance.CurrentState == Game.State.Game) {
            respawnTimer += Time.unscaledDeltaTime;
            // A respawn needs the level to allow it, more than 0.5 s of unscaled time since death,
            // and any button. In a timed single-player level the whole level restarts instead.
            if (LevelController.Instance.CurrentLevel.RespawnEnabled && respawnTimer > 0.5f && PlayerInput.GetAnyButtonDown()) {
                if (Players.Instance.SinglePlayer && Level.Current.TimeEnabled) {
                    Game.Instance.RestartLevel();
                } else {
                    Respawn();
                }
            }
        }

        if (Alive && CurrentTransform) {
            // Falling below the level's Bottom height kills the rider.
            if (CurrentTransform.position.y < LevelController.Instance.CurrentLevel.Bottom) {
                Die();
            }
        }
    }

    public void PlayAudio(AudioClip audio) {
        GetComponent<AudioSource>().PlayOneShot(audio);
    }

    public void FindNewSpawnPoint(SpawnPoint spawnOverride = null) {
        // The current claim is released first, so the player can land on the same point again.
        if (spawnPoint != null) {
            spawnPoint.Claimed = false;
        }
        // An override point is used as given and is not marked Claimed.
        if (spawnOverride != null) {
            spawnPoint = spawnOverride;
            return;
        }
        if (!SpawnPoints.Instance) {
            return;
        }

        SpawnPoint[] spawns = SpawnPoints.Instance.Points;
        // The preferred point is the one at this player's position in the active list. If it is
        // taken, the first unclaimed point is used. If every point is taken, the preferred point
        // is kept without being claimed.
        int index = Players.Instance.ActivePlayerList.IndexOf(this);
        spawnPoint = spawns[index];

        if (spawnPoint.Claimed) {
            for (int i = 0; i < spawns.Length; i ++) {
                if (!spawns[i].Claimed) {
                    spawnPoint = spawns[i];
                    spawns[i].Claimed = true;
                    break;
                }
            }
        } else {
            spawnPoint.Claimed = true;
        }
    }

    public DrugEffect AddDrugEffect(DrugEffect effectPrefab) {
        // If any DrugEffect already exists on this player, it is returned as is and effectPrefab
        // is not used.
        DrugEffect effect = GetComponentInChildren<DrugEffect>();

        if (effect == null) {
            effect = Instantiate(effectPrefab);
            effect.transform.SetParent(transform, false);
            effect.Player = this;
        }

        return effect;
    }

    public void RemoveAllDrugEffects() {
        DrugEffect[] effects = GetComponentsInChildren<DrugEffect>();
        for (int i = 0; i < effects.Length; i++) {
            Destroy(effects[i].gameObject);
        }
    }

    public void SpawnBike() {
        if (spawned) {
            return;
        }
        
        // The bike must be taken from the selector before the selector is destroyed below, and
        // BikeIndex is read for the same reason.
        GameObject bikeObject = bikeSelector.Choose();
        int index = bikeSelector.BikeIndex;

        Bike = bikeObject.GetComponent<BikeController>();
        BikeObject = bikeObject;
        CurrentTransform = Bike.Frame.transform;

        currentBikeSelection = bikeSelector.BikeIndex;

        Bike.Player = this;

        Destroy(bikeSelector.gameObject);
        bikeSelector = null;

        // Switches input from the menu maps to gameplay: Default for the keyboard and the chosen
        // control scheme for every controller. StartSelection reverses this.
        PlayerInput.controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Menu");
        PlayerInput.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default");
        PlayerInput.controllers.maps.SetMapsEnabled(false, "Menu");
        PlayerInput.controllers.maps.SetMapsEnabled(true, ControlScheme);
        
        Alive = true;
        spawned = true;
        Ready = false;
        // The start point for TimeAlive.
        spawnTime = Time.time;

        if (Camera) {
            Camera.GetComponent<BikeCamera>().Backwards = true;
        }

        if (PlayerSpawned != null) {
            PlayerSpawned(this);
        }

        if(Level.Current != null && Level.Current.PlayerRecordingEnabled && !AIControlled)
        {
            // Recording runs only for human players in levels that enable it. The session is ended
            // by OnLevelWin as a win or by Reset as not a win.
            currentRecordingSession = PlayerRecordManager.Instance.BeginRecording(this, Level.Current.gameObject.scene.name);
            currentRecordingSession.BikeIndex = index;
        }

    }

    public void OnLevelWin()
    {
        if(currentRecordingSession != null && Level.Current != null && Level.Current.PlayerRecordingEnabled)
        {
            PlayerRecordManager.Instance.EndRecording(currentRecordingSession, true);
            // Clearing the session here keeps a later Reset from ending it a second time.
            currentRecordingSession = null;
        }
    }

    public void Reset() {
        // Reenables the menu maps but leaves the gameplay maps as they are. StartSelection turns
        // those off.
        PlayerInput.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Menu");
        PlayerInput.controllers.maps.SetMapsEnabled(true, "Menu");
        // Only the references are cleared here, and no bike object is destroyed by this method.
        Bike = null;
        BikeObject = null;
        if (Camera != null) {
            // Any Rigidbody and Collider on the camera are removed before BikeCamera.Reset runs.
            Destroy(Camera.GetComponent<Rigidbody>());
            Destroy(Camera.GetComponent<Collider>());

            Camera.GetComponent<BikeCamera>().Reset();
        }
        respawnTimer = 0;
        spawned = false;
        joined = false;
        Alive = false;

        if(currentRecordingSession != null && Level.Current != null && Level.Current.PlayerRecordingEnabled && !AIControlled)
        {
            PlayerRecordManager.Instance.EndRecording(currentRecordingSession, false);
            currentRecordingSession = null;
        }
        
    }

    public void Respawn(SpawnPoint spawnOverride = null) {
        if (!Active) {
            return;
        }

        // The spawn point must be chosen before Reset and StartSelection, because StartSelection
        // places the selector at spawnPoint.
        if (spawnPoint) {
            spawnPoint.Claimed = false;
        }
        spawnPoint = null;
        FindNewSpawnPoint(spawnOverride);

        StartCoroutine(FadeWhiteAnim());

        Reset();
        StartSelection();
    }

    private IEnumerator FadeWhiteAnim() {
        UI.FadeWhiteUI.gameObject.SetActive(true);
        
        // Fades the white overlay up over 0.2 s, then down over 0.2 s, with Hermite easing, and
        // hides it afterwards.
        yield return FadeWhite(0, 1, 0.2f);
        yield return FadeWhite(1, 0, 0.2f);
        UI.FadeWhiteUI.gameObject.SetActive(false);
    }

    private IEnumerator FadeWhite(float fromAlpha, float toAlpha, float duration) {
        float startTime = Time.time;

        var image = UI.FadeWhiteUI.GetComponent<Image>();

        // Uses scaled Time.time, so the fade does not advance while time is stopped. The loop ends
        // on the last frame before the duration runs out, so the final alpha can fall short of
        // toAlpha.
        while (Time.time < startTime + duration) {
            Color c = image.color;
            c.a = Mathfx.Hermite(fromAlpha, toAlpha, (Time.time - startTime) / duration);
            image.color = c;
            yield return null;
        }
    }

    public void StartSelection() {
        Players.Instance.UpdateViewport();

        PlayerInput.controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Default");
        PlayerInput.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Menu");
        PlayerInput.controllers.maps.SetMapsEnabled(false, ControlScheme);
        PlayerInput.controllers.maps.SetMapsEnabled(true, "Menu");

        // Any earlier selector is detached from this player and destroyed before a new one is made
        // at the spawn point.
        if (bikeSelector) {
            bikeSelector.Player = null;
            Destroy(bikeSelector.gameObject);
        }
        bikeSelector = Instantiate(Players.Instance.BikeSelectorPrefab).GetComponent<BikeSelector>();
        bikeSelector.transform.parent = Level.Current.transform;
        bikeSelector.transform.position = spawnPoint.transform.position;
        bikeSelector.transform.rotation = spawnPoint.transform.rotation;
        // The selector faces the reverse of the spawn point's direction, and the camera below is
        // placed relative to that flipped direction.
        bikeSelector.transform.forward *= -1;
        bikeSelector.Player = this;
        bikeSelector.SetBike(currentBikeSelection);

        CurrentTransform = bikeSelector.transform;

        // The camera faces forward during selection, and SpawnBike sets Backwards to true again.
        Camera.GetComponent<BikeCamera>().Backwards = false;

        Camera.transform.position = bikeSelector.transform.position
                                        - bikeSelector.transform.forward * 5         // back 5
                                        + bikeSelector.transform.up * 5;             // up 5
    }

    public void Freeze() {
        // With no bike, this falls back to CurrentTransform, which during selection is the bike
        // selector.
        Transform bike = Bike != null ? Bike.transform : CurrentTransform;
        Rigidbody[] rigidbodies = bike.GetComponentsInChildren<Rigidbody>();
        foreach (var rb in rigidbodies) {
            rb.isKinematic = true;
        }
    }

    public void Unfreeze() {
        Transform bike = Bike != null ? Bike.transform : CurrentTransform;
        Rigidbody[] rigidbodies = bike.GetComponentsInChildren<Rigidbody>();
        foreach (var rb in rigidbodies) {
            rb.isKinematic = false;
        }
    }

    public void Die() {
        // Runs once per life: a dead or inactive player is ignored.
        if (!Alive || !Active) {
            return;
        }
        
        Analytics.CustomEvent("player-died", new Dictionary<string, object>() { { "time-alive", TimeAlive } });

        if (PlayerDied != null) {
            PlayerDied(this);
        }

        foreach (Transform go in Bike.GetComponentsInChildren<Transform>()) {
            // Every part of the bike is moved to the NoBikeCollision layer so the wreck stops
            // colliding as a bike.
            go.gameObject.layer = LayerMask.NameToLayer("NoBikeCollision");
        }

        Alive = false;

        SpawnDeathText();

        Bike.gameObject.BroadcastMessage("OnBikeBreak");
        Camera.GetComponent<BikeCamera>().Fall();
        if (bikeSelector) {
            Destroy(bikeSelector.gameObject);
        }
        if (Game.Instance.CurrentState == Game.State.Game && Level.Current.CanLoseCoins) {
            // Worked example: with 7 coins, 7 / 2 = 3 coins are thrown out and Coins becomes 3.
            // Each coin gets a random sideways impulse between -0.75 and 2.25 on x and z, and an
            // upward impulse of 3 to 6.
            for (int i = 0; i < Coins / 2; i++) {
                GameObject obj = Instantiate(CoinPrefab);
                obj.transform.position = CurrentTransform.position + Vector3.up;
                obj.transform.position += UnityEngine.Random.insideUnitSphere * 0.2f;
                obj.transform.rotation = UnityEngine.Random.rotation;
                obj.transform.parent = Bike.transform.parent;

                Vector3 forceDir = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) - (Vector3.one * 0.25f);
                forceDir *= 3f;
                forceDir.y = UnityEngine.Random.Range(3f, 6f);
                obj.GetComponent<Rigidbody>().AddForce(forceDir, ForceMode.Impulse);
            }

            Coins /= 2;
        }
    }

    public void OnActivate() {
        joined = false;
        spawnPoint = null;

        // A player who joins late gets the lowest score of the others minus 2, never less than 0;
        // the first to join gets 0. This player is already in the active list, so it is skipped.
        int minScore = int.MaxValue;
        for (int i = 0; i < Players.Instance.ActivePlayerList.Count; i ++) {
            if (Players.Instance.ActivePlayerList[i] != this) {
                minScore = Mathf.Min(Players.Instance.ActivePlayerList[i].Score, minScore);
            }
        }

        // Worked example: if the others have scores of 5 and 1, the minimum is 1, and 1 - 2 is
        // clamped to 0.
        Score = minScore == int.MaxValue ? 0 : Mathf.Max(minScore - 2, 0);
    }

    /// <summary>
    /// Releases the selector and the spawn claim and zeroes the score. spawnPoint itself is cleared
    /// later in OnActivate.
    /// </summary>
    public void OnDeactivate() {
        if (bikeSelector) {
            Destroy(bikeSelector.gameObject);
        }
        if (spawnPoint) {
            spawnPoint.Claimed = false;
        }

        joined = false;

        Score = 0;
    }
    
    public static Player GetFrom(Transform obj) {
        if (!obj) {
            return null;
        }

        // Walks up from any part of a bike to its BikeController. Returns null for a missing
        // transform or for something that is not part of a bike.
        BikeController controller = obj.GetComponentInParent<BikeController>();
        return controller ? controller.Player : null;
    }
}
