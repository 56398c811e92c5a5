using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

namespace Panes
{
    /// <summary>
    /// Base for every dockable pane. Two static registries drive drag and drop: Panes holds every
    /// live pane and is scanned for the drop target, and RootPanes holds only the tops of pane
    /// trees, which are searched for indicator display.
    /// </summary>
    public class PaneBase : ContainerControl
    {
        #region Static variables
        /// <summary>
        /// The id of this pane
        /// </summary>
        internal int id;

        /// <summary>
        /// Every pane which should be searched by Drag 'n' Drop
        /// This is a root pane, ie, a pane to be dragged, which 
        /// has no parent but a floating pane.
        /// </summary>
        static List<PaneBase> RootPanes = new List<PaneBase>();

        /// <summary>
        /// All panes
        /// </summary>
        static List<PaneBase> Panes = new List<PaneBase>();

        /// <summary>
        /// The next id to assign to a PaneBase
        /// </summary>
        static int nextId = 0;

        /// <summary>
        /// Whether any pane is being moved
        /// 1 for moving, 0 for not
        /// </summary>
        static int paneMoving = 0;

        /// <summary>
        /// The pane currently being moved
        /// </summary>
        static PaneBase currentMovingPane = null;

        #endregion

        /// <summary>
        /// This is the PositionControls used to display when this control is dragged over
        /// </summary>
        internal PositionControls positionControls;

        #region Properties

        /// <summary>
        /// The pane currently being moved
        /// </summary>
        internal static PaneBase CurrentMovingPane
        {
            // Only the pane being dragged has canDisplayDragEdges cleared, so a pane never shows
            // drop indicators over itself. Replacing or clearing the moving pane gives the
            // previous one its indicators back.
            get { return currentMovingPane; }
            set
            {
                // Set previous moving pane to false
                if (currentMovingPane != null) currentMovingPane.canDisplayDragEdges = true;

                // Set new pane
                currentMovingPane = value;

                // Sets current pane to be true
                if (currentMovingPane != null) currentMovingPane.canDisplayDragEdges = false;
            }
        }

        /// <summary>
        /// Updates the drag windows based on the mouse position
        /// </summary>
        internal static void UpdateDragWindows()
        {
            bool tryMouse = true;

            // Get the mouse position
            Point mousePosition = Control.MousePosition;

            // Find which PositionForm to display, starting at the end
            // Because deeper PositionForms are form later in RootPanes
            for (int i = RootPanes.Count - 1; i >= 0; i--)
            {
                PaneBase p = RootPanes[i];
                if (p.Created && !p.IsDisposed) tryMouse = p.UpdateDragWindow(mousePosition, tryMouse);
            }
        }

        /// <summary>
        /// The flag is kept in an int so Interlocked can be used on it. Setting it to false
        /// performs the drop.
        /// </summary>
        internal static bool PaneMoving
        {
            get
            {
                if (paneMoving == 1) return true;
                else return false;
            }
            set
            {
                bool found = false;
                PaneBase foundPane = null;
                DockStyle pos = DockStyle.None;
                int i = value ? 1 : 0;

                // Would be in a race otherwise, with either setting. A volatile read, as Mono's JIT
                // writes garbage for CompareExchange given one variable as value and comparand.
                if (Volatile.Read(ref paneMoving) == i) return;

                paneMoving = i;

                // Set every pane to not display and detect first selected
                foreach (PaneBase pb in Panes)
                {
                    // positionControls exists only after OnCreateControl, so panes that are not
                    // yet created, or are disposed, are skipped.
                    if (!pb.IsDisposed && pb.Created)
                    {
                        // Has been set to pane moving false
                        if (!value)
                        {
                            // Hide controls in each pane
                            pb.positionControls.HideControls();

                            // Find first highlighted lot of controls and move pane into there
                            if (CurrentMovingPane != null && !found)
                            {
                                DockStyle here = pb.positionControls.GetSelectedPosition();
                                if (here != DockStyle.None)
                                {
                                    pos = here;
                                    foundPane = pb;
                                    found = true;
                                }
                            }
                        }
                    }
                }

                // Move current pane into somewhere that has been found
                if (found)
                {
                    // Make sure current pane is not a root
                    CurrentMovingPane.IsRoot = false;

                    // Add pane into new location
                    foundPane.AddPane(CurrentMovingPane, pos);
                }

                // Reset Current Moving Pane
                if (!value)
                {
                    // Clearing the moving pane also restores its canDisplayDragEdges.
                    CurrentMovingPane = null;
                    PositionControls.ResetSelectedPosition();
                }
            }
        }

        #endregion

        /// <summary>
        /// Closes all panes
        /// </summary>
        public static void CloseAllPanes()
        {
            int i = 0;
            // A disposed pane leaves i unchanged, because Dispose removes p from RootPanes and the
            // next root moves into slot i.
            while (i < RootPanes.Count)
            {
                PaneBase p = RootPanes[i];
                // This is read before Close, because Close can set Parent to null.
                bool makeFloating = p.Parent != null && p.Parent.GetType() == typeof(FloatingPane);

                // Repeatedly close every root pane until there are none left
                if (p.Created && !p.IsDisposed)
                {
                    p.Close();

                    // Try to get rid of this pane if still hanging around
                    if (p.Parent != null)
                    {
                        if (makeFloating)
                        {
                            p.Parent = null;
                            p.Dispose();
                        }
                        else i++;
                    }
                    else if (!p.IsDisposed) i++;
                }
                else i++;
            }
        }

        #region Events

        /// <summary>
        /// This is raised when the pane is closing
        /// </summary>
        public event EventHandler PaneClosing;

        #endregion

        internal bool canDisplayDragEdges = true;
        private bool isRoot = true;

        /// <summary>
        /// Whether this pane is finished with
        /// </summary>
        private bool isClosed = false;

        /// <summary>
        /// Whether this pane is the base of a drag operation
        /// </summary>
        [DefaultValue(true)]
        public virtual bool IsRoot
        {
            get { return isRoot; }
            set
            {
                // RootPanes gets at most one entry per pane, whichever way the flag is set.
                isRoot = value;

                // Root can be dragged, because it can be very very very deep, drag 
                // operations take a long time when there a lots of panes in this tree structure
                if (value && !RootPanes.Contains(this)) RootPanes.Add(this);
                else if (!value && RootPanes.Contains(this)) RootPanes.Remove(this);
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public PaneBase()
        {
            // Ids are never reused, so names run "Panebase0", "Panebase1" and so on.
            Panes.Add(this);

            id = nextId++;
            Name = "Panebase" + id;
        }

        /// <summary>
        /// Default behaviour for control creation
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!DesignMode)
            {
                positionControls = new PositionControls(this);
                // Re-applying the stored flag redoes the RootPanes bookkeeping now that
                // positionControls exists.
                IsRoot = isRoot; // Reset calls too early and causes problems - this sorts them out
            }
        }

        /// <summary>
        /// Dealing with controls being added dynamically
        /// </summary>
        /// <param name="e">
        /// The event generator
        /// </param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (DesignMode) throw new Exception("You cannot add components to this using the designer!");
        }

        /// <summary>
        /// Disposes this object
        /// </summary>
        /// <param name="disposing">
        /// Whether managed objects should also be disposed
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // A pane disposed without being closed still raises PaneClosing first.
            if (!IsClosed) Close();
            isClosed = true;
            if (mySplitter != null)
            {
                mySplitter.Dispose();
                mySplitter = null;
            }

            // Both registries drop the pane, so the drag search never reaches a disposed pane.
            if (RootPanes.Contains(this)) RootPanes.Remove(this);
            if (Panes.Contains(this)) Panes.Remove(this);
            positionControls = null;
            base.Dispose(disposing);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged (e);
            // A detached pane leaves Panes, so it cannot be chosen as a drop target. RootPanes
            // membership is not touched here.
            if (this.Parent == null) Panes.Remove(this);
            else if (!Panes.Contains(this)) Panes.Add(this);
        }

        /// <summary>
        /// Whether this pane is finished with
        /// </summary>
        public bool IsClosed
        {
            get { return isClosed; }
        }

        /// <summary>
        /// The splitter docked beside this pane. Its name follows the pane's, e.g.
        /// "SplitPanebase3".
        /// </summary>
        internal Splitter mySplitter
        {
            get { return _mySplitter; }
            set
            {
                _mySplitter = value;
                if (_mySplitter != null) _mySplitter.Name = "Split" + Name;
            }
        }
        private Splitter _mySplitter;

        /// <summary>
        /// This updates the drag window with the new mouse position.
        /// If the mouse is within the area of this pane the correct
        /// PositionForms are displayed, otherwise they are hidden
        /// </summary>
        /// <param name="mousePosition">
        /// The mouse position on the screen
        /// </param>
        /// <param name="tryMouse">
        /// If true, then check whether this is where to put the 
        /// position forms and return false, if false, don't check
        /// </param>
        /// <returns>
        /// True if the mouse has not been caught, otherwise false
        /// </returns>
        internal virtual bool UpdateDragWindow(Point mousePosition, bool tryMouse)
        {
            // This is only true if this pane is dragged and dropped to here
            if (!canDisplayDragEdges) return tryMouse;

            // Try to display the position forms
            if (tryMouse)
            {
                // The client rectangle is mapped to screen coordinates so it can be compared with
                // Control.MousePosition.
                if (this.RectangleToScreen(this.ClientRectangle).Contains(mousePosition))
                {
                    positionControls.UpdateDragWindows(mousePosition);
                    // Returning false tells the panes searched after this one to hide their
                    // indicators.
                    return false;
                }
            }

            // Otherwise hide all the position controls
            positionControls.HideControls();

            return tryMouse;
        }

        /// <summary>
        /// Adds a pane to this container
        /// </summary>
        /// <param name="pb">
        /// The pane to add
        /// </param>
        /// <param name="position">
        /// The position in this pane for this pane
        /// </param>
        public virtual void AddPane(PaneBase pb, DockStyle position)
        {
            // Replaces this pane in its parent with a new container holding both this pane and pb:
            // a TabPane for a centre drop, a PaneContainer for an edge drop. Parent must not be
            // null.
            Control oldParent = this.Parent;
            PaneBase newPane = null;
            oldParent.SuspendLayout();
            this.SuspendLayout();

            // If it's going in the middle then have to have a tab container here
            // because we can't drop bang in the middle of this form
            if (position == DockStyle.Fill)
                newPane = new TabPane(TabPane.TabPaneStyle.Bottom);

            // If it's going in a specific position then simply make a new container
            // rather than do this setup thing, and save ourselves a job
            else newPane = new PaneContainer(false);

            // Make sure this is important
            if (Parent.GetType() == typeof(FloatingPane))
            {
                // Have to reconfigure the FloatingPane to contain the right things
                Parent.Text = "";
                newPane.IsRoot = true;
            }

            // Otherwise give the splitter to the new PaneContainer
            else
            {
                // The container takes over this pane's slot, so the splitter beside that slot now
                // belongs to the container.
                newPane.mySplitter = mySplitter;
                mySplitter = null;
            }

            // Add container and set it up as old parent (probably a root)
            // Note: do not change properties here. Some are set by the T'OCP event system to update others
            //       or they do not have to be the same as properties in this
            oldParent.Controls.Add(newPane);

            // Add and position into the correct z-index
            oldParent.Controls.SetChildIndex(newPane, oldParent.Controls.GetChildIndex(this));
            newPane.Dock = this.Dock;
            newPane.Size = this.Size;

            // Steal this pane, it's done for now
            Parent = null;
            // Both panes are detached before being added under the new container.
            IsRoot = false;
            pb.Parent = null;

            // Fill with tab panes is special 
            if (position != DockStyle.Fill)
            {
                // Make a new splitter
                Splitter s = new Splitter();

                // Only need to suspend layout of title pane here
                newPane.Controls.Add(this);   // This dock change causes WM_NOTIFY
                Dock = DockStyle.Fill;

                // The splitter shares pb's dock side, so it sits between pb and the filled pane.
                s.Dock = pb.Dock = position;
                pb.mySplitter = s; // Automagically sets name

                // The splitter is added before pb, so pb docks at the outer edge and the splitter
                // docks against it.
                newPane.Controls.Add(s);   // This causes WM_NOTIFY
                newPane.Controls.Add(pb);  // This causes WM_NOTIFY

                // Oh and set sizes
                if (position == DockStyle.Left || position == DockStyle.Right)
                {
                    // Both panes get half the container, e.g. a 400 px wide container gives each
                    // 200 px.
                    pb.Width = Width = newPane.Width / 2;
                }
                else
                {
                    pb.Height = Height = newPane.Height / 2;
                }
            }

            // For fills use the AddPane method of the PaneContainer
            else
            {
                // This pane becomes the first tab and pb the second.
                newPane.AddPane(this, DockStyle.Fill);
                newPane.AddPane(pb, DockStyle.Fill);
            }
            ResumeLayout();
            oldParent.ResumeLayout();
            // pb ends up as a non-root, whether or not an AddPane override changed the flag.
            pb.IsRoot = false;
        }

        /// <summary>
        /// This closes the pane and raises the PaneClosing event
        /// </summary>
        public virtual void Close()
        {
            // Close only raises the event and sets the flag. It neither detaches nor disposes the
            // pane.
            if (PaneClosing != null)
                PaneClosing(this, EventArgs.Empty);
            isClosed = true;
        }
    }
}
