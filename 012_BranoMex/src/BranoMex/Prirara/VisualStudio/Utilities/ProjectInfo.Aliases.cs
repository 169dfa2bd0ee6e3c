// What ProjectInfo names under other words: the caret target a declaration lookup fills (NavigationContext = TextSelection, as BufferUtil.FindDeclaration's NavigationTarget).
global using NavigationContext = SyntaxTree.TextSelection;
