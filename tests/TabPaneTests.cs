/*
 * The tests fill the root's tab set past its width and read the private TabItems list by
 * reflection. They drive the set with clicks sent to the tab strip and to its horizontal scroll
 * bar, then check which items are shown and selected. One test measures a standalone TabPane's tab
 * outline against Graphics.MeasureString for two fonts.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Panes.Tests
{
    /// <summary>
    /// The centre tab set: its tab outlines and widths, which tabs are shown, scrolling and the
    /// selection after a tab is removed.
    /// </summary>
    public class TabPaneTests
    {
        /// <summary>
        /// Eight panes added at Fill to the root, more tabs than its width holds.
        /// </summary>
        static TabPane EightTabs(PaneContainer root, List<Pane> panes)
        {
            // The first Fill pane docks alone and the second turns it into a tab set, which the
            // remaining six join, so all eight share the parent of panes[0].
            for (int i = 0; i < 8; i++)
            {
                panes.Add(Ui.NewPane("Tab number " + i));
                root.AddPane(panes[i], DockStyle.Fill);
            }
            return (TabPane)panes[0].Parent;
        }

        static List<TabPane.TabPaneItem> Items(TabPane tabs)
        {
            // TabItems is read through reflection, so renaming that field breaks these tests at
            // run time.
            return (List<TabPane.TabPaneItem>)Ui.Get(tabs, "TabItems");
        }

        [Fact]
        public void TabOutlineAndWidthFollowTheTextAndTheFont()
        {
            // This TabPane is never placed in a form; the outline is checked against its font and
            // the tab text alone.
            using (TabPane tabs = new TabPane(TabPane.TabPaneStyle.Top))
            {
                tabs.AddTabItem(new Panel(), "Files");
                foreach (Font font in new[] { tabs.Font, new Font(tabs.Font.FontFamily, 20) })
                {
                    tabs.Font = font;
                    float h = font.Height, text;
                    // A one-pixel bitmap supplies a Graphics to measure the text in the same font
                    // as the tab.
                    using (Bitmap b = new Bitmap(1, 1))
                    using (Graphics g = Graphics.FromImage(b))
                        text = g.MeasureString("Files", font).Width;

                    TabPane.TabPaneItem item = tabs.SelectedItem;
                    // The tab is the text width plus one font height: with text 30 and height 13
                    // it is 43 wide, and the outline runs from (0, 26) up to (0, 0), across to
                    // (36.5, 0), down a slope to (43, 6.5) and on to (43, 26).
                    Assert.Equal(text + h, item.Width, 3);
                    Assert.Equal(new PointF(0, 2 * h), item.drawPoints[0]);
                    Assert.Equal(new PointF(0, 0), item.drawPoints[1]);
                    Assert.Equal(new PointF(text + h / 2, 0), item.drawPoints[2]);
                    Assert.Equal(new PointF(text + h, h / 2), item.drawPoints[6]);
                    Assert.Equal(new PointF(text + h, 2 * h), item.drawPoints[7]);
                }
            }
        }

        [Fact]
        public void TabsThatFitAreShownAndTheScrollBarOnlyWhenSomeDoNot()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                List<Pane> panes = new List<Pane>();
                TabPane tabs = EightTabs(root, panes);
                List<TabPane.TabPaneItem> items = Items(tabs);
                HScrollBar scroll = tabs.Controls.OfType<HScrollBar>().Single();

                // Shown tabs must form an unbroken run from the start, and that run must be the
                // longest whose widths sum to less than the TabPane width; shown is at most 7, so
                // items[shown] exists.
                int shown = items.TakeWhile(item => item.isShown).Count();
                Assert.InRange(shown, 1, 7);
                Assert.All(items.Skip(shown), item => Assert.False(item.isShown));
                float width = items.Take(shown).Sum(item => item.Width);
                Assert.True(width < tabs.Width);
                Assert.True(width + items[shown].Width >= tabs.Width);
                Assert.True(scroll.Visible);

                // Closing panes 7 down to 3 leaves three tabs, which all fit, so the scroll bar is
                // hidden.
                for (int i = 7; i > 2; i--)
                    panes[i].Close();
                Assert.All(items, item => Assert.True(item.isShown));
                Assert.False(scroll.Visible);
            }
        }

        [Fact]
        public void ScrollingRightThenLeftBringsTheFirstTabBack()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                TabPane tabs = EightTabs(root, new List<Pane>());
                List<TabPane.TabPaneItem> items = Items(tabs);
                HScrollBar scroll = tabs.Controls.OfType<HScrollBar>().Single();
                // Points two pixels inside each end of the scroll bar land on its arrow buttons.
                Point left = new Point(2, scroll.Height / 2), right = new Point(scroll.Width - 2, scroll.Height / 2);

                // The first click on the right arrow leaves the tabs as they are.
                Ui.Click(scroll, right.X, right.Y);
                Assert.True(items[0].isShown);
                // After the second click on the right arrow, the second tab is hidden.
                Ui.Click(scroll, right.X, right.Y);
                Assert.False(items[1].isShown);

                // Each click on the left arrow shows earlier tabs.
                Ui.Click(scroll, left.X, left.Y);
                Assert.True(items[1].isShown);
                // One click on the left arrow brings back only the second tab.
                Assert.False(items[0].isShown);
                Ui.Click(scroll, left.X, left.Y);
                Assert.True(items[0].isShown);
            }
        }

        [Fact]
        public void RemovingATabKeepsTheSelectionOrElseSelectsTheNextOrThePrevious()
        {
            PaneContainer root;
            using (Ui.Show(out root))
            {
                Pane[] panes = { Ui.NewPane("A"), Ui.NewPane("B"), Ui.NewPane("C"), Ui.NewPane("D") };
                foreach (Pane pane in panes)
                    root.AddPane(pane, DockStyle.Fill);
                TabPane tabs = (TabPane)panes[0].Parent;
                List<TabPane.TabPaneItem> items = Items(tabs);

                // Clicking B and closing it moves the selection to the next tab, C.
                Click(tabs, items, 1);
                Assert.Same(panes[1], tabs.SelectedItem.Control);
                panes[1].Close();
                Assert.Same(panes[2], tabs.SelectedItem.Control);
                Assert.True(panes[2].Visible);

                // After B's removal the list reads A, C, D, so index 2 is D; closing the last tab
                // selects the previous one.
                Click(tabs, items, 2);
                Assert.Same(panes[3], tabs.SelectedItem.Control);
                panes[3].Close();
                Assert.Same(panes[2], tabs.SelectedItem.Control);
                Assert.True(panes[2].Visible);

                // Removing a tab before the selected one leaves the selection on its item.
                root.AddPane(Ui.NewPane("E"), DockStyle.Fill);
                // Closing A, which comes before the selected C, must not shift the selection onto
                // another item.
                panes[0].Close();
                Assert.Same(panes[2], tabs.SelectedItem.Control);
                Assert.True(panes[2].Visible);
            }
        }

        /// <summary>
        /// Clicks the middle of a shown tab in the bottom strip.
        /// </summary>
        static void Click(TabPane tabs, List<TabPane.TabPaneItem> items, int index)
        {
            // Hidden tabs take no room in the strip, so only the shown tabs before the index add
            // to the x offset; y is one font height above the bottom edge.
            float x = items.Take(index).Where(item => item.isShown).Sum(item => item.Width) + items[index].Width / 2;
            Ui.Click(tabs, (int)x, tabs.Height - tabs.Font.Height);
        }
    }
}
