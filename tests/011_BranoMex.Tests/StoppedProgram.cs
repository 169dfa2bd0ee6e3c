using System.Collections.Generic;
using System.Text;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;
using Microsoft.VisualStudio.Debugger.Interop;
using VsDebugger;

namespace BranoMex.Tests
{
    /// <summary>
    /// A program stopped in TPoint.Show(n = 5), with self = TPoint(X = 3, Y = 4) and the locals
    /// i = 7, big = 300, arr = [10, 20, 30], flags = [true, false], p = TPoint(X = 1, Y = 2), title = 'Corner' and line = TLine(Start = TPoint(X = 5, Y = 6), Mark = '-', Ratio = 0.5, Color = TColor.Green,
    /// Ends = [TPoint(X = 5, Y = 6), TPoint(X = 7, Y = 8)], Cells: array [1..2, 5..7] of Integer, each element its
    /// indexes' digits, Cells[2, 6] = 26, Focus: TPoint holding a TPoint3D(X = 9, Y = 10, Z = 11), TPoint3D deriving from TPoint,
    /// Shape: IDrawable holding a TPoint(X = 1, Y = 1)).
    /// Strings have Length and ToUpper, arrays Length (System.Array's).
    /// TPoint.Scaled(factor) returns (X + Y) * factor. Evaluate does the debugger's part: Parse, then
    /// EvaluateSync.
    /// </summary>
    public class StoppedProgram
    {
        public readonly SymbolProvider Symbols = new SymbolProvider();
        public readonly Binder Binder;
        public readonly Address Address;
        public readonly PriraraExpressionEvaluator Evaluator = new PriraraExpressionEvaluator();
        public readonly ClassField Int32;
        private readonly ClassField point;
        private readonly Field x, y;

        public StoppedProgram()
        {
            Binder = new Binder(Symbols);
            const enum_FIELD_KIND primitive = enum_FIELD_KIND.FIELD_KIND_TYPE | enum_FIELD_KIND.FIELD_TYPE_PRIMITIVE;
            const enum_FIELD_KIND klass = enum_FIELD_KIND.FIELD_KIND_TYPE | enum_FIELD_KIND.FIELD_TYPE_CLASS;
            Int32 = Symbols.AddType(new ClassField("System.Int32", primitive, 4));
            ClassField byteType = Symbols.AddType(new ClassField("System.Byte", primitive, 1));
            ClassField boolType = Symbols.AddType(new ClassField("System.Boolean", primitive, 1));
            ClassField charType = Symbols.AddType(new ClassField("System.Char", primitive, 2));
            ClassField doubleType = Symbols.AddType(new ClassField("System.Double", primitive, 8));
            Symbols.AddType(new ClassField("System.Int64", primitive, 8));
            Symbols.AddType(new ClassField("System.Single", primitive, 4));
            ClassField text = Symbols.AddType(new ClassField("System.String", klass));
            Symbols.AddType(new ClassField("System.Object", klass));
            MethodField textLength = text.Add(new MethodField("get_Length", Int32));
            textLength.Body = (self, args) => DebugValue.Of(Int32, self.Bytes.Length / 2 - 1);
            text.Add(new PropertyField("Length", textLength));
            text.Add(new MethodField("ToUpper", text)).Body = (self, args) => DebugValue.Of(text, Encoding.Unicode.GetString(self.Bytes).ToUpperInvariant().TrimEnd('\0'));
            ClassField arrays = Symbols.AddType(new ClassField("System.Array", klass));
            MethodField arrayLength = arrays.Add(new MethodField("get_Length", Int32));
            arrayLength.Body = (self, args) => DebugValue.Of(Int32, ((ArrayValue)self).Elements.Count);
            arrays.Add(new PropertyField("Length", arrayLength));

            point = Symbols.AddType(new ClassField("TPoint", klass));
            x = point.Add(Field.Symbol("X", enum_FIELD_KIND.FIELD_SYM_MEMBER, Int32));
            y = point.Add(Field.Symbol("Y", enum_FIELD_KIND.FIELD_SYM_MEMBER, Int32));
            MethodField scaled = point.Add(new MethodField("Scaled", Int32));
            scaled.Parameters.Add(Field.Symbol("factor", enum_FIELD_KIND.FIELD_SYM_PARAM, Int32));
            scaled.Body = (self, args) => DebugValue.Of(Int32, (self.Members[x].ToInt32() + self.Members[y].ToInt32()) * args[0].ToInt32());

            MethodField show = point.Add(new MethodField("Show", null));
            show.This = new ClassField("this", enum_FIELD_KIND.FIELD_KIND_SYMBOL | enum_FIELD_KIND.FIELD_SYM_THIS | enum_FIELD_KIND.FIELD_TYPE_CLASS, 0, point);
            Address = new Address(show);
            Binder.This = NewPoint(3, 4);
            Parameter(show, "n", Int32, DebugValue.Of(Int32, 5));
            Local(show, "i", Int32, DebugValue.Of(Int32, 7));
            Local(show, "big", Int32, DebugValue.Of(Int32, 300));
            var arrayType = new ArrayField(Int32);
            var array = new ArrayValue(arrayType);
            foreach (int element in new[] { 10, 20, 30 })
                array.Elements.Add(DebugValue.Of(Int32, element));
            Local(show, "arr", arrayType, array);
            var flagsType = new ArrayField(boolType);
            var flags = new ArrayValue(flagsType);
            flags.Elements.Add(DebugValue.Of(boolType, true));
            flags.Elements.Add(DebugValue.Of(boolType, false));
            Local(show, "flags", flagsType, flags);
            Local(show, "p", point, NewPoint(1, 2));
            Local(show, "title", text, DebugValue.Of(text, "Corner"));
            ClassField lineType = Symbols.AddType(new ClassField("TLine", klass));
            Field start = lineType.Add(Field.Symbol("Start", enum_FIELD_KIND.FIELD_SYM_MEMBER, point));
            var line = new DebugValue(lineType);
            line.Members[start] = NewPoint(5, 6);
            Field mark = lineType.Add(Field.Symbol("Mark", enum_FIELD_KIND.FIELD_SYM_MEMBER, charType));
            line.Members[mark] = new DebugValue(charType) { Bytes = System.BitConverter.GetBytes('-') };
            Field ratio = lineType.Add(Field.Symbol("Ratio", enum_FIELD_KIND.FIELD_SYM_MEMBER, doubleType));
            line.Members[ratio] = new DebugValue(doubleType) { Bytes = System.BitConverter.GetBytes(0.5) };
            EnumField colorType = Symbols.AddType(new EnumField("TColor", Int32, "Red", "Green", "Blue"));
            line.Members[lineType.Add(Field.Symbol("Color", enum_FIELD_KIND.FIELD_SYM_MEMBER, colorType))] = DebugValue.Of(colorType, 1);
            var ends = new ArrayValue(new ArrayField(point));
            ends.Elements.Add(line.Members[start]);
            ends.Elements.Add(NewPoint(7, 8));
            line.Members[lineType.Add(Field.Symbol("Ends", enum_FIELD_KIND.FIELD_SYM_MEMBER, ends.RuntimeType))] = ends;
            var cells = new ArrayValue(new ArrayField(Int32, 2)) { Lengths = new uint[] { 2, 3 }, LowerBounds = new uint[] { 1, 5 } };
            foreach (int element in new[] { 15, 16, 17, 25, 26, 27 })
                cells.Elements.Add(DebugValue.Of(Int32, element));
            line.Members[lineType.Add(Field.Symbol("Cells", enum_FIELD_KIND.FIELD_SYM_MEMBER, cells.RuntimeType))] = cells;
            ClassField point3D = Symbols.AddType(new ClassField("TPoint3D", klass) { BaseClass = point });
            DebugValue focus = NewPoint(9, 10);
            focus.RuntimeType = point3D;
            focus.Members[point3D.Add(Field.Symbol("Z", enum_FIELD_KIND.FIELD_SYM_MEMBER, Int32))] = DebugValue.Of(Int32, 11);
            line.Members[lineType.Add(Field.Symbol("Focus", enum_FIELD_KIND.FIELD_SYM_MEMBER, point))] = focus;
            ClassField drawable = Symbols.AddType(new ClassField("IDrawable", enum_FIELD_KIND.FIELD_KIND_TYPE | enum_FIELD_KIND.FIELD_TYPE_INTERFACE));
            line.Members[lineType.Add(Field.Symbol("Shape", enum_FIELD_KIND.FIELD_SYM_MEMBER, drawable))] = NewPoint(1, 1);
            Local(show, "line", lineType, line);
        }

        private DebugValue NewPoint(int xValue, int yValue)
        {
            var value = new DebugValue(point);
            value.Members[x] = DebugValue.Of(Int32, xValue);
            value.Members[y] = DebugValue.Of(Int32, yValue);
            return value;
        }

        private void Local(MethodField method, string name, Field type, DebugValue value)
        {
            Field local = Field.Symbol(name, enum_FIELD_KIND.FIELD_SYM_LOCAL, type);
            method.Locals.Add(local);
            Binder.Frame[local] = value;
        }

        private void Parameter(MethodField method, string name, Field type, DebugValue value)
        {
            Field parameter = Field.Symbol(name, enum_FIELD_KIND.FIELD_SYM_PARAM, type);
            method.Parameters.Add(parameter);
            Binder.Frame[parameter] = value;
        }

        public IDebugProperty2 Evaluate(string expression, uint radix = 10)
        {
            string error;
            uint errorPosition;
            IDebugParsedExpression parsed;
            Evaluator.Parse(expression, 0, radix, out error, out errorPosition, out parsed);
            IDebugProperty2 result;
            parsed.EvaluateSync(0, 1000, Symbols, Address, Binder, null, out result);
            return result;
        }

        public static DEBUG_PROPERTY_INFO Info(IDebugProperty2 property)
        {
            var info = new DEBUG_PROPERTY_INFO[1];
            property.GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_STANDARD, 10, 1000, null, 0, info);
            return info[0];
        }

        public string ValueOf(string expression, uint radix = 10)
        {
            return Info(Evaluate(expression, radix)).bstrValue;
        }

        public static List<DEBUG_PROPERTY_INFO> Children(IDebugProperty2 property, System.Guid filter)
        {
            IEnumDebugPropertyInfo2 children;
            property.EnumChildren(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_STANDARD, 10, ref filter, enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_ALL, null, 1000, out children);
            uint count;
            children.GetCount(out count);
            var infos = new DEBUG_PROPERTY_INFO[count];
            uint fetched;
            children.Next(count, infos, out fetched);
            return new List<DEBUG_PROPERTY_INFO>(infos);
        }
    }
}
