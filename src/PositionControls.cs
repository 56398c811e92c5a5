using System.Drawing;
using System.Windows.Forms;

namespace Panes
{
    /// <summary>
    /// All instances share two static indicator groups, created on first construction. A root
    /// PaneContainer uses r_Group, whose indicators sit near the edges. Every other pane uses
    /// c_Group, whose indicators cluster at the centre.
    /// </summary>
    sealed class PositionControls
    {
        private PaneBase parent;
        private bool isPc;
        private static PositionControlGroup r_Group, c_Group = null;

        private PositionControls()
        {
            /* Disable the default ctor */
        }

        public PositionControls(PaneBase parent)
        {
            this.parent = parent;
            this.isPc = parent.GetType() == typeof(PaneContainer);
            if (r_Group == null)
                r_Group = new PositionControlGroup(false);
            if (c_Group == null)
                c_Group = new PositionControlGroup(true);
        }

        public void UpdateDragWindows(Point mousePosition)
        {
            if (isPc && parent.IsRoot)
            {
                r_Group.UpdateDragWindows(parent, mousePosition);
                return;
            }
            c_Group.UpdateDragWindows(parent, mousePosition);
        }

        public void HideControls()
        {
            if (isPc && parent.IsRoot)
            {
                r_Group.HideControls(parent);
                return;
            }
            c_Group.HideControls(parent);
        }

        public DockStyle GetSelectedPosition()
        {
            if (isPc && parent.IsRoot)
                return r_Group.GetSelectedPosition(parent);
            return c_Group.GetSelectedPosition(parent);
        }

        /// <summary>
        /// Both groups exist only after at least one instance has been constructed.
        /// </summary>
        public static void ResetSelectedPosition()
        {
            c_Group.ResetSelectedPosition();
            r_Group.ResetSelectedPosition();
        }
    }
}
