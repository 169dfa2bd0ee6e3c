// FileCodeModel.cs and PriraraProjectCodeModel.cs open 'using Semantics;': the compiler's semantic
// layer, which in this code base went under 010's own namespaces (FrontEnd, CoreModel) and leaves nothing these
// files name under Semantics. The declaration keeps the namespace their using names.
namespace Semantics
{
}
