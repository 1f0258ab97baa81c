using UnityEngine;

/// <summary>
/// Each frame it moves with the camera by a fraction of its x motion; a scale of 0.8 makes it move
/// 0.8 units for each camera unit, so it looks farther away.
/// </summary>
public class ParallaxBackground : MonoBehaviour
{
    /// <summary>
    /// This starts at zero, so the first frame shifts the background by the camera's full x times
    /// the scale.
    /// </summary>
    private Vector3 _previousCamPos;

    [SerializeField]
    private float _parallaxScale = 0.8f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 curCamPos = Camera.main.transform.position;
        float xMove = curCamPos.x - _previousCamPos.x;
        TransformTools.X(transform, transform.position.x + (xMove * _parallaxScale));
        _previousCamPos = curCamPos;
    }
}
