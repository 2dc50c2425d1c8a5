/*
 * GUI element with an Init call and a flag telling whether it has run.
 */
namespace CS.GUI
{
	public interface IGUIInitializable 
	{ 
		bool Initialized { get; }
		void Init();
	}
}
