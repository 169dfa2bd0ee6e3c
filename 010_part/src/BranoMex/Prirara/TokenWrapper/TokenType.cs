/*
 * Names token kinds with implicit values, Text 0 through Whitespace 10; inserting a member
 * renumbers every later one.
 */
namespace BranoMex.Prirara.TokenWrapper
{
  using System;



  using BranoMex.Prirara.Project;


  public enum TokenType
  {
    Text,
    Keyword,
    Comment,
    DocComment,
    Identifier,
    String,
    Number,
    Operator,
    Symbol,
    Directive,
    Whitespace
  }
}
