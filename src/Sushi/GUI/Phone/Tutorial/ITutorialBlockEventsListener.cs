/*
 * Receives clicks and the start and end of hovers on tutorial blocks, each call given the block
 * concerned.
 */
namespace Sushi.GUI.Phone.Tutorial {
    public interface ITutorialBlockEventsListener {

        void OnTutorialBlockClicked(GUITutorialBlock block);
        void OnBlockHoverStart(GUITutorialBlock block);
        void OnBlockHoverEnd(GUITutorialBlock block);
    }
}
