/*
 * Lets a player charge up and throw a newspaper. Each frame, Update reads the player's Throw Left
 * and Throw Right buttons and calls ChargeLeft, ChargeRight or Release. The charge methods grow a
 * 0–1 charge, show it on ChargeUpBar and enlarge the gun. Throw spawns and launches the paper,
 * kicks the thrower back and resets all charge state. The released flag links them: a throw clears
 * it and only Release sets it again, so one button hold gives at most one throw.
 */
using UnityEngine;

public class NewspaperThrower : MonoBehaviour
{
    public Transform ThrowFrom;
    public Transform Gun;
    public Newspaper NewspaperPrefab;
    public FillBar ChargeUpBar;
    public AudioClip ShootSound;
    public float ChargeTime = 1.5f;
    /// <summary>
    /// Charge per side is the time held divided by ChargeTime. Only one side is nonzero at a time,
    /// because each charge method zeroes the other.
    /// </summary>
    private float chargeLeft;
    private float chargeRight;
    private Vector3 startGunScale;
    private AudioSource audioSource;
    private const float kThrowForce = 1300f;
    private bool released = true;

    public Vector3 FireDirectionRight
    {
        get
        {
            // The sideways and up terms are multiplied by zero, so the result is transform.forward
            // at unit length.
            return (transform.right * 0 + transform.forward * 1.75f + Vector3.up * 0).normalized;
        }
    }

    public Vector3 FireDirectionLeft
    {
        get
        {
            return (-transform.right * 0 + transform.forward * 1.75f + Vector3.up * 0).normalized;
        }
    }

    public void ChargeLeft()
    {
        if (!released)
        {
            return;
        }

        ChargeUpBar.gameObject.SetActive(true);
        chargeRight = 0f;
        // With the default ChargeTime of 1.5, holding for 0.75 s gives 0.5 and holding for 1.5 s
        // reaches 1, which throws automatically below.
        chargeLeft += Time.deltaTime / ChargeTime;
        ChargeUpBar.Percent = chargeLeft;
        // The gun grows from its starting scale up to 1.25 times that scale at full charge.
        Gun.transform.localScale = Vector3.Lerp(startGunScale, startGunScale * 1.25f, ChargeUpBar.Percent);
        if (ChargeUpBar.Percent >= 1f)
        {
            Throw(ChargeUpBar.Percent, -1);
        }
    }

    public void ChargeRight()
    {
        if (!released)
        {
            return;
        }

        ChargeUpBar.gameObject.SetActive(true);
        chargeLeft = 0f;
        chargeRight += Time.deltaTime / ChargeTime;
        ChargeUpBar.Percent = chargeRight;
        Gun.transform.localScale = Vector3.Lerp(startGunScale, startGunScale * 1.25f, ChargeUpBar.Percent);
        if (ChargeUpBar.Percent >= 1f)
        {
            Throw(ChargeUpBar.Percent, 1);
        }
    }

    public void Release()
    {
        if (ChargeUpBar.gameObject.activeInHierarchy)
        {
            // A hold that ends below 0.1 charge (0.15 s at the default ChargeTime) only resets,
            // without throwing.
            if (chargeLeft > 0.1f)
            {
                Throw(ChargeUpBar.Percent, -1);
            }
            else if (chargeRight > 0.1f)
            {
                Throw(ChargeUpBar.Percent, 1);
            }

            chargeLeft = 0f;
            chargeRight = 0f;
            ChargeUpBar.Percent = 0f;
        }

        released = true;
    }

    private void Throw(float charge, int leftRight)
    {
        released = false;
        ChargeUpBar.Percent = 0f;
        Gun.transform.localScale = startGunScale;
        ChargeUpBar.gameObject.SetActive(false);
        chargeLeft = 0f;
        chargeRight = 0f;
        var player = Player.GetFrom(transform);
        var thrown = Instantiate<Newspaper>(NewspaperPrefab);
        thrown.transform.position = ThrowFrom.position;
        thrown.transform.SetParent(Level.Current.transform);
        thrown.ThrownFromPlayer = player;
        var newRb = thrown.GetComponent<Rigidbody>();
        var fireDirection = leftRight > 0 ? FireDirectionRight : FireDirectionLeft;
        // The impulse scales with charge: a full charge gives 1300, and a release at 0.5 gives
        // 650.
        newRb.AddForce(fireDirection * kThrowForce * charge, ForceMode.Impulse);
        // Recoil is applied to this object's own Rigidbody, backward along its local forward axis;
        // a full charge gives an impulse of 20.
        GetComponent<Rigidbody>().AddRelativeForce(-Vector3.forward * charge * 20f, ForceMode.Impulse);
        Destroy(thrown.gameObject, 10f);
        audioSource.PlayOneShot(ShootSound);
    }

    /// <summary>
    /// The rider's input drives the throw: holding Throw Left or Throw Right charges that side,
    /// holding neither releases.
    /// </summary>
    private void Update()
    {
        var player = Player.GetFrom(transform);
        if (player == null || player.PlayerInput == null)
        {
            return;
        }

        if (player.PlayerInput.GetButton("Throw Left"))
        {
            ChargeLeft();
        }
        else if (player.PlayerInput.GetButton("Throw Right"))
        {
            ChargeRight();
        }
        else
        {
            Release();
        }
    }

    private void Start()
    {
        ChargeUpBar.gameObject.SetActive(false);
        startGunScale = Gun.transform.localScale;
        audioSource = GetComponent<AudioSource>();
    }
}
