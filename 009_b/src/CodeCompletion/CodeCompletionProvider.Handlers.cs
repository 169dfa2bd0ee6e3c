namespace CodeCompletion
{
  using BranoMex.Prirara.CodeModel;

  // names the completion dispatch (CodeCompletionProvider.CompleteAt) calls for
  // handlers the provider holds under other names.
  public partial class CodeCompletionProvider
  {
    /// <summary>A method declaration's node (ParseTree.MethodNode's kind is Value154): its modifiers (CompleteMethodModifiers).</summary>
    internal bool CompleteValue154(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteMethodModifiers(context, items);
    }

    /// <summary>Node kind Value115, the unit (ParseTree.CompilationUnit's kind): the file's first keyword (CompleteFileStart).</summary>
    internal bool CompleteValue115(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteFileStart(context, items);
    }

    /// <summary>Node kind Value159, the namespace declaration (b.NamespaceDeclaration) (CompleteNamespace).</summary>
    internal bool CompleteValue159(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNamespace(context, items);
    }

    /// <summary>Node kind Value145, the interface section (ParseTree.DeclarationSection, which the handler reads) (CompleteInterfaceSection).</summary>
    internal bool CompleteValue145(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteInterfaceSection(context, items);
    }

    /// <summary>Node kind Value138, the implementation section (ParseTree.DeclarationSectionNode, which the handler reads) (CompleteImplementationSection).</summary>
    internal bool CompleteValue138(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteImplementationSection(context, items);
    }

    /// <summary>Node kind Value112, a class, record or interface body (also 144, 166; the handler tests Value112 and IsForward) (CompleteClassBody).</summary>
    internal bool CompleteValue112(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteClassBody(context, items);
    }

    /// <summary>Node kind Value113, a field or constant declaration (ParseTree.VariableField; also 118 ParseTree.ConstDeclaration, 177; the handler tells 113 from 118) (CompleteVariableDeclaration).</summary>
    internal bool CompleteValue113(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteVariableDeclaration(context, items);
    }

    /// <summary>Node kind Value176, the uses clause (ParseTree.NameListNode) (CompleteUses).</summary>
    internal bool CompleteValue176(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteUses(context, items);
    }

    /// <summary>Node kind Value157, the qualified name of an implementation's header (ParseTree.TypeNameNode under a MethodHeaderNode, which the handler reads) (FinishClassOfMemberDecl).</summary>
    internal bool CompleteValue157(SymbolContext context, IDEListItemCollection items)
    {
      return FinishClassOfMemberDecl(context, items);
    }

    /// <summary>Node kind Value129, an expression: the binary operators after a complete operand, else the expression's own items (FinishMemberDecl, which ends in FinishExpr).</summary>
    internal bool CompleteValue129(SymbolContext context, IDEListItemCollection items)
    {
      return FinishMemberDecl(context, items);
    }

    /// <summary>Node kind Value109, an attribute section and an attribute (also 110; the handler reads the AttributeNode) (CompleteAttribute).</summary>
    internal bool CompleteValue109(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteAttribute(context, items);
    }

    /// <summary>Node kind Value111, an attribute's argument list (its parent is the AttributeNode the handler reads) (CompleteAttributeArguments).</summary>
    internal bool CompleteValue111(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteAttributeArguments(context, items);
    }

    /// <summary>Node kind Value114, a class's var section (ParseTree.FieldListNode; also 178): visibility keywords and "end", then the enclosing link (CompleteMemberEnd).</summary>
    internal bool CompleteValue114(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteMemberEnd(context, items);
    }

    /// <summary>Node kind Value142, a method body (also 158, ParseTree.MethodDeclaration, the ParseTree.IMethodBody the handler reads) (FinishDispatchBlockRequire).</summary>
    internal bool CompleteValue142(SymbolContext context, IDEListItemCollection items)
    {
      return FinishDispatchBlockRequire(context, items);
    }

    /// <summary>Node kind Value192, a query expression's first "from ... in" (FinishQueryExpressionFrom).</summary>
    internal bool CompleteValue192(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionFrom(context, items);
    }

    /// <summary>Node kind Value193, a join clause (ParseTree.JoinClause, as the query evaluator EvaluateQuery reads Value193) (FinishQueryExpressionJoin).</summary>
    internal bool CompleteValue193(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionJoin(context, items);
    }

    /// <summary>Node kind Value194, a further from clause (ParseTree.FromClause, EvaluateQuery's Value194) (FinishQueryExpressionWhere).</summary>
    internal bool CompleteValue194(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionWhere(context, items);
    }

    /// <summary>Node kind Value195, a where clause (ParseTree.WhereClause, EvaluateQuery's Value195): an expression after the keyword (FinishQueryExpressionSkip).</summary>
    internal bool CompleteValue195(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionSkip(context, items);
    }

    /// <summary>Node kind Value196, a with clause (ParseTree.LetClause, EvaluateQuery's Value196: name := expression) (FinishQueryExpressionWith).</summary>
    internal bool CompleteValue196(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionWith(context, items);
    }

    /// <summary>Node kind Value197, an order by clause (ParseTree.OrderByClause, EvaluateQuery's Value197) (FinishQueryExpressionOrderBy).</summary>
    internal bool CompleteValue197(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionOrderBy(context, items);
    }

    /// <summary>Node kind Value198, a select clause (ParseTree.SelectClause, EvaluateQuery's Value198: select ... into) (FinishQueryExpressionOrderInto).</summary>
    internal bool CompleteValue198(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionOrderInto(context, items);
    }

    /// <summary>Node kind Value199, a group by clause (ParseTree.GroupByClause, EvaluateQuery's Value199) (FinishQueryExpressionSelectBy).</summary>
    internal bool CompleteValue199(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionSelectBy(context, items);
    }

    /// <summary>Node kind Value200, a skip clause (ParseTree.SkipClause, EvaluateQuery's Value200) (FinishQueryExpressionTake).</summary>
    internal bool CompleteValue200(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionTake(context, items);
    }

    /// <summary>Node kind Value201, a take clause (ParseTree.TakeClause, EvaluateQuery's Value201) (FinishQueryExpressionDistinct).</summary>
    internal bool CompleteValue201(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionDistinct(context, items);
    }

    /// <summary>Node kind Value202, a reverse clause (ParseTree.ReverseClause, EvaluateQuery's Value202) (FinishQueryExpressionInEnd).</summary>
    internal bool CompleteValue202(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionInEnd(context, items);
    }

    /// <summary>Node kind Value203, a distinct clause (ParseTree.DistinctClause, EvaluateQuery's Value203) (FinishQueryExpressionReverse).</summary>
    internal bool CompleteValue203(SymbolContext context, IDEListItemCollection items)
    {
      return FinishQueryExpressionReverse(context, items);
    }

    // The node kinds below have an entry in CompleteAt's table, but no node class of the parse
    // tree reports the kind (the classes that parse those constructs report the named kinds of
    // MessageCode, whose ValueN numbers are not known), so the entries are not reached. Until a
    // class is known to report one, its entry declines (CompleteNothing, the table's handler
    // that offers nothing) and the walk goes on outward, as for a kind without a handler.

    internal bool CompleteValue101(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue105(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue106(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue107(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue119(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue120(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue121(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue124(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue127(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue131(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue132(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue135(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue136(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue139(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue141(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue143(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue146(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue147(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue148(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue149(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue152(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }


    internal bool CompleteValue160(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue163(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue168(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue170(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    /// <summary>Node kind Value173, a type reference (ParseTree.IReturnReference) (CompleteTypeReference).</summary>
    internal bool CompleteValue173(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteTypeReference(context, items);
    }

    internal bool CompleteValue174(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    internal bool CompleteValue205(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    /// <summary>
    /// Node kind Value156, a method header (ParseTree.MethodHeaderNode): none of the provider's named
    /// handlers is the header's own (its parts, the name and the type parameters, have theirs),
    /// so it declines like the entries above.
    /// </summary>
    internal bool CompleteValue156(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }

    /// <summary>MessageCode.Special's extra try in CompleteAt: no node reports that kind either, so it declines too.</summary>
    internal bool CompleteSpecial(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteNothing(context, items);
    }
  }
}
