/*
 * Acts as the grab handle for the mop. In FixedUpdate it pushes its Rigidbody so that its distance
 * to the mop stays between GrabberDistance.x and GrabberDistance.y while the mop is inactive.
 * Throwing it hands control to the mop stick, and clicks are forwarded to the mop.
 */
using LanleTix;
using UnityEngine;

public class MopGrabberHand : DummyMovable
{
    public Vector2 GrabberDistance = new Vector2(1.6f, 1.65f);

    public MopStick mopStick;
    public Mop mop;
    public Rigidbody rb;
    void Awake()
    {
        // In cooking-school state the handle is disabled and none of its setup runs.
        if (GameManager.Me.GameState.HasFlag(GameState.CookingSchool))
        {
            gameObject.SetActive(false);
            return;
        }
        rb.IsKinematicExtended(true);
        SaveIsBlocked = true;
    }
    void FixedUpdate()
    {
        PositionCorrections();
    }
    void PositionCorrections()
    {
        if (mop == null)
            return;

        if (!Mop.IsActive)
        {
            float distance = Vector3.Distance(transform.position, mop.gameObject.transform.position);
            // The force is the offset vector times 450, so it grows with separation. At a distance
            // of 1.5 (below 1.6) the handle is pushed away from the mop. Above 1.65 it is pulled
            // towards the mop.
            if (distance < GrabberDistance.x)
            {
                rb.AddForce((transform.position - mop.gameObject.transform.position)*450);
            }
            else if (distance > GrabberDistance.y)
            {
                rb.AddForce((-transform.position + mop.gameObject.transform.position)*450);
            }
        }
    }
    public override void OnThrow()
    {
        base.OnThrow();
        // Moves the object to the Default layer and lets the stick follow the grabber.
        gameObject.layer = LayerMask.NameToLayer("Default");
        mopStick.FollowingGrabber = true;
        Mop.IsActive = false;
    }
    public void OnLeftClick(MopSpawnPoint mopSpawnPoint)
    {
        // A mop is fetched from the spawn point only when none is assigned.
        if (mop.IsNull())
        {
            mop = mopSpawnPoint.RetrieveMop();
        }
        OnLeftClick();
    }

    public override void OnLeftClick()
    {
        mop.OnLeftClick();
    }
}
