/*
 * Presents one custom attribute from the core model as a code-model attribute element. Its name
 * and text range come from the attribute's source node when AttributeElementJoins finds one.
 * Without a source node the name falls back to the attribute type's full name, and both points are
 * null. Value is rebuilt from the attribute's positional and named arguments on every read, so it
 * always reflects the current core-model attribute.
 */
using System.Linq;
using System.Text;
using DTE = EnvDTE;
using DTE80 = EnvDTE80;
using DTECM = EnvDTE.vsCMElement;
using BranoMex.Prirara.CodeModel;
using BranoMex.Prirara.VisualStudio.FileCodeModel;
using Metadata;
using SyntaxTree;
// an argument given as a constant (its Value is the constant value)
using ConstantValue = CodeModel.ConstantInitializer;

namespace BranoMex.Prirara.VisualStudio.CodeModel {
	public class AttributeElement  : CodeElementItem, DTE.CodeAttribute {
		/// <summary>
		/// The wrapped attribute is set once by the constructor and read by every getter.
		/// </summary>
		CoreModel.CustomAttribute theAttribute;

		void SetTarget( string value ) { external( "set_Target" ); }
		string GetTarget() { return ""; }

		void SetValue( string value ) { external( "set_Value" ); }
		/// <summary>
		/// Builds the argument list as Prirara source. Positional values come first, then
		/// name:=value pairs, all joined by ", ". String constants are wrapped in single quotes,
		/// for example 'abc', 2, Size:=3.
		/// </summary>
		string GetValue() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for( int i = 0, m = theAttribute.ArgumentCount - 1; i <= m; i++ ) {
				if( i > 0 )
					sb.Append( ", " );
				var pv = theAttribute.GetArgument( i );
				// The test looks through the constant's Value to its inner Value, so only a string
				// constant is quoted; a numeric constant such as 2, and any non-constant
				// expression, is printed bare.
				var needQuotes = ( pv is ConstantValue ) && ( ( (ConstantValue)pv ).Value.Value is string );
				if( needQuotes )
					sb.Append( '\'' );
				sb.Append( CodeDOMPrinter.PrintExpression( null, pv ) );
				if( needQuotes )
					sb.Append( '\'' );
			}
			for( int i = 0, m = theAttribute.NamedParamValuesCount - 1; i <= m; i++ ) {
				// A separator goes before every named pair except the first one when there are no
				// positional arguments, so no positional arguments and a pair Size=3 give Size:=3,
				// while one positional 1 gives 1, Size:=3.
				if( i > 0 || theAttribute.ArgumentCount > 0 )
					sb.Append( ", " );
				var pv = theAttribute.GetNamedParamValue( i );
				sb.Append( theAttribute.GetNamedParamName( i ) );
				sb.Append( ":=" );
				var needQuotes = ( pv is ConstantValue ) && ( ( (ConstantValue)pv ).Value.Value is string );
				if( needQuotes )
					sb.Append( '\'' );
				sb.Append( CodeDOMPrinter.PrintExpression( null, pv ) );
				if( needQuotes )
					sb.Append( '\'' );
			}
			return sb.ToString();
		}

		protected override DTE.TextPoint GetEndPoint() {
			DTE.TextPoint res = null;
			// SourceNode is looked up once for the null test and again for the cast; when it
			// returns null the end point stays null.
			if( AttributeElementJoins.SourceNode( this, theAttribute ) != null )
				res = ToTextPoint( ( (SyntaxNode)AttributeElementJoins.SourceNode( this, theAttribute ) ).GetEndPoint( true ) );
			return res;
		}
		protected override DTE.TextPoint GetStartPoint() {
			DTE.TextPoint res = null;
			if( AttributeElementJoins.SourceNode( this, theAttribute ) != null )
				res = ToTextPoint( ( (SyntaxNode)AttributeElementJoins.SourceNode( this, theAttribute ) ).GetStartPoint() );
			return res;
		}
		protected override string GetName() {
			// The name as written in source wins; without a source node the attribute type's full
			// name is used, the same text GetFullName returns.
			if( AttributeElementJoins.SourceNode( this, theAttribute ) != null )
				return AttributeElementJoins.SourceNode( this, theAttribute ).Name.GetString( false );
			else
				return TypeUtil.GetFullName( theAttribute.GetAttributeType() );
		}

		protected override void SetName( string value ) { external( "set_Name" ); }
		protected override string GetFullName() { return TypeUtil.GetFullName( theAttribute.GetAttributeType() ); }

		public AttributeElement( ProjectNode pp, object p, CoreModel.CustomAttribute aAttribute ) : base( pp, p ) { theAttribute = aAttribute; }

		public void Delete() { external( "Delete" ); }
		#region CodeAttribute Members

		public override DTE.vsCMElement Kind {
			get { return EnvDTE.vsCMElement.vsCMElementAttribute; }
		}

		public string Value {
			get {
				return GetValue();
			}
			set {
				SetValue( value );
			}
		}

		public string Target {
			get {
				return GetTarget(); ;
			}
			set {
				SetTarget( value );
			}
		}
		#endregion
	}
}
