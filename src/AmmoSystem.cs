/*
 * Drives a projectile that turns to face a target for lockTime seconds, waits chargeTime seconds,
 * then fires once along its up axis through its Rigidbody2D. The target comes from Initialize or,
 * if none was set by Start, from the Player-tagged object. Start sets both particle effects'
 * simulation speed from the length of the first active phase.
 */
using UnityEngine;

public class AmmoSystem : MonoBehaviour
{
    [SerializeField] private float lockTime = 2f;
    [SerializeField] private float chargeTime = 2f;
    [SerializeField] private float bulletForce = 15f;

    [SerializeField] private AudioSource shootSound;
    [SerializeField] private ParticleSystem warningPar;
    [SerializeField] private ParticleSystem chargingPar;
    private Transform target;
    private float lockCount;
    private float chargeCount;
    private bool shotted;

    private Rigidbody2D rb;

    public void Initialize(Transform targetTransform)
    {
        target = targetTransform;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        if (target == null)
        {
            GameObject player = GameObject.FindWithTag("Player");
            if (player)
            {
                target = player.transform;
            }
        }

        if (lockTime == 0)
        {
            // With no lock phase the effects are timed to the charge phase instead; chargeTime 2
            // gives simulationSpeed 0.75 / 2 = 0.375.
            float spdTime = 0.75f / chargeTime;
            if (warningPar != null)
            {
                ParticleSystem.MainModule warningMain = warningPar.main;
                warningMain.simulationSpeed = spdTime;
            }
            if (chargingPar != null)
            {
                ParticleSystem.MainModule chargingMain = chargingPar.main;
                chargingMain.simulationSpeed = spdTime;
            }
        }
        else
        {
            float spdTime = 0.75f / lockTime;
            if (warningPar != null)
            {
                ParticleSystem.MainModule warningMain = warningPar.main;
                warningMain.simulationSpeed = spdTime;
            }
            if (chargingPar != null)
            {
                ParticleSystem.MainModule chargingMain = chargingPar.main;
                chargingMain.simulationSpeed = spdTime;
            }
        }
    }

    private void Update()
    {
        if (target == null) return;

        // A zero lockTime skips aiming entirely; otherwise the heading is updated every frame
        // until lockCount reaches lockTime, and it then stays fixed through charging and firing.
        if (lockCount < lockTime && lockTime != 0)
        {
            lockCount += Time.deltaTime;
            Vector3 direction = (target.position - transform.position).normalized;
            // Atan2(x, y) measures the angle from the +Y axis, and negating it points transform.up
            // at the target; a target straight to the right gives 90, so a rotation of -90
            // degrees.
            float lookAngle = Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, 0, -lookAngle);
        }
        else if (chargeCount < chargeTime)
        {
            chargeCount += Time.deltaTime;
        }
        else if (!shotted)
        {
            // Set before anything else so this branch runs only once.
            shotted = true;

            if (warningPar != null) Destroy(warningPar.gameObject);
            if (chargingPar != null) chargingPar.Stop(true, ParticleSystemStopBehavior.StopEmitting);

            rb.velocity = transform.up * bulletForce;

            if (shootSound != null)
            {
                shootSound.Play();
            }
        }
    }
}
