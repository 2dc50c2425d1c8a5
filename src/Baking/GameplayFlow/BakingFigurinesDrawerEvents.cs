/*
 * Event hub for the figurines drawer. The hovered, changed, clicked and setup-opened events each
 * carry the drawer, and each Notify method raises its matching event, doing nothing when nobody
 * has subscribed.
 */
using System;

namespace Baking.GameplayFlow
{
    public class BakingFigurinesDrawerEvents
    {
        public event Action<FigurinesDrawer> FigurinesDrawerHovered;
        public event Action<FigurinesDrawer> FigurinesDrawerChanged;
        public event Action<FigurinesDrawer> FigurinesDrawerClicked;
        public event Action<FigurinesDrawer> FigurinesDrawerSetupOpened;

        /// <summary>
        /// The drawer is forwarded unchanged, including null.
        /// </summary>
        public void NotifyFigurinesDrawerHovered(FigurinesDrawer figurinesDrawer)
            => FigurinesDrawerHovered?.Invoke(figurinesDrawer);

        public void NotifyFigurinesDrawerChanged(FigurinesDrawer figurinesDrawer)
            => FigurinesDrawerChanged?.Invoke(figurinesDrawer);

        public void NotifyFigurinesDrawerClicked(FigurinesDrawer figurinesDrawer)
            => FigurinesDrawerClicked?.Invoke(figurinesDrawer);

        public void NotifyFigurinesDrawerSetupOpened(FigurinesDrawer figurinesDrawer)
            => FigurinesDrawerSetupOpened?.Invoke(figurinesDrawer);
    }
}
