/*
 * Each test shows a form holding a root PaneContainer through Ui.Show, builds a layout with
 * AddPane on the root, on an inner container or on a docked pane, and then asserts the Parent,
 * Dock, size and visibility that result. Disposing the form ends each test. The drag tests write
 * the static PaneBase.CurrentMovingPane and PaneMoving directly and expect a drop to reset them.
 * CloseAllPanes acts on panes beyond a single form, so these tests depend on running one at a
 * time.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace Panes.Tests
{
    /// <summary>
    /// The jobs of a root container in a shown form: docking at its edges and centre, docking
    /// into a pane, closing, dropping on an indicator and closing all.
    /// </summary>
    public class DockingTests
    {
        [Fact]
        public void EdgePaneIsDockedBesideASplitterAndTakesAQuarterAtLeast()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane left = Ui.NewPane("Left"), bottom = Ui.NewPane("Bottom");
                root.AddPane(left, DockStyle.Left);
                root.AddPane(bottom, DockStyle.Bottom);

                Assert.Same(root, left.Parent);
                Assert.Equal(DockStyle.Left, left.Dock);
                // The edge pane gets its own splitter, a child of the root docked to the same
                // side, so the two sit next to each other.
                Assert.Same(root, left.mySplitter.Parent);
                Assert.Equal(DockStyle.Left, left.mySplitter.Dock);
                // The bound uses integer division: for example, a root 384 pixels wide requires
                // the left pane to be at least 96 wide.
                Assert.True(left.Width >= root.Width / 4);
                Assert.Equal(DockStyle.Bottom, bottom.Dock);
                Assert.True(bottom.Height >= root.Height / 4);
            }
        }

        [Fact]
        public void SecondPaneAtFillMakesOneTabSetWithTheFirstSelected()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane first = Ui.NewPane("First"), second = Ui.NewPane("Second");
                root.AddPane(first, DockStyle.Fill);
                root.AddPane(second, DockStyle.Fill);

                // The second Fill pane does not stack on the first; both move into one TabPane
                // that takes the Fill place in the root.
                TabPane tabs = Assert.IsType<TabPane>(first.Parent);
                Assert.Same(tabs, second.Parent);
                Assert.Same(root, tabs.Parent);
                Assert.Equal(DockStyle.Fill, tabs.Dock);
                // The first pane added stays selected, and only the selected tab's pane is
                // visible.
                Assert.Same(first, tabs.SelectedItem.Control);
                Assert.True(first.Visible);
                Assert.False(second.Visible);

                // A container that is not a root stays while its one fill pane becomes a tab.
                PaneContainer inner = new PaneContainer(false);
                Pane third = Ui.NewPane("Third"), fourth = Ui.NewPane("Fourth");
                root.AddPane(inner, DockStyle.Left);
                inner.AddPane(third, DockStyle.Fill);
                inner.AddPane(fourth, DockStyle.Fill);
                Assert.False(inner.IsDisposed);
                Assert.Same(root, inner.Parent);
                TabPane innerTabs = Assert.IsType<TabPane>(third.Parent);
                Assert.Same(inner, innerTabs.Parent);
                Assert.Same(innerTabs, fourth.Parent);
            }
        }

        [Fact]
        public void AddingToADockedPaneMakesAContainerOrATabSetInItsPlace()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane target = Ui.NewPane("Target"), beside = Ui.NewPane("Beside"), tab = Ui.NewPane("Tab");
                root.AddPane(target, DockStyle.Fill);

                // Docking onto a pane rather than onto a container wraps the target in a new
                // PaneContainer, which inherits the target's Fill place in the root.
                target.AddPane(beside, DockStyle.Right);
                PaneContainer container = Assert.IsType<PaneContainer>(target.Parent);
                Assert.Same(container, beside.Parent);
                Assert.Same(root, container.Parent);
                Assert.Equal(DockStyle.Fill, container.Dock);
                Assert.Equal(DockStyle.Fill, target.Dock);
                Assert.Equal(DockStyle.Right, beside.Dock);
                // The new side pane takes exactly half the new container's width, rounded down.
                Assert.Equal(container.Width / 2, beside.Width);

                // A Fill add onto a pane docked at Right yields a tab set that inherits both the
                // Right dock and the pane's splitter, which stays in the container.
                beside.AddPane(tab, DockStyle.Fill);
                TabPane tabs = Assert.IsType<TabPane>(beside.Parent);
                Assert.Same(tabs, tab.Parent);
                Assert.Same(container, tabs.Parent);
                Assert.Equal(DockStyle.Right, tabs.Dock);
                Assert.Same(container, tabs.mySplitter.Parent);
            }
        }

        [Fact]
        public void ClosingAPaneRemovesItAndItsContainerReorganizes()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane target = Ui.NewPane("Target"), beside = Ui.NewPane("Beside"), tab = Ui.NewPane("Tab");
                int closing = 0;
                beside.PaneClosing += (sender, e) => closing++;
                root.AddPane(target, DockStyle.Fill);
                target.AddPane(beside, DockStyle.Right);
                PaneContainer container = (PaneContainer)target.Parent;

                // The lone survivor takes the container's place.
                beside.Close();
                // PaneClosing fires once for the closed pane.
                Assert.Equal(1, closing);
                Assert.True(beside.IsDisposed);
                Assert.True(container.IsDisposed);
                Assert.Same(root, target.Parent);
                Assert.Equal(DockStyle.Fill, target.Dock);

                // A tab set left with one pane gives it back its place.
                root.AddPane(tab, DockStyle.Fill);
                TabPane tabs = (TabPane)tab.Parent;
                // Target was the first tab and so the selected one, and it must stay visible once
                // the tab set is dissolved.
                tab.Close();
                Assert.True(tabs.IsDisposed);
                Assert.Same(root, target.Parent);
                Assert.Equal(DockStyle.Fill, target.Dock);
                Assert.True(target.Visible);
            }
        }

        [Fact]
        public void EndingADragOverAnIndicatorDocksTheMovingPaneOnItsSide()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane target = Ui.NewPane("Target"), moving = Ui.NewPane("Moving");
                root.AddPane(target, DockStyle.Fill);
                // The statics are set directly, so the drop path runs as in a drag without first
                // floating the moving pane.
                PaneBase.CurrentMovingPane = moving;
                PaneBase.PaneMoving = true;

                // DropOn first shows the target's indicators from one corner of it, then moves the
                // pointer over the Left indicator with no button held, which ends the drag.
                Ui.DropOn(target, DockStyle.Left);

                Assert.False(PaneBase.PaneMoving);
                Assert.Null(PaneBase.CurrentMovingPane);
                // Dropping beside a pane wraps both in a new container, as AddPane on a pane does.
                PaneContainer container = Assert.IsType<PaneContainer>(target.Parent);
                Assert.Same(container, moving.Parent);
                Assert.Equal(DockStyle.Left, moving.Dock);
            }
        }

        [Fact]
        public void CloseAllPanesClosesEveryRootAndEveryPane()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                List<string> closed = new List<string>();
                Pane floated = null;
                foreach (string title in new[] { "Editor", "Second", "Floated" })
                {
                    Pane pane = Ui.NewPane(title);
                    pane.PaneClosing += (sender, e) => closed.Add(title);
                    // Only the third pane goes to the left edge; Editor and Second share a tab
                    // set.
                    root.AddPane(pane, title == "Floated" ? DockStyle.Left : DockStyle.Fill);
                    floated = pane;
                }
                // The release at client point (10, 10) is sent while the real pointer is parked
                // outside the form, so Floated stays in its own window, and CloseAllPanes must
                // reach it there as well.
                FloatingPane floating = Ui.Float(floated);
                Ui.Send(floating, Ui.WM_LBUTTONUP, 0, 10, 10);

                PaneBase.CloseAllPanes();

                // Sorting makes the check independent of the order in which the panes close.
                closed.Sort();
                Assert.Equal(new[] { "Editor", "Floated", "Second" }, closed);
                // The root reports itself closed even though the test form is still open.
                Assert.True(root.IsClosed);
                Assert.True(floated.IsDisposed);
            }
        }
    }
}
