/*
 * Receives text messages, either alone or paired with a title string.
 */
using System.Timers;

namespace Eco.Logging
{
    public interface IMessageDisplay
    {
        void AddMessage(string message);
        void AddMessage(string title, string message);
    }

}
