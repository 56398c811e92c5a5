using System;
using System.Drawing;
using System.Windows.Forms;
using Panes;

namespace Example
{
    /// <summary>
    /// A form with a root PaneContainer and four panes: Files at the left, Output at the bottom
    /// and Editor and Second as tabs in the centre. Drag a pane by its title to float or dock it.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "Panes example";
            form.Size = new Size(800, 600);

            PaneContainer root = new PaneContainer(true);
            root.Dock = DockStyle.Fill;
            form.Controls.Add(root);

            AddPane(root, new TextBox { Multiline = true }, "Editor", DockStyle.Fill);
            AddPane(root, new ListBox(), "Files", DockStyle.Left);
            AddPane(root, new TextBox { Multiline = true }, "Output", DockStyle.Bottom);
            AddPane(root, new TextBox { Multiline = true }, "Second", DockStyle.Fill);

            form.FormClosing += (sender, e) => PaneBase.CloseAllPanes();
            Application.Run(form);
        }

        static void AddPane(PaneContainer root, Control control, string title, DockStyle position)
        {
            Pane pane = new Pane(control, title);
            pane.PaneClosing += (sender, e) => Console.WriteLine("closed " + title);
            root.AddPane(pane, position);
        }
    }
}
