/*
 * Processes pending dispatcher work on the calling thread by running a nested frame until a queued
 * callback ends it.
 */
using System;
using System.Windows.Threading;

namespace CDCD_JasonSerielData
{
    public static class AppEvents
    {
        /// <summary>
        /// 处理界面上等待中的消息（重绘等）
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // Background priority ranks below rendering and input, so all work queued above it
            // runs before the frame is released.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Func<object, object>(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
