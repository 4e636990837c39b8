// Stand-in for the host's API, written from this project's calls.
using System;
using System.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace WPFCustomControls.FloatingFrame
{
    /// <summary>
    /// Window showing a ribbon panel outside the ribbon. The panel counts as floating while the
    /// frame shows it; FrameClosed is raised once the frame has closed.
    /// </summary>
    public class MaxFloatingFrame : RibbonPanelFrame
    {
        private RibbonPanel mPanel;
        private bool mIsClosed;

        public event EventHandler FrameClosed;

        /// <summary>
        /// Shows the frame with the given panel in it; a null panel shows nothing.
        /// </summary>
        public void ShowPanels(RibbonPanel panel)
        {
            if (panel == null || mIsClosed)
                return;

            mPanel = panel;
            mPanel.IsFloating = true;
            Content = panel;
            Show();
        }

        /// <summary>
        /// Closes the frame; closing an already closed frame does nothing.
        /// </summary>
        public void CloseFrame()
        {
            if (!mIsClosed)
                Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            mIsClosed = true;
            if (mPanel != null)
            {
                mPanel.IsFloating = false;
                mPanel = null;
            }
            Content = null;
            base.OnClosed(e);

            EventHandler handler = FrameClosed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
