namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties
{
    using System;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Threading;

    [GeneratedCode("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.4.0.0"), DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager _resourceManager;
        private static object _internalSyncObject;
        private static CultureInfo _resourceCulture;

        public Resources()
        {
        }

        public static object InternalSyncObject
        {
            get
            {
                if (object.ReferenceEquals(_internalSyncObject, null))
                {
                    Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                return _internalSyncObject;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    Monitor.Enter(InternalSyncObject);
                    try
                    {
                        if (object.ReferenceEquals(_resourceManager, null))
                        {
                            Interlocked.Exchange<ResourceManager>(ref _resourceManager, new ResourceManager("BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources", typeof(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources).Assembly));
                        }
                    }
                    finally
                    {
                        Monitor.Exit(InternalSyncObject);
                    }
                }
                return _resourceManager;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get => 
                _resourceCulture;
            set
            {
                _resourceCulture = value;
            }
        }

        public static string msgEEArrayElementCountMismatch =>
            ResourceManager.GetString("msgEEArrayElementCountMismatch", _resourceCulture);

        public static string msgEECannotCAllInstanceMembersOnTypes =>
            ResourceManager.GetString("msgEECannotCAllInstanceMembersOnTypes", _resourceCulture);

        public static string msgEECannotCallInstanceMemberXOnStaticType =>
            ResourceManager.GetString("msgEECannotCallInstanceMemberXOnStaticType", _resourceCulture);

        public static string msgEEClosingParenthesisExpected =>
            ResourceManager.GetString("msgEEClosingParenthesisExpected", _resourceCulture);

        public static string msgEECommaExpected =>
            ResourceManager.GetString("msgEECommaExpected", _resourceCulture);

        public static string msgEEComplexValue =>
            ResourceManager.GetString("msgEEComplexValue", _resourceCulture);

        public static string msgEECouldNotEvaluate =>
            ResourceManager.GetString("msgEECouldNotEvaluate", _resourceCulture);

        public static string msgEECurrentException =>
            ResourceManager.GetString("msgEECurrentException", _resourceCulture);

        public static string msgEEEmptyArray =>
            ResourceManager.GetString("msgEEEmptyArray", _resourceCulture);

        public static string msgEEEndOfExpressionExpected =>
            ResourceManager.GetString("msgEEEndOfExpressionExpected", _resourceCulture);

        public static string msgEEException =>
            ResourceManager.GetString("msgEEException", _resourceCulture);

        public static string msgEEFunctionEvaluationAborted =>
            ResourceManager.GetString("msgEEFunctionEvaluationAborted", _resourceCulture);

        public static string msgEEIdentifierExpected =>
            ResourceManager.GetString("msgEEIdentifierExpected", _resourceCulture);

        public static string msgEEIndexOutOfRange =>
            ResourceManager.GetString("msgEEIndexOutOfRange", _resourceCulture);

        public static string msgEEIntegerExpectedForArrayIndex =>
            ResourceManager.GetString("msgEEIntegerExpectedForArrayIndex", _resourceCulture);

        public static string msgEEInvalidArray =>
            ResourceManager.GetString("msgEEInvalidArray", _resourceCulture);

        public static string msgEEInvalidCast =>
            ResourceManager.GetString("msgEEInvalidCast", _resourceCulture);

        public static string msgEEInvalidCode =>
            ResourceManager.GetString("msgEEInvalidCode", _resourceCulture);

        public static string msgEEInvalidConversion =>
            ResourceManager.GetString("msgEEInvalidConversion", _resourceCulture);

        public static string msgEEInvalidIntegerValue =>
            ResourceManager.GetString("msgEEInvalidIntegerValue", _resourceCulture);

        public static string msgEEInvalidOperation =>
            ResourceManager.GetString("msgEEInvalidOperation", _resourceCulture);

        public static string msgEEMethodDoesNotHaveAResult =>
            ResourceManager.GetString("msgEEMethodDoesNotHaveAResult", _resourceCulture);

        public static string msgEENone =>
            ResourceManager.GetString("msgEENone", _resourceCulture);

        public static string msgEENonPublicMembers =>
            ResourceManager.GetString("msgEENonPublicMembers", _resourceCulture);

        public static string msgEENoOverloadForXWithTheseParameters =>
            ResourceManager.GetString("msgEENoOverloadForXWithTheseParameters", _resourceCulture);

        public static string msgEENoOverloadWithThisName =>
            ResourceManager.GetString("msgEENoOverloadWithThisName", _resourceCulture);

        public static string msgEEOpeningParenthesisExpected =>
            ResourceManager.GetString("msgEEOpeningParenthesisExpected", _resourceCulture);

        public static string msgEESelfUnavailable =>
            ResourceManager.GetString("msgEESelfUnavailable", _resourceCulture);

        public static string msgEESideEffectsError =>
            ResourceManager.GetString("msgEESideEffectsError", _resourceCulture);

        public static string msgEEStaticMemebers =>
            ResourceManager.GetString("msgEEStaticMemebers", _resourceCulture);

        public static string msgEESyntaxError =>
            ResourceManager.GetString("msgEESyntaxError", _resourceCulture);

        public static string msgEEUnknown =>
            ResourceManager.GetString("msgEEUnknown", _resourceCulture);

        public static string msgEEUnknownIdentifier =>
            ResourceManager.GetString("msgEEUnknownIdentifier", _resourceCulture);

        public static string msgEEUnknownType =>
            ResourceManager.GetString("msgEEUnknownType", _resourceCulture);

        public static string msgEEUnknownValue =>
            ResourceManager.GetString("msgEEUnknownValue", _resourceCulture);

        public static string msgEEValue =>
            ResourceManager.GetString("msgEEValue", _resourceCulture);

        public static string msgEEArrayElementCountMismatchFormat(object p0, object p1) => 
            string.Format(_resourceCulture, ResourceManager.GetString("msgEEArrayElementCountMismatch", _resourceCulture), new object[] { p0, p1 });

        public static string msgEECannotCallInstanceMemberXOnStaticTypeFormat(object p0) => 
            string.Format(_resourceCulture, ResourceManager.GetString("msgEECannotCallInstanceMemberXOnStaticType", _resourceCulture), new object[] { p0 });

        public static string msgEEInvalidCodeFormat(object p0) => 
            string.Format(_resourceCulture, ResourceManager.GetString("msgEEInvalidCode", _resourceCulture), new object[] { p0 });

        public static string msgEENoOverloadForXWithTheseParametersFormat(object p0) => 
            string.Format(_resourceCulture, ResourceManager.GetString("msgEENoOverloadForXWithTheseParameters", _resourceCulture), new object[] { p0 });

        public static string msgEEUnknownIdentifierFormat(object p0) => 
            string.Format(_resourceCulture, ResourceManager.GetString("msgEEUnknownIdentifier", _resourceCulture), new object[] { p0 });

        public class ResourceKeys
        {
            public const string ArrayElementCountMismatch = "msgEEArrayElementCountMismatch";
            public const string CannotCAllInstanceMembersOnTypes = "msgEECannotCAllInstanceMembersOnTypes";
            public const string CannotCallInstanceMemberXOnStaticType = "msgEECannotCallInstanceMemberXOnStaticType";
            public const string ClosingParenthesisExpected = "msgEEClosingParenthesisExpected";
            public const string CommaExpected = "msgEECommaExpected";
            public const string ComplexValue = "msgEEComplexValue";
            public const string CouldNotEvaluate = "msgEECouldNotEvaluate";
            public const string CurrentException = "msgEECurrentException";
            public const string EmptyArray = "msgEEEmptyArray";
            public const string EndOfExpressionExpected = "msgEEEndOfExpressionExpected";
            public const string Exception = "msgEEException";
            public const string FunctionEvaluationAborted = "msgEEFunctionEvaluationAborted";
            public const string IdentifierExpected = "msgEEIdentifierExpected";
            public const string IndexOutOfRange = "msgEEIndexOutOfRange";
            public const string IntegerExpectedForArrayIndex = "msgEEIntegerExpectedForArrayIndex";
            public const string InvalidArray = "msgEEInvalidArray";
            public const string InvalidCast = "msgEEInvalidCast";
            public const string InvalidCode = "msgEEInvalidCode";
            public const string InvalidOperation = "msgEEInvalidOperation";
            public const string InvalidConversion = "msgEEInvalidConversion";
            public const string InvalidIntegerValue = "msgEEInvalidIntegerValue";
            public const string MethodDoesNotHaveAResult = "msgEEMethodDoesNotHaveAResult";
            public const string None = "msgEENone";
            public const string NonPublicMembers = "msgEENonPublicMembers";
            public const string NoOverloadForXWithTheseParameters = "msgEENoOverloadForXWithTheseParameters";
            public const string NoOverloadWithThisName = "msgEENoOverloadWithThisName";
            public const string OpeningParenthesisExpected = "msgEEOpeningParenthesisExpected";
            public const string SelfUnavailable = "msgEESelfUnavailable";
            public const string SideEffectsError = "msgEESideEffectsError";
            public const string StaticMemebers = "msgEEStaticMemebers";
            public const string SyntaxError = "msgEESyntaxError";
            public const string Unknown = "msgEEUnknown";
            public const string UnknownIdentifier = "msgEEUnknownIdentifier";
            public const string UnknownType = "msgEEUnknownType";
            public const string UnknownValue = "msgEEUnknownValue";
            public const string Value = "msgEEValue";

            public ResourceKeys()
            {
            }
        }
    }
}
