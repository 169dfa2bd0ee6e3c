namespace Eco.Services
{
    // The type side (no evaluation) of the OCL, OCL-to-query and action-language services; the
    // static context hands these out where only expression types are needed.

    public interface IOclTypeService : ITypeService { }

    public interface IOclPsTypeService : ITypeService { }

    public interface IActionLanguageTypeService : ITypeService { }
}
