using System.Linq;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;
using Microsoft.VisualStudio.Debugger.Interop;
using Xunit;

namespace BranoMex.Tests
{
    /// <summary>Watch expressions evaluated against the stopped program, the way the debugger asks for them.</summary>
    public class EvaluatorTests
    {
        private readonly StoppedProgram program = new StoppedProgram();

        private static readonly System.Guid Locals = new System.Guid("B200F725-E725-4C53-B36A-1EC27AEF12EF");

        [Fact]
        public void Example_ParseEvaluateReadAndExpand()
        {
            IDebugProperty2 result = program.Evaluate("self");
            DEBUG_PROPERTY_INFO info = StoppedProgram.Info(result);
            Assert.Equal("self", info.bstrName);
            Assert.Equal("TPoint", info.bstrType);
            var children = StoppedProgram.Children(result, System.Guid.Empty);
            Assert.Equal(new[] { "X=3", "Y=4", "Static members=[TPoint]" }, children.Select(c => c.bstrName + "=" + c.bstrValue));
        }

        [Fact]
        public void ArithmeticAndComparisonOnLocals()
        {
            Assert.Equal("7", program.ValueOf("1 + 2 * 3"));
            Assert.Equal("6", program.ValueOf("(i + n) div 2"));
            Assert.Equal("true", program.ValueOf("i * 2 > n"));
            Assert.Equal("false", program.ValueOf("(i = 7) and (n <> 5)"));
            Assert.Equal("'Corner!'", program.ValueOf("title + '!'"));
            Assert.Equal("'xy'", program.ValueOf("'x' + 'y'"));
        }

        [Fact]
        public void OperatorPrecedence()
        {
            // Unary minus takes the whole term; "not" only the next factor; comparisons bind last.
            Assert.Equal("-14", program.ValueOf("-i * 2"));
            Assert.Equal("9", program.ValueOf("1 + 2 * 3 + 10 mod 4"));
            Assert.Equal("true", program.ValueOf("1 + 1 = 2"));
            Assert.Equal("-8", program.ValueOf("not i"));
        }

        [Fact]
        public void LiteralsAndDisplay()
        {
            Assert.Equal("$ff", program.ValueOf("$FF", 16));
            Assert.Equal("$fffffff9", program.ValueOf("-i", 16));
            Assert.Equal("5", program.ValueOf("%101"));
            Assert.Equal("'It''s'", program.ValueOf("'It''s'"));
            Assert.Equal("'It''s'", program.ValueOf("'It' 's'"));
            Assert.Equal("#39", program.ValueOf("''''"));
            Assert.Equal("'a'#13'b'", program.ValueOf("'a'#13'b'"));
            Assert.Equal("2.5", program.ValueOf("1.5 + 1"));
            Assert.Equal("-2147483648", program.ValueOf("-2147483648"));
            Assert.Equal("TColor.Blue", program.ValueOf("TColor.Blue"));
        }

        [Fact]
        public void FieldAccess()
        {
            Assert.Equal("1", program.ValueOf("p.X"));
            Assert.Equal("4", program.ValueOf("Y"));
            Assert.Equal("5", program.ValueOf("self.X + p.y"));
            Assert.Equal("5", program.ValueOf("line.Start.X"));
            Assert.Equal("TColor.Green", program.ValueOf("line.Color"));
            Assert.Equal("6", program.ValueOf("title.Length"));
            // The scanner returns "?" and "." apart; the evaluator reads them as one null-conditional dot.
            Assert.Equal("1", program.ValueOf("p?.X"));
            // A field given a new value in the watch window is written into its object.
            Assert.Equal(0, program.Evaluate("p.X").SetValueAsString("-4", 10, 1000));
            Assert.Equal("-4", program.ValueOf("p.X"));
            // So it is in hexadecimal display.
            Assert.Equal(0, program.Evaluate("p.X", 16).SetValueAsString("-5", 16, 1000));
            Assert.Equal("-5", program.ValueOf("p.X"));
            // The new value may name the frame's locals; a Char takes a Char.
            Assert.Equal(0, program.Evaluate("p.Y").SetValueAsString("i + 1", 10, 1000));
            Assert.Equal("8", program.ValueOf("p.Y"));
            Assert.Equal(0, program.Evaluate("line.Mark").SetValueAsString("'x'", 10, 1000));
            Assert.Equal("'x'", program.ValueOf("line.Mark"));
            // A string given nil holds a null reference.
            Assert.Equal(0, program.Evaluate("title").SetValueAsString("nil", 10, 1000));
            Assert.Equal("true", program.ValueOf("title = nil"));
            // A real is read back in the language's notation on any system: 3.25 on a German one.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Assert.Equal(0, program.Evaluate("line.Ratio").SetValueAsString("3.25", 10, 1000)); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal("3.25", program.ValueOf("line.Ratio"));
        }

        [Fact]
        public void ArrayIndex()
        {
            Assert.Equal("20", program.ValueOf("arr[1]"));
            Assert.Equal("40", program.ValueOf("arr[i - 5] + 10"));
            Assert.Equal("3", program.ValueOf("arr.Length"));
            // After an index the designator goes on, here to a member of the element.
            Assert.Equal("8", program.ValueOf("(line.Ends)[1].Y"));
            // A two-dimensional array keeps the lower bound of each dimension.
            Assert.Equal("array [1..2,5..7] of Integer", program.ValueOf("line.Cells"));
            Assert.Equal("26", program.ValueOf("line.Cells[2, 6]"));
        }

        [Fact]
        public void ClassTypedLocalExpandsToItsFields()
        {
            var fields = StoppedProgram.Children(program.Evaluate("p"), System.Guid.Empty);
            Assert.Equal(new[] { "X=1", "Y=2", "Static members=[TPoint]" }, fields.Select(f => f.bstrName + "=" + f.bstrValue));
        }

        [Fact]
        public void ArrayExpandsToItsElements()
        {
            var elements = StoppedProgram.Children(program.Evaluate("arr"), System.Guid.Empty);
            Assert.Equal(new[] { "[0]=10", "[1]=20", "[2]=30" }, elements.Select(e => e.bstrName + "=" + e.bstrValue));
            // Skipping all three elements reaches the end and succeeds.
            IEnumDebugPropertyInfo2 all;
            var none = System.Guid.Empty;
            program.Evaluate("arr").EnumChildren(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_STANDARD, 10, ref none, enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_ALL, null, 1000, out all);
            Assert.Equal(0, all.Skip(3));
            // Each element has its own attributes: false after true is not marked true.
            var flags = StoppedProgram.Children(program.Evaluate("flags"), System.Guid.Empty);
            Assert.Equal((enum_DBG_ATTRIB_FLAGS)0, flags[1].dwAttrib & enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_BOOLEAN_TRUE);
        }

        [Fact]
        public void BadArrayIndexIsReportedAsAnError()
        {
            DEBUG_PROPERTY_INFO outside = StoppedProgram.Info(program.Evaluate("arr[3]"));
            Assert.Equal("Index out of range", outside.bstrValue);
            Assert.NotEqual((enum_DBG_ATTRIB_FLAGS)0, outside.dwAttrib & enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_ERROR);
            Assert.Equal("2 indexes given for an array of rank 1", program.ValueOf("arr[1, 2]"));
        }

        [Fact]
        public void MethodCall()
        {
            Assert.Equal("14", program.ValueOf("Scaled(2)"));
            Assert.Equal("21", program.ValueOf("p.Scaled(i)"));
            Assert.Equal("'CORNER'", program.ValueOf("title.ToUpper"));
        }

        [Fact]
        public void CallWithWrongArgumentsHasNoOverload()
        {
            Assert.Equal("No overload for Scaled with these parameters", program.ValueOf("Scaled(1, 2)"));
            Assert.Equal("No overload for Scaled with these parameters", program.ValueOf("p.Scaled(p)"));
        }

        [Fact]
        public void StringsCompareByTextAndNilOnlyWithNil()
        {
            Assert.Equal("true", program.ValueOf("'ab' = 'ab'"));
            Assert.Equal("true", program.ValueOf("title = 'Corner'"));
            Assert.Equal("true", program.ValueOf("title <> 'Corn'"));
            Assert.Equal("true", program.ValueOf("title <> 'C'"));
            Assert.Equal("false", program.ValueOf("nil = p"));
            Assert.Equal("true", program.ValueOf("p <> nil"));
            Assert.Equal("false", program.ValueOf("p = self"));
        }

        [Fact]
        public void Casts()
        {
            DEBUG_PROPERTY_INFO info = StoppedProgram.Info(program.Evaluate("System.Byte(i)"));
            Assert.Equal("7", info.bstrValue);
            Assert.Equal("System.Byte", info.bstrType);
            Assert.Equal("'A'", program.ValueOf("System.Char(65)"));
            Assert.Equal("7000000000", program.ValueOf("System.Int64(i) * 1000000000"));
            Assert.Equal("3.5", program.ValueOf("System.Single(i) / 2"));
            Assert.Equal("[[Invalid conversion]]", program.ValueOf("System.Byte(big)"));
            // A class is tested on the instance: a TPoint3D held as a TPoint is one.
            Assert.Equal("true", program.ValueOf("line.Focus is TPoint3D"));
            Assert.Equal("11", program.ValueOf("(line.Focus as TPoint3D).Z"));
            // The declared type still holds: a TPoint held as an IDrawable is one.
            Assert.Equal("true", program.ValueOf("line.Shape is IDrawable"));
            // A call's result cast with as is still the call's result: it expands to its members.
            Assert.Contains("Length=6", StoppedProgram.Children(program.Evaluate("title.ToUpper as System.String"), System.Guid.Empty).Select(c => c.bstrName + "=" + c.bstrValue));
        }

        [Fact]
        public void SyntaxErrorsAreReportedOnTheResult()
        {
            DEBUG_PROPERTY_INFO info = StoppedProgram.Info(program.Evaluate("1 +"));
            Assert.Equal("Syntax error", info.bstrValue);
            Assert.Equal("1 +", info.bstrName);
            Assert.Equal(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_ERROR, info.dwAttrib);
            Assert.Equal("End of expression expected", program.ValueOf("i n"));
            Assert.Equal("Closing parenthesis expected", program.ValueOf("(i + 1"));
            Assert.Equal("Unknown identifier zz", program.ValueOf("zz"));
        }

        [Fact]
        public void DivisionByZeroIsAnError()
        {
            Assert.Equal(new System.DivideByZeroException().Message, program.ValueOf("i div (n - 5)"));
        }

        [Fact]
        public void LocalsWindowListsParametersAndLocals()
        {
            IDebugProperty2 method;
            new PriraraExpressionEvaluator().GetMethodProperty(program.Symbols, program.Address, program.Binder, 0, out method);
            var locals = StoppedProgram.Children(method, Locals);
            Assert.Equal(new[] { "i=7", "big=300", "arr=array [0..2] of Integer", "flags=array [0..1] of Boolean", "p=[TPoint]", "title='Corner'", "line=[TLine]" }, locals.Select(l => l.bstrName + "=" + l.bstrValue));
            // Locals with arguments (self, n, the locals) are listed again after a Reset.
            var plusArgs = new System.Guid("E74721BB-10C0-40F5-807F-920D37F95419");
            IEnumDebugPropertyInfo2 all;
            method.EnumChildren(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_STANDARD, 10, ref plusArgs, enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_ALL, null, 1000, out all);
            var infos = new DEBUG_PROPERTY_INFO[8];
            uint fetched;
            all.Next(8, infos, out fetched);
            all.Reset();
            Assert.Equal(0, all.Next(2, infos, out fetched));
            Assert.Equal("self n", infos[0].bstrName + " " + infos[1].bstrName);
        }
    }
}
