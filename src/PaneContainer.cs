using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace Panes
{
    /// <summary>
    /// A PaneBase to act as a container for more panes.
    /// You should never need to use this manually, it is used
    /// by the code dynamically to automatically handle reference
    /// deletion.
    /// </summary>
    public class PaneContainer : PaneBase
    {
        /// <summary>
        /// Only if this is greater than zero should the reorganize do
        /// anything, and the value should be the number of panes currently
        /// being reorganised
        /// </summary>
        int removing;

        #region Constructors
        
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="isRoot">
        /// Do you want to be able to drag and drop?
        /// </param>
        public PaneContainer(bool isRoot)
        {
            // Containers made by AddPane pass false, so they are not searched as roots.
            IsRoot = isRoot;
        }
        #endregion

        public PaneContainer()
        {
        }
        
        /// <summary>
        /// Every time a pane is removed the panecontainer copes with removing itself
        /// </summary>
        /// <param name="e">
        /// The event generator
        /// </param>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // A container that is not a root, or that sits directly in a floating window, disposes
            // itself when its last child is removed. && binds tighter than ||, so the condition is
            // (in floating window) || !IsRoot.
            base.OnControlRemoved (e);

            // If something else is doing this don't need to deal with it
            if (removing > 0) return;
            
            // If this panecontainer isn't root then reorganize its structure
            if (Parent != null && Parent.GetType() == typeof(FloatingPane) || !IsRoot)
            {
                // If there are no more children destroy self, know how this next line goes...
                if (Controls.Count <= 0)
                {
                    // Detaching removes this from its parent first, which can in turn empty and
                    // close a floating window.
                    Parent = null;
                    Dispose();
                }
            }
        }

        /// <summary>
        /// This reorganizes the structure of this container
        /// </summary>
        internal void DoReorganize()
        {
            // Nothing to change if not a floating pane and this is not a root
            if (IsDisposed || Controls.Count <= 0) return;

            // If need to reorganise
            if (Parent != null && Parent.GetType() == typeof(FloatingPane) || !IsRoot)
            {
                // Make the pane take the place of this
                if (Controls.Count == 1)
                {
                    // Stop adding new panes
                    Interlocked.Exchange(ref removing, 1);

                    Type t = Controls[0].GetType();
                    // Only types deriving directly from PaneBase are promoted. Any other single
                    // child leaves the container in place.
                    if (t.BaseType == typeof(PaneBase))
                    {
                        // Give the ex-parent the position of the container
                        PaneBase p = Controls[0] as PaneBase;
                        // The promoted pane inherits the container's splitter, root flag, dock and
                        // size, so the layout does not shift.
                        p.mySplitter = mySplitter;
                        p.IsRoot = IsRoot;
                        p.Dock = Dock;
                        p.Size = Size;
                        mySplitter = null;

                        // Change z-index in ex-parent
                        int i = Parent.Controls.IndexOf(this);
                        p.Parent = null;
                        // The old parent is kept because Parent is set to null below.
                        Control ex = Parent;
                        ex.SuspendLayout();
                        Parent.Controls.Add(p);
                        Parent.Controls.SetChildIndex(p, i);
                        Parent = null;
                        ex.ResumeLayout();

                        // Dispose of self
                        Dispose();
                    }

                    // Begin listening for new panes
                    Interlocked.Exchange(ref removing, 0);
                }

                // Or just more panes left, make the last one fill center
                else if (Controls.Count == 2)
                {
                    // Get whether we have a fill
                    bool containsFill = false;

                    // Check if fill exists
                    foreach (Control c in Controls)
                    {
                        if (c.Dock == DockStyle.Fill)
                        {
                            containsFill = true;
                            break;
                        }
                    }

                    // Seems that our single pane has become a container
                    if (!containsFill)
                    {
                        // Remove the splitter
                        SuspendLayout();
                        // The control at index 0 is dropped and the one that remains is made to
                        // fill.
                        Controls.RemoveAt(0);

                        // Fill it in
                        Controls[0].Dock = DockStyle.Fill;

                        // Sort out the control and make it fill
                        DoReorganize();

                        // Only call resume layout if ok
                        if (!IsDisposed)
                        {
                            ResumeLayout();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When this is added recalculate the sizes of everything
        /// </summary>
        /// <param name="pb">
        /// The new pane to add
        /// </param>
        /// <param name="position">
        /// Where to position the new pane
        /// </param>
        public override void AddPane(PaneBase pb, DockStyle position)
        {
            SuspendLayout();

            // Inserting here
            if (position == DockStyle.Fill)
            {
                // A centre drop onto an existing Fill child turns that area into tabs: pb is added
                // to an existing TabPane, or the fill pane and pb are wrapped together in a new
                // one.
                if (Controls.Count > 0 && Controls[0].Dock == DockStyle.Fill)
                {
                    // Go into correct tab if clicked on tab
                    if (Controls[0].GetType() == typeof(TabPane))
                    {
                        (Controls[0] as TabPane).AddPane(pb, DockStyle.Fill);
                    }

                    // Otherwise might want to make new stuff here
                    else
                    {
                        TabPane l = new TabPane(TabPane.TabPaneStyle.Bottom);
                        PaneBase p = (Controls[0] as PaneBase);
                        // Held while this is briefly empty, so OnControlRemoved does not dispose it
                        Interlocked.Exchange(ref removing, 1);
                        Controls.Remove(p);
                        Controls.Add(l);
                        Interlocked.Exchange(ref removing, 0);
                        l.Dock = DockStyle.Fill;
                        // BringToFront moves the TabPane to index 0, so it is docked last and
                        // takes the space the edge panes leave.
                        l.BringToFront();
                        l.AddPane(p, DockStyle.Fill);
                        l.AddPane(pb, DockStyle.Fill);
                    }
                }

                // Add straight to this container
                else
                {
                    Controls.Add(pb);
                    pb.Dock = DockStyle.Fill;
                    pb.BringToFront();
                }
            }

            // Inserting elsewhere
            else
            {
                // Make sure there is a space at least the size of the splitter
                Splitter s = new Splitter();
                pb.mySplitter = s;
                s.Dock = pb.Dock = position;
                // The splitter is added before pb, so pb docks at the outer edge and the splitter
                // sits just inside it.
                Controls.Add(s);
                Controls.Add(pb);
                if (position == DockStyle.Left || position == DockStyle.Right)
                {
                    // A minimum of a quarter of the container, e.g. at least 100 px in a 400 px
                    // wide container.
                    if (pb.Width < Width / 4) pb.Width = Width / 4;
                }
                else
                {
                    if (pb.Height < Height / 4) pb.Height = Height / 4;
                }
            }
            ResumeLayout();
            pb.IsRoot = false;
        }

        /// <summary>
        /// The container shows its own indicators only when it is a root outside a floating window.
        /// Otherwise only its children can catch the mouse.
        /// </summary>
        internal override bool UpdateDragWindow(Point mousePosition, bool tryMouse)
        {
            if (!canDisplayDragEdges) return tryMouse;
            bool foundChild = false;

            // Need to display position controls over this and then map your
            // children's position controls to this
            if (tryMouse)
            {
                if (this.RectangleToScreen(this.ClientRectangle).Contains(mousePosition))
                {
                    foundChild = true;

                    tryMouse = false;
                    // Parent must be set here.
                    if (IsRoot && this.Parent.GetType() != typeof(FloatingPane)) positionControls.UpdateDragWindows(mousePosition);
                }

                // Either hide or display
                else positionControls.HideControls();
            }

            // Somewhere displayed already
            else
            {
                positionControls.HideControls();
            }

            // Get child to update their drags
            foreach (Control c in this.Controls)
            {
                // Every child that is not a Splitter is cast to PaneBase. foundChild is passed on
                // as the next child's tryMouse, so after one child catches the mouse its later
                // siblings hide their indicators.
                if (c.GetType() != typeof(Splitter))
                    foundChild = (c as PaneBase).UpdateDragWindow(mousePosition, foundChild);
            }

            // This returns false once the mouse is inside this container, so other roots hide
            // their indicators.
            return tryMouse;
        }


        public override void Close()
        {
            base.Close ();

            // Deactivate all panes which are children
            Interlocked.Exchange(ref removing, 1); // Make sure this pane is not being reorganised
            // Each pass detaches Controls[0], so the loop ends when no children are left.
            while (Controls.Count > 0)
            {
                Control c = Controls[0];
                // Only types deriving directly from PaneBase are closed, which recurses into
                // nested containers. Other children are just disposed.
                if (c.GetType().BaseType == typeof(PaneBase)) (c as PaneBase).Close();
                c.Dispose();
                c.Parent = null;
            }
            Parent = null;
            this.Dispose();
            Interlocked.Exchange(ref removing, 0);
        }
    }
}
