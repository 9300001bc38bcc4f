// Stands in for XNA Framework 3.1's GameWindow: a real Windows Forms Form that also feeds Keyboard and Mouse.
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        internal static GameWindow Current;
        internal readonly GameForm Form = new GameForm();
        internal bool Active = true, MouseVisible = true;

        internal GameWindow()
        {
            Current = this;
            Form.ClientSizeChanged += delegate(object s, EventArgs e) { if (ClientSizeChanged != null) ClientSizeChanged(this, e); };
            Form.Activated += delegate { Active = true; };
            // XNA polls the system keyboard, but here key state exists only as the key events this
            // Form receives. Losing focus therefore clears every key, so a key released in another
            // window does not stay down.
            Form.Deactivate += delegate { Active = false; Keyboard.Clear(); };
        }

        public IntPtr Handle { get { return Form.Handle; } }
        public string Title { get { return Form.Text; } set { Form.Text = value; } }
        public event EventHandler ClientSizeChanged;

        public bool AllowUserResizing
        {
            get { return Form.FormBorderStyle == FormBorderStyle.Sizable; }
            set { Form.FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }
        }

        public Rectangle ClientBounds
        {
            get
            {
                System.Drawing.Point p = Form.PointToScreen(System.Drawing.Point.Empty);
                return new Rectangle(p.X, p.Y, Form.ClientSize.Width, Form.ClientSize.Height);
            }
        }

        internal void SetMouseVisible(bool visible)
        {
            if (visible == MouseVisible) return;
            MouseVisible = visible;
            if (visible) Cursor.Show(); else Cursor.Hide();
        }
    }

    internal class GameForm : Form
    {
        public GameForm()
        {
            ClientSize = new System.Drawing.Size(800, 600);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            KeyPreview = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
        }

        protected override bool IsInputKey(System.Windows.Forms.Keys keyData) { return true; }
        protected override void OnKeyDown(KeyEventArgs e) { Keyboard.Set((int)e.KeyCode, true); base.OnKeyDown(e); }
        protected override void OnKeyUp(KeyEventArgs e) { Keyboard.Set((int)e.KeyCode, false); base.OnKeyUp(e); }
        protected override void OnMouseMove(MouseEventArgs e) { Mouse.Moved(e.X, e.Y); base.OnMouseMove(e); }
        protected override void OnMouseDown(MouseEventArgs e) { Mouse.Button(e.Button, true); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { Mouse.Button(e.Button, false); base.OnMouseUp(e); }
        protected override void OnMouseWheel(MouseEventArgs e) { Mouse.Wheel(e.Delta); base.OnMouseWheel(e); }

        protected override void OnPaint(PaintEventArgs e) { }

        /// <summary>
        /// Frames reach the screen only through this call, not through a device present as in XNA;
        /// when sizes differ, the back buffer is stretched over the client area.
        /// </summary>
        internal void Blit(System.Drawing.Bitmap back)
        {
            if (!IsHandleCreated || !Visible) return;
            using (System.Drawing.Graphics g = CreateGraphics())
                if (back.Size == ClientSize) g.DrawImageUnscaled(back, 0, 0);
                else g.DrawImage(back, ClientRectangle);
        }
    }
}
