namespace Eco.UmlRt
{
    // The former interfaces of the runtime model. Their members moved onto the plain interfaces
    // (IClass, IAttribute, ...); each stays as the same element under its older name.

    public interface IEcoClassifier : IClassifier { }

    public interface IEcoClass : IClass, IEcoClassifier { }

    public interface IEcoFeature : IFeature { }

    public interface IEcoStructuralFeature : IStructuralFeature, IEcoFeature { }

    public interface IEcoAttribute : IAttribute, IEcoStructuralFeature { }

    public interface IEcoAssociationEnd : IAssociationEnd, IEcoStructuralFeature { }

    public interface IEcoAssociation : IAssociation { }

    public interface IEcoMethod : IMethod, IEcoFeature { }

    public interface IEcoConstraint : IConstraint { }

    public interface IEcoPackage : IPackage { }

    public interface IEcoEnumerationLiteral : IEnumerationLiteral { }

    public interface IEcoSimpleType : ISimpleType, IEcoClassifier { }

    public interface IEcoPrimitiveType : IPrimitiveType, IEcoSimpleType { }

    public interface IEcoRegionContainer : IRegionContainer { }

    public interface IEcoRegion : IRegion { }

    public interface IEcoVertex : IVertex { }

    public interface IEcoState : IState, IEcoVertex { }

    public interface IEcoStateMachine : IStateMachine, IEcoRegionContainer { }
}
