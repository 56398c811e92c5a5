/*
 * Hosts several controls as tabs and draws its own tab strip along the top or bottom edge. Tabs
 * are added with AddTabItem, or with AddPane at DockStyle.Fill, which merges another pane's
 * contents. Each TabPaneItem keeps its control, its caption, its measured width and an eight-point
 * outline computed by RecreateTextWidth. RedrawTabs paints the whole pane into an off-screen
 * bitmap, picks the tabs that fit around displayedIndex, sets Padding so the docked control avoids
 * the strip, and copies the result to the screen; OnPaint repaints from the same bitmap.
 * SelectedIndex chooses which control is visible, while displayedIndex, moved by a small scroll
 * bar, chooses which tabs are in view.
 */
#region Using directions

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace Panes
{
    internal class TabPane : PaneBase
    {
        #region TabPaneStyle
        public enum TabPaneStyle
        {
            Top,
            Bottom
        }
        #endregion

        #region TabPaneItem

        public class TabPaneItem
        {
            public Control  Control;
            public string   ItemText;

            /// <summary>
            /// RedrawTabs sets this for every item on each redraw. OnMouseClick hit-tests only
            /// items whose tab was actually drawn.
            /// </summary>
            internal bool isShown = true;
            /// <summary>
            /// Holds -1 until RecreateTextWidth measures the caption. After that it is the full tab
            /// width, including the slanted end.
            /// </summary>
            internal float Width = -1;

            /// <summary>
            /// The tab outline in the tab's own coordinates. RedrawTabs translates the origin to
            /// the tab's x offset before filling and stroking it.
            /// </summary>
            internal System.Drawing.PointF[] drawPoints = new System.Drawing.PointF[8];

            private TabPaneItem() { /* Disable default ctor */ }

            public TabPaneItem(Control Control, string ItemText)
            {
                this.Control = Control;
                this.ItemText = ItemText;
            }
        }
        #endregion

        private TabPaneStyle tabStyle;
        private Bitmap tabBitmap = null;
        // Is a Thread-Safe-Bool
        private int removing = 0;

        /// <summary>
        /// Tabs in display order. SelectedIndex, displayedIndex, the scroll handler and the hit
        /// test all index into this list.
        /// </summary>
        private System.Collections.Generic.List<TabPaneItem> TabItems =
            new System.Collections.Generic.List<TabPaneItem>();

        /// <summary>
        /// Serves only as a two-arrow stepper. RedrawTabs shows it when some tabs do not fit, and
        /// its Scroll events move displayedIndex.
        /// </summary>
        private System.Windows.Forms.HScrollBar scroll = new System.Windows.Forms.HScrollBar();

        /// <summary>
        /// The setter hides the old selection's control, stores the index in both selectedIndex and
        /// displayedIndex, and shows the new control. Out-of-range values, including -1, skip the
        /// visibility change.
        /// </summary>
        private int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                if (this.selectedIndex >= 0 &&
                    this.selectedIndex < this.TabItems.Count &&
                    this.TabItems[this.selectedIndex].Control != null)
                    this.TabItems[this.selectedIndex].Control.Visible = false;

                this.selectedIndex = this.displayedIndex = value;

                if (this.selectedIndex >= 0 &&
                    this.selectedIndex < this.TabItems.Count &&
                    this.TabItems[this.selectedIndex].Control != null)
                    this.TabItems[this.selectedIndex].Control.Visible = true;
            }
        }

        /// <summary>
        /// -1 means no tab is selected.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// The tab that RedrawTabs builds the visible window around. After scrolling it can differ
        /// from selectedIndex.
        /// </summary>
        private int displayedIndex = -1;

        private Brush backBrush;
        /// <summary>
        /// Screen graphics created in OnCreateControl and replaced on every resize; RedrawTabs
        /// copies its bitmap to the screen through it.
        /// </summary>
        private Graphics graphics;

        private Pen pen = System.Drawing.SystemPens.ButtonShadow;

        public TabPane(TabPaneStyle style)
        {
            // The style is set before Initialize. Its setter remeasures and redraws, but
            // RedrawTabs returns at once while the control has no handle.
            this.TabStyle = style;

            this.Initialize();
        }

        public TabPane()
        {
            Initialize();
        }

        public void Initialize()
        {   
            this.IsRoot = false;

            // UserPaint together with AllPaintingInWmPaint lets OnPaint do all drawing from the
            // cached bitmap, with no separate background erase.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            // Setting BackColor here also creates backBrush, which RedrawTabs uses to fill the
            // content area.
            this.BackColor = System.Drawing.SystemColors.Window;
            // The minimum height is three font heights: two for the tab strip and one for content.
            this.MinimumSize = new Size(this.MinimumSize.Width, this.Font.Height * 3);
            
            scroll.Visible = false;
            scroll.Scroll += new ScrollEventHandler(scroll_Scroll);
            this.Controls.Add(scroll);

        }

        private void scroll_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.Type != ScrollEventType.EndScroll)
            {
                // A move to a lower value, or any event while the value is 0, steps left; anything
                // else steps right. Steps are taken from the first or last shown tab, not from
                // displayedIndex. Example: with tabs 0 to 5 and 2 to 4 shown, left sets
                // displayedIndex to 1 and right sets it to 5.
                if (scroll.Value == 0 || scroll.Value > e.NewValue)
                {
                    for (int i = 0; i < TabItems.Count; ++i)
                        if (TabItems[i].isShown)
                        {
                            // At either end of the list the target is unchanged, so the handler
                            // returns without redrawing.
                            if (displayedIndex == (i == 0 ? i : i - 1))
                                return;
                            displayedIndex = (i == 0 ? i : i - 1);
                            break;
                        }
                }
                else
                {
                    for (int i = TabItems.Count - 1; i >= 0; --i)
                        if (TabItems[i].isShown)
                        {
                            if (displayedIndex == (i == TabItems.Count - 1 ? i : i + 1))
                                return;
                            displayedIndex = (i == TabItems.Count - 1 ? i : i + 1);
                            break;
                        }
                }
                this.RedrawTabs();
            }
        }

        /// <summary>
        /// Gets or sets the BackColor property value.
        /// </summary>
        [DefaultValue("SystemColors.Window")]
        [Description("Color of the currently selected tab")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                // The previous brush is disposed before it is replaced, so only one brush exists
                // at a time.
                if (backBrush != null)
                    backBrush.Dispose();
                backBrush = new SolidBrush(value);
                this.RedrawTabs();
            }
        }

        /// <summary>
        /// Gets or sets the TabPaneStyle to show the tabs with.
        /// </summary>
        [DefaultValue("CTabStyle.Top")]
        public TabPaneStyle TabStyle
        {
            get
            {
                return this.tabStyle;
            }

            set
            {
                this.tabStyle = value;
                // Bottom-style outlines are mirrored, so a style change has to remeasure every
                // item.
                this.RecreateAllTextWidth();
                this.RedrawTabs();
            }
        }

        /// <summary>
        /// Retrieves the active tab page
        /// </summary>
        public TabPaneItem SelectedItem
        {
            get
            {
                if (this.SelectedIndex < 0)
                    return null;
                return TabItems[this.SelectedIndex];
            }
        }

        /// <summary>
        /// Adds a Control to the control collection and associates it with a tab
        /// </summary>
        public void AddTabItem(Control c, string text)
        {
            // A 1x1 bitmap supplies a Graphics object only for measuring, so items can be added
            // before this control has a handle.
            TabPaneItem p = new TabPaneItem(c, text);
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            {
                this.RecreateTextWidth(p, g);
            }
            c.Dock = DockStyle.Fill;
            // The control starts hidden; SelectedIndex shows only the selected tab's control.
            c.Visible = false;
            this.Controls.Add(c);
            this.TabItems.Add(p);
            // The first item added to an empty pane becomes the selection.
            if (this.SelectedIndex < 0)
                SelectedIndex = 0;
            this.RedrawTabs();
        }

        /// <summary>
        /// Positions other than Fill go to PaneBase. Fill merges p into this pane's tabs, according
        /// to p's exact type.
        /// </summary>
        public override void AddPane(PaneBase p, DockStyle position)
        {
            if (position != DockStyle.Fill)
            {
                base.AddPane(p, position);
                return;
            }

            // The merged pane's splitter is disposed, and the reference is cleared even when it
            // was already null.
            if (p.mySplitter != null) 
                p.mySplitter.Dispose();
            p.mySplitter = null;

            Type t = p.GetType();
            if (t == typeof(PaneContainer))
            {
                // Children of a PaneContainer are taken one at a time from index 0. Those whose
                // direct base type is PaneBase are added recursively as tabs, and all other
                // children are disposed.
                while (p.Controls.Count > 0)
                {
                    Control c = p.Controls[0];
                    p.Controls.Remove(c);
                    
                    if (c.GetType().BaseType == typeof(PaneBase))
                        this.AddPane(c as PaneBase, DockStyle.Fill);
                    else
                        c.Dispose();
                }
            }
            else if (t == typeof(TabPane))
            {
                TabPaneItem item;
                // Items are taken from the front of the other TabPane until RemoveTabItem returns
                // null, which keeps their order; the emptied pane is then disposed.
                while ((item = (p as TabPane ).RemoveTabItem(0)) != null)
                    this.AddTabItem(item.Control, item.ItemText);
                p.Dispose();
            }
            else if (t == typeof(Pane))
            {
                // A Pane becomes a single tab captioned with its own Text.
                this.AddTabItem(p, p.Text);
            }
            else
                throw new Exception("Was not implemented correctly");
        }

        /// <summary>
        /// Takes one item out of Controls and TabItems and returns it, or returns null for an
        /// out-of-range index. The removing flag is raised around the Controls removal so that
        /// OnControlRemoved leaves TabItems alone.
        /// </summary>
        private TabPaneItem RemoveTabItem(int index)
        {
            if (index < this.TabItems.Count && index >= 0)
            {
                TabPaneItem p = this.TabItems[index];

                System.Threading.Interlocked.Exchange(ref removing, 1);
                this.Controls.Remove(p.Control);
                System.Threading.Interlocked.Exchange(ref removing, 0);

                this.TabItems.Remove(p);

                return p;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the off-screen bitmap for the whole pane and sets Padding so the docked child
        /// fills only the content area. It does nothing before the handle exists, and for a
        /// zero-sized control it only drops the bitmap.
        /// </summary>
        private void RedrawTabs()
        {
            if (!this.Created)
                return;
            if (this.Width < 1 || this.Height < 1)
            {
                if (tabBitmap != null)
                    tabBitmap.Dispose();
                tabBitmap = null;
                this.Padding = new Padding((int)pen.Width);
                return;
            }

            Bitmap b = new Bitmap(this.Width, this.Height);
            Graphics temp = Graphics.FromImage(b);

            // With no selection, the pane is drawn as a plain bordered box with no tab strip.
            if (this.SelectedIndex < 0)
            {
                this.Padding = new Padding((int)pen.Width);
                temp.FillRectangle(backBrush, 0, 0, this.Width, this.Height);
                temp.DrawRectangle(pen, 0, 0,
                    this.Width - pen.Width,
                    this.Height - pen.Width);
            }
            else
            {
                // The strip is two font heights tall. With a 13-pixel font and a 1-pixel pen, Top
                // style gives Padding (1, 27, 1, 1) and Bottom style gives (1, 1, 1, 26).
                if (TabStyle == TabPaneStyle.Top)
                {
                    temp.FillRectangle(SystemBrushes.Control, 0, 0,
                        b.Width, this.Font.Height * 2);
                    temp.FillRectangle(backBrush, 0, this.Font.Height * 2,
                        b.Width, this.Height);

                    this.Padding = new Padding((int)pen.Width,
                        this.Font.Height * 2 + (int)pen.Width,
                        (int)pen.Width, (int)pen.Width);
                }
                else
                {
                    temp.FillRectangle(SystemBrushes.Control, 0,
                        this.Height - this.Font.Height * 2,
                        b.Width, this.Font.Height * 2);
                    temp.FillRectangle(backBrush, pen.Width, pen.Width,
                        b.Width, this.Height - (this.Font.Height * 2 + pen.Width));

                    this.Padding = new Padding(
                        (int)pen.Width,
                        (int)pen.Width,
                        (int)pen.Width,
                        this.Font.Height * 2);
                }

                // Grows a window of tabs outward from displayedIndex, adding the next tab to the
                // right and then to the left while the total stays below Width. startItem ends at
                // the leftmost tab added. The running total starts from the displayed tab's width.
                float mywidth = TabItems[this.displayedIndex].Width;
                bool goDown = true;
                bool goUp = true;
                int startItem = this.displayedIndex;
                PointF[] final = null;

                // Half a font height serves both as the caption offset inside each tab and as the
                // scroll bar's vertical inset.
                float textInset = this.Font.Height / 2f;
                // Example: five 50-wide tabs, Width 180 and displayedIndex 2. The total goes 50,
                // then 100 (tab 3), then 150 (tab 1). Tabs 4 and 0 would each reach 200, so
                // startItem is 1.
                for (int i = 1; i < TabItems.Count; ++i)
                {
                    if (!goUp ||
                        displayedIndex + i >= TabItems.Count ||
                        TabItems[displayedIndex + i].Width + mywidth >= this.Width)
                        goUp = false;
                    else
                        mywidth += TabItems[displayedIndex + i].Width;

                    if (!goDown ||
                        displayedIndex - i < 0 ||
                        TabItems[displayedIndex - i].Width + mywidth >= this.Width)
                        goDown = false;
                    else
                    {
                        mywidth += TabItems[displayedIndex - i].Width;
                        startItem = displayedIndex - i;
                    }
                    if (!goDown && !goUp)
                        break;
                }

                // The total restarts at 0 and becomes the x offset of each tab as it is drawn.
                mywidth = 0;
                // The scroll bar is needed when tabs are skipped on the left; the loop below also
                // requests it when a tab does not fit on the right.
                bool showHScroll = (startItem != 0);
                // For Bottom style the origin moves to the top of the bottom strip, where the
                // mirrored outlines begin.
                if (tabStyle == TabPaneStyle.Bottom)
                    temp.TranslateTransform(0, this.Height - this.Font.Height * 2);

                for (int i = 0; i < this.TabItems.Count; ++i)
                {
                    TabPaneItem item = this.TabItems[i];

                    // Tabs before startItem are skipped, and so is each tab whose width would
                    // reach Width at the current offset. Skipped tabs are marked not shown.
                    if ((i < startItem || (mywidth + item.Width >= this.Width)))
                    {
                        if ((mywidth + item.Width) >= this.Width)
                            showHScroll = true;
                        item.isShown = false;
                        continue;
                    }

                    this.TabItems[i].isShown = true;

                    // The selected tab is filled with the content colour. final collects a border
                    // around the content area that leaves a gap under this tab; it is drawn after
                    // the loop, once the transform has been reset.
                    if (i == this.SelectedIndex)
                    {
                        temp.FillPolygon(backBrush, item.drawPoints);

                        float drawAtY, drawTopY;
                        int index_final = 0;
                        if (TabStyle == TabPaneStyle.Top)
                        {
                            drawAtY = this.Font.Height * 2;
                            drawTopY = this.Height - pen.Width;
                        }
                        else
                        {
                            drawAtY = this.Height - (this.Font.Height * 2 + pen.Width);
                            drawTopY = 0;
                        }
                        // When tab 0 is selected, its left edge is already at x 0, so the border
                        // needs only five points; otherwise the border starts at the tab's left x.
                        if (this.SelectedIndex == 0)
                        {
                            final = new PointF[5];
                            final[4] = new PointF(item.Width, drawAtY);
                        }
                        else
                        {
                            final = new PointF[6];
                            final[index_final++] = new PointF(mywidth, drawAtY);
                            final[5] = new PointF(mywidth + item.Width, drawAtY);
                        }
                        final[index_final++] = new PointF(   0, drawAtY);
                        final[index_final++] = new PointF(   0, drawTopY);
                        final[index_final++] = new PointF(this.Width - pen.Width, drawTopY);
                        final[index_final++] = new PointF(this.Width - pen.Width, drawAtY);
                    }
                    else
                        temp.FillPolygon(System.Drawing.SystemBrushes.Control, item.drawPoints);

                    // Outline and caption are drawn in tab-local coordinates, and the translate
                    // then moves the origin to the start of the next tab.
                    temp.DrawLines(pen, item.drawPoints);

                    temp.DrawString(item.ItemText,
                        this.Font, System.Drawing.SystemBrushes.WindowText,
                        textInset, textInset);

                    temp.TranslateTransform(item.Width, 0.0f);

                    mywidth += item.Width;
                }
                temp.ResetTransform();

                if (final != null)
                    temp.DrawLines(pen, final);
                
                // The stepper is two font heights wide, ends half a font height in from the right
                // edge, and sits half a font height into the strip.
                if (showHScroll)
                {
                    if(!this.scroll.Visible)
                        this.scroll.Visible = true;
                    
                    scroll.Height = this.Font.Height;
                    scroll.Width = this.Font.Height * 2;
                    scroll.Left = this.Width - (this.Font.Height * 5 / 2);

                    if(this.TabStyle == TabPaneStyle.Top)
                        scroll.Top = (int)textInset;
                    else
                        scroll.Top = this.Height - this.Font.Height * 2 + (int)textInset;
                }
                else if (this.scroll.Visible)
                    this.scroll.Visible = false;
            }
            temp.Dispose();

            // The new bitmap replaces and disposes the old one, then goes straight to the screen;
            // OnPaint reuses it later.
            if (tabBitmap != null)
                tabBitmap.Dispose();
            tabBitmap = b;
            this.graphics.DrawImage(tabBitmap, 0, 0);
        }

        public void RecreateAllTextWidth()
        {
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics c = Graphics.FromImage(b))
            {
                foreach (TabPaneItem p in TabItems)
                    RecreateTextWidth(p, c);
            }
            this.RedrawTabs();
        }

        /// <summary>
        /// Measures the caption and builds the outline: a left side, a top edge, a right end
        /// stepped through three slanted points, and a right side down to two font heights.
        /// Example: a 13-pixel font and a 40-wide caption give textAngle of about 0.72 and a final
        /// Width of 53.
        /// </summary>
        private void RecreateTextWidth(TabPaneItem cti, Graphics g)
        {
            float fontHeight = this.Font.Height;
            float textInset = fontHeight / 2;
            float textAngle = fontHeight / 18.0f;
            float lowerHeight = fontHeight * 2;

            cti.Width = g.MeasureString(cti.ItemText, Font).Width;

            // create tab outline
            cti.drawPoints[0] = new PointF(0, lowerHeight);
            cti.drawPoints[1] = new PointF(0, 0);
            cti.drawPoints[2] = new PointF(cti.Width + textInset, 0);
            cti.drawPoints[3] = new PointF(cti.Width + fontHeight - textAngle * 4, textAngle);
            cti.drawPoints[4] = new PointF(cti.Width + fontHeight - textAngle * 2, textAngle * 2);
            cti.drawPoints[5] = new PointF(cti.Width + fontHeight - textAngle, textAngle * 4);
            cti.drawPoints[6] = new PointF(cti.Width + fontHeight, textInset);
            cti.drawPoints[7] = new PointF(cti.Width + fontHeight, lowerHeight);

            // For Bottom style the points are mirrored inside the strip: y becomes two font
            // heights minus the pen width minus y, so the tab's top edge lands at the strip's
            // bottom.
            if (tabStyle == TabPaneStyle.Bottom)
            {
                g.ScaleTransform(1, -1);
                g.TranslateTransform(0, -(lowerHeight - pen.Width));
                g.TransformPoints(System.Drawing.Drawing2D.CoordinateSpace.World, System.Drawing.Drawing2D.CoordinateSpace.Page, cti.drawPoints);
                g.ResetTransform();
            }

            cti.Width += fontHeight;// we want a chord width: from start of tab to where the tab's end line would be.
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            // Removals made by this class itself raise removing and are ignored here.
            if (removing == 1)
                return;

            // With two tabs, the control at Controls index 1 takes over this pane's splitter, root
            // flag, dock, size and position in the parent, and this pane is disposed.
            if (this.TabItems.Count == 2)
            {
                System.Threading.Interlocked.Exchange(ref removing, 1);
                PaneBase p = this.Controls[1] as PaneBase;
                p.mySplitter = this.mySplitter;
                p.IsRoot = this.IsRoot;
                p.Dock = this.Dock;
                p.Size = this.Size;
                p.Visible = true;
                mySplitter = null;

                // The index is read before the swap so that the replacement keeps this pane's
                // place in the parent's docking order.
                int index = Parent.Controls.IndexOf(this);
                p.Parent = null;
                Control parent = Parent;
                parent.SuspendLayout();
                parent.Controls.Add(p);
                parent.Controls.SetChildIndex(p, index);
                Parent = null;
                parent.ResumeLayout();
                this.Dispose();
                return;
            }
            for (int i = 0; i < this.TabItems.Count; ++i)
            {
                TabPaneItem p = TabItems[i];
                if (e.Control == p.Control)
                {
                    TabItems.Remove(p);
                    // The item that moved into the same slot becomes selected. If the last item
                    // was removed, the one before it is selected instead, and -1 is used when none
                    // remain.
                    if (i == this.SelectedIndex)
                    {
                        if (i < TabItems.Count)
                            SelectedIndex = i;
                        else if (i > 0)
                            SelectedIndex = i - 1;
                        else
                            SelectedIndex = -1;
                    }
                    // Otherwise the selection stays on its item, one slot lower if the removed
                    // item was before it; setting it also brings displayedIndex back in range.
                    else
                        SelectedIndex = (i < this.SelectedIndex) ? this.SelectedIndex - 1 : this.SelectedIndex;
                    this.RedrawTabs();
                    return;
                }
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // Keeps the three-font-height minimum in step with the new font.
            this.MinimumSize = new Size(this.MinimumSize.Width, this.Font.Height * 3);

            this.RecreateAllTextWidth();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Paints from the cached bitmap; nothing is drawn until RedrawTabs has produced one.
            if (tabBitmap != null)
                e.Graphics.DrawImageUnscaled(tabBitmap, 0, 0);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            this.RedrawTabs();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Screen graphics can exist only once the handle does. The first real measuring and
            // drawing happen here, because earlier RedrawTabs calls returned early.
            graphics = this.CreateGraphics();
            this.RecreateAllTextWidth();
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            this.RedrawTabs();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The old graphics is disposed only after its replacement has been assigned.
            Graphics temp = this.graphics;
            
            this.graphics = CreateGraphics();

            if (temp != null)
                temp.Dispose();

            this.RedrawTabs();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Clicks outside the strip are ignored. Inside it, x is compared with a running total
            // of shown tab widths, e.g. shown widths 60 and 80 put a click at x 100 on the second
            // tab.
            if (!Enabled || e.Button != MouseButtons.Left)
                return;

            if (this.TabStyle == TabPaneStyle.Top)
            {
                if (e.Y > this.Font.Height * 2)
                    return;
            }
            else
            {
                if (e.Y < this.Height - this.Font.Height * 2)
                    return;
            }

            int sum = 0;
            for (int i = 0; i < this.TabItems.Count; ++i)
            {
                if (TabItems[i].isShown)
                {
                    // Widths are truncated to whole pixels, so a click on a fractional tab edge
                    // goes to the next tab.
                    sum += (int)TabItems[i].Width;
                    if (e.X < sum)
                    {
                        this.SelectedIndex = i;
                        this.RedrawTabs();
                        return;
                    }
                }
            }
        }

        public override void Close()
        {
            base.Close();

            // removing stays raised for the whole teardown, so no child removal reaches
            // OnControlRemoved's tab handling.
            System.Threading.Interlocked.Exchange(ref removing, 1);

            while (Controls.Count > 0)
            {
                Control b = Controls[0];
                // Children whose direct base type is PaneBase are closed before disposal; this
                // pane then leaves its parent and is disposed.
                if (b.GetType().BaseType == typeof(PaneBase))
                    (b as PaneBase).Close();
                b.Dispose();
                b.Parent = null;
            }

            this.Parent = null;
            this.Dispose();

            System.Threading.Interlocked.Exchange(ref removing, 0);
        }
    }
}
