/*
 * Abstract base for objects triggered through Activate, with serialized activation counters and a
 * CannotActivateYet gate that other components clear.
 */
using UnityEngine;

public abstract class Activateable : MonoBehaviour
{
    [SerializeField]
    protected int _activationCount;
    [SerializeField]
    protected int _maxActivationCount = 1;
    [SerializeField]
    protected bool _cannotActivateYet;
    public bool CannotActivateYet { get => _cannotActivateYet; set => _cannotActivateYet = value; }

    public abstract void Activate();
}
