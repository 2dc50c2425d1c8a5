/*
 * Window that records the frame numbers at which it opened and closed.
 */
namespace CS.GUI
{
	public interface IFrameCountingWindow
	{
		int OpeningFrameNumber { get; }
		int ClosingFrameNumber { get; }
	}
}
