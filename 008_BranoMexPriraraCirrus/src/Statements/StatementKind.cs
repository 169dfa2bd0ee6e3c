/*
 * Names each statement form that a Statement tree can hold.
 */
namespace BranoMex.Prirara.Cirrus.Statements
{
    public enum StatementKind { Begin, Assignment, Break, Case, Continue, Exit, If, Raise, Using, Locking, Try, Repeat, While, With, For, ForIn, PlaceHolder }
}
