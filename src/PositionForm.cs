using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Panes
{
	/// <summary>
	/// Borderless 25 x 25 indicator tile showing an arrow for one dock side. It highlights under
	/// the mouse, and releasing the button over it ends the drag.
	/// </summary>
	internal class PositionForm : System.Windows.Forms.Form
    {
        #region Construction and dispose
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer trackTimer;

        /// <summary>
        /// Cleans up all the resources used by this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        /// <summary>
        /// Initialises the component to default values
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.trackTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // trackTimer
            // 
            this.trackTimer.Tick += new System.EventHandler(this.trackTimer_Tick);
            // 
            // PositionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(25, 25);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PositionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "PositionForm";
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructors and events
        /// <summary>
        /// Not to be used, no position supplied
        /// </summary>
        private PositionForm()
		{
        }

        /// <summary>
        /// This contructor is used instead of the default parameterless constructor
        /// </summary>
        /// <param name="position">
        /// The position to put this control
        /// </param>
        public PositionForm(DockStyle position)
        {
            InitializeComponent();
            // The designer size is captured here and restored on Load, in case the form is resized
            // between construction and load.
            designSize = this.Size;
            // Position draws from the current Width and Height, so it is set after
            // InitializeComponent.
            Position = position;
            Load += new EventHandler(PositionForm_Load);
        }

        /// <summary>
        /// OnCreateControl overridden behaviour
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Visible = false;
            BackColor = System.Drawing.SystemColors.ControlDark;
        }

        /// <summary>
        /// Re-sets the size of this to compensate for WXP's looks
        /// </summary>
        /// <param name="sender">
        /// Ignored
        /// </param>
        /// <param name="e">
        /// Ignored
        /// </param>
        private void PositionForm_Load(object sender, EventArgs e)
        {
            this.Size = designSize;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the position on the screen where this form should go
        /// </summary>
        internal DockStyle Position
        {
            get { return position; }
            set
            {
                position = value;
                Bitmap b = new Bitmap(this.Width, this.Height);
                Graphics g = Graphics.FromImage(b);
                // The inner square is inset by one eighth on each side. For 25 x 25, integer
                // division gives (3, 3, 18, 18).
                RectangleF r = new RectangleF(Width/8,Height/8,Width*6/8,Height*6/8);

                // Draw squares
                g.FillRectangle(SystemBrushes.Control, r);

                // Draw triangle
                PointF[] p = new PointF[3];
                // Each case lights the half away from the dock side and draws a triangle in it
                // pointing toward that side. For Fill or None no case matches, all three points
                // stay at (0,0) and no triangle shows.
                switch (position)
                {
                    case DockStyle.Top:
                        g.FillRectangle(SystemBrushes.Window, r.X, r.Y+r.Height/2, r.Width, r.Height/2);
                        p[0] = new PointF(r.X + r.Width/2, r.Y + r.Height* 5/8);
                        p[1] = new PointF(r.X + r.Width/4, r.Y + r.Height* 7/8);
                        p[2] = new PointF(r.X + r.Width* 3/4, r.Y + r.Height* 7/8);
                        break;
                    case DockStyle.Bottom:
                        g.FillRectangle(SystemBrushes.Window, r.X, r.Y, r.Width, r.Height/2);
                        p[0] = new PointF(r.X + r.Width/2, r.Y + r.Height* 3/8);
                        p[1] = new PointF(r.X + r.Width/4, r.Y + r.Height* 1/8);
                        p[2] = new PointF(r.X + r.Width* 3/4, r.Y + r.Height* 1/8);
                        break;
                    case DockStyle.Left:
                        g.FillRectangle(SystemBrushes.Window, r.X+r.Width/2, r.Y, r.Width/2, r.Height);
                        p[0] = new PointF(r.X + r.Width* 5/8, r.Y + r.Height/2);
                        p[1] = new PointF(r.X + r.Width* 7/8, r.Y + r.Height/4);
                        p[2] = new PointF(r.X + r.Width* 7/8, r.Y + r.Height* 3/4);
                        break;
                    case DockStyle.Right:
                        g.FillRectangle(SystemBrushes.Window, r.X, r.Y, r.Width/2, r.Height);
                        p[0] = new PointF(r.X + r.Width* 3/8, r.Y + r.Height/2);
                        p[1] = new PointF(r.X + r.Width* 1/8, r.Y + r.Height/4);
                        p[2] = new PointF(r.X + r.Width* 1/8, r.Y + r.Height* 3/4);
                        break;
                }
                g.FillPolygon(SystemBrushes.ControlDark, p);
                
                // Draw window frame
                g.DrawRectangle(SystemPens.WindowFrame, r.X, r.Y, r.Width, r.Height);

                // Close off g and use image
                g.Dispose();
                this.BackgroundImage = b;
            }
        }
        private DockStyle position;

        /// <summary>
        /// Gets and sets whether this image should be displayed as the link
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Return if in correct state already
                if (isSelected == value) return;

                if (!value)
                {
                    // Stop timer if needed
                    if (trackTimer.Enabled) trackTimer.Stop();

                    // Change back color
                    BackColor = System.Drawing.SystemColors.ControlDark;
                }
                else
                {
                    // Change back color
                    BackColor = System.Drawing.SystemColors.HotTrack;
                }
                isSelected = value;
            }
        }
        private bool isSelected;

        #endregion

        #region Methods

        /// <summary>
        /// Over the tile with no button held, this ends the drag, and the PaneMoving setter then
        /// drops the pane at the selected position. With a button held, the timer polls so a
        /// release is still noticed when no further mouse message arrives.
        /// </summary>
        public void UpdateDragWindow(Point mousePosition)
        {
            if (this.RectangleToScreen(this.ClientRectangle).Contains(mousePosition))
            {
                // Draw window
                this.IsSelected = true;
                
                // Hide everything if mouse button released
                if (MouseButtons == MouseButtons.None)
                {
                    // The timer is stopped before the drop, so no tick reruns this check after the
                    // drag has ended.
                    trackTimer.Stop();
                    PaneBase.PaneMoving = false;
                }

                // Go into mode to check for mouse button release, which when it happens should revert everything
                else if(!trackTimer.Enabled)
                    trackTimer.Start();
            }
            else
            {
                // Hide window
                this.IsSelected = false;
                
                // Stop the tick updates because of no mouse timer existing
                if (trackTimer.Enabled) trackTimer.Stop();
            }
        }
        #endregion

        private void trackTimer_Tick(object sender, System.EventArgs e)
        {
            // Each tick re-runs the hit test with the current cursor position.
            UpdateDragWindow(Control.MousePosition);
        }

        /// <summary>
        /// The size of this control
        /// </summary>
        private Size designSize;
    }
}
