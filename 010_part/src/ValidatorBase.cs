/*
 * Holds the shared state and helper logic of an abstract validator built on overload resolution:
 * settings properties, a message list, operator and conversion binding, writability checks and
 * custom-attribute serialization. Every message passes through AddMessage, which raises
 * MessageReceived with a clone and then stores the original in Messages; AddRejection alone
 * consults SuppressedCodes and AbortOnRejection. RequiresValidation and ExpandReference have side
 * effects: they mark fields Final, change method kinds, add mirror parameters to nested methods
 * and report rejections. BindBinaryOperator and BindUnaryOperator replace the caller's result
 * expression with a CallNode chosen through FindBestMatch, then run the arguments through
 * ConvertConstantToType via ApplyArgumentConversions. EncodeToBytes, WriteAssemblyEntry,
 * WriteAttributes and WriteTypeCode write attribute values into memory streams and report
 * InvalidAttributeArgument or ConstantExpected when a value cannot be written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Compiler;
using Metadata;
using FrontEnd;
using CodeModel;

namespace CoreModel;

public abstract partial class ValidatorBase: OverloadResolver, IDisposable {
	/// <summary>
	/// Subclasses supply this; each Add helper here calls it after setting the code and before
	/// setting the text, so every stored or raised message carries a position taken from location.
	/// </summary>
	protected internal abstract void SetMessageTokPos(CompilerMessage message, SourceLocation location);
	
	/// <summary>
	/// Left to subclasses; value is passed by ref, so an implementation may replace the expression
	/// it is given.
	/// </summary>
	internal abstract bool TryBindValue(MethodDefinition method, ref ExpressionNode value, TypeReference type);
	
	private bool reportErrors;
	public bool ReportErrors {
		get {
			return this.reportErrors;
		}
		set {
			this.reportErrors = value;
		}
	}
	
	private bool stopOnFirstError;
	public bool StopOnFirstError {
		get {
			return this.stopOnFirstError;
		}
		set {
			this.stopOnFirstError = value;
		}
	}
	
	private ValidationOptions options;
	public ValidationOptions Options {
		get {
			return this.options;
		}
		set {
			this.options = value;
		}
	}
	
	private bool isCompleted;
	public bool IsCompleted {
		get {
			return this.isCompleted;
		}
		set {
			this.isCompleted = value;
		}
	}
	
	private TypeResolver resolver;
	public TypeResolver Resolver {
		get {
			return this.resolver;
		}
		set {
			this.resolver = value;
		}
	}
	
	private AttributeList source;
	public AttributeList Source {
		get {
			return this.source;
		}
		set {
			this.source = value;
		}
	}
	
	internal int NestingDepth;
	
	private AttributeList target;
	public AttributeList Target {
		get {
			return this.target;
		}
		set {
			this.target = value;
		}
	}
	
	private string scopeName;
	public string ScopeName {
		get {
			return this.scopeName;
		}
		set {
			this.scopeName = value;
		}
	}
	
	/// <summary>
	/// On by default, with the class and method names defaulting to System.Diagnostics.Debug and
	/// Assert.
	/// </summary>
	private bool assertEnabled = true;
	public bool AssertEnabled {
		get {
			return this.assertEnabled;
		}
		set {
			this.assertEnabled = value;
		}
	}
	
	private string assertClassName = "System.Diagnostics.Debug";
	public string AssertClassName {
		get {
			return this.assertClassName;
		}
		set {
			this.assertClassName = value;
		}
	}
	
	private string assertMethodName = "Assert";
	public string AssertMethodName {
		get {
			return this.assertMethodName;
		}
		set {
			this.assertMethodName = value;
		}
	}
	
	/// <summary>
	/// Handlers receive the result of message.Clone(), not the instance that AddMessage stores in
	/// Messages.
	/// </summary>
	public event MessageHandler MessageReceived;
	
	/// <summary>
	/// When true, every rejection that passes the suppression check in AddRejection also sets
	/// HasFatalError; diagnostics, warnings and notes never do.
	/// </summary>
	private bool abortOnRejection;
	public bool AbortOnRejection {
		get {
			return this.abortOnRejection;
		}
		set {
			this.abortOnRejection = value;
		}
	}
	
	/// <summary>
	/// Null means nothing is suppressed; otherwise IsSuppressed looks up a message's Code() here
	/// with Array.IndexOf, which needs an exact match.
	/// </summary>
	private string[] suppressedCodes;
	public string[] SuppressedCodes {
		get {
			return this.suppressedCodes;
		}
		set {
			this.suppressedCodes = value;
		}
	}
	
	/// <summary>
	/// Internal code can write this field directly, which is the only way to lower it again,
	/// because the property setter can only raise it.
	/// </summary>
	internal bool fatalFlag;
	public bool HasFatalError {
		get {
			return this.fatalFlag;
		}
		
		// Assigning false is ignored, so once a fatal error is flagged it stays set; Clear does
		// not reset it either.
		set {
			if (value) {
				this.fatalFlag = true;
			}
		}
	}
	
	private bool traceEnabled;
	public bool TraceEnabled {
		get {
			return this.traceEnabled;
		}
		set {
			this.traceEnabled = value;
		}
	}
	
	/// <summary>
	/// Created once and exposed without a setter, so every caller reads and changes the same
	/// dictionary.
	/// </summary>
	private Dictionary<string, NamespaceDocumentation> resultCache = new Dictionary<string, NamespaceDocumentation>();
	public Dictionary<string, NamespaceDocumentation> ResultCache {
		get {
			return this.resultCache;
		}
	}
	
	private ContextInfo context;
	public ContextInfo Context {
		get {
			return this.context;
		}
		set {
			this.context = value;
		}
	}
	
	/// <summary>
	/// Holds CompilerMessage instances; GetMessage casts on read, so anything else placed here
	/// throws there. Subclasses that add to it directly bypass MessageReceived.
	/// </summary>
	protected internal ArrayList Messages = new ArrayList();
	
	protected ValidatorBase() {
	}
	
	/// <summary>
	/// The base version returns an empty string for any value, null included.
	/// </summary>
	public virtual string ValueToString(ExpressionNode value) {
		return "";
	}
	
	/// <summary>
	/// Empties only the type-name cache and the message list; fatalFlag, IsCompleted, ResultCache
	/// and the settings keep their values.
	/// </summary>
	public virtual void Clear() {
		this.typesByName.Clear();
		this.Messages.Clear();
	}
	
	/// <summary>
	/// Handlers run before the message is stored, so a handler that calls GetMessageCount sees the
	/// count without this message. With no handlers no clone is made.
	/// </summary>
	protected internal virtual void AddMessage(CompilerMessage message) {
		if (this.MessageReceived != null) {
			CompilerMessage copy = message.Clone();
			this.MessageReceived(copy);
		}
		this.Messages.Add(message);
	}
	
	/// <summary>
	/// Always stored and raised, whatever SuppressedCodes and AbortOnRejection say; the stored
	/// instance is returned.
	/// </summary>
	public ErrorMessage AddDiagnostic(SourceLocation location, OpCode code, string text) {
		ErrorMessage message = new ErrorMessage();
		message.ErrorCode = code;
		this.SetMessageTokPos(message, location);
		message.Text = text;
		this.AddMessage(message);
		return message;
	}
	
	/// <summary>
	/// True only when SuppressedCodes is non-null and contains message.Code(); a null list or a
	/// missing code gives false.
	/// </summary>
	public bool IsSuppressed(CompilerMessage message) {
		if (this.suppressedCodes == null) {
			return false;
		}
		return !(Array.IndexOf(this.suppressedCodes, message.Code()) == -1);
	}
	
	/// <summary>
	/// Built like AddDiagnostic, but a suppressed rejection is neither stored nor raised and never
	/// sets the fatal flag. The built message is returned in both cases, so a non-null return does
	/// not mean it was recorded.
	/// </summary>
	public ErrorMessage AddRejection(SourceLocation location, OpCode code, string text) {
		ErrorMessage message = new ErrorMessage();
		message.ErrorCode = code;
		this.SetMessageTokPos(message, location);
		message.Text = text;
		if (!this.IsSuppressed(message)) {
			if (this.abortOnRejection) {
				this.HasFatalError = true;
			}
			this.AddMessage(message);
		}
		return message;
	}
	
	/// <summary>
	/// Always stored; the code goes into WarningKind as an ElementType value and is not checked
	/// against SuppressedCodes.
	/// </summary>
	public CompilerWarning AddWarning(SourceLocation location, ElementType code, string text) {
		CompilerWarning message = new CompilerWarning();
		message.WarningKind = code;
		this.SetMessageTokPos(message, location);
		message.Text = text;
		this.AddMessage(message);
		return message;
	}
	
	/// <summary>
	/// Always stored; the code goes into Kind as a SignatureFlags value and is not checked against
	/// SuppressedCodes.
	/// </summary>
	public HintMessage AddNote(SourceLocation location, SignatureFlags code, string text) {
		HintMessage message = new HintMessage();
		message.Kind = code;
		this.SetMessageTokPos(message, location);
		message.Text = text;
		this.AddMessage(message);
		return message;
	}
	
	/// <summary>
	/// The index is not checked here; ArrayList throws for an index outside 0 to GetMessageCount()
	/// minus one.
	/// </summary>
	public CompilerMessage GetMessage(int index) {
		return (CompilerMessage)this.Messages[index];
	}
	
	public int GetMessageCount() {
		return this.Messages.Count;
	}
	
	public ExpressionNode ExpandReference(MethodDefinition method, MethodDefinition scope, ExpressionNode expression, bool capture) {
		// Walks outward from method to scope, adding a parameter in each nested method that mirrors
		// the outer variable (after its declared ones; each call passes it, ProcessMemberChanges),
		// and returns a load of that parameter. It returns null when capture needs
		// a read-only (resolved) variable.
		SymbolDefinition symbol;
		ExpressionNode result;
		// When method and scope coincide the variable is already reachable here, so the expression
		// comes back unchanged unless capture requests the by-reference promotion walk.
		if (method == scope) {
			result = expression;
			if (capture) {
				// Each pass marks a mirror as captured by reference and moves to the enclosing
				// method. The walk stops at a local, a declared parameter or one already marked. A
				// resolved (read-only) mirror gives null.
				while (scope != null) {
					if (expression.ValueKind != ValueKind.Argument) {
						return result;
					}
					symbol = scope.Parameters[((ArgumentLoad)expression).Index];
					if (symbol.Resolution == null) {
						return result;
					}
					if (symbol.Resolution.IsResolved) {
						return null;
					}
					if (symbol.Resolution.IsAmbiguous) {
						return result;
					}
					// IsAmbiguous serves as the "already captured" marker, which is why a second
					// walk over the same chain stops at the check just above.
					symbol.Resolution.IsAmbiguous = true;
					symbol.Mode = ParameterMode.Var;
					scope = scope.Parent;
					expression = symbol.Resolution.Target;
				}
			}
			return result;
		}
		// Recursion first makes the variable reachable in method's parent. With S containing B
		// containing M, a call for M recurses for B, which adds a parameter to B mirroring S's
		// variable; back here expression is B's load, scope becomes B, and M gets a parameter
		// whose Resolution.Target is that load.
		if (method.Parent != scope) {
			expression = this.ExpandReference(method.Parent, scope, expression, capture);
			scope = method.Parent;
		}
		ResolutionInfo info = new ResolutionInfo();
		info.Target = expression;
		// Only a local can count as resolved; an argument from the parent is always recorded as
		// not resolved, even when that parameter is read-only.
		if (expression.ValueKind == ValueKind.Local) {
			info.IsResolved = scope.Locals[((ConstantHandle)expression).LocalIndex].IsReadOnly;
			if (info.IsResolved) {
				// This return happens before any parameter is added, so a rejected capture leaves
				// method's parameter list unchanged.
				if (capture) {
					return null;
				}
			}
		} else {
			info.IsResolved = false;
		}
		// A mirror that already targets the same variable is reused, so repeated references share
		// one parameter.
		for (int i = 0; i < method.Parameters.Count; i++) {
			if (method.Parameters[i].Resolution != null && Helpers.AreSameConstant(method.Parameters[i].Resolution.Target, expression)) {
				result = new ArgumentLoad();
				result.Position.Assign(expression.Position);
				((ArgumentLoad)result).Index = i;
				return result;
			}
		}
		// AddItem appends, so the new mirror's index is Parameters.Count minus one, which the
		// returned load uses below.
		symbol = method.Parameters.AddItem();
		symbol.Type = this.GetArgumentType(scope, expression);
		// The new parameter's type is re-instantiated with this method's generic parameters so it
		// refers to the nested method's own parameters.
		if (scope.GenericParameterCount > 0) {
			TypeReference[] genericParameters = new TypeReference[method.GenericParameterCount];
			for (int i = 0; i < method.GenericParameterCount; i++) {
				genericParameters[i] = method.GetGenericParameter(i);
			}
			symbol.Type = base.InstantiateGenerics((GenericInstance)null, genericParameters, symbol.Type);
		}
		symbol.Resolution = info;
		// Name, file and position are copied from the outer local or parameter, so the mirror
		// carries the original declaration's identity.
		if (expression.ValueKind == ValueKind.Local) {
			ConstantHandle local = expression as ConstantHandle;
			symbol.Initialize(scope.Locals[local.LocalIndex].SourceName, scope.Locals[local.LocalIndex].ResolvedFileName);
			symbol.Position.Assign(scope.Locals[local.LocalIndex].Position);
		} else {
			ArgumentLoad parameter = expression as ArgumentLoad;
			symbol.Initialize(scope.Parameters[parameter.Index].SourceName, scope.Parameters[parameter.Index].ResolvedFileName);
			symbol.Position.Assign(scope.Parameters[parameter.Index].Position);
		}
		// A mirror of a read-only local is itself read-only; capture decides both the captured
		// marker and whether the parameter is passed as Var or Positional.
		symbol.IsReadOnly = info.IsResolved;
		info.IsAmbiguous = capture;
		if (capture) {
			symbol.Mode = ParameterMode.Var;
		} else {
			symbol.Mode = ParameterMode.Positional;
		}
		result = new ArgumentLoad();
		result.Position.Assign(expression.Position);
		((ArgumentLoad)result).Index = method.Parameters.Count - 1;
		return result;
	}
	
	/// <summary>
	/// True only for an init-only field read outside its own initialization context. An instance
	/// field is exempt inside a constructor of its declaring type when accessed on self or with no
	/// instance; a field reached through FieldAccess is exempt only inside a static constructor of
	/// its declaring type. Null, non-init-only fields and every other kind give false.
	/// </summary>
	internal static bool IsTrackedValue(MethodDefinition scope, ExpressionNode expression) {
		if (expression == null) {
			return false;
		}
		switch (expression.ValueKind) {
			case ValueKind.MemberAccess:
				{
					ParamRefNode fieldRef = (ParamRefNode)expression;
					if (fieldRef.Field.IsInitOnly) {
						if (scope != null && scope.Kind == MethodKind2.Constructor && scope.DeclaringType == fieldRef.Field.DeclaringType) {
							if (fieldRef.Instance == null || fieldRef.Instance.ValueKind == ValueKind.Self) {
								return false;
							}
						}
						return true;
					}
					return false;
				}
			case ValueKind.FieldAccess:
				{
					if (((FieldAccessExpression)expression).Field.IsInitOnly) {
						if (scope != null && scope.Kind == MethodKind2.Constructor && scope.IsStatic && scope.DeclaringType == ((FieldAccessExpression)expression).Field.DeclaringType) {
							return false;
						}
						return true;
					}
					return false;
				}
			default:
				{
					return false;
				}
		}
	}
	
	/// <summary>
	/// Decides whether the expression may be written to and, as side effects, marks FieldSymbols
	/// Final, may report InvariantsNotChecked, may switch a wrapped deferred value to Async or
	/// Synchronous, and when validate is set may promote mirror parameters through ExpandReference.
	/// Null gives false.
	/// </summary>
	public bool RequiresValidation(MethodDefinition scope, ExpressionNode expression, bool validate) {
		if (expression == null) {
			return false;
		}
		switch (expression.ValueKind) {
			// These kinds count as writable without further checks.
			case ValueKind.EventAccess:
			case ValueKind.Dereference:
			case ValueKind.Indexer:
			case ValueKind.ArrayIndex: // an element a[i], as ArgumentsNode names it
			case ValueKind.Result:
				{
					return true;
				}
			// An out argument is as writable as the expression it wraps.
			case ValueKind.OutArgument:
				{
					return this.RequiresValidation(scope, ((ByRefArgument)expression).Inner, validate);
				}
			// Index -1 has no member entry; it counts as writable exactly when the owner's
			// MemberList.ResultType is non-null. Any other index is writable unless that member is
			// read-only.
			case ValueKind.ParameterReference:
				{
					ConstantNode node = expression as ConstantNode;
					if (node.ParameterIndex == -1) {
						return !(node.Owner.MemberList.ResultType == null);
					}
					return !node.Owner.MemberList[node.ParameterIndex].IsReadOnly;
				}
			case ValueKind.Local:
				{
					// scope is dereferenced here without a null check, so a local may only be
					// checked with a scope.
					return !scope.Locals[((ConstantHandle)expression).LocalIndex].IsReadOnly;
				}
			case ValueKind.MemberAccess:
				{
					ParamRefNode fieldRef = expression as ParamRefNode;
					FieldSymbol record = fieldRef.Field as FieldSymbol;
					if (record != null) {
						// Any field written through here is marked Final on its FieldSymbol before
						// writability is decided.
						record.Final = true;
					}
					// Init-only field: writable only inside a constructor of its declaring type,
					// accessed on self or with no instance. The inner test then holds only for a
					// missing instance, so invariants are checked for that case and skipped for
					// self.
					if (fieldRef.Field != null && fieldRef.Field.IsInitOnly) {
						if (scope != null && scope.Kind == MethodKind2.Constructor && scope.DeclaringType == fieldRef.Field.DeclaringType) {
							if (fieldRef.Instance == null || fieldRef.Instance.ValueKind == ValueKind.Self) {
								if (fieldRef.Instance == null || fieldRef.Instance.ValueKind != ValueKind.Self) {
									this.CheckInvariants(scope, expression, fieldRef.Field);
								}
								return true;
							}
						}
						return false;
					}
					// A value-type field is as writable as its instance, so a field reached
					// through a read-only local is read-only and no invariant check runs. No
					// instance counts as writable.
					if (fieldRef.Field != null && fieldRef.Field.DeclaringType.IsValueType) {
						bool writable = fieldRef.Instance == null || this.RequiresValidation(scope, fieldRef.Instance, validate);
						if (writable) {
							if (fieldRef.Instance == null || fieldRef.Instance.ValueKind != ValueKind.Self) {
								this.CheckInvariants(scope, expression, ((ParamRefNode)expression).Field);
							}
						}
						return writable;
					}
					// A field of a reference type is always writable here; invariants are checked
					// unless the access goes through self.
					if (fieldRef.Instance == null || fieldRef.Instance.ValueKind != ValueKind.Self) {
						this.CheckInvariants(scope, expression, fieldRef.Field);
					}
					return true;
				}
			case ValueKind.FieldAccess:
				{
					FieldAccessExpression access = expression as FieldAccessExpression;
					FieldSymbol record = access.Field as FieldSymbol;
					if (record != null) {
						record.Final = true;
					}
					// An init-only field reached this way is writable only inside a static
					// constructor of its declaring type.
					if (access.Field.IsInitOnly) {
						if (scope != null && scope.Kind == MethodKind2.Constructor && scope.IsStatic && scope.DeclaringType == access.Field.DeclaringType) {
							return true;
						}
						return false;
					}
					// Invariants are checked only when the write comes from a different type; a
					// null scope skips the check.
					if (scope != null && scope.DeclaringType != access.Field.DeclaringType) {
						this.CheckInvariants(scope, expression, access.Field);
					}
					return true;
				}
			case ValueKind.Wrapped:
				{
					ExpressionWrapper wrapper = (ExpressionWrapper)expression;
					if (!wrapper.Value.IsReadOnly) {
						// A deferred value is made async only when its inner value is writable and
						// TypedReferenceType exists. Otherwise it is rejected and made synchronous.
						if (wrapper.Value.MethodKind == MethodKind.Deferred && wrapper.Value.Value != null) {
							if (validate) {
								// The inner value is checked with the same validate flag, so this
								// may add a rejection or promote captures of its own before the
								// kind is chosen.
								if (this.RequiresValidation(scope, wrapper.Value.Value, validate) && this.TypedReferenceType != null) {
									wrapper.Value.MethodKind = MethodKind.Async;
								} else {
									this.AddRejection(expression, OpCode.AsyncNotAvailable, "");
									wrapper.Value.MethodKind = MethodKind.Synchronous;
								}
							}
						}
						return true;
					}
					return false;
				}
			case ValueKind.Self:
				{
					// a record's self is the record's address: its methods, constructors and property clauses (no scope) write its fields
					return scope == null || scope.DeclaringType != null && scope.DeclaringType.IsValueType;
				}
			case ValueKind.Argument:
				{
					if (scope != null) {
						int index = ((ArgumentLoad)expression).Index;
						bool writable = !scope.Parameters[index].IsReadOnly;
						// A writable parameter that mirrors an outer variable must, when validating,
						// be promoted to by-reference capture. Null from the expansion means the
						// outer variable is read-only.
						if (writable && validate && scope.Parameters[index].Resolution != null) {
							// Passing scope as both method and scope takes the capture walk in
							// ExpandReference, which marks the mirror chain as Var.
							return !(this.ExpandReference(scope, scope, expression, true) == null);
						}
						return writable;
					}
					return true;
				}
			default:
				{
					// Other kinds fall back to the node's own IsAssignable flag.
					if (expression.IsAssignable) {
						return true;
					}
					break;
				}
		}
		return false;
	}
	
	/// <summary>
	/// Looks for invariant methods by fixed names on the field's declaring type. Public fields
	/// consider both the public and the private set, other fields only the private set, and a
	/// static scope switches to the static lookups. The operator | runs both lookups. A match
	/// yields an InvariantsNotChecked rejection, which is subject to suppression and
	/// AbortOnRejection.
	/// </summary>
	private void CheckInvariants(MethodDefinition scope, SourceLocation location, FieldSymbol field) {
		TypeReference type = field.DeclaringType;
		bool isStatic = scope != null && scope.IsStatic;
		bool hasInvariants = false;
		if (field.Visibility == MemberVisibility.Public) {
			if (isStatic) {
				hasInvariants = type.HasStaticMethod(TypeFindMethodsMask.All, "@@STATICPUBLICINVARIANTS") | type.HasStaticMethod(TypeFindMethodsMask.All, "@@STATICPRIVATEINVARIANTS");
			} else {
				hasInvariants = type.HasMethod(TypeFindMethodsMask.All, "@@PUBLICINVARIANTS") | type.HasMethod(TypeFindMethodsMask.All, "@@PRIVATEINVARIANTS");
			}
		} else {
			if (isStatic) {
				hasInvariants = type.HasStaticMethod(TypeFindMethodsMask.All, "@@STATICPRIVATEINVARIANTS");
			} else {
				hasInvariants = type.HasMethod(TypeFindMethodsMask.All, "@@PRIVATEINVARIANTS");
			}
		}
		if (hasInvariants) {
			this.AddRejection(location, OpCode.InvariantsNotChecked, "");
		}
	}
	
	public event FinishedHandler Finished;
	
	/// <summary>
	/// Passes this validator as the argument; with no subscribers nothing happens.
	/// </summary>
	protected void RaiseFinished() {
		if (this.Finished != null) {
			this.Finished(this);
		}
	}
	
	/// <summary>
	/// The name is trimmed first. Example: "[]" into "Ns.T, Asm" finds the comma at 4 and gives
	/// "Ns.T[], Asm". For "G[[A, X]], Y" the search starts after the last ']' at 8, finds the comma
	/// at 9 and gives "G[[A, X]][], Y". With no separator the suffix is appended.
	/// </summary>
	internal static string InsertAfterTypeName(string suffix, string typeName) {
		typeName = typeName.Trim();
		string text = typeName;
		int position;
		// The suffix goes before the first comma or space past any generic argument list ("[[...]]",
		// whose arguments hold their own), so it lands after the type name and ahead of any
		// assembly part.
		char[] separators = new char[2];
		separators[0] = ',';
		separators[1] = ' ';
		position = text.IndexOfAny(separators, text.LastIndexOf(']') + 1);
		if (position == -1) {
			return typeName + suffix;
		}
		return typeName.Insert(position, suffix);
	}
	
	/// <summary>
	/// Builds a reflection-style name: nested-type '/' becomes '+', and a leading "[...]" prefix is
	/// stripped. Array, pointer and by-ref types recurse into the element type and insert "[]", "*"
	/// or "&amp;" after the type name.
	/// </summary>
	internal static string GetAssemblyQualifiedName(TypeReference type) {
		string name;
		switch (type.Kind) {
			case TypeKind.GenericInstance: {
					name = type.FullName.Replace('/', '+');
					// For a generic instance, FullName is cut at its first '[' and each argument's
					// own qualified name is wrapped in brackets. Example: base name "N.G",
					// arguments qualified as "A" and "B", module "M" gives "N.G[[A],[B]], M".
					if (name.IndexOf('[') == 0) {
						name = name.Substring(name.IndexOf(']') + 1);
					}
					if (name.IndexOf('[') >= 0) {
						name = name.Substring(0, name.IndexOf('['));
					}
					name += "[[";
					for (int i = 0; i < type.GenInstParamCount; i++) {
						if (i != 0) {
							name += "],[";
						}
						name += ValidatorBase.GetAssemblyQualifiedName(type.GetGenInstParam(i));
					}
					name = name + "]], " + type.GenInstType.FullModule;
					return name;
				}
			case TypeKind.Array: {
					return ValidatorBase.InsertAfterTypeName("[]", ValidatorBase.GetAssemblyQualifiedName(type.SubType));
				}
			case TypeKind.Pointer: {
					return ValidatorBase.InsertAfterTypeName("*", ValidatorBase.GetAssemblyQualifiedName(type.SubType));
				}
			case TypeKind.ByRef: {
					return ValidatorBase.InsertAfterTypeName("&", ValidatorBase.GetAssemblyQualifiedName(type.SubType));
				}
			default: {
					name = type.FullName.Replace('/', '+');
					// Only a name that had a leading bracket prefix gets its module appended,
					// joined by "," with no space; any other name is returned without a module.
					if (name.IndexOf('[') == 0) {
						name = name.Substring(name.IndexOf(']') + 1);
						name = name + "," + type.FullModule;
					}
					return name;
				}
		}
	}
	
	/// <summary>
	/// Writes bytes 1 and 0, one encoded value per signature parameter, the named-argument count as
	/// two bytes, then the named arguments. Any failure returns null instead of a partial blob,
	/// normally after adding a diagnostic.
	/// </summary>
	public byte[] EncodeToBytes(MethodSymbol signature, ArgumentList arguments, NamedArgumentList namedArguments) {
		MemoryStream stream = new MemoryStream();
		stream.WriteByte((byte)1);
		stream.WriteByte((byte)0);
		for (int i = 0; i < signature.ParameterCount; i++) {
			ExpressionNode value;
			// Order maps argument slots to parameter indexes. The search runs from the last slot
			// down, so a later slot wins a repeated index. Example: with Order {1, 0}, parameter 0
			// takes arguments[1] and parameter 1 takes arguments[0]. A parameter with no slot
			// takes its DefaultValue constant.
			if (arguments.Order != null) {
				int position = -1;
				for (int j = arguments.Order.Length - 1; j >= 0; j--) {
					if (i == arguments.Order[j]) {
						position = j;
						break;
					}
				}
				if (position == -1) {
					value = new ConstantInitializer();
					((ConstantInitializer)value).Value = ((ConstantInitializer)signature.GetParameter(i).DefaultValue).Value;
				} else {
					value = arguments[position].Value;
				}
			} else {
				value = arguments[i].Value;
			}
			try {
				// An array literal is first collapsed into one constant. A null result may already
				// carry a ConstantExpected diagnostic, so null is returned without another
				// message.
				if (value is ArrayExpression) {
					value = this.FlattenArray((ArrayExpression)value);
				}
				if (value == null) {
					return null;
				}
				if (value.ValueKind != ValueKind.Constant) {
					this.AddDiagnostic(value, OpCode.ConstantExpected, "");
					return null;
				}
				ConstantInitializer constant = value as ConstantInitializer;
				// When the parameter's type code is 18, the value's own type code is written ahead
				// of the value, and a value of Kind 0 is rejected. Otherwise the value is written
				// using the parameter's type alone.
				if (signature.GetParameter(i).ParentScope.TypeCode == 18) {
					if (!ValidatorBase.WriteTypeCode(stream, constant.Value.DeclaredType, constant.Value.Kind)) {
						this.AddDiagnostic(value, OpCode.InvalidAttributeArgument, "");
						return null;
					}
					if (constant.Value.Kind == 0) {
						this.AddDiagnostic(value, OpCode.InvalidAttributeArgument, "");
						return null;
					}
					Helpers.WriteValue(stream, constant.Value.DeclaredType, constant.Value);
				} else {
					Helpers.WriteValue(stream, signature.GetParameter(i).ParentScope, constant.Value);
				}
			} catch {
				this.AddDiagnostic(value, OpCode.InvalidAttributeArgument, "");
				return null;
			}
		}
		// The cast keeps only the low 16 bits, and the low byte goes first: 300 named arguments
		// give the bytes 44 and 1.
		ushort count = (ushort)namedArguments.Count;
		stream.WriteByte((byte)(count & 255));
		stream.WriteByte((byte)(count >> 8 & 255));
		if (!this.WriteAttributes(namedArguments, stream)) {
			return null;
		}
		return stream.ToArray();
	}
	
	/// <summary>
	/// Recursively turns an array literal of constants into one ConstantInitializer whose Value has
	/// Kind 202 and holds each element's ConstantValue in AsArray, with nested literals becoming
	/// nested array values. Any null element or non-constant element gives null; only the
	/// non-constant case adds a diagnostic.
	/// </summary>
	private ExpressionNode FlattenArray(ArrayExpression array) {
		ConstantInitializer result = new ConstantInitializer();
		result.Position.Assign(array.Position);
		result.Value = new ConstantValue();
		result.Value.Kind = 202;
		result.Value.Redim(array.Count);
		for (int i = 0; i < array.Count; i++) {
			ExpressionNode item = array[i];
			if (item == null) {
				return null;
			}
			if (item.ValueKind == ValueKind.Array) {
				item = this.FlattenArray((ArrayExpression)item);
				if (item == null) {
					return null;
				}
			} else {
				if (item.ValueKind != ValueKind.Constant) {
					this.AddDiagnostic(item, OpCode.ConstantExpected, "");
					return null;
				}
			}
			result.Value.AsArray[i] = ((ConstantInitializer)item).Value;
		}
		return result;
	}
	
	/// <summary>
	/// Writes a compressed length and the UTF-8 type name (a leading bracket prefix is replaced by
	/// ", " plus the module), then the named-argument section with its own length prefix. If
	/// WriteAttributes fails, false is returned after the name has already been written to stream.
	/// </summary>
	public bool WriteAssemblyEntry(AspectDeclaration aspect, Stream stream) {
		if (aspect.Constructor == null || aspect.Constructor.DeclaringType == null) {
			this.AddDiagnostic(aspect, OpCode.InvalidAttributeArgument, "");
			return false;
		}
		byte[] bytes;
		TypeReference type = aspect.Constructor.DeclaringType;
		string name = type.FullName;
		if (name.IndexOf('[') == 0) {
			name = name.Substring(name.IndexOf(']') + 1);
			name = name + ", " + type.FullModule;
		}
		bytes = Encoding.UTF8.GetBytes(name);
		Helpers.WriteCompressedLength(stream, bytes.Length);
		stream.Write(bytes, 0, bytes.Length);
		// The section is built in its own MemoryStream so that its byte length is known and can be
		// written as the prefix ahead of it.
		MemoryStream body = new MemoryStream();
		Helpers.WriteCompressedLength(body, aspect.NamedArguments.Count);
		if (!this.WriteAttributes(aspect.NamedArguments, body)) {
			return false;
		}
		Helpers.WriteCompressedLength(stream, (int)body.Length);
		body.Position = 0;
		body.WriteTo(stream);
		return true;
	}
	
	/// <summary>
	/// Each entry is 'S' for a field or 'T' otherwise, then the type code, a compressed-length
	/// UTF-8 name and the value. Every value is cast to ConstantInitializer. The first type code
	/// that cannot be written stops the loop with a diagnostic and false, leaving the earlier
	/// entries in the stream.
	/// </summary>
	public bool WriteAttributes(NamedArgumentList arguments, MemoryStream stream) {
		for (int i = 0; i < arguments.Count; i++) {
			NamedArgument argument = arguments[i];
			if (argument.IsField) {
				stream.WriteByte(Convert.ToByte('S'));
			} else {
				stream.WriteByte(Convert.ToByte('T'));
			}
			if (!ValidatorBase.WriteTypeCode(stream, ((ConstantInitializer)argument.Value).Value.DeclaredType, ((ConstantInitializer)argument.Value).Value.Kind)) {
				this.AddDiagnostic(argument.Value, OpCode.InvalidAttributeArgument, "");
				return false;
			}
			byte[] name = Encoding.UTF8.GetBytes(argument.RawName);
			Helpers.WriteCompressedLength(stream, name.Length);
			stream.Write(name, 0, name.Length);
			Helpers.WriteValue(stream, ((ConstantInitializer)argument.Value).Value.DeclaredType, ((ConstantInitializer)argument.Value).Value);
		}
		return true;
	}
	
	/// <summary>
	/// A null type writes nothing and succeeds. A type whose TypeCode is 203 writes byte 85 and
	/// then its compressed-length UTF-8 name; otherwise typeCode alone picks the byte.
	/// </summary>
	public static bool WriteTypeCode(MemoryStream stream, TypeReference type, int typeCode) {
		if (type == null) {
			return true;
		}
		if (type.TypeCode == 203) {
			stream.WriteByte((byte)85);
			string name = type.FullName;
			if (name.IndexOf('[') == 0) {
				name = name.Substring(name.IndexOf(']') + 1);
				name = name + "," + type.FullModule;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(name);
			Helpers.WriteCompressedLength(stream, bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		} else {
			// Codes 1 to 13 each write the code plus one (7 writes 8), 201 writes 80, 0 writes
			// nothing and succeeds, and any other code returns false with nothing written.
			switch (typeCode) {
				case 0:
					break;
				case 4:
					stream.WriteByte((byte)5);
					break;
				case 3:
					stream.WriteByte((byte)4);
					break;
				case 6:
					stream.WriteByte((byte)7);
					break;
				case 5:
					stream.WriteByte((byte)6);
					break;
				case 8:
					stream.WriteByte((byte)9);
					break;
				case 7:
					stream.WriteByte((byte)8);
					break;
				case 10:
					stream.WriteByte((byte)11);
					break;
				case 9:
					stream.WriteByte((byte)10);
					break;
				case 11:
					stream.WriteByte((byte)12);
					break;
				case 12:
					stream.WriteByte((byte)13);
					break;
				case 13:
					stream.WriteByte((byte)14);
					break;
				case 2:
					stream.WriteByte((byte)3);
					break;
				case 1:
					stream.WriteByte((byte)2);
					break;
				case 201:
					stream.WriteByte((byte)80);
					break;
				default:
					return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Strips modifiers and Nullable wrappers from both operand types, marking the call lifted when
	/// either was nullable, then tries user operators on the left type and then the right type. On
	/// success result becomes a CallNode, or a boolean-typed BinaryNode for lifted equality; None
	/// leaves result as it was.
	/// </summary>
	internal ResolveResult BindBinaryOperator(ResolutionContext scope, ExpressionNode left, ExpressionNode right, ref ExpressionNode result, OperatorKind op) {
		TypeReference leftType = this.GetArgumentType(scope.ContextReference, left);
		TypeReference rightType = this.GetArgumentType(scope.ContextReference, right);
		bool lifted = false;
		while (leftType != null && leftType.Kind == TypeKind.Modified) {
			leftType = leftType.ModActualType;
		}
		if (leftType != null && leftType.IsNullable) {
			leftType = leftType.GetGenInstParam(0);
			lifted = true;
		}
		while (rightType != null && rightType.Kind == TypeKind.Modified) {
			rightType = rightType.ModActualType;
		}
		if (rightType != null && rightType.IsNullable) {
			rightType = rightType.GetGenInstParam(0);
			lifted = true;
		}
		// A set literal beside a set takes the set's type (s + [x]), as one assigned to a set does.
		if (right is ArrayExpression && rightType == null && leftType != null && leftType.IsSet > 0 && this.CanPassArguments(scope.ContextReference, (ArrayExpression)right, leftType, null)) {
			((ArrayExpression)right).Type = leftType;
			rightType = leftType;
		}
		// With no left type nothing is tried, even when the right type declares operators.
		if (leftType == null) {
			return ResolveResult.None;
		}
		MethodList candidates = new MethodList();
		// A chain such as a+b+c on FStringTypeDef is folded into one call. The call takes up to
		// four operands directly; from the fifth on they are packed into a single array argument,
		// e.g. five operands become one array of five.
		if (left != null && left.ValueKind == ValueKind.Call && ((CallNode)left).Expression is BinaryNode && leftType == this.FStringTypeDef) {
			leftType.GetBinOperators(op, candidates);
			CallNode chainedCall = (CallNode)left;
			ArgumentList chainedArguments = new ArgumentList();
			// If the earlier call already packs an array, its elements and right go into a new
			// array, so the existing array is not changed. With fewer than four arguments right is
			// appended; with four, all of them and right are packed into one array.
			if (chainedCall.Arguments.Count == 1 && chainedCall.Arguments[0].Value.ValueKind == ValueKind.Array) {
				ArrayExpression existingArray = (ArrayExpression)chainedCall.Arguments[0].Value;
				ArrayExpression extendedArray = new ArrayExpression();
				extendedArray.Position.Assign(existingArray.Position);
				for (int i = 0; i < existingArray.Count; i++) {
					extendedArray.Add(existingArray[i]);
				}
				extendedArray.Add(right);
				chainedArguments.Add().Value = extendedArray;
			} else if (chainedCall.Arguments.Count < 4) {
				for (int i = 0; i < chainedCall.Arguments.Count; i++) {
					chainedArguments.Add().Value = chainedCall.Arguments[i].Value;
				}
				chainedArguments.Add().Value = right;
			} else {
				ArrayExpression newArray = new ArrayExpression();
				newArray.Position.Assign(chainedCall.Arguments[0].Value.Position);
				for (int i = 0; i < chainedCall.Arguments.Count; i++) {
					newArray.Add(chainedCall.Arguments[i].Value);
				}
				newArray.Add(right);
				chainedArguments.Add().Value = newArray;
			}
			// Only candidates with as many parameters as the new argument list survive: three for
			// three direct operands, one for the packed array.
			for (int i = candidates.Count - 1; i >= 0; i--) {
				if (candidates.GetItem(i).ParameterCount != chainedArguments.Count) {
					candidates.RemoveAt(i);
				}
			}
			// FindBestMatch narrows candidates in place; if any remain, the first is taken as the
			// winner.
			this.FindBestMatch(null, null, scope, leftType, candidates, chainedArguments);
			if (candidates.Count != 0) {
				chainedCall.Arguments.Clear();
				for (int i = 0; i < chainedArguments.Count; i++) {
					chainedCall.Arguments.Add(chainedArguments[i].Value, null, ParameterMode.Positional);
				}
				chainedCall.Arguments.Order = null;
				chainedCall.Method = candidates.GetItem(0);
				for (int i = 0; i < chainedCall.Arguments.Count; i++) {
					chainedCall.Arguments[i].Type = this.InstantiateGenerics(leftType, chainedCall.Arguments.Types, chainedCall.Method.GetParameter(i).ParentScope);
				}
				chainedCall.ResolvedType = this.InstantiateGenerics(leftType, chainedCall.Arguments.Types, candidates.GetItem(0).ReturnValue.ParentScope);
				chainedCall.OwnerType = this.GetOwnerType(leftType, candidates.GetItem(0));
				((BinaryNode)result).Left = chainedCall.Expression;
				chainedCall.Expression = result;
				result = chainedCall;
				ValidatorBase.ApplyArgumentConversions(this, scope, leftType, chainedCall.Arguments.Types, chainedCall);
				return ResolveResult.Resolved;
			}
		}
		leftType.GetBinOperators(op, candidates);
		if (candidates.Count != 0) {
			ArgumentList leftOperands = new ArgumentList();
			leftOperands.Add().Value = left;
			leftOperands.Add().Value = right;
			ModifierFlags leftSavedFlags = scope.Flags;
			// SkipImplicitConversions is set only for this matching and restored right after, so
			// the flag does not stay on scope for later resolution.
			scope.Flags = scope.Flags | ModifierFlags.SkipImplicitConversions;
			this.FindBestMatch(null, null, scope, leftType, candidates, leftOperands);
			scope.Flags = leftSavedFlags;
			if (candidates.Count != 0) {
				// A lifted == or != keeps the binary node, typed FBooleanTypeDef, instead of calling the
				// user operator.
				if (lifted) {
					if (op == OperatorKind.NotEqual || op == OperatorKind.Equal) {
						if (result != null && result.ValueKind == ValueKind.Binary) {
							((BinaryNode)result).Type = this.FBooleanTypeDef;
						} else {
							result = new BinaryNode(left, right, this.FBooleanTypeDef, op);
							result.Position.Assign(left.Position);
						}
						return ResolveResult.Resolved;
					}
				}
				CallNode leftCall = new CallNode(leftOperands);
				leftCall.Position.Assign(left.Position);
				leftCall.Method = candidates.GetItem(0);
				for (int i = 0; i < leftCall.Arguments.Count; i++) {
					leftCall.Arguments[i].Type = this.InstantiateGenerics(leftType, leftCall.Arguments.Types, leftCall.Method.GetParameter(i).ParentScope);
				}
				if (lifted) {
					leftCall.Kind = CallKind.Lifted;
				} else {
					leftCall.Kind = CallKind.Direct;
				}
				leftCall.Instance = null;
				leftCall.ResolvedType = this.InstantiateGenerics(leftType, leftCall.Arguments.Types, candidates.GetItem(0).ReturnValue.ParentScope);
				// A lifted operator whose return type is a non-nullable value type gets that type
				// wrapped in NullableType, so a lifted call returning T is typed as nullable T.
				if (lifted && leftCall.ResolvedType != null && leftCall.ResolvedType.IsValueType && !leftCall.ResolvedType.IsNullable) {
					leftCall.ResolvedType = new NullableType(this, this.NullableTypeMarker, leftCall.ResolvedType);
				}
				leftCall.OwnerType = this.GetOwnerType(leftType, candidates.GetItem(0));
				leftCall.Expression = result;
				result = leftCall;
				ValidatorBase.ApplyArgumentConversions(this, scope, leftType, leftCall.Arguments.Types, leftCall);
				return ResolveResult.Resolved;
			}
		}
		// The right type is tried only when the left type gave no match, with the same steps and
		// its own flag save and restore.
		candidates.Clear();
		if (rightType == null) {
			return ResolveResult.None;
		}
		rightType.GetBinOperators(op, candidates);
		if (candidates.Count != 0) {
			ArgumentList rightOperands = new ArgumentList();
			rightOperands.Add().Value = left;
			rightOperands.Add().Value = right;
			ModifierFlags rightSavedFlags = scope.Flags;
			scope.Flags = scope.Flags | ModifierFlags.SkipImplicitConversions;
			this.FindBestMatch(null, null, scope, rightType, candidates, rightOperands);
			scope.Flags = rightSavedFlags;
			if (candidates.Count != 0) {
				if (lifted) {
					if (op == OperatorKind.NotEqual || op == OperatorKind.Equal) {
						if (result != null && result.ValueKind == ValueKind.Binary) {
							((BinaryNode)result).Type = this.FBooleanTypeDef;
						} else {
							result = new BinaryNode(left, right, this.FBooleanTypeDef, op);
							result.Position.Assign(left.Position);
						}
						return ResolveResult.Resolved;
					}
				}
				CallNode rightCall = new CallNode(rightOperands);
				rightCall.Position.Assign(left.Position);
				rightCall.Method = candidates.GetItem(0);
				for (int i = 0; i < rightCall.Arguments.Count; i++) {
					rightCall.Arguments[i].Type = this.InstantiateGenerics(rightType, rightCall.Arguments.Types, rightCall.Method.GetParameter(i).ParentScope);
				}
				if (lifted) {
					rightCall.Kind = CallKind.Lifted;
				} else {
					rightCall.Kind = CallKind.Direct;
				}
				rightCall.Instance = null;
				rightCall.ResolvedType = this.InstantiateGenerics(rightType, rightCall.Arguments.Types, candidates.GetItem(0).ReturnValue.ParentScope);
				if (lifted && rightCall.ResolvedType != null && rightCall.ResolvedType.IsValueType && !rightCall.ResolvedType.IsNullable && op != OperatorKind.NotEqual && op != OperatorKind.Equal) {
					rightCall.ResolvedType = new NullableType(this, this.NullableTypeMarker, rightCall.ResolvedType);
				}
				rightCall.OwnerType = this.GetOwnerType(rightType, candidates.GetItem(0));
				rightCall.Expression = result;
				ValidatorBase.ApplyArgumentConversions(this, scope, rightType, rightCall.Arguments.Types, rightCall);
				result = rightCall;
				return ResolveResult.Resolved;
			}
		}
		return ResolveResult.None;
	}
	
	/// <summary>
	/// The type in type's parent chain that declares method (the generic instance of it when the
	/// chain holds one), or the method's declaring type when the chain has none.
	/// </summary>
	internal TypeReference GetOwnerType(TypeReference type, MethodSymbol method) {
		for (TypeReference owner = type; owner != null; owner = owner.ParentType) {
			if (owner == method.DeclaringType || owner.CanonicalType == method.DeclaringType) {
				return owner;
			}
		}
		return method.DeclaringType;
	}
	
	/// <summary>
	/// Looks up methods named "INVOKE" with the visibility that GetTypeRelation allows and takes
	/// the first. Target serves as both the instance and the expression; null when the delegate
	/// type has no such method.
	/// </summary>
	public ExpressionNode BindDelegateInvoke(DisplayContext context, ExpressionNode target, TypeReference delegateType) {
		MethodList methods = new MethodList();
		delegateType.GetMethods(Helpers.GetTypeRelation(context, delegateType, false), "INVOKE", methods);
		if (methods.Count == 0) {
			return null;
		}
		CallNode call = new CallNode();
		call.Method = methods.GetItem(0);
		call.Kind = CallKind.Virtual;
		call.Instance = target;
		call.Expression = target;
		call.OwnerType = delegateType;
		call.ResolvedType = this.InstantiateGenerics(delegateType, call.Method.ReturnValue.ParentScope);
		return call;
	}
	
	/// <summary>
	/// Conversion operators (Explicit, Implicit) are chosen by cost from both types; other unary
	/// operators go through FindBestMatch on the operand type, then the target type. On success
	/// result is replaced by the call; None leaves it as it was.
	/// </summary>
	internal ResolveResult BindUnaryOperator(ResolutionContext scope, TypeReference targetType, ExpressionNode operand, ref ExpressionNode result, OperatorKind op) {
		TypeReference operandType = this.GetArgumentType(scope.ContextReference, operand);
		bool lifted = false;
		while (operandType != null && operandType.Kind == TypeKind.Modified) {
			operandType = operandType.ModActualType;
		}
		// The operand is unwrapped only when the target is absent or nullable too, and then the
		// target is unwrapped as well: nullable A to nullable B is matched as A to B and marked
		// lifted.
		if (operandType != null && operandType.IsNullable) {
			if (targetType == null || targetType.IsNullable) {
				operandType = operandType.GetGenInstParam(0);
				lifted = true;
				if (targetType != null && targetType.IsNullable) {
					targetType = targetType.GetGenInstParam(0);
				}
			}
		}
		if (op == OperatorKind.Explicit || op == OperatorKind.Implicit) {
			MethodList conversions = new MethodList();
			// An explicit conversion also gathers implicit operators. Target-type operators come
			// first, so indexes below targetCount belong to targetType and the rest to
			// operandType.
			if (targetType != null) {
				targetType.GetBinOperators(op, conversions);
				if (op == OperatorKind.Explicit) {
					targetType.GetBinOperators(OperatorKind.Implicit, conversions);
				}
			}
			int targetCount = conversions.Count;
			if (operandType != null) {
				operandType.GetBinOperators(op, conversions);
				if (op == OperatorKind.Explicit) {
					operandType.GetBinOperators(OperatorKind.Implicit, conversions);
				}
			}
			int[] costs = new int[conversions.Count];
			bool found = false;
			// Cost is operand-to-parameter plus return-to-target; a negative sum becomes 65536,
			// and an incompatible candidate gets -1.
			for (int i = conversions.Count - 1; i >= 0; i--) {
				MethodSymbol conversion = conversions.GetItem(i);
				TypeReference owner = i >= targetCount ? operandType : targetType;
				if (this.IsCompatibleWith(targetType, base.InstantiateGenerics(owner, null, conversion.ReturnValue.ParentScope))) {
					if (this.IsCompatibleWith(base.InstantiateGenerics(owner, null, conversion.GetParameter(0).ParentScope), operandType)) {
						costs[i] = this.GetConversionCost(base.InstantiateGenerics(owner, null, conversion.GetParameter(0).ParentScope), operandType, null) + this.GetConversionCost(targetType, base.InstantiateGenerics(owner, null, conversion.ReturnValue.ParentScope), null);
						found = true;
						if (costs[i] < 0) {
							costs[i] = 65536;
						}
					} else {
						costs[i] = -1;
					}
				} else {
					costs[i] = -1;
				}
			}
			if (found) {
				// Picks the lowest non-negative cost, with ties keeping the lower index. Example:
				// costs {-1, 5, 3} pick index 1 at first, since bestCost is -1, then index 2
				// because 3 is less than 5.
				int bestCost = costs[0];
				int best = 0;
				for (int i = 1; i < costs.Length; i++) {
					if (costs[i] >= 0) {
						if (costs[i] < bestCost || bestCost == -1) {
							best = i;
							bestCost = costs[i];
						}
					}
				}
				CallNode conversionCall = new CallNode();
				// The expression being converted is result, not operand; it becomes the single
				// argument, so result must be non-null here.
				conversionCall.Position.Assign(result.Position);
				ArgumentSlot slot = conversionCall.Arguments.Add();
				conversionCall.Method = conversions.GetItem(best);
				conversionCall.OwnerType = best >= targetCount ? operandType : targetType;
				if (conversionCall.Method == null) {
					return ResolveResult.None;
				}
				slot.Type = base.InstantiateGenerics(best >= targetCount ? operandType : targetType, null, conversionCall.Method.GetParameter(0).ParentScope);
				slot.Value = result;
				conversionCall.ResolvedType = base.InstantiateGenerics(best >= targetCount ? operandType : targetType, null, conversionCall.Method.ReturnValue.ParentScope);
				if (lifted) {
					conversionCall.Kind = CallKind.Lifted;
					if (conversionCall.ResolvedType != null && conversionCall.ResolvedType.IsValueType && !conversionCall.ResolvedType.IsNullable) {
						conversionCall.ResolvedType = new NullableType(this, this.NullableTypeMarker, conversionCall.ResolvedType);
					}
				}
				result = conversionCall;
				return ResolveResult.Resolved;
			}
			return ResolveResult.None;
		}
		// Unlike conversions, other operators need a known operand type.
		if (operandType == null) {
			return ResolveResult.None;
		}
		MethodList operators = new MethodList();
		operandType.GetBinOperators(op, operators);
		ArgumentList operands = new ArgumentList();
		TypeReference ownerType = null;
		operands.Add().Value = operand;
		if (operators.Count != 0) {
			ModifierFlags operandSavedFlags = scope.Flags;
			scope.Flags = scope.Flags | ModifierFlags.SkipImplicitConversions;
			this.FindBestMatch(null, null, scope, operandType, operators, operands);
			scope.Flags = operandSavedFlags;
		}
		// If the operand type gave no match, the target type's operators are tried with the same
		// operand list, and that type becomes the owner.
		if (operators.Count == 0) {
			if (targetType != null) {
				targetType.GetBinOperators(op, operators);
			}
			if (operators.Count != 0) {
				ModifierFlags targetSavedFlags = scope.Flags;
				scope.Flags = scope.Flags | ModifierFlags.SkipImplicitConversions;
				this.FindBestMatch(null, null, scope, targetType, operators, operands);
				scope.Flags = targetSavedFlags;
			}
			if (operators.Count == 0) {
				return ResolveResult.None;
			} else {
				ownerType = targetType;
			}
		} else {
			ownerType = operandType;
		}
		CallNode call = new CallNode(operands);
		call.Position.Assign(operand.Position);
		call.Method = operators.GetItem(0);
		call.OwnerType = ownerType;
		for (int i = 0; i < call.Arguments.Count; i++) {
			call.Arguments[i].Type = this.InstantiateGenerics(call.OwnerType, call.Method.GetParameter(i).ParentScope);
		}
		call.Kind = CallKind.Direct;
		call.Instance = null;
		call.ResolvedType = this.InstantiateGenerics(call.OwnerType, operators.GetItem(0).ReturnValue.ParentScope);
		call.Expression = result;
		if (lifted) {
			call.Kind = CallKind.Lifted;
			if (call.ResolvedType != null && call.ResolvedType.IsValueType && !call.ResolvedType.IsNullable) {
				call.ResolvedType = new NullableType(this, this.NullableTypeMarker, call.ResolvedType);
			}
		}
		result = call;
		return ResolveResult.Resolved;
	}
	
	/// <summary>
	/// Passes no owner type; candidates is narrowed in place, and location and name go to
	/// FindBestMatch.
	/// </summary>
	protected internal void ResolveOverloads(SourceLocation location, string name, ResolutionContext scope, MethodList candidates, ArgumentList arguments) {
		this.FindBestMatch(location, name, scope, null, candidates, arguments);
	}
	
	/// <summary>
	/// For target codes 11 and 12, an integer division, whether bare or inside a constant, gets an
	/// IntegerDivision rejection and is returned unchanged. Other non-constants are returned
	/// unchanged. A constant is range-checked against the target and converted, or reported as
	/// ConstantOutOfRange with null returned.
	/// </summary>
	public ExpressionNode ConvertConstantToType(DisplayContext context, ExpressionNode value, TypeReference type) {
		if (value == null || type == null) {
			return value;
		}
		BinaryNode binary;
		TypeReference leftType, rightType;
		if (type.TypeCode == 11 || type.TypeCode == 12) {
			if (value.ValueKind == ValueKind.Binary || value.ValueKind == ValueKind.Constant && ((ConstantInitializer)value).Expression != null && ((ConstantInitializer)value).Expression.ValueKind == ValueKind.Binary) {
				binary = value as BinaryNode;
				if (binary == null) {
					binary = ((ConstantInitializer)value).Expression as BinaryNode;
				}
				if (binary == null || binary.Operator != OperatorKind.Divide) {
					return value;
				}
				leftType = this.GetArgumentType(context, binary.Left);
				rightType = this.GetArgumentType(context, binary.Right);
				if (leftType == null || rightType == null || !Helpers.IsIntegerKind(leftType.TypeCode) || !Helpers.IsIntegerKind(rightType.TypeCode)) {
					return value;
				}
				this.AddRejection(binary, OpCode.IntegerDivision, "");
				return value;
			}
		}
		if (value.ValueKind != ValueKind.Constant) {
			return value;
		}
		ConstantInitializer constant = (ConstantInitializer)value;
		bool outOfRange;
		string text;
		if (type.IsIntegerRange) {
			// Example: Low 1, High 10 and value 12 give the text "12|1|10" and null; a value in
			// range is retyped to the subrange's SubType.
			if (constant.Value.AsInt64 < type.Low || constant.Value.AsInt64 > type.High) {
				this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, constant.Value.AsInt64.ToString() + "|" + type.Low + "|" + type.High);
				return null;
			}
			constant.Value = ConstantValue.CloneAs(constant.Value, ((IntegerSubrangeType)type).SubType);
			return constant;
		}
		// Either code being -1 or 18, or the value already of the target kind, skips checks and
		// conversion.
		if (type.TypeCode == -1 || constant.Value.Kind == -1 || type.TypeCode == 18 || constant.Value.Kind == 18 || constant.Value.Kind == type.TypeCode) {
			return value;
		}
		outOfRange = false;
		try {
			switch (type.TypeCode) {
				case 4:
					if (constant.Value.AsInt64 < 0L || constant.Value.AsInt64 > 255L) {
						outOfRange = true;
					}
					break;
				case 3:
					// IsFrozen widens the upper bound to the unsigned maximum of the same width:
					// -128 to 255 instead of -128 to 127.
					if (constant.Value.IsFrozen) {
						if (constant.Value.AsInt64 < -128L || constant.Value.AsInt64 > 255L) {
							outOfRange = true;
						}
					} else if (constant.Value.AsInt64 < -128L || constant.Value.AsInt64 > 127L) {
						outOfRange = true;
					}
					break;
				case 5:
					if (constant.Value.IsFrozen) {
						if (constant.Value.AsInt64 < -32768L || constant.Value.AsInt64 > 65535L) {
							outOfRange = true;
						}
					} else if (constant.Value.AsInt64 < -32768L || constant.Value.AsInt64 > 32767L) {
						outOfRange = true;
					}
					break;
				case 7:
					if (constant.Value.IsFrozen) {
						if (constant.Value.AsInt64 < -2147483648L || constant.Value.AsInt64 > 4294967295L) {
							outOfRange = true;
						}
					} else if (constant.Value.AsInt64 < -2147483648L || constant.Value.AsInt64 > 2147483647L) {
						outOfRange = true;
					}
					break;
				case 9:
					// For code 9 only a non-frozen Kind 10 value above the signed 64-bit maximum
					// is out of range.
					if (!constant.Value.IsFrozen && constant.Value.Kind == 10 && constant.Value.AsUInt64 > 9223372036854775807ul) {
						outOfRange = true;
					}
					break;
				case 6:
					if (constant.Value.AsInt64 < 0L || constant.Value.AsInt64 > 65535L) {
						outOfRange = true;
					}
					break;
				case 8:
					if (constant.Value.AsInt64 < 0L || constant.Value.AsInt64 > 4294967295L) {
						outOfRange = true;
					}
					break;
				case 10:
					// For code 10 only a Kind 9 value below zero is out of range.
					if (constant.Value.Kind == 9 && constant.Value.AsInt64 < 0L) {
						outOfRange = true;
					}
					break;
				case 11:
					if (constant.Value.AsDouble < -3.4028234663852886e+38 || constant.Value.AsDouble > 3.4028234663852886e+38) {
						outOfRange = true;
					}
					break;
			}
		} catch {
			outOfRange = true;
		}
		if (outOfRange) {
			// Signed values are formatted as doubles with the invariant culture, Kinds 10 and 16
			// as unsigned, and others as Int64; the message text is "value|min|max".
			if (constant.Value.IsSigned) {
				double number = constant.Value.AsDouble;
				text = number.ToString(CultureInfo.InvariantCulture);
			} else if (constant.Value.Kind == 10 || constant.Value.Kind == 16) {
				text = constant.Value.AsUInt64.ToString();
			} else {
				text = constant.Value.AsInt64.ToString();
			}
			// Code 12 can only get here through the catch above, since the range switch has no
			// case for it. For a code with no case here, outOfRange has no effect and the
			// conversion below still runs.
			switch (type.TypeCode) {
				case 4:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + (byte)0 + "|" + (byte)255);
					return null;
				case 3:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + (sbyte)(-128) + "|" + (sbyte)127);
					return null;
				case 5:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + (short)(-32768) + "|" + (short)32767);
					return null;
				case 7:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + int.MinValue + "|" + int.MaxValue);
					return null;
				case 9:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + long.MinValue + "|" + long.MaxValue);
					return null;
				case 6:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + (ushort)0 + "|" + (ushort)65535);
					return null;
				case 8:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + 0u + "|" + uint.MaxValue);
					return null;
				case 10:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + 0ul + "|" + ulong.MaxValue);
					return null;
				case 11:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + float.MinValue.ToString(CultureInfo.InvariantCulture) + "|" + float.MaxValue.ToString(CultureInfo.InvariantCulture));
					return null;
				case 12:
					this.AddDiagnostic(constant, OpCode.ConstantOutOfRange, text + "|" + double.MinValue.ToString(CultureInfo.InvariantCulture) + "|" + double.MaxValue.ToString(CultureInfo.InvariantCulture));
					return null;
			}
		}
		// A failed CloneAs is swallowed, leaving the value in its original kind while value is
		// still returned.
		try {
			constant.Value = ConstantValue.CloneAs(constant.Value, type);
		} catch {
		}
		return value;
	}
	
	/// <summary>
	/// Sets each argument's mode and type from the matched parameter, through Order when present,
	/// then passes its value through ConvertConstantToType. Only the ordered branch raises
	/// HasFatalError when conversion gives null; the unordered branch just stores the null.
	/// </summary>
	internal static void ApplyArgumentConversions(ValidatorBase validator, ResolutionContext scope, TypeReference ownerType, IList<TypeReference> typeArguments, CallNode call) {
		if (call.Arguments.Order == null) {
			for (int i = 0; i < call.Arguments.Count; i++) {
				call.Arguments[i].Mode = call.Method.GetParameter(i).Mode;
				call.Arguments[i].Type = validator.InstantiateGenerics(ownerType, typeArguments, call.Method.GetParameter(i).ParentScope);
				call.Arguments[i].Value = validator.ConvertConstantToType(scope.ContextReference, call.Arguments[i].Value, call.Arguments[i].Type);
			}
			return;
		}
		for (int i = 0; i < call.Arguments.Count; i++) {
			call.Arguments[i].Mode = call.Method.GetParameter(call.Arguments.Order[i]).Mode;
			call.Arguments[i].Type = validator.InstantiateGenerics(ownerType, typeArguments, call.Method.GetParameter(call.Arguments.Order[i]).ParentScope);
			call.Arguments[i].Value = validator.ConvertConstantToType(scope.ContextReference, call.Arguments[i].Value, call.Arguments[i].Type);
			if (call.Arguments[i].Value == null) {
				validator.HasFatalError = true;
			}
		}
	}
	
	/// <summary>
	/// Disposes the resolver only if it implements IDisposable; the reference stays set and no
	/// other state changes.
	/// </summary>
	public void Dispose() {
		IDisposable disposable = this.resolver as IDisposable;
		if (disposable != null) {
			disposable.Dispose();
		}
	}
	
	/// <summary>
	/// The name cache is consulted first; on a miss Resolver must be set. Only a non-null result is
	/// passed to RegisterType, so a name that fails to resolve goes back to the resolver on every
	/// call.
	/// </summary>
	public TypeReference FindType(string name) {
		TypeReference type;
		if (this.typesByName.TryGetValue(name, out type)) {
			return type;
		}
		type = this.Resolver.ResolveType(name);
		if (type != null) {
			this.RegisterType(type);
		}
		return type;
	}
}
