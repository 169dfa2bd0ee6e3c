using Metadata;

namespace CoreModel;

// What the parsers (DeclarationParser, ParserType, ExpressionParser2, SpecialFunctions, ParseHelpers)
// ask of the project under their own names.
public abstract partial class ValidatorBase
{
	/// <summary>The expression can be assigned to from the member's body (RequiresValidation: a writable local, parameter, field, property...).</summary>
	public bool IsAssignable(MethodDefinition scope, ExpressionNode expression, bool validate) {
		return this.RequiresValidation(scope, expression, validate);
	}

	/// <summary>A fatal error was reported (HasFatalError).</summary>
	public bool HasErrors {
		get { return this.HasFatalError; }
		set { this.HasFatalError = value; }
	}

	/// <summary>Reports an error at a place (AddDiagnostic).</summary>
	public ErrorMessage AddError(SourceLocation location, OpCode code, string text) {
		return this.AddDiagnostic(location, code, text);
	}

	/// <summary>Reports an error at a place (AddDiagnostic; CastParser's and AttributeApplier's name).</summary>
	public ErrorMessage Error(SourceLocation location, OpCode code, string text) {
		return this.AddDiagnostic(location, code, text);
	}

	/// <summary>Reports an error at a place (AddDiagnostic).</summary>
	public ErrorMessage ReportCodedError(SourceLocation location, OpCode code, string text) {
		return this.AddDiagnostic(location, code, text);
	}

	/// <summary>The display name of an expression's type as it is seen from a member (for messages).</summary>
	public string DescribeType(DisplayContext member, ExpressionNode expression) {
		return Helpers.GetDisplayTypeName(this.GetArgumentType(member, expression));
	}

	/// <summary>The display name of an expression's type (DescribeType).</summary>
	public string DescribeExpressionType(DisplayContext member, ExpressionNode expression) {
		return this.DescribeType(member, expression);
	}

	/// <summary>The display name of an expression's type (DescribeType).</summary>
	public string GetExpressionTypeName(DisplayContext member, ExpressionNode expression) {
		return this.DescribeType(member, expression);
	}

	/// <summary>Whether a value of type source may be used where target is expected (IsCompatibleWith).</summary>
	public bool IsCompatible(TypeReference target, TypeReference source, System.Collections.Generic.IList<TypeReference> tags, bool allowWidening) {
		return this.IsCompatibleWith(target, source, tags, allowWidening);
	}

	public bool IsCompatible(TypeReference target, TypeReference source, bool allowWidening) {
		return this.IsCompatibleWith(target, source, null, allowWidening);
	}

	/// <summary>
	/// The project is compiled for the editor: the parsers then record where each intrinsic
	/// (ord, chr, assert, ...) is used (IntrinsicUsages).
	/// </summary>
	public bool IsIdeMode { get; set; }

	private readonly System.Collections.Generic.List<IntrinsicUsage> intrinsicUsages = new System.Collections.Generic.List<IntrinsicUsage>();

	public System.Collections.Generic.List<IntrinsicUsage> IntrinsicUsages {
		get { return this.intrinsicUsages; }
	}

	public void AddIntrinsicUsage(SourceLocation location, SourcePosition range, string name) {
		this.intrinsicUsages.Add(new IntrinsicUsage(location, range, name));
	}
}

/// <summary>One use of an intrinsic: the unit it is in, the name's place and the intrinsic's name.</summary>
public class IntrinsicUsage
{
	public IntrinsicUsage(SourceLocation location, SourcePosition range, string name) {
		this.Location = location;
		this.Range = range;
		this.Name = name;
	}

	public SourceLocation Location { get; private set; }
	public SourcePosition Range { get; private set; }
	public string Name { get; private set; }
}
