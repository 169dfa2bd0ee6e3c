/*
 * A message event that adds nothing to BuildEvent. Its constructor is protected, so only derived
 * types can create one.
 */
using System;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio.Build
{
    [StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
	[Serializable()]
   public class BuildMessageEvent : BuildEvent
   {

      protected BuildMessageEvent(string message, string helpKeyword, string senderName, DateTime timestamp, int threadId) : base(message, helpKeyword, senderName, timestamp, threadId)
      {
      }
   }
}
