namespace CS.GUI {
	/// <summary>
	/// Abstract GUI element which represent a Stack aligned by (Gameplay - Server) system.
	/// </summary>
	public abstract class GUIHoverInfoStackBase : GUIObjectHover {
		/// <summary>
		/// Displays the actual data.
		/// </summary>
		/// <param name="stack">Stack being displayed.</param>
		public abstract void Show(Stack stack);
	}
}
