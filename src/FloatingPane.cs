using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Panes
{
	/// <summary>
	/// Tool window that carries a dragged pane. It follows the mouse until the first left-button
	/// release, ends the drag on release, and closes itself once its pane has been docked
	/// elsewhere.
	/// </summary>
	public class FloatingPane : System.Windows.Forms.Form
    {
		private const int WM_NCLBUTTONDOWN = 0x00A1;
		private const int WM_NCLBUTTONUP = 0x000000A2;
		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_LBUTTONUP = 0x202;
		private const int WM_NCMOUSEMOVE = 0x00A0;
        private enum HitTestValues
        {
            HTERROR             = (-2),
            HTTRANSPARENT       = (-1),
            HTNOWHERE           = 0,
            HTCLIENT            = 1,
            HTCAPTION           = 2,
            HTSYSMENU           = 3,
            HTGROWBOX           = 4,
            HTMENU              = 5,
            HTHSCROLL           = 6,
            HTVSCROLL           = 7,
            HTMINBUTTON         = 8,
            HTMAXBUTTON         = 9,
            HTLEFT              = 10,
            HTRIGHT             = 11,
            HTTOP               = 12,
            HTTOPLEFT           = 13,
            HTTOPRIGHT          = 14,
            HTBOTTOM            = 15,
            HTBOTTOMLEFT        = 16,
            HTBOTTOMRIGHT       = 17,
            HTBORDER            = 18,
            HTOBJECT            = 19,
            HTCLOSE             = 20,
            HTHELP              = 21,
        }

        /// <summary>
        /// Closing is deferred by 25 ms through this timer, so the form is not closed and disposed
        /// inside the control-removal callback that emptied it.
        /// </summary>
        private Timer closeTimer = new Timer();
        /// <summary>
        /// True from construction until the first left-button release. During this period the
        /// window follows the cursor.
        /// </summary>
        private bool isFirstMousePeriod = false;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Not to be used, no parent supplied
        /// </summary>
        private FloatingPane()
		{
        }

        /// <summary>
        /// Makes a floating window, containing the supplied pane
        /// </summary>
        /// <param name="p">
        /// The pane that is about to be dragged around
        /// </param>
        /// <param name="owner">
        /// The pane upon which the mouse was pressed
        /// </param>
        public FloatingPane(Pane p, Form owner) : base()
		{
            InitializeComponent();
            // A window dragged out of another floating window is owned by that window's owner, so
            // every floating window shares one top-level owner.
            if (owner.GetType() == typeof(FloatingPane))
            {
                owner.Owner.AddOwnedForm(this);
            }
            else
            {
                owner.AddOwnedForm(this);
            }
            p.Dock = DockStyle.Fill;
            p.IsRoot = true;
            // The pane is marked as moving before it is added, so it never shows indicators over
            // itself.
            PaneBase.CurrentMovingPane = p;
            Controls.Add(p);
            closeTimer.Enabled = false;
            closeTimer.Tick += new EventHandler(closeTimer_Tick);
            closeTimer.Interval = 25;

            ShowInTaskbar = false;

            // Now go to pane moving mode
            PaneBase.PaneMoving = true;
            isFirstMousePeriod = true;

            // Try to capture focus; the mouse is captured once the window is shown
            Focus();

            // Subscribe to local notifications
            MouseMove += new MouseEventHandler(FloatingPane_MouseMove);
            MouseUp += new MouseEventHandler(FloatingPane_MouseUp);
            Move += new EventHandler(FloatingPane_Move);
            LostFocus += new EventHandler(FloatingPane_LostFocus);
        }

        private void FloatingPane_LostFocus(object sender, EventArgs e)
        {
            // Focus is pulled back for as long as a drag is in progress.
            if (PaneBase.PaneMoving) Focus();
        }

        private void FloatingPane_Move(object sender, EventArgs e)
        {
            // Dragging by the caption moves the window, and each move re-evaluates which indicator
            // is under the cursor.
            PaneBase.UpdateDragWindows();
        }

        private void FloatingPane_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
                isFirstMousePeriod = false;
                PaneBase.PaneMoving = false;
            }
        }

        void FloatingPane_MouseMove(object sender, MouseEventArgs e)
		{
			if (isFirstMousePeriod)
			{
				Point p = Control.MousePosition;
				// Centres the window horizontally on the cursor and puts the cursor half a caption
				// height into the title bar. A 292 px wide window with an 18 px caption moves 146
				// px left and 9 px up.
				p.Offset(-this.Width/2, -SystemInformation.ToolWindowCaptionHeight/2);
				this.Location = p;
			}
		}
        
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose();
            // Stopping the timer keeps the tick from firing again.
            this.closeTimer.Stop();
        }

        protected override void OnControlAdded(System.Windows.Forms.ControlEventArgs e)
        {
            base.OnControlAdded(e);

            // Make sure control is filled
            e.Control.Dock = DockStyle.Fill;
        }

        protected override void OnControlRemoved(System.Windows.Forms.ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            // Any control removed - means it's gone back in the main form
            // Therefore clean this possible floating pane up
            if (Controls.Count < 1) closeTimer.Start();
        }

        /// <summary>
        /// The switch only observes messages, non-client ones included, and runs before the base
        /// handles them: on Windows a caption press enters the move loop inside base.WndProc.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case WM_NCMOUSEMOVE:
                    // For non-client mouse messages WParam carries the hit-test code, and
                    // HTCAPTION means the title bar.
                    if (!isFirstMousePeriod && m.WParam == (IntPtr)(int)HitTestValues.HTCAPTION)
                    {
                        // End pane dragging once the mouse buttons are released over the title bar
                        if (!isFirstMousePeriod && PaneBase.PaneMoving && MouseButtons == MouseButtons.None)
                        {
                            PaneBase.PaneMoving = false;
                        }

                    }
                    break;
                case WM_NCLBUTTONDOWN:
                    // This identifies a moved away from title bar dragging window to here event
                    if (!isFirstMousePeriod && m.WParam == (IntPtr)(int)HitTestValues.HTCAPTION)
                    {
                        // Begin pane dragging and find pane dragged - it's the parent's parent
                        PaneBase.PaneMoving = true;
                        // The single child of the form is the hosted pane.
                        PaneBase.CurrentMovingPane = Controls[0] as PaneBase;
                    }
                    break;
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FloatingPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FloatingPane";
            this.Text = "FloatingPane";
            this.ResumeLayout(false);

        }
    }
}
