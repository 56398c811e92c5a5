/*
 * Wraps one hosted control in a bordered frame with a gradient title bar and an "X" close box, and
 * lets the user close the frame or tear it off by dragging the title. Setting ContainedControl
 * sizes the pane around the control and docks it into the space the title bar leaves. A
 * left-button press on the title followed by a move runs DoRelocation to detach the pane from its
 * parent, then reopens it in a FloatingPane under the cursor. Close runs the same detachment and
 * then disposes the pane. When IsRoot is true, the title bar and close box are hidden and the
 * pane's text is copied to its parent's Text.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace Panes
{
    /// <summary>
    /// Object to be in a PaneContainer object
    /// </summary>
    public class Pane : PaneBase
    {
        private Control containedControl;
        private gradientLabel titleLabel = new gradientLabel();
        private Label controlBox = new Label();

        /// <summary>
        /// A left-button press on the title sets this. A release clears it, and so does the first
        /// move after the press, so one press starts at most one tear-off.
        /// </summary>
        private bool moving;

        public Pane(Control c, string text)
        {
            // Initialize must run first because the ContainedControl setter reads
            // titleLabel.Height to size the pane, and the title label is docked and configured
            // there.
            this.Initialize();
            this.Text = text;
            this.ContainedControl = c;
        }

        public Pane()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.Dock = DockStyle.Fill;//default
            // Going through the IsRoot override also shows the title and close box and runs
            // OnResize to place the box.
            this.IsRoot = false;

            // The padding equals the border pen width rounded up, which leaves room for the border
            // that OnPaint draws around the client area.
            this.Padding = new Padding((int)Math.Ceiling(System.Drawing.SystemPens.ButtonShadow.Width));

            titleLabel.BeginColor = System.Drawing.SystemColors.GradientActiveCaption;
            titleLabel.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            titleLabel.Name = "titleLabel";
            titleLabel.AutoEllipsis = true;
            titleLabel.MouseMove += new MouseEventHandler(titleLabel_MouseMove);
            titleLabel.MouseDown += new MouseEventHandler(titleLabel_MouseDown);
            titleLabel.MouseUp += new MouseEventHandler(titleLabel_MouseUp);
            Controls.Add(titleLabel);
            titleLabel.Dock = DockStyle.Top;

            controlBox.AutoSize = true;
            controlBox.Text = "X";
            controlBox.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold);
            controlBox.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            controlBox.MouseEnter += new EventHandler(controlBox_MouseEnter);
            controlBox.MouseLeave += new EventHandler(controlBox_MouseLeave);
            controlBox.Click += new EventHandler(controlBox_Click);

            // The close box is not docked; OnResize positions it by hand at the right end of the
            // title.
            Controls.Add(controlBox);

            // Places the close box once now, since no resize event may arrive before the pane is
            // first shown.
            this.OnResize(null);
        }

        /// <summary>
        /// The control this Pane contains
        /// </summary>
        public Control ContainedControl
        {
            get
            {
                return this.containedControl;
            }

            set
            {
                // The previous control is released from this pane before the new one is stored;
                // assigning null only detaches the old one.
                if (this.containedControl != null)
                    this.containedControl.Parent = null;

                this.containedControl = value;

                if (this.containedControl != null)
                {
                    this.SuspendLayout();
                    // Sizing example: a 200x100 control with 1-pixel padding on each side and a
                    // 20-pixel title gives a 202x122 pane.
                    this.Width = containedControl.Width + this.Padding.Horizontal;
                    this.Height = containedControl.Height + titleLabel.Height + this.Padding.Vertical;

                    Controls.Add(containedControl);
                    // BringToFront moves the control to index 0, which is docked last, so Fill
                    // takes only the area left after the title bar's Top docking.
                    containedControl.BringToFront();
                    containedControl.Dock = DockStyle.Fill;
                    this.ResumeLayout();
                }
            }
        }

        #region "Click and drag separation" implementation

        private void titleLabel_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                moving = false;
        }

        private void titleLabel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                moving = true;
        }

        private void titleLabel_MouseMove(object sender, MouseEventArgs e)
        {
            if (moving)
            {
                // Cleared first so that further move events during the tear-off cannot start a
                // second one.
                moving = false;
                // The form and the size are read before DoRelocation clears Parent, because
                // FindForm needs the pane to be parented and the floating window reuses the docked
                // size.
                Form f = this.FindForm();

                Size mysize = this.Size;

                DoRelocation();
                
                FloatingPane p = new FloatingPane(this, f);
                p.Size = mysize;
                // Move FloatingPane to current position
                p.StartPosition = FormStartPosition.Manual;
                // Centres the window horizontally on the cursor, with the cursor half a
                // tool-window caption down. Example: a 300-wide window, the cursor at (500, 400)
                // and an 18-pixel caption place the window at (350, 391).
                p.DesktopLocation = new Point(MousePosition.X - p.Width / 2, MousePosition.Y - SystemInformation.ToolWindowCaptionHeight / 2);
                p.Focus();
                p.Show();
                // Capture routes the following mouse input to the new window, so the drag carries
                // on there without another press.
                p.Capture = true;
            }
        }

        /// <summary>
        /// Removes this pane from its parent and discards its splitter. If the parent's exact type
        /// is PaneContainer, it is then told to reorganize. The parent's layout is suspended across
        /// all these steps.
        /// </summary>
        private void DoRelocation()
        {
            Control parent = this.Parent;

            Type parenttype = null;
            if (parent != null)
            {
                parent.SuspendLayout();
                parenttype = this.Parent.GetType();
            }

            if (this.mySplitter != null)
            {
                this.mySplitter.Parent = null;
                this.mySplitter.Dispose();
                this.mySplitter = null;
            }

            // The container is captured before Parent is cleared below, since afterwards there is
            // no way to reach it.
            PaneContainer c = (parenttype == typeof(PaneContainer)) ?
                (this.Parent as PaneContainer) : null;

            this.Parent = null;

            if (c != null)
                c.DoReorganize();

            if (parent != null)
                parent.ResumeLayout();
        }

        #endregion

        /// <summary>
        /// Closes this Pane, and reposition the pane relative to the revealed space
        /// </summary>
        public override void Close()
        {
            base.Close();
            // Detachment comes after base.Close, and disposal comes last, once the pane is out of
            // the control tree.
            DoRelocation();
            this.Dispose();
        }

        private void controlBox_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void controlBox_MouseLeave(object sender, EventArgs e)
        {
            controlBox.BackColor = SystemColors.GradientInactiveCaption;
        }

        private void controlBox_MouseEnter(object sender, EventArgs e)
        {
            controlBox.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
        }

        /// <summary>
        /// Gets or sets whether this Pane is the root object
        /// </summary>
        public override bool IsRoot
        {
            get
            {
                return base.IsRoot;
            }
            set
            {
                base.IsRoot = value;
                // The title and the close box are both shown exactly when the pane is not root.
                this.titleLabel.Visible = this.controlBox.Visible = !value;
                // A non-root pane keeps the close box above the title bar. A root pane instead
                // publishes its text to its parent.
                if(!value)
                    this.controlBox.BringToFront();
                else if (this.Parent != null)
                    this.Parent.Text = this.Text;
                this.OnResize(null);
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            if (!this.IsRoot)
            {
                // Places the box a quarter of its width in from the right edge. A 16-wide box in a
                // 200-wide pane gets Left = 200 - 20 = 180.
                controlBox.Left = this.Width - controlBox.Width * 5 / 4;
                // Centres the box vertically within the title bar.
                controlBox.Top = (titleLabel.Height - controlBox.Height) / 2;
            }
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);

            // Re-parenting a root pane also labels its new parent with the pane's text.
            if (this.Parent != null)
            {
                if (this.IsRoot)
                    this.Parent.Text = this.Text;
            }
        }

        /// <summary>
        /// The text of this Pane appears at the top of the Pane
        /// </summary>
        public override string Text
        {
            get
            {
                // The text lives in the title label rather than in the base control.
                return this.titleLabel.Text;
            }
            set
            {
                this.titleLabel.Text = value;
                if (this.Parent != null)
                {
                    if (this.IsRoot)
                        this.Parent.Text = this.Text;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // p shrinks the rectangle so that a pen of that width stays inside the client area. A
            // 1-pixel pen on a 100x50 client draws a 99x49 rectangle.
            int p = (int)Math.Ceiling(System.Drawing.SystemPens.ButtonShadow.Width);

            e.Graphics.DrawRectangle(
                System.Drawing.SystemPens.ButtonShadow,
                ClientRectangle.X,
                ClientRectangle.Y,
                ClientRectangle.Width - p, ClientRectangle.Height - p);
        }
    }
}
