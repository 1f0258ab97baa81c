/*
 * Spawns splash particles, plays splash sounds and disturbs the parent WaterArea when a rigidbody
 * enters this trigger. The splash strength is the body's vertical speed scaled by its mass, and a
 * body walking in from above is given a fixed speed. A threshold and cooldown limit splashes
 * unless _limitVelocity is off.
 */
using UnityEngine;

public class WaterDetector : MonoBehaviour
{
    [SerializeField]
    private bool _orientateToCollider;

    private Collider2D _collider2D;
    private float _lastSplashTime;
    [SerializeField]
    private bool _limitVelocity = true;

    [SerializeField]
    private int _particleSpawnCount = 1;

    private float _splashCooldown = 0.4f;

    private void Start()
    {
        _collider2D = GetComponent<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        if (hit.attachedRigidbody != null)
        {
            bool playSound = true;

            float velocity = hit.attachedRigidbody.velocity.y;
        
            // A body with almost no vertical speed that sits above the water has walked in, so it
            // is treated as falling at 8 units/s. A player doing this gets a footstep sound
            // instead of the splash sound, even when no splash follows.
            if (System.Math.Abs(velocity) < 0.005f)
            {
                if (hit.transform.position.y > transform.position.y)
                {
                    velocity = -8.0f;

                    if (hit.GetComponent<PlatformerPlayer>())
                    {
                        playSound = false;
                        AudioController.Play("WaterFootstep");
                    }
                }
            }
            // A mass-1 body falling at 10 units/s gives 0.25, which passes the 0.15 threshold; one
            // walking in gives 0.2.
            velocity = velocity * hit.attachedRigidbody.mass / 40.0f;

            if ((Mathf.Abs(velocity) > 0.15f && Time.time - _lastSplashTime > _splashCooldown && _limitVelocity) || !_limitVelocity)
            {
                if(playSound)
                {
                    AudioController.Play("WaterSplash");
                }
                _lastSplashTime = Time.time;

                // A strength of 0.25 gives a size of about 1.25. The speed factor uses the raw
                // vertical speed, so 9 units/s gives 1 + 2 * 3 = 7.
                float size = 1.23f + Mathf.Abs(velocity) * 0.07f;
                float speedMultiplier = 1f + 2 * Mathf.Pow(Mathf.Abs(hit.attachedRigidbody.velocity.y), 0.5f);

                Vector3 position;
                Quaternion rotation;
                
                if (_orientateToCollider)
                {
                    // Side splash: placed 1.8 units from the body toward the detector, at the
                    // height of the body's collider centre, turned toward the side the body came
                    // from, with fixed size and speed.
                    Vector3 toObject = (transform.position - hit.transform.position).normalized * 1.8f;
                    position = hit.transform.position + toObject;
                    position.y = hit.GetComponent<Collider2D>().bounds.center.y;
                    rotation = Quaternion.Euler(-90 + (hit.transform.position.x > transform.position.x ? 90 : -90), 90.0f, 0.0f);

                    speedMultiplier = 1.2f;
                    size = 1f;
                }
                else
                {
                    position = this.transform.position + new Vector3(0, 0.1f, 0);
                        
                    if(hit.GetComponent<PlayerMovement>() != null && hit.GetComponent<PlayerMovement>().IsGrounded)
                    {
                        // A grounded walker moving right puts the splash 0.9 collider widths to
                        // the left, behind it, and the reverse for leftward movement. The y is
                        // then kept at least at the water's top.
                        position.x -= (hit.GetComponent<PlayerMovement>().Velocity.x > 0.0f ? 0.9f : -0.9f) * hit.GetComponent<Collider2D>().bounds.size.x;
                    }

                    position.y = Mathf.Max(_collider2D.bounds.max.y, position.y);
                    rotation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);
                }

                for (int i = 0; i < _particleSpawnCount; i++)
                {
                    var particles = EffectPool.Instance.Spawn(EffectPool.EffectType.WaterSplash, position, rotation, size);

                    if (particles.GetComponent<ParticleSystem>())
                    {
                        var main = particles.GetComponent<ParticleSystem>().main;
                        var startSpeed = main.startSpeed;
                        startSpeed.constantMin = 0.65f * speedMultiplier;
                        startSpeed.constantMax = 1.1f * speedMultiplier;
                        main.startSpeed = startSpeed;
                        main.startLifetime = 0.9f * size;

                        particles.GetComponent<ParticleSystem>().Play();
                    }
                }
            }

            if (transform.parent && transform.parent.GetComponent<WaterArea>())
            {
                // The surface ripple gets a fifth of the mass-scaled strength on every entry,
                // whether or not any particles spawned.
                transform.parent.GetComponent<WaterArea>().Splash(transform.position.x, velocity/5.0f);
            }
        }
    }
}
