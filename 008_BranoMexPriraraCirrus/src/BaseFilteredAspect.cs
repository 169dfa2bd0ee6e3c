/*
 * Decides whether an element should be processed by turning it into a text signature and testing
 * that signature against the case-insensitive patterns in Include and Exclude. ShouldProcessMember
 * builds the signature and compiles the patterns through LoadRegex the first time it needs them.
 * The compiled arrays and a reusable StringBuilder are kept on the instance between calls. A
 * signature must match at least one include pattern, unless there are none, and must match no
 * exclude pattern.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    public class BaseFilteredAspect : Attribute, IAspectFilter, IBaseAspect
    {
        private String[] fInclude;
        private String[] fExclude;

        /// <summary>
        /// Stays null until LoadRegex runs. ShouldProcessMember treats null as "not yet compiled".
        /// </summary>
        private Regex[] FIncludeRegex;
        private Regex[] FExcludeRegex;
        /// <summary>
        /// Reused by every method and property signature and emptied by setting Length to 0 rather
        /// than being reallocated.
        /// </summary>
        private StringBuilder sb;

        public BaseFilteredAspect()
        {
        }

        /// <summary>
        /// Setting Include or Exclude does not recompile patterns that are already cached. Call
        /// LoadRegex again after changing them.
        /// </summary>
        public String[] Include
        {
            get
            {
                return this.fInclude;
            }
            set
            {
                this.fInclude = value;
            }
        }

        public String[] Exclude
        {
            get
            {
                return this.fExclude;
            }
            set
            {
                this.fExclude = value;
            }
        }

        public virtual Boolean ShouldProcessMember(IElementDefinition aMember)
        {
            String s;
            // Kinds not listed here return false before any pattern is tested, so they are never
            // processed.
            switch (aMember.ElementKind)
            {
                case ElementKind.Constant:
                    // A constant Max in type N.T gives "Constant:N.T..Max". Fields and events
                    // follow the same Owner..Name form with their own prefix.
                    s = "Constant:" + ((IMemberDefinition)(Object)aMember).Owner.Fullname + ".." + ((IMemberDefinition)(Object)aMember).Name;
                    break;
                case ElementKind.Field:
                    s = "Field:" + ((IMemberDefinition)(Object)aMember).Owner.Fullname + ".." + ((IMemberDefinition)(Object)aMember).Name;
                    break;
                case ElementKind.Event:
                    s = "Event:" + ((IMemberDefinition)(Object)aMember).Owner.Fullname + ".." + ((IMemberDefinition)(Object)aMember).Name;
                    break;
                case ElementKind.Method:
                    if (sb == null) sb = new StringBuilder();
                    else sb.Length = 0;
                    var md = (IMethodDefinition)(Object)aMember;
                    sb.Append("Method:");
                    sb.Append(md.Owner.Fullname);
                    sb.Append("..");
                    sb.Append(md.Name);
                    // A method with no parameters gets no parentheses, e.g. "Method:N.T..Run".
                    // Patterns meant to match parameter lists must allow for that.
                    if (md.ParameterCount > 0)
                    {
                        sb.Append("(");
                        for (var i = 0; i < md.ParameterCount; i++)
                        {
                            if (i > 0) sb.Append(",");
                            // Ref parameters are written as "var " and out parameters as "out ",
                            // so Run(ref System.Int32, out System.String) becomes
                            // "Method:N.T..Run(var System.Int32,out System.String)".
                            switch (((IMethod)md).GetParameter(i).Mode)
                            {
                                case ParameterModifier.Out:
                                    sb.Append("out ");
                                    break;
                                case ParameterModifier.Ref:
                                    sb.Append("var ");
                                    break;
                            }
                            // A parameter with no type adds only its modifier, if it has one,
                            // between the commas.
                            if (((IMethod)md).GetParameter(i).Type != null)
                                sb.Append(((IMethod)md).GetParameter(i).Type.Fullname);
                        }
                        sb.Append(")");
                    }
                    s = sb.ToString();
                    break;
                case ElementKind.Property:
                    if (sb == null) sb = new StringBuilder();
                    else sb.Length = 0;
                    var pd = (IPropertyDefinition)(Object)aMember;
                    sb.Append("Property:");
                    sb.Append(pd.Owner.Fullname);
                    sb.Append("..");
                    sb.Append(pd.Name);
                    // Indexed properties list their parameters in square brackets, e.g.
                    // "Property:N.T..Item[System.Int32]".
                    if (pd.ParameterCount > 0)
                    {
                        sb.Append("[");
                        for (var i = 0; i < pd.ParameterCount; i++)
                        {
                            if (i > 0) sb.Append(",");
                            switch (pd.GetParameter(i).Mode)
                            {
                                case ParameterModifier.Out:
                                    sb.Append("out ");
                                    break;
                                case ParameterModifier.Ref:
                                    sb.Append("var ");
                                    break;
                            }
                            if (pd.GetParameter(i).Type != null)
                                sb.Append(pd.GetParameter(i).Type.Fullname);
                        }
                        sb.Append("]");
                    }
                    s = sb.ToString();
                    break;
                case ElementKind.Type:
                    // A type is matched on its full name alone, e.g. "Type:N.T".
                    s = "Type:" + ((IType)(Object)aMember).Fullname;
                    break;
                default:
                    return false;
            }
            // Only the include array is checked, but LoadRegex fills both arrays, so FExcludeRegex
            // is non-null from here on.
            if (FIncludeRegex == null) LoadRegex();
            // With no include patterns, every signature passes this stage.
            if (FIncludeRegex.Length > 0)
            {
                Boolean lMatches = false;
                for (global::System.Int32 i = 0; i < FIncludeRegex.Length; i++) if (FIncludeRegex[i].IsMatch(s))
                    {
                        lMatches = true;
                        break;
                    }
                
                if (!lMatches) return false;
            }
            // Exclusion is tested after inclusion, so a signature that matches both lists is
            // rejected.
            for (int i = 0; i < FExcludeRegex.Length; i++) if (FExcludeRegex[i].IsMatch(s)) return false;
            return true;
        }

        /// <summary>
        /// Compiles every Include and Exclude string into a case-insensitive Regex. A null or empty
        /// list becomes an empty array. The Regex constructor throws ArgumentException on an
        /// invalid pattern. Calling this again replaces both cached arrays.
        /// </summary>
        public void LoadRegex()
        {
            if ((fInclude == null) || (fInclude.Length == 0))
            {
                FIncludeRegex = new Regex[0];
            }
            else
            {
                FIncludeRegex = new Regex[fInclude.Length];
                for (int i = 0; i < fInclude.Length; i++)
                    FIncludeRegex[i] = new Regex(fInclude[i], RegexOptions.IgnoreCase);
            }
            if ((fExclude == null) || (fExclude.Length == 0))
            {
                FExcludeRegex = new Regex[0];
            }
            else
            {
                FExcludeRegex = new Regex[fExclude.Length];
                for (int i = 0; i < fExclude.Length; i++)
                    FExcludeRegex[i] = new Regex(fExclude[i], RegexOptions.IgnoreCase);
            }
        }
    }
}
