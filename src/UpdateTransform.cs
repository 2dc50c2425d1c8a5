/*
 * Each frame copies a source's world position and rotation onto this object and then adds an
 * offset. It does nothing while no source is set or while an IMovable on the same object reports
 * that it is moving.
 */
using UnityEngine;

public class UpdateTransform : MonoBehaviour
{
    public Transform Source => _source;
    
    [SerializeField] private Transform _source;
        
    private IMovable movable;

    [SerializeField] private Vector3 _positionOffset;

    private void Awake()
    {
        movable = GetComponent<IMovable>();
    }

    void Update()
    {
        if(movable != null && movable.IsMoving)
            return;
        
        if(_source != null)
        {
            transform.position = _source.position;
            transform.rotation = _source.rotation;
            // The offset is added to localPosition, so it applies in the parent's space, not the
            // source's.
            transform.localPosition += _positionOffset;
        }
    }
}
