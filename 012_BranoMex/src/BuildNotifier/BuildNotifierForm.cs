/*
 * A hidden form that relays notifications from an ItemKind source. Create subscribes OnNotify to
 * the source's Notify event. Each notification stores the latest sender and payload, then Dispatch
 * calls the synchronous callback on the raising thread and posts the asynchronous callback to the
 * form's thread through BeginInvoke. Disconnect undoes the subscription and releases the window.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyntaxTree;

namespace BuildNotifier
{
   [StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
   public partial class BuildNotifierForm : Form
   {
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
            components.Dispose();
         base.Dispose(disposing);
      }

      /// <summary>
      /// The constructor is private, so instances come only from Create.
      /// </summary>
      private BuildNotifierForm(ItemKind source, ProgressHandler asyncHandler, ProgressHandler handler, int delay)
      {
         components = null;
         InitializeComponent();
         notifier = source;
         // The source's event holds a delegate to this form, which keeps the form reachable until
         // Disconnect removes the handler.
         notifier.Notify += OnNotify;
         asyncCallback = asyncHandler;
         callback = handler;
         // BeginInvoke needs a window handle, and the form is never shown, so the handle is
         // created here. Without it, posting the async callback would throw.
         CreateHandle();
      }
      private Object lastSender;
      private void OnNotify(object sender, ProgressPayload payload)
      {
        // Only the latest notification is kept. BeginInvoke captures the values at the moment it
        // is posted, so each async call sees the pair from its own notification.
        lastPayload = payload;
        lastSender = sender;
        Dispatch();
      }

      private void Dispatch()
         {
            // The synchronous callback runs first. An exception from it skips posting the async
            // callback, and the empty catch swallows every exception.
            try
            {
               if (callback != null)
                  callback(lastSender, lastPayload);
               if (asyncCallback != null)
                  this.BeginInvoke(asyncCallback, this.lastSender, this.lastPayload);
            }
            catch
            {
            }
         }
      /// <summary>
      /// The delay argument is accepted but the constructor does not read it.
      /// </summary>
      public static BuildNotifierForm Create(ItemKind source, ProgressHandler asyncHandler, [DefaultParameterValue(null)]ProgressHandler handler, [DefaultParameterValue(0)]int delay)
      {
         return new BuildNotifierForm(source, asyncHandler, handler, delay);
      }

      public void Disconnect()
      {
         // After this the source no longer calls OnNotify, so no new async posts come from this
         // form. The synchronous callback field is left as it is.
         asyncCallback = null;
         notifier.Notify -= OnNotify;
         this.DestroyHandle();
         this.Close();
      }

      private System.ComponentModel.Container components;

      private void InitializeComponent()
      {
         this.ClientSize = new System.Drawing.Size(292, 273);
         this.Size = new System.Drawing.Size(300, 300);
         this.Name = "CodeModelBuildNotifier";
         this.Text = "CodeModelBuildNotifier";
      }
   }
}
