// The names 012's DTE code model (BranoMex/Prirara/VisualStudio/*) gives the compiler's kinds.

// A member's declared visibility (MemberElementBase: IMemberElement.Visibility is CoreModel.AccessLevel).
global using PriraraMemberVisibility = CoreModel.AccessLevel;
