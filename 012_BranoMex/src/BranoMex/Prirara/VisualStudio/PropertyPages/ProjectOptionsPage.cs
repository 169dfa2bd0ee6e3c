/*
 * Base property page that accepts only objects implementing IPriraraProjectNodeProperties and
 * stores them in projectNode, which derived pages read when binding controls and write when
 * applying changes.
 */
namespace BranoMex.Prirara.VisualStudio.PropertyPages
{
    using System.Reflection;
    using System.Runtime.InteropServices;
    using BranoMex.Prirara.VisualStudio.Utilities;

    [ComVisible(true), Obfuscation(Exclude=true)]
    public class ProjectOptionsPage : PropertyPage
    {
        /// <summary>
        /// Stays null until SetObject first accepts an object.
        /// </summary>
        protected IPriraraProjectNodeProperties projectNode;

        protected override bool SetObject(object obj)
        {
            if (obj is IPriraraProjectNodeProperties)
            {
                projectNode = (IPriraraProjectNodeProperties)obj;
                return true;
            }
            // Returning false rejects objects lacking IPriraraProjectNodeProperties, leaving
            // projectNode unchanged.
            return false;
        }

        public ProjectOptionsPage()
        {
        }
    }
}
