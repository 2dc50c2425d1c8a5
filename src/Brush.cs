/*
 * Turns particle collisions into paint requests. For each collision event, a short ray is cast
 * back through the surface that was hit. If that ray crosses a ProductPart, the first non-trigger
 * MeshCollider it hit is painted; otherwise the Paintable layer is raycast instead. Each request
 * carries the brush data chosen by SetupBrushColor, falling back to Data, and the brush color. The
 * shared event list is emptied at the end of the frame by a coroutine that restarts on every
 * collision.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class Brush : MonoBehaviour
{
    [SerializeField]
    LayerMask _layer;
    [SerializeField]
    BrushData optionalBrushData;
    public BrushData Data;

    ParticleSystem _particle;
    ParticleSystem _splashParticle;

    List<ParticleCollisionEvent> _collisionEvents;

    Color brushColor = Color.white;
    BrushData customBrushData = null;
    /// <summary>
    /// Resolved once in Awake for the fallback raycast; it is separate from the serialized _layer
    /// used for the ProductPart check.
    /// </summary>
    int paintableLayerMask;

    RaycastHit _hit;
    RaycastHit[] _hits;

    Coroutine _currentCoroutine;
    WaitForEndOfFrame clearCollisionEventsDelay = new WaitForEndOfFrame();

    void Awake()
    {
        _particle = GetComponent<ParticleSystem>();
        _collisionEvents = new List<ParticleCollisionEvent>();
        paintableLayerMask = LayerMask.GetMask("Paintable");
    }

    void OnParticleCollision(GameObject other)
    {
        if (_particle == null)
        {
            Debug.LogErrorFormat("{0} should have attached particle system.", gameObject.name);
            return;
        }

        _particle.GetCollisionEvents(other, _collisionEvents);
        if (_collisionEvents == null || _collisionEvents.Count == 0)
            return;
        for (int i = 0; i < _collisionEvents.Count; i++)
        {
            if (_collisionEvents[i].colliderComponent != null)
            {
                if (_collisionEvents[i].colliderComponent.CompareTag("NonPaintable"))
                {
                    continue;
                }

                // The ray starts 0.05 units off the surface along the normal and runs 0.1 units
                // back, so it spans 0.05 on each side of the contact point.
                Vector3 origin = _collisionEvents[i].intersection + _collisionEvents[i].normal * 0.05f;
                Vector3 direction = -_collisionEvents[i].normal;

                _hits = Physics.RaycastAll(origin, direction, 0.1f, _layer);
                bool shouldCreateDecal = false;

                for (int j = 0; j < _hits.Length; j++)
                {
                    if (_hits[j].collider.GetComponent<ProductPart>() != null)
                    {
                        shouldCreateDecal = true;
                        break;
                    }
                }

                if (shouldCreateDecal)
                {
                    for (int j = 0; j < _hits.Length; j++)
                    {
                        var hitCollider = _hits[j].collider;
                        // Triggers and non-mesh colliders are skipped; the first matching hit in
                        // array order is painted and the loop stops, so each event paints once.
                        if(hitCollider.isTrigger || !(hitCollider is MeshCollider)) continue;

                        var paintInfoData = new PaintInfoData(_hits[j], customBrushData ?? Data, origin, direction, brushColor);
                        PaintManager.Me.Paint(paintInfoData);
                        break;
                    }
                }
                else
                {
                    Physics.Raycast(origin, direction, out _hit, 0.1f, paintableLayerMask);
                    var paintInfoData = new PaintInfoData(_hit, customBrushData ?? Data, origin, direction, brushColor);
                    PaintManager.Me.Paint(paintInfoData);
                }
            }
        }

        // Stopping the pending coroutine first keeps only one delayed clear alive, so the list is
        // emptied once, after the last collision of the frame.
        if (_currentCoroutine != null)
            StopCoroutine(_currentCoroutine);
        _currentCoroutine = StartCoroutine(ClearCollisionEventsAfterDelay());
    }

    IEnumerator ClearCollisionEventsAfterDelay()
    {
        yield return clearCollisionEventsDelay;
        _collisionEvents.Clear();
    }

    public void SetupBrushColor(Color color, BrushType type)
    {
        // Alpha is forced to 1 whatever the passed color holds. MopBrush selects Data and any
        // other type selects optionalBrushData; if that field is unassigned, the ?? in
        // OnParticleCollision falls back to Data.
        brushColor = new Color(color.r, color.g, color.b, 1f);
        customBrushData = type == BrushType.MopBrush ? Data : optionalBrushData;
    }
}
