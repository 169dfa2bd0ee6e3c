/*
 * Presents a source class to the code model and edits its declaration text. Reads go through
 * Symbol, the type declaration: inheritance kind, shared state, partial state and bases are
 * derived from its flags, parts and parent type. Writes insert or remove keywords in the
 * document's text lines through BufferUtil, each edit wrapped in BeginEdit and EndEdit, and
 * AddClass appends a nested type declaration to the unit's type section. After inserting partial
 * or a new class, the code reads ParsedUnit to reparse the document, then searches DocData.Types
 * by name to rebind Symbol or to find the new type.
 */
using System.Collections.Generic;
using DTE = EnvDTE;
using DTE80 = EnvDTE80;
using DTECM = EnvDTE.vsCMElement;
using System;
using BranoMex.Prirara.CodeModel;
using BranoMex.Prirara.VisualStudio.Utilities;
using BuildNotifier;
using Tokens;
using Metadata;
using SyntaxTree;
using TypeNode = CodeCompletion.SourceClass; // a source type; a type written in parts has one declaration per part

namespace BranoMex.Prirara.VisualStudio.CodeModel {
	internal class ClassElement : CodeContainerBase, DTE.CodeClass, DTE80.CodeClass2 {
		#region CodeClass Methods

		/// <summary>
		/// Holds the value last assigned to IsAbstract and starts false; GetInheritanceKind and
		/// GetIsShared read Symbol.WAbstract instead of this field.
		/// </summary>
		bool isAbstract;

		DTE.CodeElements GetInterfaceBases() {
			// Each call builds a new collection over Symbol's interfaces; InterfaceCollection
			// creates or finds the items when they are indexed.
			return new InterfaceCollection(Model, this, Symbol);
		}

		/// <summary>
		/// Inserts Text at the class's marker entity, such as a modifier in front of the class
		/// keyword. BeginEdit and EndEdit are paired in finally so the buffer is always released;
		/// the edited text is then handed to the document, so that its next parse reads it.
		/// </summary>
		void InsertText( string Text ) { 
			// The class's node range must be a MarkerItem, whose Entity is the point the text is
			// inserted at.
			var n = GetNodeRange() as MarkerItem; 
			var aBuffer = new BufferUtil( new DocumentHolder( ( (DocumentCodeModel)Model ).TextLines ) );
			aBuffer.BeginEdit( null );
			try {
				aBuffer.Insert( n.Entity, Text, true );
			} finally {
				aBuffer.EndEdit( false );
			}
			( (DocumentCodeModel)Model ).DocData.Text = aBuffer.Host.GetName();
		}
		/// <summary>
		/// Removes the token of the given kind that PrecedingToken returns for the class marker;
		/// when there is none, no edit is opened and the text is left as it is.
		/// </summary>
		void RemoveKeyword( TokenKind kind ) { 
			var n = GetNodeRange() as MarkerItem; 
			var etoken = n.PrecedingToken( kind );
			if( etoken != null ) {
				var aBuffer = new BufferUtil( new DocumentHolder( ( (DocumentCodeModel)Model ).TextLines ) );
				aBuffer.BeginEdit( null );
				try {
					aBuffer.Remove( etoken );
				} finally {
					aBuffer.EndEdit( false );
				}
			}
		}

		DTE.CodeElements GetParts() { external( "ClassElement.GetParts" ); return null; }

		DTE.CodeElements GetPartialClasses()
		{
			return null;
		}

		void SetIsShared( bool value ) { external( "ClassElement.SetIsShared" ); }
		bool GetIsShared() {
			// A class counts as shared, meaning static, only when it is both abstract and sealed.
			return Symbol.WAbstract && Symbol.IsSealed;
		}


		/// <summary>
		/// Does nothing when the requested kind already matches. Abstract and Sealed each remove
		/// the opposite keyword before inserting their own, so a sealed class switched to abstract
		/// ends with only abstract; None and New both strip both keywords and insert nothing.
		/// </summary>
		void SetInheritanceKind( DTE80.vsCMInheritanceKind value ) {
			if( value != GetInheritanceKind() )
				switch( value ) {
					case DTE80.vsCMInheritanceKind.vsCMInheritanceKindAbstract:
						RemoveKeyword( TokenKind.Sealed );
						InsertText( "abstract " );
						break;
					case DTE80.vsCMInheritanceKind.vsCMInheritanceKindNone:
					case DTE80.vsCMInheritanceKind.vsCMInheritanceKindNew:
						RemoveKeyword( TokenKind.Abstract );
						RemoveKeyword( TokenKind.Sealed );
						break;
					case DTE80.vsCMInheritanceKind.vsCMInheritanceKindSealed:
						RemoveKeyword( TokenKind.Abstract );
						InsertText( "sealed " );
						break;
				}
		}

		/// <summary>
		/// Sealed is tested first, so a type that is both sealed and WAbstract, the shared case in
		/// GetIsShared, reports Sealed.
		/// </summary>
		DTE80.vsCMInheritanceKind GetInheritanceKind() {
			if( Symbol.IsSealed ) return DTE80.vsCMInheritanceKind.vsCMInheritanceKindSealed;
			else if( Symbol.WAbstract ) return DTE80.vsCMInheritanceKind.vsCMInheritanceKindAbstract;
			else return DTE80.vsCMInheritanceKind.vsCMInheritanceKindNone;
		}

		/// <summary>
		/// Main removes the partial keyword. Partial inserts it, reparses, clears Symbol and
		/// rebinds it to the first new type whose name text matches the old one; if none matches,
		/// an exception is thrown and Symbol is left null. Other values go to external.
		/// </summary>
		void SetDataTypeKind( DTE80.vsCMDataTypeKind value ) {
			if( value != GetDataTypeKind() )
				switch( value ) {
				case DTE80.vsCMDataTypeKind.vsCMDataTypeKindMain:
					RemoveKeyword( TokenKind.Partial );
					break;
				case DTE80.vsCMDataTypeKind.vsCMDataTypeKindPartial:
					// A declaration already marked partial (one part) keeps its one keyword.
					if( ( GetNodeRange() as MarkerItem ).PrecedingToken( TokenKind.Partial ) != null )
						break;
					// The name is captured before the edit because Symbol is cleared below, and it
					// is the only thing used to find the reparsed declaration.
					string fullName = TypeUtil.GetNameText( Symbol.FullName );
					InsertText( "partial " );
					// The discarded read of ParsedUnit makes DocData parse the edited text before
					// Types is read.
					_ = ( (DocumentCodeModel)Model ).DocData.ParsedUnit;
					Symbol = null;
					var types = ( (DocumentCodeModel)Model ).DocData.Types;
					if( types != null )
						foreach( var item in types ) {
							if( TypeUtil.GetNameText( item.FullName ) == fullName ) { Symbol = item; break; }
						}
					if( Symbol == null )
						throw new Exception( BranoMex.Prirara.VisualStudio.Properties.Resources.strNew_type_not_found_after_adding_partial );
					break;
				default: external( "ClassElement.SetDataTypeKind" );
					break;
				}
		}
		/// <summary>
		/// Partial means the declaration has more than one part, so a type with one part reports
		/// Main even when marked partial in source, and a Symbol that is not a source type always
		/// reports Main.
		/// </summary>
		DTE80.vsCMDataTypeKind GetDataTypeKind() {
			var result = DTE80.vsCMDataTypeKind.vsCMDataTypeKindMain;
			if( ( Symbol is TypeNode ) && ( (TypeNode)Symbol ).Parts.Count > 1 )
				result = DTE80.vsCMDataTypeKind.vsCMDataTypeKindPartial;
			return result;
		}
		/// <summary>
		/// Mirrors SetDataTypeKind for the ClassKind values, with the same keyword edits, reparse
		/// and rebinding of Symbol.
		/// </summary>
		void SetClassKind( DTE80.vsCMClassKind value ) {
			if( value != GetClassKind() )
				switch( value ) {
					case DTE80.vsCMClassKind.vsCMClassKindMainClass:
						RemoveKeyword( TokenKind.Partial );
						break;
					case DTE80.vsCMClassKind.vsCMClassKindPartialClass:
						if( ( GetNodeRange() as MarkerItem ).PrecedingToken( TokenKind.Partial ) != null )
							break;
						string fullName = TypeUtil.GetNameText( Symbol.FullName );
						InsertText( "partial " );
						_ = ( (DocumentCodeModel)Model ).DocData.ParsedUnit;
						Symbol = null;
						var types = ( (DocumentCodeModel)Model ).DocData.Types;
						if( types != null )
							foreach( var item in types ) {
								if( TypeUtil.GetNameText( item.FullName ) == fullName ) { Symbol = item; break; }
							}
						if( Symbol == null )
							throw new Exception( BranoMex.Prirara.VisualStudio.Properties.Resources.strNew_type_not_found_after_adding_partial );
						break;
					default: external( "ClassElement.SetClassKind" );
						break;
				}
		}

		/// <summary>
		/// Uses the same part-count rule as GetDataTypeKind.
		/// </summary>
		DTE80.vsCMClassKind GetClassKind() {
			var result = DTE80.vsCMClassKind.vsCMClassKindMainClass;
			if( ( Symbol is TypeNode ) && ( (TypeNode)Symbol ).Parts.Count > 1 )
				result = DTE80.vsCMClassKind.vsCMClassKindPartialClass;
			return result;
		}

		/// <summary>
		/// The base list holds only the parent type, wrapped by CreateElementFor; a type with no
		/// parent type gets an empty collection, and interfaces are exposed separately through
		/// ImplementedInterfaces.
		/// </summary>
		protected override DTE.CodeElements GetBases() {
			DTE.CodeElement baseElement;
			var parentType = Symbol.ParentType;
			if( parentType != null ) {
				baseElement = CodeTypeElement.CreateElementFor( parentType, Model, false, null );
				return new BaseClassCollection( Model, this, baseElement );
			} else
				return new EmptyElementCollection( Model, this );
		}

		protected override void SetName( string value ) { external( "ClassElement.SetName" ); }

		#endregion
		#region CodeType members
		/// <summary>
		/// Attribute parts end at the last attribute node, or fall back to the element's start
		/// point when there are none; the name part ends at the name node; header, body, whole and
		/// navigate all use the element's own end point. Any other part returns null.
		/// </summary>
		public override DTE.TextPoint GetEndPoint( DTE.vsCMPart Part ) {
			DTE.TextPoint resultPoint = null;
			var nodes = GetNodeRange();
			switch( Part ) {
				case EnvDTE.vsCMPart.vsCMPartAttributes:
				case EnvDTE.vsCMPart.vsCMPartAttributesWithDelimiter:
					if( nodes.AttributeNodes.Count > 0 )
						resultPoint = ToTextPoint( ( (SyntaxNode)nodes.AttributeNodes[ nodes.AttributeNodes.Count - 1 ] ).GetEndPoint( true ) );
					else
						resultPoint = GetStartPoint();
					break;
				case EnvDTE.vsCMPart.vsCMPartHeader:
				case EnvDTE.vsCMPart.vsCMPartHeaderWithAttributes:
				case EnvDTE.vsCMPart.vsCMPartBody:
				case EnvDTE.vsCMPart.vsCMPartBodyWithDelimiter:
				case EnvDTE.vsCMPart.vsCMPartWhole:
				case EnvDTE.vsCMPart.vsCMPartWholeWithAttributes:
				case EnvDTE.vsCMPart.vsCMPartNavigate:
					resultPoint = GetEndPoint();
					break;
				case EnvDTE.vsCMPart.vsCMPartName:
					resultPoint = ToTextPoint( ( (SyntaxNode)nodes.NameNode ).GetEndPoint( true ) );
					break;
			}
			return resultPoint;
		}
		/// <summary>
		/// Uses the same part mapping as the end-point overload, except that attribute parts start
		/// at the first attribute node.
		/// </summary>
		public override DTE.TextPoint GetStartPoint( DTE.vsCMPart Part ) {
			DTE.TextPoint resultPoint = null;
			var nodes = GetNodeRange();
			switch( Part ) {
				case EnvDTE.vsCMPart.vsCMPartAttributes:
				case EnvDTE.vsCMPart.vsCMPartAttributesWithDelimiter:
					if( nodes.AttributeNodes.Count > 0 )
						resultPoint = ToTextPoint( ( (SyntaxNode)nodes.AttributeNodes[ 0 ] ).GetStartPoint() );
					else
						resultPoint = GetStartPoint();
					break;
				case EnvDTE.vsCMPart.vsCMPartHeader:
				case EnvDTE.vsCMPart.vsCMPartHeaderWithAttributes:
				case EnvDTE.vsCMPart.vsCMPartBody:
				case EnvDTE.vsCMPart.vsCMPartBodyWithDelimiter:
				case EnvDTE.vsCMPart.vsCMPartWhole:
				case EnvDTE.vsCMPart.vsCMPartWholeWithAttributes:
				case EnvDTE.vsCMPart.vsCMPartNavigate:
					resultPoint = GetStartPoint();
					break;
				case EnvDTE.vsCMPart.vsCMPartName:
					resultPoint = ToTextPoint( ( (SyntaxNode)nodes.NameNode ).GetStartPoint() );
					break;
			}
			return resultPoint;
		}

		#endregion

		#region CodeClass methods

		#region CodeClass2 members
		public DTE.CodeInterface AddImplementedInterface( object Base, object Position ) { external( "ClassElement.AddImplementedInterface" ); return null; }
		public DTE.CodeFunction AddFunction( string Name, DTE.vsCMFunction Kind, object Type, object Position, DTE.vsCMAccess Access, object Location ) { external( "ClassElement.AddFunction" ); return null; }
		public DTE.CodeProperty AddProperty( string Type, string Name, object Getter, object Setter, DTE.vsCMAccess Access, object Location ) { external( "ClassElement.AddProperty" ); return null; }
		public DTE.CodeVariable AddVariable( string Name, object Type, object Position, DTE.vsCMAccess Access, object Location ) { external( "ClassElement.AddVariable" ); return null; }
		/// <summary>
		/// The public modifier follows this class's own Access. For example, Name Inner in a public
		/// class Outer with Bases holding the string Base gives type, then Inner nested in Outer =
		/// public class(Base), then empty private and public sections and end;.
		/// </summary>
		public DTE.CodeClass AddClass( string Name, object Position, object Bases, object ImplementedInterfaces, DTE.vsCMAccess Access ) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The outer class is named as written (Scope.MethodQualifier: a generic one with its parameters, Box<T>), not by its compiled name (Box`1).
			sb.AppendFormat("type\r\n\t{0} nested in {1} = ", Name, GetNodeRange() is MarkerItem ? ( (MarkerItem)GetNodeRange() ).MethodQualifier : this.Name);
			if( this.Access == EnvDTE.vsCMAccess.vsCMAccessPublic )
				sb.Append( "public " );
			sb.Append( "class" );
			if( Bases != null || ImplementedInterfaces != null ) {
				sb.Append('(');
				// fl marks the first item across both lists, so bases and interfaces share one
				// comma-separated list inside the parentheses.
				bool fl = true;
				if( Bases is object[] ) {
					foreach( var item in ( (object[])Bases ) ) {
						if( fl )
							fl = false;
						else
							sb.Append( ", " );
						// Items may be names given as strings or code-model elements, in which
						// case their FullName is written.
						if( item is string )
							sb.Append( (string)item );
						else
							sb.Append( ( (DTE.CodeClass)item ).FullName );
					}
				}
				if( ImplementedInterfaces is object[] ) {
					foreach( var item in ( (object[])ImplementedInterfaces ) ) {
						if( fl )
							fl = false;
						else
							sb.Append( ", " );
						if( item is string )
							sb.Append( (string)item );
						else
							sb.Append( ( (DTE.CodeInterface)item ).FullName );
					}
				}
				sb.Append(')');
			}
			sb.Append("\r\n\tprivate\r\n\tpublic\r\n\tend;\r\n\r\n");
			// The insertion target is the type section's last child; when the unit has no type
			// section, a null target is passed to Insert.
			var section = ( (DocumentCodeModel)Model ).DocData.ParsedUnit.TypeSection;
			var tgtNode = section != null ? section.LastChild() : null;
			var buffer = new BufferUtil( new DocumentHolder( ( (DocumentCodeModel)Model ).TextLines ) );
			buffer.BeginEdit( null );
			try {
				buffer.Insert( tgtNode, sb.ToString(), false );
			} finally {
				buffer.EndEdit( false );
			}
			// Hands the edited text to the document (a window may show the file through another one)
			// and forces a reparse, then finds the new type: the one named Name that the parse nests in
			// this class. Returns null if it is not found.
			( (DocumentCodeModel)Model ).DocData.Text = buffer.Host.GetName();
			_ = ( (DocumentCodeModel)Model ).DocData.ParsedUnit;
			var types = ( (DocumentCodeModel)Model ).DocData.Types;
			if( types != null )
				foreach( var item in types ) {
					// The returned element is a new ClassElement that takes this class's Parent as
					// its parent, not this class.
					if( item is TypeNode && ( (TypeNode)item ).Node.FullName == Name && ( (TypeNode)item ).Container?.FullName == Symbol.FullName ) {
						return new ClassElement( Model, Parent, item, true );
					}
				}
			return null;
		}
		public DTE.CodeStruct AddStruct( string Name, object Position, object Bases, object ImplementedInterfaces, DTE.vsCMAccess Access ) { external( "ClassElement.AddStruct" ); return null; }
		public DTE.CodeEnum AddEnum( string Name, object Position, object Bases, DTE.vsCMAccess Access ) { external( "ClassElement.AddEnum" ); return null; }
		public DTE.CodeDelegate AddDelegate( string Name, object Type, object Position, DTE.vsCMAccess Access ) { external( "ClassElement.AddDelegate" ); return null; }
		public void RemoveInterface( object Element ) { external( "ClassElement.RemoveInterface" ); }
		public DTE80.CodeEvent AddEvent( string Name, string Type, bool Accessor, object Location, DTE.vsCMAccess Access ) { external( "ClassElement.AddEvent" ); return null; }
		#endregion

		#endregion

		#region CodeClass members
		public ClassElement( ProjectNode pp, object p, ITypeDeclaration n, bool flag ) : base( pp, p, n, flag ) {
		}

		#region CodeClass2 Members
		public override EnvDTE.vsCMElement Kind { get { return EnvDTE.vsCMElement.vsCMElementClass; } }

		public DTE.CodeElements ImplementedInterfaces { get { return GetInterfaceBases(); } }
		public bool IsAbstract { 
			get {
				return isAbstract;
			} 
			set {
				isAbstract = value;
			}
		}
		public DTE.CodeElements Parts { get {
				return GetParts(); } }
		public DTE.CodeElements PartialClasses { get { return GetPartialClasses(); } }
		public bool IsShared {
			get {
				return GetIsShared();
			}
			set {
				SetIsShared(value);
			}
		}
		public DTE80.vsCMInheritanceKind InheritanceKind {
			get {
				return GetInheritanceKind();
			}
			set {
				SetInheritanceKind(value);
			}
		}
		public DTE80.vsCMDataTypeKind DataTypeKind {
			get {
				return GetDataTypeKind();
			}
			set {
				SetDataTypeKind(value);
			}
		}

		public DTE80.vsCMClassKind ClassKind {
			get {
				return GetClassKind();
			}
			set {
				SetClassKind(value);
			}
		}
		#endregion
		#endregion
	}
}
