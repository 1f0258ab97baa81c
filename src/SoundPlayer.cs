/*
 * Keeps a single sound player alive across scenes, created on demand from a Resources prefab, and
 * plays clips through its assigned AudioSource.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    private static SoundPlayer _instance = null;
    public static SoundPlayer Instance
    {
        get
        {
            if (_instance == null)
            {
                var obj = Instantiate(Resources.Load<GameObject>(PrefabResources.SoundPlayer), Vector3.zero, Quaternion.identity);
                _instance = obj.GetComponent<SoundPlayer>();
            }

            return _instance;
        }
    }

    [SerializeField]
    AudioSource _clipPlayer;

    private void Awake()
    {
        // Any further instance, such as one placed in a later scene, destroys itself so the first
        // one remains and persists across scene loads.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayClip(AudioClip clip)
    {
        if(_clipPlayer)
            _clipPlayer.PlayOneShot(clip);
    }

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
