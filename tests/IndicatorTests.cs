/*
 * Places each group of drop indicators over a root container and over a docked pane, with the
 * pointer one pixel inside the top-left corner. It then checks their screen positions against the
 * target's centre and edges. In both cases Fill is centred, and Left and Top are centred on the
 * other axis.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Panes.Tests
{
    /// <summary>
    /// Where the drop indicators stand over the pane under the pointer.
    /// </summary>
    public class IndicatorTests
    {
        [Fact]
        public void RootIndicatorsStandNearTheEdgesAndOthersClusterAtTheCentre()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane pane = Ui.NewPane("Files");
                root.AddPane(pane, DockStyle.Left);

                foreach (PaneBase target in new PaneBase[] { root, pane })
                {
                    Rectangle b = target.RectangleToScreen(target.ClientRectangle);
                    target.positionControls.UpdateDragWindows(new Point(b.Left + 1, b.Top + 1));
                    Form left = Ui.Indicator(target, DockStyle.Left), right = Ui.Indicator(target, DockStyle.Right);
                    Form top = Ui.Indicator(target, DockStyle.Top), bottom = Ui.Indicator(target, DockStyle.Bottom);
                    Form fill = Ui.Indicator(target, DockStyle.Fill);
                    // For a target 200 pixels wide at x 0 with indicators 30 wide, the centre x is
                    // 100 and Fill starts at 85; the root's Left starts at 15 and its Right at
                    // 155, while a pane's Left starts at 55 and its Right at 115.
                    int w = left.Width, h = top.Height, x = b.Left + b.Width / 2, y = b.Top + b.Height / 2;

                    Assert.Equal(new Point(x - w / 2, y - h / 2), fill.Location);
                    Assert.Equal(y - h / 2, left.Top);
                    Assert.Equal(x - w / 2, top.Left);
                    if (target == root)
                    {
                        Assert.Equal(b.Left + w / 2, left.Left);
                        Assert.Equal(b.Right - w - w / 2, right.Left);
                        Assert.Equal(b.Top + h / 2, top.Top);
                        Assert.Equal(b.Bottom - h - h / 2, bottom.Top);
                    }
                    else
                    {
                        Assert.Equal(x - w - w / 2, left.Left);
                        Assert.Equal(x + w / 2, right.Left);
                        Assert.Equal(y - h - h / 2, top.Top);
                        Assert.Equal(y + h / 2, bottom.Top);
                    }
                }
            }
        }
    }
}
