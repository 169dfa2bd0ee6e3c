/*
 * Builds compiler-generated nested types on the class that holds the code being compiled:
 * record-like anonymous types from a call site's named clauses, and delegate types from a
 * parameter signature. Both kinds share the owner's AnonymousTypes hashtable, keyed by a string,
 * so a repeated shape reuses the type already made. An anonymous type gets read-only properties, a
 * constructor with one parameter per field, and Equals, GetHashCode and ToString whose bodies are
 * built as expression nodes. A delegate type gets Invoke, a constructor, BeginInvoke and
 * EndInvoke. Most failures set the host's HasFatalError and return null.
 */
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
// This file's operator enum is the model's OperatorKind.
using UnaryOperator = CoreModel.OperatorKind;
using BinaryOperator = CoreModel.OperatorKind;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
// A generated type's or member's access is the model's AccessLevel.
using Visibility = CoreModel.AccessLevel;
// The forward type reference and a generated property as this file names them.
using ForwardTypeSymbol = BranoMex.Prirara.Compiler.ForwardTypeSymbol;
using PropertyDefinition = Prirara.Compiler.PropertyDefinition;
// The lookup relation and the static type lookups as this file names them (TypeNames is global).
using LookupOptions = CoreModel.TypeFindMethodsMask;
using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver;
// a delegate signature's parameter
using SignatureParameter = CoreModel.ParameterSymbol;

/// <summary>
/// Synthesizes the compiler generated anonymous types and delegate types.
/// </summary>
internal class TypeSynthesizer
{
	/// <summary>
	/// Only static members are used, and the private constructor means no instance can be made
	/// outside the class.
	/// </summary>
	private TypeSynthesizer()
	{
	}

	/// <summary>
	/// Each generator walks the type's fields, so this has to run after the properties and their
	/// backing fields exist, as CreateAnonymousType does.
	/// </summary>
	private static void AddStandardMembers( CompilerProject project, ClassSymbol type )
	{
		GenerateEquals( project, type );
		GenerateGetHashCode( project, type );
		GenerateToString( project, type );
	}

	/// <summary>
	/// Builds a body that sets the result to 0 and then XORs in each field's hash in field order;
	/// DefaultValueNode is the target these generators assign the returned value to.
	/// </summary>
	private static void GenerateGetHashCode( CompilerProject project, ClassSymbol type )
	{
		AssignNode assign;
		ExprNodeC check;
		CallNode call;
		MethodDefinition method = CompilerProject.AddMethod( type, "GetHashCode", "GETHASHCODE", MethodKind2.Method, false, Visibility.Public );
		method.Flags = MethodFlags.Virtual;
		method.IsSynthetic = true;
		method.Signature.Result = project.FInt32TypeDef;
		method.Body = new BlockNode2( (ElementBase2)null );
		assign = new AssignNode( method.Body );
		((BlockNode2)method.Body).Add( assign );
		assign.Value = new ValueLiteral( project.FInt32TypeDef, 0 );
		assign.Target = new DefaultValueNode();

		MethodList candidates = new MethodList();
		project.FObjectTypeDef.GetMethods( LookupOptions.All, "GETHASHCODE", candidates );
		// Keeps only Object's parameterless GETHASHCODE; the loop runs backwards so RemoveAt never
		// shifts an entry not yet checked.
		for ( int i = candidates.Count - 1; i >= 0; i-- )
		{
			if ( candidates.GetMethod( i ).ParameterCount != 0 )
				candidates.RemoveAt( i );
		}

		for ( int i = 0; i < type.FieldCount; i++ )
		{
			ItemRecord field = type.GetField( i );
			call = new CallNode();
			// The first remaining overload is called virtually, so each field's own override runs.
			call.Method = candidates.GetMethod( 0 );
			call.Self = new ParamRefNode( field, new NullExpression() );
			call.ResultType = project.FInt32TypeDef;
			call.Kind = CallKind.Virtual;
			assign = new AssignNode( method.Body );
			// For field hashes 5 and 3 the result goes 0, then 0 ^ 5 = 5, then 5 ^ 3 = 6.
			assign.Value = new BinaryNode( new DefaultValueNode(), call, call.ResultType, BinaryOperator.Xor );
			assign.Target = new DefaultValueNode();
			// Only a non-nullable value type that is not a generic parameter can never be null;
			// every other field's XOR is wrapped in an IsAssigned test, so a null field leaves the
			// hash unchanged.
			if ( field.Sig.IsValueType && !field.Sig.IsNullable && field.Sig.Kind != TypeKind.GenericParameter )
			{
				((BlockNode2)method.Body).Add( assign );
			}
			else
			{
				check = new ExprNodeC( method.Body );
				check.ThenStatement = assign;
				check.Condition = new UnaryNode( call.Self, project.FBooleanTypeDef, UnaryOperator.IsAssigned );
				((BlockNode2)method.Body).Add( check );
			}
		}
	}

	/// <summary>
	/// Appends the statement at once, so statements land in the body in the order this helper is
	/// called. Its value is a by-name call on local 0, which CallBinder resolves against the
	/// optional single positional argument. The assign is returned without a target so the caller
	/// can give it one.
	/// </summary>
	private static AssignNode AddBuilderCall( CompilerProject project, ScopeContext context, MethodDefinition method, string name, string upperName, ExpressionNode argument, TypeReference argumentType )
	{
		CallNode call = new CallNode();
		call.UpperName = upperName;
		call.Name = name;
		call.Kind = CallKind.ByName;
		call.Self = new ConstantHandle( 0 );
		AssignNode assign = new AssignNode( method.Body );
		((BlockNode2)method.Body).Add( assign );
		if ( argument != null )
			call.Arguments.Add( argument, argumentType, ParameterMode.Positional );
		CallBinder.ResolveCall( project, context, call );
		assign.Value = call;
		return assign;
	}

	private static void AddAppendText( CompilerProject project, ScopeContext context, MethodDefinition method, string text )
	{
		AddBuilderCall( project, context, method, "Append", "APPEND", new ValueLiteral( project.FStringTypeDef, text ), project.FStringTypeDef );
	}

	private static void GenerateToString( CompilerProject project, ClassSymbol type )
	{
		MethodDefinition method = CompilerProject.AddMethod( type, "ToString", "TOSTRING", MethodKind2.Method, false, Visibility.Public );
		// The type's owner has to be a Session; the derived method context is what CallBinder
		// resolves the by-name builder calls in.
		ScopeContext context = ((Session)type.Owner).RootScope.Derive( type, method );
		context.Kind = ContextKind.Method;
		method.Flags = MethodFlags.Virtual;
		method.IsSynthetic = true;
		method.Signature.Result = project.FStringTypeDef;
		method.Locals.Add( new AttributeSpec( "lResult", "lRESULT", project.FStringBuilderTypeDef ) );
		method.Body = new BlockNode2( (ElementBase2)null );

		AssignNode assign = new AssignNode( method.Body );
		((BlockNode2)method.Body).Add( assign );
		// ConstantHandle(0) is the target for local 0, the lResult added above; every
		// AddBuilderCall calls on the same handle.
		assign.Target = new ConstantHandle( 0 );
		CallNode builder = new CallNode();
		assign.Value = builder;
		builder.Kind = CallKind.Constructor;
		builder.Self = new LocalVariableExpression( type.Position, project.FStringBuilderTypeDef );
		builder.CreatedType = project.FStringBuilderTypeDef;
		CallBinder.ResolveCall( project, context, builder );

		AddAppendText( project, context, method, "{" );
		for ( int i = 0; i < type.FieldCount; i++ )
		{
			if ( i != 0 )
				AddAppendText( project, context, method, ", " );

			ItemRecord field = type.GetField( i );
			string name = field.Name;
			// A field name with the @p_ prefix is shown without it, so a field @p_Count prints as
			// Count=.
			if ( name.StartsWith( "@p_" ) )
				name = name.Substring( 3 );
			AddAppendText( project, context, method, name + "=" );
			AddBuilderCall( project, context, method, "Append", "APPEND", new ParamRefNode( field, new NullExpression() ), (TypeReference)null );
		}
		AddAppendText( project, context, method, "}" );

		assign = AddBuilderCall( project, context, method, "ToString", "TOSTRING", null, null );
		// The StringBuilder's ToString result becomes the method's returned value.
		assign.Target = new DefaultValueNode();
	}

	/// <summary>
	/// Builds Equals(o): false if o is not this type, otherwise o is cast into local lOther and
	/// each field is compared in turn, with any mismatch leaving through the same false exit;
	/// reaching the end gives true.
	/// </summary>
	private static void GenerateEquals( CompilerProject project, ClassSymbol type )
	{
		AssignNode assign;
		ExprNodeC check;
		ReferenceTemp exitStatement;
		CallNode call;
		MethodDefinition method = CompilerProject.AddMethod( type, "Equals", "EQUALS", MethodKind2.Method, false, Visibility.Public );
		method.Flags = MethodFlags.Virtual;
		method.IsSynthetic = true;
		method.Signature.Result = project.FBooleanTypeDef;
		method.Signature.AddParameter( "o", "O", project.FObjectTypeDef, ParameterMode.Positional );
		method.Locals.Add( new AttributeSpec( "lOther", "LOTHER", type.SelfType ) );
		method.Body = new BlockNode2( (ElementBase2)null );
		// One ReferenceTemp node holding false serves as the then-branch of every check below.
		exitStatement = new ReferenceTemp( method.Body );
		exitStatement.Result = new ValueLiteral( project.FBooleanTypeDef, false );
		// The type test has to run before the cast, because a cast to the wrong type would fail at
		// runtime (a reference type's cast too: it does not give null). A nil argument fails the
		// test as well, so it takes the false exit.
		check = new ExprNodeC( method.Body );
		((BlockNode2)method.Body).Add( check );
		check.Condition = new UnaryNode( new BinaryNode( new ArgumentLoad( 0 ), new LocalVariableExpression( type.Position, type.SelfType ), project.FBooleanTypeDef, BinaryOperator.Is ), project.FBooleanTypeDef, UnaryOperator.Not );
		check.ThenStatement = exitStatement;

		assign = new AssignNode( method.Body );
		((BlockNode2)method.Body).Add( assign );
		assign.Target = new ConstantHandle( 0 );
		assign.Value = new UnaryNode( new ArgumentLoad( 0 ), type.SelfType, UnaryOperator.Cast );

		MethodList candidates = new MethodList();
		project.FObjectTypeDef.GetMethods( LookupOptions.All, "EQUALS", candidates );
		// Keeps only Object's single-parameter EQUALS, filtered backwards for the same RemoveAt
		// reason as in GenerateGetHashCode.
		for ( int i = candidates.Count - 1; i >= 0; i-- )
		{
			if ( candidates.GetMethod( i ).ParameterCount != 1 )
				candidates.RemoveAt( i );
		}

		for ( int i = 0; i < type.FieldCount; i++ )
		{
			ItemRecord field = type.GetField( i );
			call = new CallNode();
			call.Method = candidates.GetMethod( 0 );
			call.Self = new ParamRefNode( field, new NullExpression() );
			// The argument is the same field read from lOther (local 0), passed with Object as its
			// type.
			call.Arguments.Add( new ParamRefNode( field, new ConstantHandle( 0 ) ), project.FObjectTypeDef, ParameterMode.Positional );
			call.ResultType = project.FBooleanTypeDef;
			call.Kind = CallKind.Virtual;
			check = new ExprNodeC( method.Body );
			// A value-type field is tested with the call alone; a reference field gets a
			// conditional that, depending on whether this object's field is assigned, uses either
			// a test that lOther's field is unassigned or the Equals call.
			if ( field.Sig.IsValueType )
			{
				check.Condition = call;
			}
			else
			{
				check.Condition = new ConditionalExpression(
					new UnaryNode( new ParamRefNode( field, new NullExpression() ), project.FBooleanTypeDef, UnaryOperator.IsAssigned ),
					new UnaryNode( new UnaryNode( new ParamRefNode( field, new ConstantHandle( 0 ) ), project.FBooleanTypeDef, UnaryOperator.IsAssigned ), project.FBooleanTypeDef, UnaryOperator.Not ),
					call,
					project.FBooleanTypeDef );
			}
			// The comparison is negated so a failing field jumps to the false exit; checks run in
			// field order and stop at the first mismatch.
			check.Condition = new UnaryNode( check.Condition, project.FBooleanTypeDef, UnaryOperator.Not );
			check.ThenStatement = exitStatement;
			((BlockNode2)method.Body).Add( check );
		}

		assign = new AssignNode( method.Body );
		assign.Target = new DefaultValueNode();
		assign.Value = new ValueLiteral( project.FBooleanTypeDef, true );
		((BlockNode2)method.Body).Add( assign );
	}

	/// <summary>
	/// Turns an anonymous-object call site into a constructor call on a generated type. It resolves
	/// and validates each clause's value, fills in a missing name and type, builds the cache key,
	/// reuses or creates the nested type with its properties, standard members and constructor,
	/// then returns a validated creation node, or null on failure.
	/// </summary>
	internal static ExpressionNode CreateAnonymousType( ScopeContext context, CallSite callSite, SourcePosition position )
	{
		AnonymousType anonymousType = null;
		// The current member has to be a method of a ClassSymbol, since this cast and the
		// MethodDefinition casts below assume it.
		ClassSymbol ownerType = (ClassSymbol)context.CurrentMember.DeclaringType;

		for ( int i = 0; i < callSite.Clauses.Count; i++ )
		{
			LambdaClause clause = callSite.Clauses[i];
			ExpressionNode value = clause.Value;
			if ( !ValueResolver.ResolveValueRef( context.Host, context, ref value ) )
			{
				context.Host.HasFatalError = true;
				return null;
			}
			clause.Value = value;
			if ( !CallBinder.Validate( context.Host, context, clause.Value ) )
			{
				context.Host.HasFatalError = true;
				return null;
			}
			if ( clause.UpperName == null )
			{
				string upperName, name;
				if ( !ValueResolver.TryGetMemberName( context.Host, context, clause.Value, out upperName, out name ) )
				{
					context.Host.HasFatalError = true;
					// When no member name can be derived, the error is reported and a placeholder
					// such as @invalidvar2 for the third clause is used, so the remaining clauses
					// are still processed.
					upperName = "@invalidvar" + i.ToString();
					name = upperName;
					context.Host.ReportError( clause.Value, OpCode.InvalidMemberName, global::Compiler.Printing.Printer.Format( context, clause.Value ) );
				}
				clause.UpperName = upperName;
				clause.Name = name;
			}
			if ( clause.Type == null )
			{
				// A missing type is taken from the value; if that fails for a non-null value, an
				// error is reported and Object is used instead, as for an unknown forward type
				// below.
				clause.Type = context.Host.GetArgumentType( context.CurrentMember, clause.Value );
				if ( clause.Type == null && clause.Value != null )
				{
					context.Host.HasFatalError = true;
					context.Host.AddDiagnostic( clause.Value, ErrorCode.TypeExpected, "" );
					clause.Type = context.Host.FObjectTypeDef;
				}
			}
			else if ( clause.Type is ForwardTypeSymbol )
			{
				TypeReference resolved = context.Host.ResolveTypeReference( context, (ForwardTypeSymbol)clause.Type );
				if ( resolved == null )
				{
					context.Host.HasFatalError = true;
					context.Host.ReportError( clause.Type, OpCode.UnknownType, clause.Type.Name );
					resolved = context.Host.FObjectTypeDef;
				}
				clause.Type = resolved;
			}
		}

		// The owner's generic parameters, then the current method's, are added before BuildKey so
		// they are part of the call site when its key is built.
		for ( int i = 0; i < ownerType.GenericParameterCount; i++ )
			callSite.GenericParameters.Add( ownerType.GetGenericParameter( i ) );
		for ( int i = 0; i < ((MethodDefinition)context.CurrentMember).GenericParameterCount; i++ )
			callSite.GenericParameters.Add( ((MethodDefinition)context.CurrentMember).GetGenericParameter( i ) );
		callSite.BuildKey();

		// The table is created on first use; on a hit the cached generated type is reused, on a
		// miss the call site itself is stored under its key, so Hashtable.Add never sees a
		// duplicate key.
		if ( ownerType.AnonymousTypes != null )
		{
			TypeCacheEntry entry = ownerType.AnonymousTypes[callSite.Key] as TypeCacheEntry;
			if ( entry != null )
			{
				anonymousType = entry.GeneratedType;
				callSite.GeneratedType = anonymousType;
			}
		}
		else
		{
			ownerType.AnonymousTypes = new Hashtable( 8 );
		}
		if ( anonymousType == null )
			ownerType.AnonymousTypes.Add( callSite.Key, callSite );

		if ( callSite.GeneratedType == null )
		{
			anonymousType = new AnonymousType( context.aFile, context.Host );
			callSite.GeneratedType = anonymousType;
			anonymousType.Origin = callSite;
			// The suffix is the table's entry count in hex after this entry was added: the first
			// generated type in an owner is named <>f__AnonymousType1 and the tenth
			// <>f__AnonymousTypea. Delegate types share the table, so both kinds draw on one
			// count.
			anonymousType.SetName( "<>f__AnonymousType" + ownerType.AnonymousTypes.Count.ToString( "x" ), "<>F__ANONYMOUSTYPE" + ownerType.AnonymousTypes.Count.ToString( "x" ) );
			anonymousType.Visibility = Visibility.Assembly;
			anonymousType.DeclaringType = ownerType;
			context.Host.AddCompilerGeneratedAttribute( anonymousType );
			if ( callSite.IsValueType )
			{
				anonymousType.BaseType = context.Host.FValueTypeDef;
				anonymousType.IsStruct = true;
			}
			else
			{
				anonymousType.BaseType = context.Host.FObjectTypeDef;
			}
			ownerType.NestedTypes.Add( anonymousType );
			anonymousType.IsHidden = true;
			anonymousType.Position.Assign( position );
			GenericBinder.CopyOuterGenericParameters( context.Host, anonymousType );
			CompilerProject.CopyGenericParameters( context, anonymousType );
			if ( !TypeValidator.ValidateTypeDefinition( context.Host, anonymousType ) || !TypeValidator.ValidateTypeHierarchy( context.Host, anonymousType ) )
			{
				context.Host.HasFatalError = true;
				return null;
			}

			for ( int i = 0; i < callSite.Clauses.Count; i++ )
			{
				LambdaClause clause = callSite.Clauses[i];
				PropertyDefinition property = anonymousType.AddProperty();
				property.Visibility = Visibility.Public;
				property.SetNames( clause.Name, clause.UpperName );
				property.HasSetter = false;
				property.Position.Assign( position );
				// Each property's type is the clause type, passed through ApplyGenericOffset with
				// the owner's generic parameter count.
				property.Parameters.Result = context.Host.ApplyGenericOffset( ownerType.GenericParameterCount, clause.Type, anonymousType, null );
				clause.Property = property;
				MemberBuilder.ResolvePropertyAccessors( context.Host, context, anonymousType, property ); // its field and read accessor, as a source type's
			}
			if ( !TypeValidator.ValidateTypeSemantics( context.Host, anonymousType ) )
			{
				context.Host.HasFatalError = true;
				return null;
			}
			AddStandardMembers( context.Host, anonymousType );

			MethodDefinition constructor = CompilerProject.AddMethod( anonymousType, ".ctor", ".ctor", MethodKind2.Constructor, false, Visibility.Public );
			constructor.IsSynthetic = true;
			constructor.Body = new ScopeBlock2( (ElementBase2)null );
			for ( int i = 0; i < anonymousType.FieldCount; i++ )
			{
				ItemRecord field = anonymousType.GetField( i );
				// Field names are taken to carry a three-character prefix such as @p_, which
				// Substring(3) drops to form the parameter name; fields map one to one, in order,
				// onto parameters.
				constructor.Signature.AddParameter( field.Name.Substring( 3 ), field.UpperName.Substring( 3 ), field.Sig, ParameterMode.Positional );
				AssignNode assign = new AssignNode( constructor.Body );
				// Count - 1 is the index of the parameter just added, so the second field reads
				// ArgumentLoad(1).
				assign.Value = new ArgumentLoad( constructor.Signature.Count - 1 );
				assign.Target = new ParamRefNode( field, new NullExpression() );
				((BlockNode2)constructor.Body).Add( assign );
			}
		}
		else
		{
			anonymousType = callSite.GeneratedType;
		}

		CallNode creation = new CallNode();
		// Arguments are passed in clause order, the same order the properties were added in.
		for ( int i = 0; i < callSite.Clauses.Count; i++ )
		{
			LambdaClause clause = callSite.Clauses[i];
			creation.Arguments.Add( clause.Value, clause.Type, ParameterMode.Positional );
		}
		creation.Kind = CallKind.Constructor;
		// A generic generated type is instantiated with the owner's generic parameters followed by
		// the method's, the same order they were added to the call site.
		if ( anonymousType.GenericParameterCount != 0 )
		{
			GenericInstance instance = new GenericInstance( context.aFile, context.Host, anonymousType );
			for ( int i = 0; i < ownerType.GenericParameterCount; i++ )
				instance.GenericArguments.Add( ownerType.GetGenericParameter( i ) );
			for ( int i = 0; i < ((MethodDefinition)context.CurrentMember).GenericParameterCount; i++ )
				instance.GenericArguments.Add( ((MethodDefinition)context.CurrentMember).GetGenericParameter( i ) );
			creation.ResultType = instance;
		}
		else
		{
			creation.ResultType = anonymousType;
		}
		creation.CreatedType = creation.ResultType;
		creation.Self = new LocalVariableExpression( position, creation.ResultType );
		creation.Position.Assign( position );
		if ( !CallBinder.Validate( context.Host, context, creation ) )
			return null;
		return creation;
	}

	/// <summary>
	/// Finds or creates a delegate type for a signature, with parameter and result types passed
	/// through SubstituteType against contextType. The key holds each parameter's mode and type
	/// name but not its name, so signatures differing only in parameter names share one type, whose
	/// Invoke keeps the names from the first signature seen.
	/// </summary>
	internal static TypeReference CreateDelegateType( CompilerProject project, ScopeContext context, TypeReference contextType, IParameterizedMember signature, SourcePosition position )
	{
		// Outside a member the current type is the owner; either one has to be a ClassSymbol.
		ClassSymbol ownerType = (ClassSymbol)(context.CurrentMember != null ? context.CurrentMember.DeclaringType : context.CurrentType);
		StringBuilder key = new StringBuilder();
		key.Append( "Delegate|" );
		for ( int i = 0; i < signature.ParameterCount; i++ )
		{
			SignatureParameter parameter = signature.GetParameter( i );
			// Var and Out each get their own tag and every other mode counts as *IN*, so
			// by-reference and by-value parameters give different keys.
			switch ( parameter.Mode )
			{
				case ParameterMode.Var:
					key.Append( "*VAR*" );
					break;
				case ParameterMode.Out:
					key.Append( "*OUT*" );
					break;
				default:
					key.Append( "*IN*" );
					break;
			}
			key.Append( TypeNames.GetDisplayTypeName( context.Host.SubstituteType( contextType, (IList<TypeReference>)null, parameter.Type ) ) );
			key.Append( "|" );
		}
		// The doubled bar ends the parameter list before the result: one by-value parameter with
		// display name T and result R gives Delegate|*IN*T||R.
		key.Append( "|" );
		key.Append( TypeNames.GetDisplayTypeName( context.Host.SubstituteType( contextType, (IList<TypeReference>)null, signature.Result.Type ) ) );

		// Delegate keys go into the same owner table as anonymous types, with the same
		// create-on-miss and reuse-on-hit steps.
		DelegateKey delegateKey = new DelegateKey( key.ToString() );
		AnonymousType delegateType = null;
		if ( ownerType.AnonymousTypes != null )
		{
			TypeCacheEntry entry = ownerType.AnonymousTypes[delegateKey.Key] as TypeCacheEntry;
			if ( entry != null )
			{
				delegateType = entry.GeneratedType;
				delegateKey.GeneratedType = delegateType;
			}
		}
		else
		{
			ownerType.AnonymousTypes = new Hashtable( 8 );
		}
		if ( delegateType == null )
			ownerType.AnonymousTypes.Add( delegateKey.Key, delegateKey );

		if ( delegateKey.GeneratedType == null )
		{
			delegateType = new AnonymousType( context.aFile, context.Host );
			delegateKey.GeneratedType = delegateType;
			delegateType.Origin = delegateKey;
			delegateType.SetName( "<Projection>f__" + ownerType.AnonymousTypes.Count.ToString( "x" ), "<PROJECTION>F__" + ownerType.AnonymousTypes.Count.ToString( "x" ) );
			delegateType.Visibility = Visibility.Assembly;
			delegateType.DeclaringType = ownerType;
			GenericBinder.CopyOuterGenericParameters( project, delegateType );
			context.Host.AddCompilerGeneratedAttribute( delegateType );
			delegateType.BaseType = context.Host.FMulticastDelegateTypeDef;
			ownerType.NestedTypes.Add( delegateType );
			delegateType.IsDelegate = true;
			delegateType.IsStruct = false;
			delegateType.IsHidden = true;
			delegateType.Position.Assign( position );

			// Invoke has to be the first method added, since BeginInvoke and EndInvoke read it
			// back as GetMethod(0).
			MethodDefinition method = CompilerProject.AddMethod( delegateType, "Invoke", "INVOKE", MethodKind2.Method, false, Visibility.Public );
			method.Flags = MethodFlags.Virtual;
			method.Body = new BlockNode2( (ElementBase2)null );
			for ( int i = 0; i < signature.ParameterCount; i++ )
			{
				SignatureParameter parameter = signature.GetParameter( i );
				CompilerProject.AddParameter( method, parameter.Name, parameter.Name, context.Host.SubstituteType( contextType, (IList<TypeReference>)null, parameter.Type ), parameter.Mode );
			}
			if ( signature.Result.Type != null )
				method.Signature.Result = context.Host.SubstituteType( contextType, (IList<TypeReference>)null, signature.Result.Type );

			// The constructor takes an Object and an IntPtr named method; it is made with
			// AddMethod on the type rather than CompilerProject.AddMethod, so its kind and
			// visibility are set by hand.
			method = delegateType.AddMethod();
			method.Position.Assign( position );
			method.Kind = MethodKind2.Constructor;
			method.Visibility = Visibility.Public;
			method.Body = new BlockNode2( (ElementBase2)null );
			SymbolDefinition parameterSymbol = method.Signature.AddParameter();
			parameterSymbol.Initialize( "object", "OBJECT" );
			parameterSymbol.Type = context.Host.FObjectTypeDef;
			parameterSymbol = method.Signature.AddParameter();
			parameterSymbol.Initialize( "method", "METHOD" );
			parameterSymbol.Type = context.Host.IntPtrType;

			method = CompilerProject.AddMethod( delegateType, "BeginInvoke", "BEGININVOKE", MethodKind2.Method, false, Visibility.Public );
			method.Body = new BlockNode2( (ElementBase2)null );
			// BeginInvoke copies Invoke's parameters, then appends an AsyncCallback and an Object,
			// and returns IAsyncResult.
			method.Signature.Assign( delegateType.GetMethod( 0 ).Signature );
			method.Signature.Result = TypeResolver.LookupTypeInContext( context, "System.IAsyncResult", "SYSTEM.IASYNCRESULT", null );
			CompilerProject.AddParameter( method, "callback", "CALLBACK", TypeResolver.LookupTypeInContext( context, "System.AsyncCallback", "SYSTEM.ASYNCCALLBACK", null ), ParameterMode.Positional );
			CompilerProject.AddParameter( method, "object", "OBJECT", context.Host.FObjectTypeDef, ParameterMode.Positional );
			method.IsRuntimeManaged = true;

			method = CompilerProject.AddMethod( delegateType, "EndInvoke", "ENDINVOKE", MethodKind2.Method, false, Visibility.Public );
			method.Body = new BlockNode2( (ElementBase2)null );
			CompilerProject.AddParameter( method, "result", "RESULT", TypeResolver.LookupTypeInContext( context, "System.IAsyncResult", "SYSTEM.IASYNCRESULT", null ), ParameterMode.Positional );
			// EndInvoke takes the IAsyncResult and returns what Invoke returns.
			method.Signature.Result = delegateType.GetMethod( 0 ).Signature.Result;
			method.IsRuntimeManaged = true;

			if ( !TypeValidator.ValidateTypeDefinition( context.Host, delegateType ) || !TypeValidator.ValidateTypeHierarchy( context.Host, delegateType ) )
			{
				context.Host.HasFatalError = true;
				return null;
			}
		}

		// A generic delegate type is instantiated with the owner's generic parameters only, in
		// order; a non-generic one is returned as it is.
		if ( delegateType.GenericParameterCount > 0 )
		{
			TypeReference[] arguments = new TypeReference[ownerType.GenericParameterCount];
			for ( int i = 0; i < arguments.Length; i++ )
				arguments[i] = ownerType.GetGenericParameter( i );
			return context.Host.MakeGenericType( delegateType, arguments );
		}
		return delegateType;
	}
}
