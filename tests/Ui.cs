using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

// The panes share static registries and indicator windows, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Panes.Tests
{
    /// <summary>
    /// Joins the library as a user does, and reaches what a test cannot reach otherwise.
    /// </summary>
    static class Ui
    {
        public const int WM_CLOSE = 0x10, WM_NCLBUTTONDOWN = 0xA1, HTCAPTION = 2;
        public const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;

        /// <summary>
        /// A shown form at the top left of the screen holding a root PaneContainer docked to fill
        /// it. The pointer is parked outside the form, so no indicator is under it.
        /// </summary>
        public static Form Show(out PaneContainer root)
        {
            Form form = new Form();
            form.StartPosition = FormStartPosition.Manual;
            form.Location = Point.Empty;
            form.Size = new Size(400, 300);
            root = new PaneContainer(true);
            root.Dock = DockStyle.Fill;
            form.Controls.Add(root);
            form.Show();
            Cursor.Position = new Point(form.Right + 100, form.Bottom + 100);
            Application.DoEvents();
            return form;
        }

        public static Pane NewPane(string title)
        {
            return new Pane(new TextBox { Multiline = true }, title);
        }

        /// <summary>
        /// A field of any visibility declared by the object's type; pass a Type for a static one.
        /// </summary>
        public static object Get(object o, string name)
        {
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            return (o as Type ?? o.GetType()).GetField(name, any).GetValue(o is Type ? null : o);
        }

        /// <summary>
        /// Hands a message to the control's window procedure, as the window system does.
        /// </summary>
        public static void Send(Control c, int msg, int wParam, int x = 0, int y = 0)
        {
            Message m = Message.Create(c.Handle, msg, (IntPtr)wParam, (IntPtr)((y << 16) | (x & 0xFFFF)));
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { m });
        }

        /// <summary>
        /// A left click at a point of the control.
        /// </summary>
        public static void Click(Control c, int x, int y)
        {
            Send(c, WM_LBUTTONDOWN, 1, x, y);
            Send(c, WM_LBUTTONUP, 0, x, y);
        }

        /// <summary>
        /// Presses on the pane's title and moves, which floats the pane in a new window that
        /// follows the pointer until the button is released.
        /// </summary>
        public static FloatingPane Float(Pane pane)
        {
            Control title = pane.Controls["titleLabel"];
            Send(title, WM_LBUTTONDOWN, 1, 5, 5);
            Send(title, WM_MOUSEMOVE, 1, 20, 5);
            return (FloatingPane)pane.Parent;
        }

        /// <summary>
        /// The indicator window for one side in a pane's indicator group, found after the group
        /// has been placed over that pane.
        /// </summary>
        public static Form Indicator(PaneBase target, DockStyle side)
        {
            bool edges = target is PaneContainer && target.IsRoot;
            object group = Get(typeof(PositionControls), edges ? "rootGroup" : "centreGroup");
            string name = side == DockStyle.Fill ? "pFill" : "p" + side;
            return (Form)Get(group, name);
        }

        /// <summary>
        /// Shows the target's indicators with the pointer at a corner of it, away from them all,
        /// then moves it to the centre of the indicator for the side, with no button held.
        /// </summary>
        public static void DropOn(PaneBase target, DockStyle side)
        {
            Rectangle bounds = target.RectangleToScreen(target.ClientRectangle);
            target.positionControls.UpdateDragWindows(new Point(bounds.Left + 1, bounds.Top + 1));
            Rectangle indicator = Indicator(target, side).Bounds;
            target.positionControls.UpdateDragWindows(new Point(indicator.Left + indicator.Width / 2, indicator.Top + indicator.Height / 2));
        }
    }
}
