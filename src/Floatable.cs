/*
 * Holds a body's gravity scale and swaps it while the body floats. StartFloat sets a new scale and
 * EndFloat restores OriginalGravity, each guarded by _isFloating, so repeated calls neither fire
 * their event twice nor overwrite the saved value. StayFloat fires its event on every call.
 */
using UnityEngine;
using System;

public class Floatable : MonoBehaviour
{
    private Rigidbody2D _rigidbody;
    public float OriginalGravity{get;set;}

    public Action OnStartFloat;
    public Action OnEndFloat;
    public Action OnStayFloat;

    private bool _isFloating;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        // Captured in Awake, before any StartFloat can change it, so EndFloat has the value to
        // restore.
        OriginalGravity = _rigidbody.gravityScale;
    }

    private void Start()
    {
    }

    public void StartFloat(float gravityScale)
    {
        if(_isFloating)
        {
            return;
        }

        _rigidbody.gravityScale = gravityScale;
        _isFloating = true;

        if(OnStartFloat != null)
        {
            OnStartFloat();
        }
    }

    public void EndFloat()
    {
        if(!_isFloating)
        {
            return;
        }

        _isFloating = false;
        _rigidbody.gravityScale = OriginalGravity;

        if(OnEndFloat != null)
        {
            OnEndFloat();
        }
    }

    public void StayFloat()
    {
        if(OnStayFloat != null)
        {
            OnStayFloat();
        }
    }
}
