/*
 * Shows a borderless WebBrowserWindow over the screen area of this canvas so a browser looks
 * embedded in the WPF layout. ShowBrowser creates that window, makes the host Window its owner and
 * hooks the host's message handling. On move, paint and sizing messages, render_web moves and
 * resizes the browser window to match the canvas. HideBrowser removes the hook, disposes the
 * browser and closes its window, and the finalizer queues HideBrowser on the dispatcher.
 * ShowBrowser needs the canvas to already sit in a window's visual tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;



namespace EvsaNia.Web
{
    public class EmbedBrowser : Canvas
    {
        private const int WM_MOVE = 0x0003;
        private const int WM_PAINT = 0x000F;
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int WM_MOVING = 0x0216;
        private const int WM_ENTERSIZEMOVE = 0x0231;
        private const int WM_EXITSIZEMOVE = 0x0232;

        public bool IsShow {
            get
            {
                return show;
            }
        }
        public WebBrowser webBrowser
        {
            get
            {
                // Null until ShowBrowser runs and again after HideBrowser.
                return (webWindow == null) ? null : this.webWindow.webBrowser;
            }
        }
        private WebBrowserWindow webWindow = null;
        private bool show = false;
        private Window window;
        private HwndSource hwndSource;
        private HwndSourceHook hook;

        public EmbedBrowser()
        : base()
        {
         
        }


        ~EmbedBrowser()
        {
            this.Dispatcher.BeginInvoke(new Action(HideBrowser));
        }



        /// <summary>
        /// Returns zero and never sets handled, so WPF still processes every message after the
        /// browser window has been repositioned.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
           
            switch (msg)
            {
                case WM_MOVE:
                case WM_PAINT:
                case WM_GETMINMAXINFO:
                case WM_MOVING:
                case WM_ENTERSIZEMOVE:
                case WM_EXITSIZEMOVE:
                    render_web();
                    break;
            }
            return IntPtr.Zero;
        }

        public void ShowBrowser()
        {
            // Further calls while shown do nothing, so only one browser window and one hook exist
            // at a time.
            if (!this.show)
            {
                this.window = Window.GetWindow(this);
                this.webWindow = new WebBrowserWindow();
              
                // Without an HwndSource no hook is added, and the browser window then gets its
                // position only once, from the call at the end.
                this.hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                if (this.hwndSource != null)
                {
                    this.hook = new HwndSourceHook(WndProc);
                    this.hwndSource.AddHook(this.hook);
                }
                
                // An owned window stays above its owner and is minimized and closed with it.
                this.webWindow.Owner = this.window;
                this.webWindow.Show();
                this.show = true;
                this.render_web();
            }
        }


        private void render_web()
        {
            if (this.show)
            {
                // The canvas origin in window coordinates plus the window's Left and Top gives the
                // screen position; a window at (100,50) with the canvas at (20,30) inside puts the
                // browser at (120,80).
                Point p = this.TransformToAncestor(window).Transform(new Point(0, 0));
                this.webWindow.Left = window.Left + p.X;
                this.webWindow.Top = window.Top + p.Y;
                this.webWindow.Width = this.ActualWidth;
                this.webWindow.Height = this.ActualHeight;
            }
        }


        public void HideBrowser()
        {
        
            // Each step checks for null, so this also runs when the browser was never shown or was
            // already hidden.
            if (this.hwndSource != null)
                this.hwndSource.RemoveHook(this.hook);
            if (this.webWindow != null)
            {
                this.webWindow.webBrowser.Dispose();
                this.webWindow.Close();
                this.webWindow = null;
            }
            this.show = false;
        }
      
      
    }
}
