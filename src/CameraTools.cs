using UnityEngine;

public static class CameraTools
{
    /// <summary>
    /// The world area an orthographic camera sees, centred on the camera: 2 * size * aspect wide
    /// and 2 * size tall, with no depth.
    /// </summary>
    public static Bounds OrthographicBounds(Camera camera)
    {
        float height = camera.orthographicSize * 2f;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0f));
    }
}
