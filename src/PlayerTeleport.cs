/*
 * A clickable that moves the player to a target transform behind a screen fade, unless the
 * tutorial has the ladder blocked. It registers itself in the kitchen object container for its
 * lifetime. It raises Teleporting before the fade and Teleported after the move, both with the
 * destination. When the player holds a movable, the held body is made kinematic during the move,
 * and the movable's root bones are shifted by how far the hand spawn point moved so the held
 * object follows.
 */
using System;
using CS.GUI;
using DG.Tweening;
using Shelter.EnvironmentScene;
using UnityEngine;

public class PlayerTeleport : Clickable
{
    public event Action<Vector3> Teleporting;
    public event Action<Vector3> Teleported;

    [SerializeField]
    private Transform positionAfterTeleport;
    [SerializeField]
    private float teleportFadeSeconds;
    [SerializeField]
    private EnvironmentSceneType environmentType;
    public EnvironmentSceneType EnvironmentType => environmentType;
    public override void Awake()
    {
        base.Awake();

        Game.KitchenServices.ObjectContainer.RegisterObject(this);
    }

    public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
    {
        if (!CanUseTeleport())
        {
            return;
        }

        base.OnHover(over, beforeClick, LookForRange);
    }

    /// <summary>
    /// While hovered and usable, it polls the left-click button with a tutorial identifier that
    /// depends on whether this teleport is indoor or outdoor.
    /// </summary>
    private void Update()
    {
        if (!IsHovered || !CanUseTeleport())
        {
            return;
        }

        switch (EnvironmentType)
        {
            case EnvironmentSceneType.Indoor:
                Game.Input.LeftClick.GetButtonDown(true, "tut_ladder_outside");
                break;
            case EnvironmentSceneType.Outdoor:
                Game.Input.LeftClick.GetButtonDown(true, "tut_ladder_inside");
                break;
            default:
                break;
        }
    }

    public bool CanUseTeleport()
    {
        // A missing game service or tutorial counts as not blocked, so the teleport stays usable.
        return !(Game.CurrentShelterGameService?.Tutorial?.LadderBlocked ?? false);
    }

    public override void OnLeftClick()
    {
        if (!CanUseTeleport())
        {
            return;
        }

        Teleporting?.Invoke(positionAfterTeleport.position);
        // Movement stays off until the fade callback turns it back on.
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;

        GUIKitchen.Me.FadeController.FadeOutIn(() =>
        {
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;

            if (Player.Me.ActiveMovable is IMovable activeMovable)
            {
                // The flag is remembered so it can be restored afterwards. Kinematic keeps physics
                // from driving the body while it is repositioned.
                bool rigidbodyIsKinematic = activeMovable.PhysicsController.MoveRigidbody.isKinematic;
                activeMovable.PhysicsController.MoveRigidbody.isKinematic = true;
                
                ProcessPlayerTransform();

                Vector3 initialPositionOfHandBone = Player.Me.HandSpawnPoint.transform.position;
                Player.Me.HandSpawnPoint.ResetSetupImmediate();
                // The offset is the hand's displacement: moving from (0,1,0) to (10,1,5) gives
                // (10,0,5).
                Vector3 teleportOffset = Player.Me.HandSpawnPoint.transform.position - initialPositionOfHandBone;

                ProcessPlayerActiveMovableBones(teleportOffset);
                
                activeMovable.PhysicsController.MoveRigidbody.isKinematic = rigidbodyIsKinematic;
            }
            else
            {
                ProcessPlayerTransform();
            }

            Teleported?.Invoke(positionAfterTeleport.position);
        }, null, teleportFadeSeconds);
    }
    
    private void ProcessPlayerTransform()
    {
        Player.Me.transform.position = positionAfterTeleport.position;
        Player.Me.transform.rotation = positionAfterTeleport.rotation;
        Player.Me.m_MouseLook.Init(Player.Me.transform, Player.Me.transform, false);
    }
    
    private void ProcessPlayerActiveMovableBones(Vector3 teleportOffset)
    {
        JointCorrections jointCorrectionsController = Player.Me.ActiveMovable.gameObject.GetComponent<JointCorrections>();

        if (jointCorrectionsController != null)
        {
            foreach(GameObject bone in jointCorrectionsController.Bones)
            {
                // Only parentless bones are moved, since children follow their parents.
                if(bone.transform.parent == null)
                {
                    bone.transform.position += teleportOffset;
                }
            }
        }
    }

    private void OnDestroy()
    {
        Game.KitchenServices.ObjectContainer.UnRegisterObject(this);
    }
}
