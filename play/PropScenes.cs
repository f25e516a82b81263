/*
 * Registers two level builders by scene name. Each one makes a Level with its music track, puts
 * the goal at z 110, and places props under the level's transform using the Parts helpers. Prefabs
 * are built before the components that spawn them, because those components are handed the
 * finished prefab or its DrugEffect; the Weed prefab, for instance, must exist before the mushroom
 * cloud prefab that points to it. Shroom, Point and Animal are small builders reused for repeated
 * props and for the animals that walk chained waypoints.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using static Parts;

/// <summary>
/// The scenes for the mushroom and water levels and the props: "mushrooms" (Meadow) with its
/// mushrooms, beat-pulsing flowers, LSD music event and gravity field, and "water" (Coast) with the sea, its
/// animals on their waypoints and the sea props.
/// </summary>
public static class PropScenes
{
    public static void Register()
    {
        Scenes.Add("mushrooms", Mushrooms);
        Scenes.Add("water", Sea);
    }

    static void Mushrooms()
    {
        Level level = Levels.Make<Level>("Mushrooms", Music.TrackName.World1A);
        Transform root = level.transform;
        Levels.Goal(level, new Vector3(0, 2, 110));

        // Built first because the cloud prefab below stores it in MushroomCloud.DrugEffectPrefab;
        // it is fetched back as its DrugEffect component, and Duration is set to 5.
        DrugEffect weed = Prefab("Weed", p =>
        {
            Weed effect = p.AddComponent<Weed>();
            effect.Shader = Shader.Find("Weed");
            effect.Duration = 5;
        }).GetComponent<DrugEffect>();
        GameObject cloud = Prefab("MushroomCloud", p =>
        {
            // The cloud's sphere collider is a trigger with the default radius, so it reports
            // overlaps without blocking riders.
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<MushroomCloud>().DrugEffectPrefab = weed;
        });
        // One beside the first spawn point (close enough for a cloud), one off to the side,
        // marked for every rider while it is off screen.
        Shroom(root, new Vector3(-4.5f, 0, 3), cloud);
        RectTransform marker = null;
        // The label is made inside the Marker prefab's build callback and captured into marker, so
        // the indicator points at UI inside that prefab, not inside the level.
        Prefab("Marker", p => marker = Label("MushroomMarker", p.transform, "Mushroom!").rectTransform);
        Shroom(root, new Vector3(25, 0, 20), cloud).AddComponent<OffscreenIndicator>().IndicatorUI = marker;

        Block("Flower", root, new Vector3(-8, 0.5f, 12), Vector3.one).AddComponent<Musical>();
        Block("Flower", root, new Vector3(8, 0.5f, 18), Vector3.one).AddComponent<Musical>();
        GameObject bush = Obj("Bush", root, new Vector3(-10, 1, 40));
        bush.AddComponent<MeshFilter>().sharedMesh = Mesh(Vector3.one * 2);
        bush.AddComponent<MeshRenderer>().sharedMaterial = Mat("Leaves");
        // The collider shares the filter's mesh instance, so the bush collides with the same shape
        // it draws.
        bush.AddComponent<MeshCollider>().sharedMesh = bush.GetComponent<MeshFilter>().sharedMesh;
        bush.AddComponent<Musical>();

        // StartTime 20 and EndTime 35 leave a span of 15 between them, with WarningTime 5 and 30
        // sky objects.
        MusicEventLSD lsd = Add<MusicEventLSD>("LSDEvent", root);
        lsd.WarningTime = 5;
        lsd.StartTime = 20;
        lsd.EndTime = 35;
        lsd.SkyObjectCount = 30;
        lsd.WarningPrefab = Prefab("LSDWarning", p => Label("WarningText", p.transform, "The sky looks strange..."));
        // Each sky object is a prefab whose only child is a Cap block 3 units on a side.
        lsd.SkyObjectPrefab = Prefab("SkyShroom", p => Block("Cap", p.transform, Vector3.zero, Vector3.one * 3));
        lsd.DrugEffectPrefab = Prefab("Trip", p => p.AddComponent<DrugEffect>().Shader = Shader.Find("LSD")).GetComponent<DrugEffect>();

        Block("Windmill", root, new Vector3(15, 3, 50), new Vector3(6, 0.5f, 0.5f)).AddComponent<Rotate>().Axis = Vector3.forward;
        // The rock and the gravity field share the position (-15, 6, 60), so the trigger sphere of
        // radius 12 is centred on the rock and reaches 11 units past its 2-unit box on each side.
        Block("FloatingRock", root, new Vector3(-15, 6, 60), Vector3.one * 2).AddComponent<NoGravitySpin>().Speed = 100;
        SphereCollider field = Add<SphereCollider>("GravityField", root, new Vector3(-15, 6, 60));
        field.isTrigger = true;
        field.radius = 12;
        field.gameObject.AddComponent<GravitySource>();
        GameObject rollie = Block("Rollie", root, new Vector3(5, 0.5f, 30), Vector3.one * 0.8f);
        rollie.AddComponent<Rigidbody>();
        rollie.AddComponent<AudioSource>();
        // The Rigidbody and the AudioSource are already on the object when RollieBehaviour is
        // added; SpinChance is set to 100.
        RollieBehaviour roll = rollie.AddComponent<RollieBehaviour>();
        roll.SpinChance = 100;
        roll.SpinSound = Clip("rollie-spin");
        rollie.AddComponent<ResetableObject>();
        // The kite hangs at (10, 12, 80), 10 units further along z and 11.5 above the stake at
        // (10, 0.5, 70) that carries RoidTarget. Its line prefab is a thin String block 4 units
        // long.
        Add<Roid>("Kite", root, new Vector3(10, 12, 80)).LinePrefab = Prefab("KiteString", p => Block("String", p.transform, Vector3.zero, new Vector3(0.05f, 0.05f, 4)));
        Block("Stake", root, new Vector3(10, 0.5f, 70), Vector3.one * 0.3f).AddComponent<RoidTarget>();

        // A hint shown until the round starts: turning pedals and blinking pedal icons.
        RectTransform sign = Rect("PedalSign", root);
        PedalAnimator pedals = sign.gameObject.AddComponent<PedalAnimator>();
        // The pedal blocks are children of the sign's RectTransform, 0.6 apart in x, and
        // PedalAnimator turns their transforms.
        pedals.LeftPedal = Block("LeftPedal", sign, new Vector3(-0.3f, 0, 0), new Vector3(0.1f, 0.05f, 0.2f)).transform;
        pedals.RightPedal = Block("RightPedal", sign, new Vector3(0.3f, 0, 0), new Vector3(0.1f, 0.05f, 0.2f)).transform;
        pedals.PedalSpeed = 1;
        PedalIconAnimator icons = sign.gameObject.AddComponent<PedalIconAnimator>();
        icons.LeftImage = Picture("LeftIcon", sign, Color.white);
        icons.RightImage = Picture("RightIcon", sign, Color.white);
        Label("PedalText", sign, "Pedal with A and D");
        sign.gameObject.AddComponent<HideOnRoundStart>();

        BouncyShadows title = Label("Title", root, "Mushroom Meadow").gameObject.AddComponent<BouncyShadows>();
        title.Speed = 3;
        title.Amount = 2;
        title.ShadowA = Color.red;
        title.ShadowB = Color.cyan;
    }

    /// <summary>
    /// Places a 1 by 1.5 by 1 mushroom whose centre is raised by half its height, so its base rests
    /// on at: (-4.5, 0, 3) gives a centre at y 0.75 and a base at y 0. A child trigger sphere of
    /// radius 8 is added, and Mushroom is given the cloud prefab and both sounds. The object is
    /// returned so callers can add more, such as the indicator.
    /// </summary>
    static GameObject Shroom(Transform root, Vector3 at, GameObject cloud)
    {
        GameObject go = Block("Mushroom", root, at + Vector3.up * 0.75f, new Vector3(1, 1.5f, 1));
        go.AddComponent<Rigidbody>();
        go.AddComponent<AudioSource>();
        go.AddComponent<Animation>();
        SphereCollider near = Add<SphereCollider>("MushroomNear", go.transform);
        near.isTrigger = true;
        near.radius = 8;
        Mushroom shroom = go.AddComponent<Mushroom>();
        shroom.MushroomCloud = cloud;
        shroom.AlertSound = Clip("mushroom-alert");
        shroom.DeathSound = Clip("mushroom-death");
        return go;
    }

    /// <summary>
    /// Builds the water level: a 200 by 200 sea plane at y -0.5 with its Water component and
    /// ambience, props that float or sense the water, camera fog and underwater effects, animals on
    /// waypoint chains, scattered sea props and a coin spawner.
    /// </summary>
    static void Sea()
    {
        Level level = Levels.Make<Level>("Water", Music.TrackName.World2A);
        Transform root = level.transform;
        Levels.Goal(level, new Vector3(0, 2, 110));

        GameObject sea = Obj("Water", root, new Vector3(0, -0.5f, 0));
        sea.AddComponent<MeshFilter>().sharedMesh = Mesh(new Vector3(200, 0.1f, 200));
        sea.AddComponent<MeshRenderer>().sharedMaterial = Mat("Water");
        sea.AddComponent<AudioSource>();
        Water water = sea.AddComponent<Water>();
        water.SoundAmbience = Clip("waves", 10);
        // The ambience volume ramp rises linearly from 0 at 0 to 1 at 1, and the wave clip lasts
        // 10 seconds.
        water.SoundAmbienceVolumeRamp = AnimationCurve.Linear(0, 0, 1, 1);

        // The buoy's centre sits at the sea's height of -0.5; WaterBuoy gets Influence 0.8 and
        // Offset 0.3.
        GameObject buoy = Block("Buoy", root, new Vector3(12, -0.5f, 30), Vector3.one);
        buoy.AddComponent<WaterSensor>();
        WaterBuoy floating = buoy.AddComponent<WaterBuoy>();
        floating.Influence = 0.8f;
        floating.Offset = 0.3f;
        // The wave passes over this rock, so its sensor reports crossings.
        Block("TideRock", root, new Vector3(-12, -0.5f, 40), Vector3.one).AddComponent<WaterSensor>();

        // Both effects go on the level's own camera, and WaterFog is set to the colour (0, 0.3,
        // 0.4).
        level.Camera.gameObject.AddComponent<GlobalFog>();
        UnderwaterCamera under = level.Camera.gameObject.AddComponent<UnderwaterCamera>();
        under.Shader = Shader.Find("Underwater");
        under.WaterFog = new Color(0, 0.3f, 0.4f);

        // Penguins on the beach, with a fork at B that rejoins at C (E starts before B, so C walks
        // back to B).
        Waypoint a = Point(root, "A", -20, 10), e = Point(root, "E", -15, 25), b = Point(root, "B", -20, 20);
        Waypoint c = Point(root, "C", -20, 30), d = Point(root, "D", -20, 40);
        a.NextWaypoint = b;
        b.NextWaypoint = c;
        b.NextWaypointAlt = e;
        e.NextWaypoint = c;
        c.NextWaypoint = d;
        // The penguin's body starts at A's position, (-20, 0, 10).
        Animal<PenguinAI>("Penguin", root, a);

        // The whale's waypoints lie at y -3, below the sea plane at -0.5, and its path is a single
        // leg from W1 to W2.
        Waypoint w1 = Point(root, "W1", 40, 20, -3), w2 = Point(root, "W2", 40, 60, -3);
        w1.NextWaypoint = w2;
        WhaleAI whale = Animal<WhaleAI>("Whale", root, w1);
        // The tail is a child block 2 units behind the whale's centre with its own Rigidbody,
        // which WhaleAI.Tail holds.
        whale.Tail = Block("Tail", whale.transform, new Vector3(0, 0, -2), Vector3.one).AddComponent<Rigidbody>();

        Waypoint k1 = Point(root, "K1", 20, 50), k2 = Point(root, "K2", 24, 55);
        k1.NextWaypoint = k2;
        // The crab uses the general physics AI on a short leg from (20, 50) to (24, 55) in x and
        // z.
        Animal<GenericPhysicsAI>("Crab", root, k1);

        // AddComponent<Rigidbody> returns the Rigidbody, so .gameObject is needed to add
        // SeaweedJoint to the same object.
        Block("Seaweed", root, new Vector3(-25, 0.5f, 60), new Vector3(0.3f, 2, 0.3f)).AddComponent<Rigidbody>().gameObject.AddComponent<SeaweedJoint>();
        GameObject kelp = Obj("Kelp", root, new Vector3(28, 0, 70));
        // Only a material is set on the skinned renderer; UVScroller is added beside it.
        kelp.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Mat("Kelp");
        kelp.AddComponent<UVScroller>();
        // RandomMesh gets three boxes, each 2 long along a different axis.
        Block("Rock", root, new Vector3(-6, 0.5f, 70), Vector3.one).AddComponent<RandomMesh>().Meshes =
            new[] { Mesh(new Vector3(1, 1, 2)), Mesh(new Vector3(2, 1, 1)), Mesh(new Vector3(1, 2, 1)) };
        GameObject sky = Obj("Sky", root, new Vector3(0, 10, 0));
        sky.AddComponent<MeshFilter>().sharedMesh = Mesh(Vector3.one * 500);
        sky.AddComponent<MeshRenderer>().sharedMaterial = Mat("Skybox");
        sky.AddComponent<SkyboxLogic>();

        GameObject bubbler = Block("Bubbler", root, new Vector3(-2, 0, 20), new Vector3(3, 0.2f, 3));
        // Block's BoxCollider becomes a trigger, so riders pass through the 3 by 3 bubbler pad
        // instead of hitting it.
        bubbler.GetComponent<BoxCollider>().isTrigger = true;
        bubbler.AddComponent<GroundBubbler>().Cloud = Prefab("Bubbles", p => p.AddComponent<MeshRenderer>().sharedMaterial = Mat("Bubbles"));

        // A coin fountain once the round is on.
        Spawner spawner = Add<Spawner>("CoinFountain", root, new Vector3(4, 1, 10));
        // Turns the spawner's forward axis straight up; SpawnTime is 3 and SpawnForce is 4.
        spawner.transform.forward = Vector3.up;
        spawner.SpawnTime = 3;
        spawner.SpawnForce = 4;
        // Each coin has a trigger sphere and a Rigidbody, so it moves under physics once spawned.
        spawner.Prefab = Prefab("BonusCoin", p =>
        {
            p.AddComponent<Coin>();
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<Rigidbody>();
        });
    }

    /// <summary>
    /// Arguments run x, then z, then an optional y that defaults to 0: Point(root, "W1", 40, 20,
    /// -3) places W1 at (40, -3, 20).
    /// </summary>
    static Waypoint Point(Transform root, string name, float x, float z, float y = 0)
    {
        return Add<Waypoint>(name, root, new Vector3(x, y, z));
    }

    /// <summary>
    /// Puts a unit box at the start waypoint's world position, so the waypoint must already be
    /// placed, as Point does. It then adds a Rigidbody and the AI of type T and sets its
    /// StartWaypoint. The AI is returned so the caller can set more, as the whale does with its
    /// tail.
    /// </summary>
    static T Animal<T>(string name, Transform root, Waypoint start) where T : WaypointAI
    {
        GameObject go = Block(name, root, start.transform.position, Vector3.one);
        go.AddComponent<Rigidbody>();
        T ai = go.AddComponent<T>();
        ai.StartWaypoint = start;
        return ai;
    }
}
