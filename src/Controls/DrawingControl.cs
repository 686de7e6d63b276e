/*
 * Suspends and resumes repainting of a control by sending the Win32 WM_SETREDRAW message through
 * user32, and supplies a white double-buffered panel. Each SuspendDrawing is meant to be matched
 * by a ResumeDrawing, which turns redraw back on and then repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ObleDex.Controls
{
    class DrawingControl
    {
        private const int WM_SETREDRAW = 11;
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        public static void SuspendDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Turning redraw back on does not repaint by itself, so Refresh is needed to show
            // changes made while drawing was suspended.
            parent.Refresh();
        }
    }

    public class DrawingPanel : Panel
    {
        private System.ComponentModel.IContainer components;

        public DrawingPanel()
        {
            InitializeComponent();
            // Painting goes through an off-screen buffer first, which cuts flicker when the panel
            // is redrawn.
            DoubleBuffered = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            BackColor = Color.White;
            ResumeLayout(false);
        }
    }
}
