/*
 * Acts as a trigger zone for a PlayerCamera collider. While one is inside, it points the camera at
 * a fixed location and can tween the main camera's orthographic size. When the last overlapping
 * zone is left, focus returns to the camera's own transform.
 */
using DG.Tweening;
using UnityEngine;

public class CameraFocusZone : MonoBehaviour
{
    [SerializeField]
    private Transform _cameraLocation;

    [SerializeField]
    private float _cameraOrthoSize;
    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.GetComponent<PlayerCamera>())
        {
            return;
        }
        PlayerCamera playerCamera = col.GetComponent<PlayerCamera>();
        playerCamera.FocusOnPosition(_cameraLocation, false);
        ++playerCamera.InCameraZoneCount;
        // Finishes any running camera tween first, so the new size tween starts from a settled
        // value.
        Camera.main.DOComplete(false);
        if (_cameraOrthoSize > 0)
        {
            Camera.main.DOOrthoSize(_cameraOrthoSize, 1f);
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (!col.GetComponent<PlayerCamera>())
        {
            return;
        }
        PlayerCamera playerCamera = col.GetComponent<PlayerCamera>();
        --playerCamera.InCameraZoneCount;
        if (playerCamera.InCameraZoneCount > 0)
        {
            //prevent other overlapped triggers from being disabled
            return;
        }
        playerCamera.FocusOnPosition(playerCamera.gameObject.transform, true);
        playerCamera.RestoreOrthoSize();
    }

    void OnDrawGizmos()
    {
        if (_cameraLocation != null)
        {
            // The box matches the view at that size: ortho size 5 and aspect 16:9 give about 17.8
            // by 10 units.
            Vector3 size = new Vector3(Camera.main.aspect * 2 * _cameraOrthoSize, 2 * _cameraOrthoSize);
            Gizmos.DrawWireCube(_cameraLocation.position, size);
        }
    }
}
