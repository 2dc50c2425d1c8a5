/*
 * When the stool's compound destructible breaks while the player is holding the stool, the actions
 * manager throws it.
 */
using UnityEngine;

public class Stool : DestructibleDummyMovable
{
	[SerializeField]
	private CompoundDestructible compoundDestructible;

	public override void Start()
	{
		base.Start();
		if (compoundDestructible != null)
		{
			compoundDestructible.OnCompundBreak += OnCompoundBreak;
		}
	}

	private void OnCompoundBreak()
	{
		if (Player.Me.ActiveMovable as UnityEngine.Object == this)
		{
			LanleTix.Singleton<ActionsManager>.Me.Throw(this);
			// The handler stays subscribed if the stool was not held, so a later break can still
			// trigger the throw.
			compoundDestructible.OnCompundBreak -= OnCompoundBreak;
		}
	}
}
