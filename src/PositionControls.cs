using System.Drawing;
using System.Windows.Forms;

namespace Panes
{
    /// <summary>
    /// All instances share two static indicator groups, created on first construction. A root
    /// PaneContainer uses rootGroup, whose indicators sit near the edges. Every other pane uses
    /// centreGroup, whose indicators cluster at the centre.
    /// </summary>
    sealed class PositionControls
    {
        private PaneBase parent;
        private bool isPaneContainer;
        private static PositionControlGroup rootGroup, centreGroup = null;

        private PositionControls()
        {
            /* Disable the default ctor */
        }

        public PositionControls(PaneBase parent)
        {
            this.parent = parent;
            this.isPaneContainer = parent.GetType() == typeof(PaneContainer);
            if (rootGroup == null)
                rootGroup = new PositionControlGroup(false);
            if (centreGroup == null)
                centreGroup = new PositionControlGroup(true);
        }

        public void UpdateDragWindows(Point mousePosition)
        {
            if (isPaneContainer && parent.IsRoot)
            {
                rootGroup.UpdateDragWindows(parent, mousePosition);
                return;
            }
            centreGroup.UpdateDragWindows(parent, mousePosition);
        }

        public void HideControls()
        {
            if (isPaneContainer && parent.IsRoot)
            {
                rootGroup.HideControls(parent);
                return;
            }
            centreGroup.HideControls(parent);
        }

        public DockStyle GetSelectedPosition()
        {
            if (isPaneContainer && parent.IsRoot)
                return rootGroup.GetSelectedPosition(parent);
            return centreGroup.GetSelectedPosition(parent);
        }

        /// <summary>
        /// Both groups exist only after at least one instance has been constructed.
        /// </summary>
        public static void ResetSelectedPosition()
        {
            centreGroup.ResetSelectedPosition();
            rootGroup.ResetSelectedPosition();
        }
    }
}
