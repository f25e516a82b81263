/*
 * Pushes a rigidbody around with a random direction that is rerolled every ImpulseInterval to
 * ImpulseInterval plus RandomIntervalSlop seconds. Some rerolls also start a yaw spin that winds
 * down to zero over SpinDuration.
 */
using UnityEngine;

public class RollieBehaviour : MonoBehaviour
{
    Rigidbody rb;
    float timer;
    
    // Impulse Variables
    public float ImpulseInterval = 1.0f;
    public float RandomIntervalSlop = 0.5f;
    public float ImpulseWidth = 30.0f;
    public float ImpulseHeight = 30.0f;
    public float Magnitude = 100.0f;
    Vector3 ImpulseDirection;

    // Spin Variables    
    public float SpinChance = 30.0f; //range 0 - 100%
    public float SpinSpeedRange = 10000.0f;
    public float SpinDuration = 1.0f;
    float SpinSpeedInternal;
    float spinDecayRatio;
    float spinDirection; // -1 or 1

    public AudioClip SpinSound;

    // Use this for initialization
    void Start()
    {
        // With the defaults, the next reroll comes after 1.0 to 1.5 seconds.
        timer = ImpulseInterval + Random.Range(0.0f, RandomIntervalSlop);
        rb = gameObject.GetComponent<Rigidbody>();
        ChangeImpulse();
    }

    void FixedUpdate()
    {
        timer -= Time.fixedDeltaTime;

        if ( timer < 0.0f )
        {
            timer = ImpulseInterval + Random.Range(0.0f, RandomIntervalSlop);
            ChangeImpulse();
        }

        // Applied every physics step and scaled by the step length, so it acts like a steady
        // force. Direction (0, 30, 0) with Magnitude 100 and a 0.02 s step gives 60 per step.
        rb.AddForce(ImpulseDirection * Magnitude * Time.fixedDeltaTime, ForceMode.Impulse);

        //Spin
        if( SpinSpeedInternal > 0.0f )
        {
            SpinSpeedInternal -= Time.fixedDeltaTime * spinDecayRatio;
            // Inside FixedUpdate, Time.deltaTime equals the fixed step, so a speed of 5000 gives
            // 100 rad/s about Y. X and Z angular velocity are overwritten with zero.
            rb.angularVelocity = new Vector3(0.0f, SpinSpeedInternal * Time.deltaTime * spinDirection, 0.0f);
        }
    }

    void ChangeImpulse()
    {
        ImpulseDirection = new Vector3();
        
        // Forward and Backward axes
        if ( ImpulseWidth != 0.0f )
        {
            // Both horizontal ranges run from -ImpulseWidth/2 to ImpulseWidth/2; with 30 that is
            // -15 to 15.
            ImpulseDirection.x = Random.Range(-ImpulseWidth / 2.0f, ImpulseWidth / 2.0f);
            ImpulseDirection.z = Random.Range(-ImpulseWidth / 2.0f, ImpulseWidth / 2.0f);
        }
        else
        {
            ImpulseDirection.x = 0.0f;
            ImpulseDirection.z = 0.0f;
        }

        // Up and Down axes
        ImpulseDirection.y = Random.Range(0.0f, ImpulseHeight);

        // The vertical part above is never negative. SpinChance is a percentage, so 30 starts a
        // spin on about three rolls in ten; a failed roll leaves any current spin running.
        if( Random.Range( 0.0f, 100.0f ) < SpinChance )
        {
            if ( SpinSound != null && Singleton<Game>.Instance != null && Singleton<Game>.Instance.RoundStarted )
            {
                GetComponent<AudioSource>().PlayOneShot(SpinSound);
            }
            SpinSpeedInternal = Random.Range(0.0f, SpinSpeedRange);
            // Decay per second is the starting speed divided by SpinDuration, so the speed reaches
            // zero after SpinDuration seconds: 5000 with 1.0 drops 5000 per second.
            spinDecayRatio = (1 / SpinDuration) * SpinSpeedInternal;
            if( Random.Range( 0.0f, 100.0f ) < 50.0f )
            {
                spinDirection = -1.0f;
            }
            else
            {
                spinDirection = 1.0f;
            }
        }
    }
}
