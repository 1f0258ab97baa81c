/*
 * Saves and restores transform snapshots and offers chainable setters for single position axes.
 * StoreTransform writes world position, world rotation and local scale into a static dictionary
 * keyed by the Transform. RestoreTransform and GetStoredTransformData read that entry back, so a
 * store must come first or nothing is restored. The local-data pair works on local values instead
 * and keeps no state. The axis methods change only the named world-space coordinates and return
 * the same Transform for chaining.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformTools
{
    /// <summary>
    /// Holds world or local position and rotation, depending on which method filled it; scale is
    /// always localScale.
    /// </summary>
    public struct TransformData
    {
        public Vector3 _position;
        public Vector3 _scale;
        public Quaternion _rotation;
    }

    /// <summary>
    /// Shared by every caller, with one entry per Transform that is replaced on each store and kept
    /// until it is replaced.
    /// </summary>
    private static Dictionary<Transform, TransformData> _savedTransforms = new Dictionary<Transform, TransformData>();

    public static void StoreTransform(this Transform transform)
    {
        TransformData data = new TransformData();
        data._position = transform.position;
        data._scale = transform.localScale;
        data._rotation = transform.rotation;
        
        // A second store for the same Transform overwrites the earlier snapshot instead of
        // throwing on a duplicate key.
        if (_savedTransforms.ContainsKey(transform))
        {
            _savedTransforms[transform] = data;
        }
        else
        {
            _savedTransforms.Add(transform, data);
        }
    }
    
    /// <summary>
    /// Declared without this, so it is called as TransformTools.RestoreTransform(t); a Transform
    /// that was never stored is left unchanged.
    /// </summary>
    public static void RestoreTransform(Transform transform)
    {
        if (_savedTransforms.ContainsKey(transform))
        {
            TransformData data = _savedTransforms[transform];
            
            transform.position = data._position;
            transform.localScale = data._scale;
            transform.rotation = data._rotation;
        }
    }
    
    public static TransformData GetStoredTransformData(this Transform transform)
    {
        if (_savedTransforms.ContainsKey(transform))
        {
            return _savedTransforms[transform];
        }
        
        // With no entry, every field is zero, including the rotation, which is then not the
        // identity quaternion.
        return new TransformData();
    }

    public static TransformData GetLocalTransformData(this Transform transform)
    {
        return new TransformData() {_position = transform.localPosition, _rotation = transform.localRotation, _scale = transform.localScale};
    }
    
    public static void SetLocalTransformData(this Transform transform, TransformData data)
    {
        transform.localPosition = data._position;
        transform.localRotation = data._rotation;
        transform.localScale = data._scale;
    }

    public static void CopyTransformTo(this Transform transform, Transform destinationTransform)
    {
        // Unity's bool conversion treats null and destroyed objects alike, so either case skips
        // the copy silently.
        if (!transform || !destinationTransform)
        {
            return;
        }
        destinationTransform.position = transform.position;
        destinationTransform.localScale = transform.localScale;
        destinationTransform.rotation = transform.rotation;
    }

    /// <summary>
    /// Example: with position (1, 2, 3), t.X(5).Z(0) leaves it at (5, 2, 0), since each call reads
    /// the current world position first.
    /// </summary>
    public static Transform X(this Transform transform, float newX)
    {
        Vector3 currentPosition = transform.position;
        currentPosition.x = newX;
        transform.position = currentPosition;

        return transform;
    }

    public static Transform Y(this Transform transform, float newY)
    {
        Vector3 currentPosition = transform.position;
        currentPosition.y = newY;
        transform.position = currentPosition;

        return transform;
    }

    public static Transform XY(this Transform transform, float newX, float newY)
    {
        Vector3 currentPosition = transform.position;
        currentPosition.x = newX;
        currentPosition.y = newY;
        transform.position = currentPosition;

        return transform;
    }

    public static Transform XZ(this Transform transform, float newX, float newZ)
    {
        Vector3 currentPosition = transform.position;
        currentPosition.x = newX;
        currentPosition.z = newZ;
        transform.position = currentPosition;

        return transform;
    }

    public static Transform YZ(this Transform transform, float newY, float newZ)
    {
        Vector3 currentPosition = transform.position;
        currentPosition.y = newY;
        currentPosition.z = newZ;
        transform.position = currentPosition;

        return transform;
    }

    public static Transform Z(this Transform transform, float newZ)
    {
        Vector3 currentPosition = transform.position;
        currentPosition.z = newZ;
        transform.position = currentPosition;

        return transform;
    }

}
