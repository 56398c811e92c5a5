/*
 * Each test floats a docked pane with Ui.Float, which presses and moves on the pane's title label.
 * It then sends messages straight to the floating window: a left release ends the drag, a caption
 * press starts a new one, and WM_CLOSE shuts it. The static PaneBase drag state is asserted after
 * each step.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Panes.Tests
{
    /// <summary>
    /// A pane floated by its title: released, dragged back by the caption, and closed.
    /// </summary>
    public class FloatingPaneTests
    {
        [Fact]
        public void PaneReleasedAwayFromIndicatorsStaysFloatingWhereItIs()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane pane = Ui.NewPane("Files");
                root.AddPane(pane, DockStyle.Left);

                FloatingPane floating = Ui.Float(pane);
                // Right after floating, the window holds mouse capture and the pane is recorded as
                // the one being moved.
                Assert.True(floating.Capture);
                Assert.True(PaneBase.PaneMoving);
                Assert.Same(pane, PaneBase.CurrentMovingPane);

                Ui.Send(floating, Ui.WM_LBUTTONUP, 0, 10, 10);
                Assert.False(PaneBase.PaneMoving);
                Assert.Null(PaneBase.CurrentMovingPane);
                Assert.Same(floating, pane.Parent);
                Assert.True(floating.Visible);

                // It no longer follows the pointer.
                Point at = floating.Location;
                Cursor.Position = new Point(at.X + 50, at.Y + 50);
                Ui.Send(floating, Ui.WM_MOUSEMOVE, 0, 60, 60);
                Assert.Equal(at, floating.Location);
                floating.Close();
            }
        }

        [Fact]
        public void CaptionPressStartsADragThatDocksOverAnIndicatorAndClosesTheWindow()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane target = Ui.NewPane("Editor"), pane = Ui.NewPane("Output");
                root.AddPane(target, DockStyle.Fill);
                root.AddPane(pane, DockStyle.Bottom);
                FloatingPane floating = Ui.Float(pane);
                Ui.Send(floating, Ui.WM_LBUTTONUP, 0, 10, 10);

                // For WM_NCLBUTTONDOWN the point is in screen coordinates, so it is built from the
                // window's Left and Top; HTCAPTION marks a press on the title bar.
                Ui.Send(floating, Ui.WM_NCLBUTTONDOWN, Ui.HTCAPTION, floating.Left + 20, floating.Top + 5);
                Assert.True(PaneBase.PaneMoving);
                Assert.Same(pane, PaneBase.CurrentMovingPane);

                Ui.DropOn(target, DockStyle.Top);
                Assert.False(PaneBase.PaneMoving);
                PaneContainer container = Assert.IsType<PaneContainer>(target.Parent);
                Assert.Same(container, pane.Parent);
                Assert.Equal(DockStyle.Top, pane.Dock);

                // The window may be disposed only after the drop returns, so the loop pumps
                // messages for up to about a second until it is.
                for (int i = 0; i < 100 && !floating.IsDisposed; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.True(floating.IsDisposed);
            }
        }

        [Fact]
        public void ClosingTheFloatingWindowClosesItsPane()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane pane = Ui.NewPane("Files");
                int closing = 0;
                pane.PaneClosing += (sender, e) => closing++;
                root.AddPane(pane, DockStyle.Left);
                FloatingPane floating = Ui.Float(pane);
                Ui.Send(floating, Ui.WM_LBUTTONUP, 0, 10, 10);

                // Closing the window closes the pane inside it and raises PaneClosing once.
                Ui.Send(floating, Ui.WM_CLOSE, 0);

                Assert.Equal(1, closing);
                Assert.True(pane.IsClosed);
                Assert.True(floating.IsDisposed);
            }
        }
    }
}
