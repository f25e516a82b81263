/*
 * Drives a physics bicycle or unicycle from player input, kept in fields such as LeanAxis,
 * PitchAxis, PeddleLeft, PeddleRight and Reverse that this class reads but never writes. Update
 * turns alternating pedal presses into a decaying forward force and measures lean and pitch
 * against a custom up direction. It also tracks airborne time to raise jump events and drives the
 * pedal visuals, the tutorial hint and the rolling sound. FixedUpdate then pushes the tires with
 * that force and applies lean, steering and pitch torques, but only while BikeBreaks reports the
 * bike intact. Awake must run first, because it caches the rigidbodies, renderers and audio that
 * every later step uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BikeController : MonoBehaviour
{
    public Player Player;

    /// <summary>
    /// Awake caches each tire's Rigidbody. PeddlePhysics drives the back tires and falls back to
    /// the front tires only when BackTires is empty.
    /// </summary>
    public List<GameObject> FrontTires = new List<GameObject>();
    public List<GameObject> BackTires = new List<GameObject>();
    public GameObject GhostPrefab;
    public GameObject Frame;
    public GameObject Front;
    public GameObject LeftPedal;
    public GameObject RightPedal;
    public GameObject WeaponAttachPoint;
    public Transform SeatAttachPoint;
    /// <summary>
    /// limits.max sets how far front-driven bikes turn their push and scales the spring target on
    /// normal bikes. LeanPhysics skips the spring when this is unset.
    /// </summary>
    public HingeJoint SteeringHinge;
    public LayerMask GroundRaycastLayer;

    /// <summary>
    /// Input values multiplied straight into torques and forces. LeanAxis also sets the hinge
    /// target and the front-wheel push angle.
    /// </summary>
    public float LeanAxis;
    public float PitchAxis;
    public bool Reverse;
    /// <summary>
    /// On non-unicycle bikes this drops the roll torque and aims the steering hinge from LeanAxis
    /// instead of the current lean.
    /// </summary>
    public bool SteerInsteadOfLean;
    public bool PeddleLeft;
    public bool PeddleRight;
    public bool InSelector;
    public bool Unicycle;

    public float LeanForce = 2000;
    public float PitchForce = 2000;
    public float PeddlePower = 8000;
    public float LeanResponse = 0.5f;
    public float AutoLeanPower = 0.5f;

    /// <summary>
    /// The bike counts as grounded only when every entry reports IsColliding. The first one with a
    /// pending TriggerCameraShake shakes the camera.
    /// </summary>
    public CollisionChecker[] TireCollisionChecks;

    //whats this bike called?
    public string Name = "A Cool Bike";
    //What is it like to ride this one?
    [TextArea]
    public string Description = "It gets you where\nyou need to go";

    //keep track of these for more efficient physics
    List<Rigidbody> frontTireRigidbodys = new List<Rigidbody>(), backTireRigidbodys = new List<Rigidbody>();
    BikeBreaks bikeBreaks;
    Rigidbody frameRigidbody;
    Rigidbody frontRigidbody;
    //physics helpers
    float autoLeanAxis, peddleRotation, maxPeddleForce = .5f;

    /// <summary>
    /// Remembers which pedal counted last, so only alternating presses add to the rate. Pressing
    /// the same pedal again counts nothing until the other one is pressed.
    /// </summary>
    bool wasLeftPeddleDown, wasRightPeddleDown;
    /// <summary>
    /// Presses are counted within a one-second window, and both values reset once peddleTimer
    /// reaches 1.
    /// </summary>
    float peddleTimer;
    int peddlesPerSecond;
    /// <summary>
    /// Normalised drive value: it decays every frame, grows with the pedal rate and turns negative
    /// in Reverse. PeddlePhysics multiplies it by PeddlePower.
    /// </summary>
    float peddleForce;

    GameObject peddleTutorial;
    /// <summary>
    /// Distance along customUp at which the tutorial hint floats above the frame.
    /// </summary>
    float peddleTutorialHeightOffset;

    // The original color of the pedals indended by art. Used to determine
    // by what the color should change when the pedals are "peddling".
    Color pedalColor;
    /// <summary>
    /// Rest scale read from the left pedal in Awake; a pressed pedal is shown at 1.5 times this.
    /// </summary>
    Vector3 pedalScale;

    // Pedal renderers
    MeshRenderer leftPedalMeshRenderer;
    MeshRenderer rightPedalMeshRenderer;

    Splitscreen3DAudio audio3D;
    AudioSource audioSource;
    public AudioClip bell1;
    public AudioClip bell2;
    public AudioClip cheer;
    public AudioClip wallHit1;
    public AudioClip wallHit2;

    // A static speed value shared between all levels and bikes.
    // Used to set the speed for all pedals throughout the level.
    public static float PeddleSpeed = 3.0f;

    float currentSpeed;
    float timeAlive;
    float currentLeanAmount, currentPitchAmount;
    /// <summary>
    /// World up unless the frame carries a GravityItem, in which case Update copies its Up each
    /// frame.
    /// </summary>
    Vector3 customUp;

    // For detecting jumps.
    float ungroundedTime;
    /// <summary>
    /// Raised on landing after more than one second in the air, passing the airborne seconds.
    /// </summary>
    public static event Action<BikeController, float> JumpEnded;

    public Vector3 CurrentUp
    {
        get { return customUp; }
    }

    /// <summary>
    /// Dot of up with the frame's right axis, clamped to -1..1: 0 when upright and ±1 when lying on
    /// its side.
    /// </summary>
    public float CurrentLean { get { return currentLeanAmount; } }
    public float CurrentPeddleForce { get { return peddleForce; } }

    /// <summary>
    /// Silences and disables the looping rolling sound. Awake subscribes it to Game.RoundEnd and
    /// OnDestroy unsubscribes it.
    /// </summary>
    void OnRoundEnded()
    {
        if (audioSource != null)
        {
            audioSource.volume = 0.0f;
            audioSource.enabled = false;
        }
    }

    void Awake()
    {
        Game.RoundEnd += OnRoundEnded;

        customUp = Vector3.up;

        frameRigidbody = Frame.GetComponent<Rigidbody>();
        frontRigidbody = Front.GetComponent<Rigidbody>();
        for (int i = 0; i < BackTires.Count; i++)
            backTireRigidbodys.Add(BackTires[i].GetComponent<Rigidbody>());
        for (int i = 0; i < FrontTires.Count; i++)
            frontTireRigidbodys.Add(FrontTires[i].GetComponent<Rigidbody>());

        bikeBreaks = GetComponent<BikeBreaks>();

        // Makes every pair of the bike's own colliders ignore each other so its parts never push
        // against one another. This costs n² calls for n colliders.
        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
            for (int j = 0; j < colliders.Length; j++)
                if (i != j)
                    Physics.IgnoreCollision(colliders[i], colliders[j]);
        if (!Frame.GetComponent<UnderwaterPhysics>())
            Frame.AddComponent<UnderwaterPhysics>();

        // The loop plays from the start at zero volume, and BicycleMoveSoundVolume later raises
        // audio3D.Volume with speed.
        audioSource = Frame.GetComponent<AudioSource>();
        audioSource.loop = true;
        audioSource.volume = 0.0f;
        audioSource.Play();

        audio3D = Frame.GetComponent<Splitscreen3DAudio>();
        audio3D.Volume = 0.0f;

        // Raised so the large lean torques are not clipped by Unity's default angular speed cap.
        frameRigidbody.maxAngularVelocity = 10000.0f;

        // Try to get the mesh renderers only once and store it for later use.
        leftPedalMeshRenderer = LeftPedal.GetComponent<MeshRenderer>();
        rightPedalMeshRenderer = RightPedal.GetComponent<MeshRenderer>();
        pedalScale = LeftPedal.transform.localScale;
    }

    void Start()
    {
        // Art colour of the pedals, restored whenever a pedal is shown pressed.
        pedalColor = leftPedalMeshRenderer.material.color;

        // The pedalling hint floats above the frame; PeddleAnimation moves it along.
        if (Singleton<Players>.Instance.TutorialPedalPrefab != null)
        {
            peddleTutorial = Instantiate(Singleton<Players>.Instance.TutorialPedalPrefab);
            peddleTutorialHeightOffset = 2.0f;
        }
    }

    void FixedUpdate()
    {
        // Once the bike breaks, no pedal force or lean torque is applied.
        if (!bikeBreaks.bikeBroken)
        {
            PeddlePhysics();
            LeanPhysics();
        }
    }

    /// <summary>
    /// Maps x onto a 0..1 sine wave: x = 0 gives sin(π) → 0.5, and x = 1/3 gives sin(1.5π) → 0.
    /// </summary>
    float PeddleMultiplier(float x)
    {
        return Mathf.Sin(x * Mathf.PI * 1.5f + Mathf.PI) * .5f + .5f;
    }

    void Update()
    {
        GravityItem gi = Frame.GetComponent<GravityItem>();
        if (gi != null)
        {
            customUp = gi.Up;
        }
        currentLeanAmount = Vector3.Dot(customUp, Frame.transform.right);
        currentLeanAmount = Mathf.Clamp(currentLeanAmount, -1, 1);
        // -forward is the riding direction used in PeddlePhysics, so this is positive when the
        // front rises above the back.
        currentPitchAmount = Vector3.Dot(customUp, -Frame.transform.forward);
        currentPitchAmount = Mathf.Clamp(currentPitchAmount, -1, 1);

        // Add a little bonus shake whenever the bike hits something.
        if (Player != null && Player.BikeCamera != null)
        {
            // Only the first flagged check is consumed per frame; any others stay flagged and
            // shake on later frames.
            for (int i = 0; i < TireCollisionChecks.Length; i++)
            {
                if (TireCollisionChecks[i].TriggerCameraShake)
                {
                    Player.Camera.GetComponent<BikeCamera>().LittleShake();
                    TireCollisionChecks[i].TriggerCameraShake = false;
                    break;
                }
            }    
        }

        // Check jump length
        bool colliding = true;
        // colliding starts true and is ANDed, so one airborne tire makes the bike airborne, and an
        // empty array always counts as grounded.
        for(int i = 0; i < TireCollisionChecks.Length; i++)
        {
            colliding &= TireCollisionChecks[i].IsColliding;
        }
        if (!colliding)
        {
            ungroundedTime += Time.deltaTime;
        }
        else if(ungroundedTime > 0.0f)
        {
            // If we were previously ungrouned, check if we've landed.
            if (ungroundedTime > 1.0f && JumpEnded != null)
            {
                JumpEnded(this, ungroundedTime);
            }
            ungroundedTime = 0.0f;
        }

        // Lose forward speed when airborne.
        float forwardSpeedRetentionPerSecond = (ungroundedTime > 1f) ? 0.01f : 0.25f;
        PeddleSpeed = 1.0f / Singleton<Music>.Instance.SecondsPerBeat;
        peddleForce *= Mathf.Pow(forwardSpeedRetentionPerSecond, Time.deltaTime);
        // A press counts only while exactly one pedal is held; holding both adds nothing.
        if (PeddleLeft != PeddleRight)
        {
            if (PeddleLeft && !wasLeftPeddleDown)
            {
                peddlesPerSecond++;
                wasRightPeddleDown = false;
                wasLeftPeddleDown = true;
            }

            if (PeddleRight && !wasRightPeddleDown)
            {
                peddlesPerSecond++;
                wasRightPeddleDown = true;
                wasLeftPeddleDown = false;
            }
        }

        //speed up bike
        float refPeddlesPerSec = PeddleSpeed;
        // Reverse always aims for -0.5. Otherwise presses so far in this window are divided by
        // PeddleSpeed and clamped: 1 press with PeddleSpeed 2 gives 0.5.
        float targetSpeed = Reverse ? -.5f : Mathf.Clamp01(peddlesPerSecond / refPeddlesPerSec);

        // Growth per second is targetSpeed × 2.5, working against the decay above, so steady
        // pedalling settles where the two balance.
        peddleForce += targetSpeed * Time.deltaTime * 2.5f;
        maxPeddleForce = Mathf.Max(Mathf.Abs(maxPeddleForce), peddleForce);

        peddleTimer += Time.deltaTime;
        if (peddleTimer >= 1.0f)
        {
            peddlesPerSecond = 0;
            peddleTimer = 0;
        }

        BicycleMoveSoundVolume();
        PeddleAnimation();
    }

    void OnDestroy()
    {
        Game.RoundEnd -= OnRoundEnded;

        if (peddleTutorial != null)
        {
            Destroy(peddleTutorial);
        }
    }

    /// <summary>
    /// Tags the wreck under "DeadBikes" with a cap of 15, then removes this controller so the wreck
    /// gets no more drive or lean forces.
    /// </summary>
    void OnBikeBreak()
    {
        LimitInstances li = gameObject.AddComponent<LimitInstances>();
        li.Name = "DeadBikes";
        LimitInstances.SetInstanceLimit("DeadBikes", 15);
        Destroy(this);
    }

    public void Bell()
    {
        // Range(0, 2) returns 0 or 1, so each bell plays about half the time.
        if (UnityEngine.Random.Range(0,2) == 1)
        {
            Player.PlayAudio(bell1); // "Play audioclip bell."
        }
        else
        {
            Player.PlayAudio(bell2); // "Play audioclip bell2."
        }
    }

    void BicycleMoveSoundVolume()
    {
        //audio changes with bike speed
        currentSpeed = Mathf.Clamp01(peddleForce);
        // Clamp01 keeps reverse (negative force) silent and caps the volume at 0.5.
        audio3D.Volume = currentSpeed * .5f;
    }

    void PeddleAnimation()
    {
        // We can't animate peddles if we don't have a player.
        if (Player == null)
        {
            return;
        }

        // Update back pedal sprite when in selector
        if (peddleTutorial != null)
        {
            // Between force 0.01 and 1 the hint keeps its last state, so it does not flicker
            // around a single threshold.
            peddleTutorial.GetComponent<PeddleTutorial>().IsKeyboard = Player.IsKeyboardPlayer;
            peddleTutorial.transform.position = Frame.transform.position + customUp * peddleTutorialHeightOffset;
            peddleTutorial.transform.rotation = Frame.transform.rotation;
            if (Mathf.Abs(peddleForce) > 1.0f)
            {
                peddleTutorial.GetComponent<PeddleTutorial>().Hide();
            }
            else if(Mathf.Abs(peddleForce) < 0.01f)
            {
                peddleTutorial.GetComponent<PeddleTutorial>().Show();
            }
        }

        // Calculate new pedal scale and color
        float newScale = pedalScale.x * 1.5f;

        // Rewind pedals
        if (Reverse)
        {
            // In Reverse both pedals are shown pressed, whatever the input.
            LeftPedal.transform.localScale = new Vector3(newScale, newScale, newScale);
            leftPedalMeshRenderer.material.color = pedalColor;

            RightPedal.transform.localScale = new Vector3(newScale, newScale, newScale);
            rightPedalMeshRenderer.material.color = pedalColor;
        }
        // Forwards
        else
        {
            // Visualize Input and Scale peddles
            if (PeddleLeft)
            {
                LeftPedal.transform.localScale = new Vector3(newScale, newScale, newScale);
                leftPedalMeshRenderer.material.color = pedalColor;
            }
            else
            {
                LeftPedal.transform.localScale = pedalScale;
                leftPedalMeshRenderer.material.color = Color.white;
            }

            if (PeddleRight)
            {
                RightPedal.transform.localScale = new Vector3(newScale, newScale, newScale);
                rightPedalMeshRenderer.material.color = pedalColor;
            }
            else
            {
                RightPedal.transform.localScale = pedalScale;
                rightPedalMeshRenderer.material.color = Color.white;
            }
        }

        //animate pedal rotation
        peddleRotation += peddleForce * Time.deltaTime * 1.8f;
        float desiredPeddleRotation = -peddleRotation * 360.0f;
        LeftPedal.transform.localRotation = Quaternion.Euler(desiredPeddleRotation, 0, 0);
        RightPedal.transform.localRotation = Quaternion.Euler(desiredPeddleRotation, 0, 0);
    }

    /// <summary>
    /// Every back tire is pushed along the riding direction with peddleForce × PeddlePower.
    /// Front-driven bikes instead turn the push about the frame's up axis by LeanAxis × limits.max
    /// degrees, so 0.5 × 30 gives 15°.
    /// </summary>
    void PeddlePhysics()
    {
        //peddle

        if (backTireRigidbodys.Count > 0)
            for (int i = 0; i < backTireRigidbodys.Count; i++)
                backTireRigidbodys[i].AddForce(-Frame.transform.forward * peddleForce * PeddlePower);
        else
            for (int i = 0; i < frontTireRigidbodys.Count; i++)
            {
                Vector3 force = -Frame.transform.forward;
                force = Quaternion.AngleAxis(LeanAxis * SteeringHinge.limits.max, Frame.transform.up) * force;
                frontTireRigidbodys[i].AddForce(force * peddleForce * PeddlePower);
            }
    }

    /// <summary>
    /// Returns early without a player camera. reverseMultiplier is -1 normally and +1 when the
    /// camera is Backwards, which flips the steering sense.
    /// </summary>
    void LeanPhysics()
    {
        if (Player == null || !Player.Camera)
        {
            return;
        }

        int reverseMultiplier = Player.Camera.GetComponent<BikeCamera>().Backwards ? 1 : -1;

        if (Unicycle)
        {
            //unicycle always leans away from gravity
            Vector3 from = Vector3.Cross(customUp, Frame.transform.up).normalized;
            // The torque axis is perpendicular to both the world and frame up, scaled by the tilt
            // in degrees, so a larger tilt rights the frame harder.
            float angle = Vector3.Angle(Frame.transform.up, customUp);

            // Decrease the auto-lean force on big angles to not have it look like we have arms to
            // counter balance themselves when we jump.
            if (ungroundedTime > 0.5f)
            {
                angle *= 0.5f;
            }

            frameRigidbody.AddTorque(from * -angle * AutoLeanPower);

            //lean in/out for extra control
            float force = LeanForce * LeanAxis * reverseMultiplier * (Mathf.Abs(currentLeanAmount) + LeanResponse);
            frameRigidbody.AddRelativeTorque(Vector3.forward * force);

            //steer instead of lean
            frameRigidbody.AddRelativeTorque(Vector3.up * LeanForce * LeanAxis * reverseMultiplier * .75f);


            //actually, steer the other way...
            Vector3 frameStraightened = frameRigidbody.velocity;
            frameStraightened.y = 0.0f; // Only use the horizontal component for this.
            frameStraightened = frameStraightened.normalized;

            Vector3 forwardStraightened = -Frame.transform.forward * reverseMultiplier;
            forwardStraightened.y = 0.0f;
            forwardStraightened = forwardStraightened.normalized;

            // 2D cross product of the flat velocity and the flat facing. Its sign tells which side
            // the bike is sliding toward, and the yaw torque below turns the nose that way.
            float crossProduct = (frameStraightened.x * forwardStraightened.z) - (frameStraightened.z * forwardStraightened.x);

            // Scales with speed: 15 m/s or more reaches the 1.5 cap, and a bike at rest gets none.
            float speedMultip = Mathf.Clamp(frameRigidbody.velocity.magnitude * 0.1f, 0, 1.5f);
            frameRigidbody.AddRelativeTorque(Vector3.up * LeanForce * Mathf.Sign(crossProduct) * .25f * speedMultip);

            //lean forward or backward (counter gravity)
            force = PitchForce * PitchAxis * (Mathf.Abs(currentPitchAmount) + LeanResponse);
            frameRigidbody.AddRelativeTorque(Vector3.right * force);
        }

        else
        {
            //normal bikes lean w/ gravity
            Vector3 from = Vector3.Cross(customUp, Frame.transform.up).normalized;
            float angle = Vector3.Angle(Frame.transform.up, customUp);

            // Decrease the auto-lean force on big angles to not have it look like we have arms to
            // counter balance themselves when we jump.
            if (ungroundedTime > 0.5f)
            {
                angle *= 0.5f;
            }

            frameRigidbody.AddTorque(from * -angle * AutoLeanPower);

            //lean in/out for extra control
            if (!SteerInsteadOfLean)
            {
                float force = LeanForce * LeanAxis * reverseMultiplier * (Mathf.Abs(currentLeanAmount) + LeanResponse);
                frameRigidbody.AddRelativeTorque(Vector3.forward * force);
            }

            //steering hinge
            if (SteeringHinge)
            {
                JointSpring js = SteeringHinge.spring;
                float target = currentLeanAmount;
                if (SteerInsteadOfLean)
                {
                    target = LeanAxis * reverseMultiplier;
                }
                // The target is doubled and negated. Lean 0.25 with limits.max 30 gives a spring
                // target of -15.
                js.targetPosition = target * 2 * SteeringHinge.limits.max;
                js.targetPosition *= -1;
                SteeringHinge.spring = js;
            }

            //lean forward or backward (counter gravity)
            frontRigidbody.AddForce(Front.transform.up * PitchForce * PitchAxis);
        }
    }
}
