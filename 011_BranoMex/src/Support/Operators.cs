/// <summary>
/// Binary operators of the expression grammar.
/// </summary>
internal enum BinaryOperator
{
    Add,
    Subtract,
    Multiply,
    RealDivide,
    Divide,
    Mod,
    Shl,
    Shr,
    And,
    Or,
    Xor,
    Greater,
    GreaterOrEqual,
    Less,
    LessOrEqual,
    Equal,
    NotEqual,
    In,
    Is,
    IsNot,
    As
}

/// <summary>
/// Prefix operators of the expression grammar.
/// </summary>
internal enum UnaryOperator
{
    Negate,
    Not,
    Plus
}

/// <summary>
/// What a parsed item stands for, as GetValue reads it: None and Field are read from the process,
/// Property through its getter, Type by its name. ResolveMember ranks member candidates by this
/// order. The property classes name the same kinds differently: NONE and BASIC are None, STRUCT
/// and Variable (symbols and array elements) are Field, TYPE is Type, ARRAY (pointers) is not read.
/// </summary>
internal enum ValueKind
{
    None,
    Field,
    Method,
    Property,
    Type,
    ARRAY,
    NONE = None,
    BASIC = None,
    STRUCT = Field,
    Variable = Field,
    TYPE = Type
}
