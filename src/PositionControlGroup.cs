/*
 * Manages five PositionForm drop indicators (left, right, top, bottom and fill) shown over a
 * target pane during a drag. UpdateDragWindows lays them out against the target's screen bounds
 * whenever the target changes, shows them, and passes the mouse position to each one.
 * GetSelectedPosition reports which indicator is selected, HideControls hides them, and
 * ResetSelectedPosition clears the selections and forgets the target. The clustered flag chooses
 * between indicators set in from the edges and indicators grouped around the centre. HideControls
 * and GetSelectedPosition ignore any pane other than the last one laid out.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Panes
{
    class PositionControlGroup
    {
        private PositionControlGroup() { /* Default Ctor Disabled */ }
        public PositionControlGroup(bool clustered) 
        {

            this.clustered = clustered;

            this.pLeft = new PositionForm(DockStyle.Left);
            this.pRight = new PositionForm(DockStyle.Right);
            this.pTop = new PositionForm(DockStyle.Top);
            this.pBottom = new PositionForm(DockStyle.Bottom);
            this.pFill = new PositionForm(DockStyle.Fill);

            this.Forms.Add(this.pLeft);
            this.Forms.Add(this.pRight);
            this.Forms.Add(this.pTop);
            this.Forms.Add(this.pBottom);
            this.Forms.Add(this.pFill);
        }

        /// <summary>
        /// Holds the pane the indicators were last laid out for; passing a different pane triggers
        /// a new layout.
        /// </summary>
        PaneBase lastParent = null;
        bool clustered = false;
        PositionForm pLeft, pRight, pTop, pBottom, pFill;

        private List<Form> Forms = new List<Form>();

        /// <summary>
        /// Records whether the indicators are shown, so TopMost and Visible are set only on the
        /// first update after hiding.
        /// </summary>
        bool visible = false;
        public void UpdateDragWindows(PaneBase parent, System.Drawing.Point mousePosition) 
        {
            // A pane with no handle, or one already disposed, has no screen rectangle to lay out
            // against.
            if (!parent.Created ||
                parent.IsDisposed)
                return;

            if (!ReferenceEquals(lastParent, parent))
            {
                System.Threading.Interlocked.Exchange(ref lastParent, parent);
                System.Drawing.Rectangle bounds = parent.RectangleToScreen(parent.ClientRectangle);

                // Left, right and fill are centred vertically on the target; top, bottom and fill
                // are centred horizontally. Example: bounds top 100, height 400 and a 40-high
                // indicator give Top = 100 + 200 - 20 = 280.
                this.pFill.Top = this.pLeft.Top = this.pRight.Top =
                    bounds.Top + bounds.Height / 2 - this.pLeft.Height / 2;

                this.pFill.Left = this.pTop.Left = this.pBottom.Left =
                    bounds.Left + bounds.Width / 2 - this.pTop.Width / 2;

                if (!clustered)
                {
                    // Edge layout leaves half an indicator of gap at each edge. A 40-wide left
                    // indicator on bounds starting at x 100 sits at 120, and on 600-wide bounds
                    // the right one ends 20 pixels short of x 700.
                    this.pLeft.Left = bounds.Left + this.pLeft.Width / 2;
                    this.pRight.Left = bounds.Left + bounds.Width - (this.pRight.Width + this.pRight.Width / 2);
                    this.pTop.Top = bounds.Top + this.pTop.Height / 2;
                    this.pBottom.Top = bounds.Top + bounds.Height - (this.pBottom.Height + this.pBottom.Height / 2);
                }
                else
                {
                    // Clustered layout puts each side indicator directly against the centre one.
                    // With centre x 400 and 40-wide indicators, left spans 340 to 380, fill spans
                    // 380 to 420, and right starts at 420.
                    this.pLeft.Left = bounds.Left + bounds.Width / 2 - this.pLeft.Width - this.pLeft.Width / 2;
                    this.pRight.Left = bounds.Left + bounds.Width / 2 + this.pRight.Width / 2;
                    this.pTop.Top = bounds.Top + bounds.Height / 2 - this.pTop.Height - this.pTop.Height / 2;
                    this.pBottom.Top = bounds.Top + bounds.Height / 2 + this.pBottom.Height / 2;
                }
            }

            foreach (PositionForm pf in Forms)
            {
                if (!pf.IsDisposed)
                {
                    // Show creates the indicator's window the first time it is needed.
                    if (!pf.Created)
                        pf.Show();
                    if (!visible)
                    {
                        pf.TopMost = true;
                        pf.Visible = true;
                    }
                    pf.UpdateDragWindow(mousePosition);
                }
            }

            visible = true;
        }
        
        public void HideControls(PaneBase parent)
        {
            // Only the current target may hide the indicators, so a pane the drag has already left
            // cannot hide them for another target.
            if (!ReferenceEquals(parent, lastParent))
                return;

            if (visible)
            {
                // If an indicator window holds focus, focus returns to the target's form before
                // the indicators are hidden.
                if (pLeft.Focused || pRight.Focused ||
                    pTop.Focused || pBottom.Focused ||
                    pFill.Focused)
                {
                    if (lastParent != null)
                    {
                        if (lastParent.Created && !lastParent.IsDisposed)
                        {
                            Form f = lastParent.FindForm();
                            if(f != null)
                                f.Focus();
                        }
                    }
                }
                visible = pLeft.Visible = pRight.Visible = pTop.Visible = pBottom.Visible = pFill.Visible = false;
            }
        }

        public DockStyle GetSelectedPosition(PaneBase parent)
        {
            // Returns the first selected indicator in the order left, right, top, bottom, fill. It
            // returns None for a different pane or when nothing is selected.
            if (ReferenceEquals(parent, lastParent))
                foreach (PositionForm pf in Forms)
                    if (pf.IsSelected)
                        return pf.Position;
            return DockStyle.None;
        }

        public void ResetSelectedPosition()
        { 
            foreach(PositionForm pf in Forms)
                pf.IsSelected = false;
            // Clearing lastParent forces the next UpdateDragWindows call to lay the indicators out
            // again.
            lastParent = null;
        }
    }
}
