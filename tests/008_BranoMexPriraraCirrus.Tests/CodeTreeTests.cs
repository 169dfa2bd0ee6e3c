using System;
using System.Collections.Generic;
using BranoMex.Prirara.Cirrus.Statements;
using BranoMex.Prirara.Cirrus.Values;
using Xunit;

namespace BranoMex.Prirara.Cirrus.Tests
{
    public class CodeTreeTests
    {
        static string Lines(params string[] l) => string.Join(Environment.NewLine, l);
        static Value N(string name) => new NamedLocalValue(name);

        [Fact]
        public void StatementTreePrintsAsSourceText()
        {
            var loop = new ForStatement("i", null, new DataValue(1), new DataValue(10), null,
                new BeginStatement(
                    new AssignmentStatement(N("x"), new BinaryValue(N("x"), N("i"), BinaryOperator.Add)),
                    new IfStatement(new BinaryValue(N("x"), new DataValue(100), BinaryOperator.Greater), new BreakStatement())));

            Assert.Equal(Lines(
                "for i := 1 to 10 do",
                "  begin",
                "    x := (x + i);",
                "    if (x > 100) then",
                "      break",
                "  end"), loop.ToString());
        }

        [Fact]
        public void ToValueRebuildsStatementsByTheirFullNames()
        {
            var tree = new BeginStatement(new[] { new LocalVariable("i", Fakes.Type("System.Int32")) },
                new IfStatement(new BinaryValue(N("x"), new DataValue(1), BinaryOperator.Greater),
                    new AssignmentStatement(N("x"), new DataValue(1))));

            Value rebuilt = tree.ToValue(new ParamValue(0), Fakes.Services());

            Assert.Equal(
                "new BranoMex.Prirara.Cirrus.Statements.BeginStatement(" +
                "[new BranoMex.Prirara.Cirrus.Statements.LocalVariable('i', param0.GetType('System.Int32'))], " +
                "[new BranoMex.Prirara.Cirrus.Statements.IfStatement((x > 1), new BranoMex.Prirara.Cirrus.Statements.AssignmentStatement(x, 1), nil)])",
                rebuilt.ToString());
        }

        [Fact]
        public void OperatorsUseTheSettledNames()
        {
            Assert.Equal("(a - b)", new BinaryValue(N("a"), N("b"), BinaryOperator.Subtract).ToString());
            Assert.Equal("(a / b)", new BinaryValue(N("a"), N("b"), BinaryOperator.Divide).ToString());
            Assert.Equal("(a mod b)", new BinaryValue(N("a"), N("b"), BinaryOperator.Modulus).ToString());
            Assert.Equal("(a shl b)", new BinaryValue(N("a"), N("b"), BinaryOperator.ShiftLeft).ToString());
            Assert.Equal("(a is not b)", new BinaryValue(N("a"), N("b"), BinaryOperator.IsNot).ToString());
            Assert.Equal("(a <= b < c)", new BetweenValue(N("a"), N("b"), N("c"), BinaryOperator.LessOrEqual, BinaryOperator.Less).ToString());
            Assert.Equal("(not a)", new UnaryValue(N("a"), UnaryOperator.Not).ToString());
            Assert.Equal("(a^)", new UnaryValue(N("a"), UnaryOperator.Dereference).ToString());
            Assert.Equal("System.Int64(a)", new UnaryValue(N("a"), UnaryOperator.Cast, Fakes.Type("System.Int64")).ToString());
        }

        [Fact]
        public void ConstantsAreWrittenAsLiterals()
        {
            Assert.Equal("'it''s'", new DataValue("it's").ToString());
            Assert.Equal("#65", new DataValue('A').ToString());
            Assert.Equal("false", new DataValue(false).ToString());
            Assert.Equal("2.5", new DataValue(2.5).ToString());
            // A whole real stays a real in the text: (3.0 / 2) is not (3 / 2), which divides as integers.
            Assert.Equal("(3.0 / 2)", new BinaryValue(new DataValue(3.0), new DataValue(2), BinaryOperator.Divide).ToString());
            Assert.Equal("nil", new DataValue(null).ToString());
            Assert.Equal("NS.Color(3)", new DataValue(Fakes.Type("NS.Color"), 3).ToString());
            // A value that has no literal form gives the resource text instead of throwing.
            Assert.Equal("<constant of a type that cannot be written>", new DataValue(new object()).ToString());
        }

        [Fact]
        public void CallsJoinReceiverArgumentsAndNamedArguments()
        {
            Assert.Equal("x:Foo(1, 'a')", new ProcValue(new NotNilValue(N("x")), "Foo", new DataValue(1), new DataValue("a")).ToString());
            Assert.Equal("self.Foo<A,B>()", new ProcValue(new SelfValue(), "Foo", new IType[] { Fakes.Type("A"), Fakes.Type("B") }).ToString());
            Assert.Equal("new T(X := 1)", new NewValue(Fakes.Type("T"), new Value[0], new[] { new KeyValuePair<string, Value>("X", new DataValue(1)) }).ToString());
            Assert.Equal("new T(a, X := 1)", new NewValue(Fakes.Type("T"), new[] { N("a") }, new[] { new KeyValuePair<string, Value>("X", new DataValue(1)) }).ToString());
            Assert.Equal("local2", new LocalValue(2).ToString());
        }

        [Fact]
        public void BlocksIndentAndSeparateTheirStatements()
        {
            var block = new BeginStatement(new[] { new LocalVariable("n", Fakes.Type("System.Int32")) },
                new AssignmentStatement(N("n"), new DataValue(1)), new ContinueStatement());
            var sb = new System.Text.StringBuilder();
            block.BuildStatement(4, sb);
            // An indent above 2 moves begin/end two spaces left of the contents.
            Assert.Equal(Lines("  begin", "    var", "      n: System.Int32;", "    n := 1;", "    continue", "  end"), sb.ToString());

            Assert.Equal(Lines("if c then", "begin end"), new IfStatement(N("c"), null).ToString());
        }

        [Fact]
        public void StatementsPrintTheirKeywordsAndRebuildWhole()
        {
            // A block without locals has no var section; exit keeps its keyword; until has its condition.
            Assert.Equal(Lines("repeat", "  exit r", "until c"),
                new RepeatStatement(N("c"), new BeginStatement(new ExitStatement(N("r")))).ToString());
            Assert.Equal(Lines("locking self do", "  exit"), new LockingStatement(new SelfValue(), new ExitStatement(), null).ToString());
            Assert.Equal(Lines("locking l := self do", "  exit"), new LockingStatement(new SelfValue(), new ExitStatement(), "l").ToString());

            var t = new TryStatement(new StandaloneStatement(new ProcValue(new SelfValue(), "Run")), null,
                new ExceptStatement(new ExceptStatementItem(new BreakStatement(), null, null, Fakes.Type("E"))));
            Assert.Equal(
                "new BranoMex.Prirara.Cirrus.Statements.TryStatement(" +
                "new BranoMex.Prirara.Cirrus.Statements.StandaloneStatement(self.Run()), nil, " +
                "new BranoMex.Prirara.Cirrus.Statements.ExceptStatement([new BranoMex.Prirara.Cirrus.Statements.ExceptStatementItem(" +
                "new BranoMex.Prirara.Cirrus.Statements.BreakStatement(), nil, nil, param0.GetType('E'))]), nil)",
                t.ToValue(new ParamValue(0), Fakes.Services()).ToString());

            // An if without else as the then-branch of an if with else keeps its meaning in begin ... end.
            var nested = new IfStatement(new BinaryValue(N("x"), new DataValue(0), BinaryOperator.Greater),
                new IfStatement(new BinaryValue(N("y"), new DataValue(0), BinaryOperator.Greater), new AssignmentStatement(N("a"), new DataValue(1))),
                new AssignmentStatement(N("a"), new DataValue(2)));
            Assert.Equal(Lines("if (x > 0) then", "  begin", "    if (y > 0) then", "      a := 1", "  end", "else", "  a := 2"), nested.ToString());
            // So does one that a loop's body ends in.
            var looped = new IfStatement(N("c"), new WhileStatement(N("d"), new IfStatement(N("e"), new BreakStatement())), new BreakStatement());
            Assert.Equal(Lines("if c then", "  begin", "    while d do", "      if e then", "        break", "  end", "else", "  break"), looped.ToString());
            // And a case's last item before the case's else.
            var chosen = new CaseStatement(N("x"), new BreakStatement(), new CaseItem(new IfStatement(N("c"), new ContinueStatement()), new DataValue(1)));
            Assert.Equal(Lines("case x of ", "  1:", "  begin", "    if c then", "      continue", "  end", "  else", "    break", "end"), chosen.ToString());

            // A for without a step (the parallel one too) rebuilds the missing step as nil.
            var loop = new ForStatement("j", null, new DataValue(1), new DataValue(10), null, new BreakStatement(), false, true);
            Assert.Equal(
                "new BranoMex.Prirara.Cirrus.Statements.ForStatement('j', nil, 1, 10, nil, " +
                "new BranoMex.Prirara.Cirrus.Statements.BreakStatement(), false, true)",
                loop.ToValue(new ParamValue(0), Fakes.Services()).ToString());
            // So do an exit and a raise without a value (a bare exit; the raise; of a handler) their missing value.
            Assert.IsType<NilValue>(((NewValue)new ExitStatement().ToValue(new ParamValue(0), Fakes.Services())).Parameters[0]);
            Assert.IsType<NilValue>(((NewValue)new RaiseStatement().ToValue(new ParamValue(0), Fakes.Services())).Parameters[0]);

            // Overflow checking set on a case reaches its items and its else branch.
            var otherwise = new BreakStatement();
            new CaseStatement(N("x"), otherwise, new CaseItem(new ContinueStatement(), new DataValue(1))).SetOverflowCheckRecursive(true);
            Assert.True(otherwise.OverflowCheck);
            // Set on a try, it reaches its handlers' bodies past a handler left empty.
            var handled = new ContinueStatement();
            new TryStatement(new BreakStatement(), null, new ExceptStatement(new ExceptStatementItem(null, null, "E", Fakes.Type("E")),
                new ExceptStatementItem(handled, null, null, Fakes.Type("F")))).SetOverflowCheckRecursive(true);
            Assert.True(handled.OverflowCheck);
        }

        [Fact]
        public void TryPrintsItsPartsAndHandlers()
        {
            var handlers = new ExceptStatement(
                new ExceptStatementItem(new RaiseStatement(), null, "E", Fakes.Type("System.Exception")));
            var t = new TryStatement(new ExitStatement(N("r")), null, handlers, new AssignmentStatement(N("a"), new NilValue()));
            Assert.Equal(Lines("try", "  exit r", "except", "  on E: System.Exception do", "    raise ;", "finally", "  a := nil", "end"), t.ToString());

            // One handler without a type is written as its bare body.
            var bare = new TryStatement(new BreakStatement(), null, new ExceptStatement(new ContinueStatement()));
            Assert.Equal(Lines("try", "  break", "except", "  continue", "end"), bare.ToString());
        }

        [Fact]
        public void WithUsingAndWhileBindTheirNames()
        {
            var with = new WithStatement("a", Fakes.Type("T"), N("x"), null);
            with.Items.Add(new WithItem("b", null, N("y"), true));
            with.Body = new AssignmentStatement(new WithLocalValue(with.Items[1]), new WithLocalValue(with.Items[0]));
            Assert.Equal(Lines("with a: T := x, matching b := y do", "  b := a"), with.ToString());

            var u = new UsingStatement(N("f"), null, "s");
            u.Body = new WhileStatement(new UnaryValue(new UsingLocalValue(u), UnaryOperator.Not), new BreakStatement());
            Assert.Equal(Lines("using s := f do", "  while (not s) do", "    break"), u.ToString());
        }
    }
}
