using UnityEngine;

/// <summary>
/// Spawns a swarm of Follower bees around the hive, sends them after the player for _followDuration
/// seconds, then calls them home.
/// </summary>
public class Beehive : MonoBehaviour
{
    [SerializeField]
    private GameObject _beePrefab;
    [SerializeField]
    private AudioSource _beeSound;

    [SerializeField]
    private int _beeCount;

    [SerializeField]
    private float _followDuration;

    [SerializeField]
    private float _returnToNoOffsetTime = 0.1f;

    [SerializeField]
    private float _returnToOriginalSpeedTime = 0.5f;

    private bool _triggered;

    private Follower[] _bees;
    private GameObject _beeHolder;

    // Start is called before the first frame update
    void Start()
    {
        _bees = new Follower[_beeCount];

        _beeHolder = new GameObject("BeeHolder");

        // Spawn in all bees
        Vector3 beePosAccumulator = Vector3.zero; 
        for (int i = 0; i < _beeCount; ++i)
        {
            // Two separate random samples are taken, so x and y come from different points in the
            // unit circle.
            GameObject bee = Instantiate(_beePrefab, transform.position + new Vector3(Random.insideUnitCircle.x, Random.insideUnitCircle.y, 0), Quaternion.identity);
            _bees[i] = bee.GetComponent<Follower>();
            _bees[i].Target = transform;
            _bees[i].IsMoving = true;

            beePosAccumulator += bee.transform.position;
        }

        // Average out their positions so that we can rotate them towards eg.. the player
        beePosAccumulator /= _beeCount;
        // The holder sits at the swarm's centroid, so the bees can be rotated as a group around
        // it.
        _beeHolder.transform.position = beePosAccumulator;
        for(int i = 0; i < _beeCount; ++i)
        {
            _bees[i].transform.SetParent(_beeHolder.transform, true);

        }
    }

    // Update is called once per frame
    void Update()
    {
        // The buzz sound follows the first bee.
        if(_beeSound != null && _bees != null && _bees.Length > 0)
            _beeSound.transform.position = _bees[0].transform.position;
    }

    public void ReturnHome()
    {
        // Return back to the hive

        for (int i = 0; i < _beeCount; ++i)
        {
            _bees[i].Target = transform;
            _bees[i].IsMoving = true;
        }

        _triggered = false;


    }

    // Called whenever a beat is hit
    public void OnBeatActivated()
    {
        // The location where the swarm turns into a ball. 
        // We should force the bees to spread out from the turn towards their current locations
        Vector3 swarmTransformPosition = Vector3.zero;
        for(int i = 0; i < _beeCount; ++i)
        {
            swarmTransformPosition += _bees[i].transform.position;
        }
        swarmTransformPosition /= _beeCount;
        Debug.DrawLine(swarmTransformPosition, swarmTransformPosition + new Vector3(0.1f, 0.1f, 0), Color.red, 0.4f);

        float originalTravelTime = _bees[0].TravelTime;

        Vector3[] origPositions = new Vector3[_beeCount];
        Vector3 targetMoveVector = Vector3.zero;

        targetMoveVector = _bees[0].Target.position;

        for(int i = 0; i < _beeCount; ++i)
        {
            origPositions[i] = _bees[i].transform.position;

            // The push outward is a quarter of the spread's x, along the bee's direction from the
            // centroid.
            Vector3 offset = (_bees[i].transform.position - swarmTransformPosition).normalized * (0.25f * _bees[i].Spread.x);
            // Stored relative to the target so that Follower's target plus offset equals the bee's
            // spread-out point.
            offset = _bees[i].transform.position + offset - _bees[i].Target.position;
            _bees[i].Offset = offset;

            _bees[i].TravelTime = 0.2f * originalTravelTime;
        }

        TweenUtilities.RunAfterDelay(() =>
        {
            // After they have reached the turn position and spread out, they will reach their desired location

            targetMoveVector = _bees[0].Target.position - targetMoveVector;
            for (int i = 0; i < _beeCount; ++i)
            {
                _bees[i].Offset = Vector3.zero;
                _bees[i].TravelTime = 0.5f * originalTravelTime;
            }

            TweenUtilities.RunAfterDelay(() =>
            {
                // After they have completed their offset
                for (int i = 0; i < _beeCount; ++i)
                {
                    // Offset is already zero by this point; only the speed changes here.
                    _bees[i].Offset = Vector3.zero;
                    _bees[i].TravelTime = originalTravelTime;
                }
            }, _returnToOriginalSpeedTime);
        }, _returnToNoOffsetTime);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!_triggered && col.gameObject.GetComponent<PlatformerPlayer>())
        {
            _triggered = true;
            // Spawn out and follow the player
           for (int i = 0; i < _beeCount; ++i)
            {
                _bees[i].gameObject.SetActive(true);
                _bees[i].Target = col.gameObject.transform;
                _bees[i].IsMoving = true;
            }

            // Set a coroutine to bring all bees back now
            TweenUtilities.RunAfterDelay(() =>
            {
                ReturnHome();
            }, _followDuration);
        }
    }
}
