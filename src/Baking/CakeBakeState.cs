namespace Baking
{
	/// <summary>
	/// How far a cake is baked: the inside and the outside are judged separately.
	/// </summary>
	public struct CakeBakeState
	{
		public InternalBakeState InternalState { get; }
		public OuterBakeState OuterState { get; }

		public CakeBakeState(InternalBakeState internalState, OuterBakeState outerState)
		{
			InternalState = internalState;
			OuterState = outerState;
		}
	}
}
