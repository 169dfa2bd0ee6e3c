/*
 * Two command-line helpers for tasks. BuildArgs joins an optional single value and a list of items
 * behind a switch, returning null when there is nothing to pass. MakeRelativePath turns one rooted
 * path into a path relative to another, with both paths compared as file URIs.
 */
using System;
using Microsoft.Build.Framework;
using System.Runtime.InteropServices;
using System.IO;

namespace TwineCompile.Ref.Common
{
    [ComVisible(false)]
    public class Utils
    {
        /// <summary>
        /// Build an argument for an option command-line switch.
        /// </summary>
        /// <param name="PassedArg"></param>
        /// <param name="itemlist"></param>
        /// <param name="sw"></param>
        /// <returns>string</returns>
        public static string BuildArgs(object PassedArg,ITaskItem[] itemlist,string sw)
        {
            string combinedItems = null;

            // With switch "-I", items a and b and PassedArg "x", the result is "-Ix;a;b". Without
            // PassedArg it is "-Ia;b".
            if (itemlist != null && itemlist.Length > 0)
            {
                foreach (ITaskItem t in itemlist)
                {
                    if (combinedItems == null)
                    {
                        combinedItems= t.ToString();
                    }
                    else
                    {
                        combinedItems = combinedItems + ";" + t.ToString();
                    }

                }
                if (PassedArg!=null)
                    return sw + PassedArg.ToString() + ";" + combinedItems;
                else
                {
                    if (combinedItems == null)
                        return null;
                    else
                        return sw + combinedItems;
                }
            }
            else
            {
                // With no items, a null or empty PassedArg gives null rather than a bare switch.
                if (PassedArg != null && !PassedArg.ToString().Equals(""))
                    return sw + PassedArg.ToString();
                else
                    return null;
            }
        }

        /// <summary>
        /// Makes a path relative
        /// </summary>
        /// <param name="to"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        public static string MakeRelativePath(string to, string from)
        {
            // Cannot have quotes in a path
            to = to.Replace("\"", "");
            from = from.Replace("\"", "");
            
            // If either path is relative, `to` is returned unchanged apart from the removed
            // quotes.
            if (Path.IsPathRooted(to) && Path.IsPathRooted(from))
            {
                // One builder is reused, so toUri must be taken before the path is switched to
                // from.
                UriBuilder b = new UriBuilder(Uri.UriSchemeFile, "");
                b.Path = to;
                Uri toUri = b.Uri;
                b.Path = from;
                // From "C:\a\b\" to "C:\a\c\d.txt" gives "..\c\d.txt". Without the trailing
                // backslash, b is treated as a file inside C:\a and the result is "c\d.txt".
                return (b.Uri.MakeRelativeUri(toUri).ToString().Replace("/", "\\"));
            }
            else
                return to;
        }
    }
}
