/*
 * Creates and fills in the nested metaclass that gives a top-level class a singleton object for
 * class-level members. AddMetaClass only creates or adopts the nested MetaClass type and links it
 * to its class. BuildMetaClassMembers then derives it from the nearest ancestor metaclass and adds
 * a constructor, a static instance field set by a static constructor, the Instance and ActualType
 * properties, and a GetMetaClass method on the class. EnsureMetaClass reduces a type reference to
 * its class and runs one of the two. Once the class has reached stage 3, building also runs
 * BindGenericOverride over the class's methods.
 */
namespace Prirara.Compiler
{
using System;
using System.Collections.Generic;
using CoreModel;
using FrontEnd;
using Metadata;
using Visibility = CoreModel.AccessLevel;
using TypeSymbol = CoreModel.TypeReference;
using LookupScope = CoreModel.TypeFindMethodsMask;
using ArgumentKind = CoreModel.ParameterMode;
partial class MetaClassBuilder
{

		internal static void AddMetaClass(CompilerProject project, ScopeContext scope, ClassSymbol classSymbol)
		{
			// A class that already has a metaclass is left unchanged.
			if(classSymbol.MetaClassSymbol != null) return;
			// A user-declared nested METACLASS is adopted only if it is declared directly in this
			// class; otherwise a fresh one is created.
			ClassSymbol metaClass = classSymbol.GetNestedClass(LookupScope.DeclaredOnly, "METACLASS") as ClassSymbol;
			if((metaClass != null) && (metaClass.NestedIn != classSymbol)) metaClass = null;
			if(metaClass != null)
			{
				// An adopted metaclass must be a plain class deriving directly from object;
				// otherwise the error is fatal, though the type is still wired up below.
				if(!metaClass.IsClass || (metaClass.ParentType != project.FObjectTypeDef) || metaClass.IsDelegate || metaClass.IsEnum || metaClass.IsValueType)
				{
					project.ReportError(metaClass.Position, OpCode.InvalidMetaClassDeclaration, TypeNames.GetDisplayTypeName(classSymbol)+".MetaClass");
					project.HasFatalError = true;
				}
			}
			else
			{
				metaClass = new ClassSymbol(classSymbol.Context, project);
				classSymbol.NestedTypes.Add(metaClass);
			}
			metaClass.MetaClassOwner = classSymbol;
			metaClass.IsClass = true;
			metaClass.AssignName("MetaClass", "METACLASS");
			metaClass.Position.Assign(classSymbol.Position);
			// IsBuilt stays false until BuildMetaClassMembers, which uses it to avoid building
			// twice.
			metaClass.IsBuilt = false;
			// When CODE_ANALYSIS is defined project-wide or at the class's position in its source
			// file, the public nested metaclass gets a SuppressMessage attribute for the
			// nested-visible-type rule.
			if((project.Defines.Contains("CODE_ANALYSIS")) || (((metaClass.Position.FileName != null) && project.SourceFilesByName[metaClass.Position.FileName].Conditionals.IsDefined(metaClass.Position.Offset, "CODE_ANALYSIS"))))
			{
				TypeSymbol attributeType = project.FindTypeByName("SYSTEM.DIAGNOSTICS.CODEANALYSIS.SUPPRESSMESSAGEATTRIBUTE");
				// The project's own types are tried before the resolver; if neither finds the
				// attribute, none is added.
				if (attributeType == null) attributeType = project.Resolver.FindType("SYSTEM.DIAGNOSTICS.CODEANALYSIS.SUPPRESSMESSAGEATTRIBUTE");
				if(attributeType != null)
				{
					var constructors = new MethodList();
					attributeType.GetConstructors(LookupScope.All, constructors);
					// Runs backwards so RemoveAt never shifts unvisited entries; only constructors
					// taking exactly two strings remain, and the first is used.
					for (int n = constructors.Count - 1; n >= 0; n--)
					{
						MethodSymbol candidate = constructors.GetItem(n);
						if(((candidate.ParameterCount != 2) || (candidate.GetParameter(0).Type != project.FStringTypeDef)) || (candidate.GetParameter(1).Type != project.FStringTypeDef))
						constructors.RemoveAt(n);
					}
					if(constructors.Count > 0)
					{
						var constructor = constructors.GetItem(0);
						if(metaClass.CustomAttributes == null) metaClass.CustomAttributes = new AttributeList();
						AspectDeclaration suppression = new AspectDeclaration{
						Context =classSymbol.Context,
						Constructor =constructor};
						suppression.Position.Assign(classSymbol.Position);
						metaClass.CustomAttributes.Add(suppression);
						suppression.Arguments.Add(new CodeModel.ConstantInitializer(project.FStringTypeDef, "Microsoft.Design"), project.FStringTypeDef, ArgumentKind.Positional);
						suppression.Arguments.Add(new CodeModel.ConstantInitializer(project.FStringTypeDef, "CA1034:NestedTypesShouldNotBeVisible"), project.FStringTypeDef, ArgumentKind.Positional);
					}
				}
			}			classSymbol.MetaClassSymbol = metaClass;
			metaClass.TypeVisibility = Visibility.Public;

		}

		internal static void BuildMetaClassMembers(CompilerProject project, ScopeContext scope, ClassSymbol classSymbol)
		{
            if (classSymbol.NestedIn != null)
                return;
            // IsBuilt is set before any member is added, so a re-entrant call for the same class
            // during the build returns here.
            if (classSymbol.MetaClassSymbol != null && classSymbol.MetaClassSymbol.IsBuilt)
                return;
            if (classSymbol.MetaClassSymbol == null)
                AddMetaClass(project, scope, classSymbol);
            var metaClass = classSymbol.MetaClassSymbol;
            GenericBinder.Bind(project, metaClass);
            TypeSymbol classType = classSymbol;
            TypeSymbol metaClassType = metaClass;
            // For a generic class, classType and metaClassType become instances over the class's
            // own generic arguments, and the metaclass's generic parameters are completed on the
            // way.
            if (classType.GenericCount > 0)
            {
                TypeSymbol[] arguments = new TypeSymbol[classType.GenericCount];
                for (int n = 0; n < arguments.Length; n++)
                {
                    arguments[n] = classType.GetGenericArgument(n);
                    metaClass.GetGenericParam(n).Complete();
                }
                classType = project.MakeGenericType(classType, arguments);
                for (int n = 0; n < arguments.Length; n++)
                    arguments[n] = classSymbol.GetGenericArgument(n);
                metaClassType = project.MakeGenericType(metaClassType, arguments);
            }
            metaClass.Module = classSymbol.Module;
            metaClass.IsBuilt = true;
            // The metaclass derives from the nearest ancestor's metaclass. A generic ancestor is
            // first reduced to its definition and its type arguments translated into the
            // metaclass's context, so for D : B<T>, D's metaclass derives from B's metaclass
            // instantiated with T.
            for (TypeSymbol parent = classSymbol.ParentType; parent != null; parent = parent.ParentType)
            {
                System.Collections.Generic.IList<TypeSymbol> typeArguments = null;
                if (parent.Kind == TypeKind.GenericInstance)
                {
                    typeArguments = ((GenericInstance)parent).TypeArguments;
                    parent = parent.GenInstType;
                }
                if (parent.MetaClass != null)
                {
                    if (typeArguments != null)
                    {
                        var instantiated = new System.Collections.Generic.List<TypeSymbol>();
                        for (int n = 0; n < typeArguments.Count; n++)
                            instantiated.Add(project.InstantiateType(metaClass, null, typeArguments[n]));
                        metaClass.BaseType = project.MakeGenericType(parent.MetaClass, instantiated);
                        break;
                    }
                    else
                    {
                        metaClass.BaseType = parent.MetaClass;
                        break;
                    }
                }
            }
            // With no metaclass ancestor, the base becomes FMarshalByRefObjTypeDef if the class is
            // compatible with it, and the unknown type otherwise.
            if ((metaClass.ParentType == null || metaClass.ParentType == project.FObjectTypeDef)
                && project.FMarshalByRefObjTypeDef != null && project.FMarshalByRefObjTypeDef.IsCompatibleWith(classSymbol, null))
                metaClass.BaseType = project.FMarshalByRefObjTypeDef;
            else if (metaClass.ParentType == null)
                metaClass.BaseType = project.FObjectTypeDef;
            // Parameterless assembly-or-protected constructor with an empty body, handed to
            // CheckObjectCreation; it is the .CTOR the static constructor calls.
            MethodDefinition method = metaClass.AddMethod();
            method.IsCompilerGenerated = true;
            method.Kind = MethodKind2.Constructor;
            method.Visibility = Visibility.AssemblyOrProtected;
            method.IsStatic = false;
            method.SetName(".ctor", ".CTOR");
            method.Body = new ScopeBlock2(null);
            method.Position.Assign(classSymbol.Position);
            method.Body.Position.Assign(classSymbol.Position);
            method.IsCompilerGenerated = true;
            ExpressionVerifier.CheckObjectCreation(project, (BlockNode2)method.Body, metaClass, method);
            // Singleton field: static, read-only and typed as the metaclass. Being added first is
            // what lets BindGenericOverride read it as GetField(0).
            var instanceField = metaClass.AddField();
            instanceField.Final = true;
            instanceField.Static = true;
            instanceField.SetName("instance", "INSTANCE");
            instanceField.Sig = metaClass.SelfType;
            instanceField.Abstract = true;
            instanceField.IsStatic = true;
            instanceField.Visibility = MemberVisibility.Assembly;
            instanceField.Position.Assign(metaClass.Position);
            // The public static Instance property returns the metaclass type by reading the
            // instance field; the owner type is set only for generic classes.
            var instanceProperty = metaClass.AddProperty();
            instanceProperty.SetName("Instance", "INSTANCE");
            var holder = new ValueHolderNode();
            instanceProperty.DeclaringScope = holder;
            var instanceAccess = new FieldAccessExpression();
            holder.Value = instanceAccess;
            if (classSymbol.GenericCount > 0) instanceAccess.OwnerType = metaClass.SelfType;
            instanceAccess.Field = instanceField;
            instanceAccess.Position.Assign(metaClass.Position);
            holder.Position.Assign(metaClass.Position);
            instanceProperty.Position.Assign(metaClass.Position);
            instanceProperty.IsStatic = true;
            instanceProperty.Parameters.ResultType = metaClass.SelfType;
            instanceProperty.Visibility = Visibility.Public;
            MemberBuilder.ResolvePropertyAccessors(project, scope, metaClass, instanceProperty);
            instanceProperty.ContainingType.IsCompilerGenerated = true;
            AssignNode statement;
			MethodList inherited = new MethodList();
			// GetMetaClass goes on the class itself, not on the metaclass.
			method = CompilerProject.AddMethod(classSymbol,
					"GetMetaClass", 
					"GETMETACLASS",
					MethodKind2.Method, 
					false,
					Visibility.Public); 
			// If the parent has metaclass support and a parameterless GETMETACLASS, this method
			// overrides it and keeps the inherited result type; otherwise it is a new virtual
			// method returning this metaclass type. So for D : B, D.GetMetaClass still returns B's
			// metaclass type.
			if ((classSymbol.ParentType != null) && (classSymbol.ParentType.MetaClassFlags != 0))
			{
				classSymbol.ParentType.GetMethods(LookupScope.All, "GETMETACLASS", inherited);
				for (int n = inherited.Count - 1; n >= 0; n--)
				{
					if (inherited.GetItem(n).ParameterCount != 0)
						inherited.RemoveAt(n);
				}
			}
			if (inherited.Count == 0)
			{
				method.Attributes = MethodFlags.Virtual;
				method.Signature.ResultType = metaClassType;
			}
			else
			{
				method.Attributes = MethodFlags.Override;
				method.Signature.ResultType = project.InstantiateType(classSymbol, null, inherited.GetItem(0).ResultInfo.Type);
			}
			method.IsCompilerGenerated = true;
			method.Body = new BlockNode2(null);
			statement = new AssignNode(method.Body);
			((BlockNode2)method.Body).Add(statement);
			// The body returns the instance field. The stub in BindGenericOverride sets a
			// DefaultValueNode target only when there is a result, so it stands for the returned
			// value.
			statement.Target = new DefaultValueNode();
			statement.Source = new FieldAccessExpression {
			Field =instanceField,
			OwnerType = metaClassType
			};
			// This assignment, instance = new metaclass, is not added to GetMetaClass; it becomes
			// the body of the static constructor below.
			statement = new AssignNode(method.Body);
			statement.Position.Assign(metaClass.Position);
			var instanceTarget = new FieldAccessExpression {
			OwnerType = metaClass.SelfType,  
			Field =instanceField};
			instanceTarget.Position.Assign(metaClass.Position);
			statement.Target = instanceTarget;
			var constructorCall = new CallNode {
			ResultType = metaClass.SelfType,
			Kind = CallKind.Constructor, 
			TargetType = metaClass.SelfType,
			Method = metaClass.GetMethod(".CTOR")};
			constructorCall.Position.Assign(metaClass.Position);
			statement.Source = constructorCall;
			// The static constructor, recorded through HasClassConstructor, creates the singleton.
			method = metaClass.AddMethod();
			method.IsCompilerGenerated = true;
			metaClass.HasClassConstructor = true;
			method.Kind = MethodKind2.Constructor;
			method.Visibility = Visibility.Public;
			method.IsStatic = true;
			method.SetName(".cctor", ".CCTOR");
			method.Body = new ScopeBlock2(null);
			method.Position.Assign(classSymbol.Position);
			method.Body.Position.Assign(classSymbol.Position);
			((BlockNode2)method.Body).Add(statement);
            method = metaClass.AddMethod();
            method.IsCompilerGenerated = true;
            method.Kind = MethodKind2.Method;
            method.Visibility = Visibility.Public;
            method.IsStatic = false;
            method.SetName("get_ActualType", "GET_ACTUALTYPE");
            method.Body = new BlockNode2(null);
            method.Position.Assign(classSymbol.Position);
            method.Body.Position.Assign(classSymbol.Position);
            method.Signature.ResultType = project.FTypeTypeDef;
            method.Virtual = true;
            // get_ActualType is virtual where the metaclass derives from object or the
            // marshal-by-ref type, and an override where its base is an ancestor metaclass.
            if (metaClass.ParentType == project.FObjectTypeDef || metaClass.ParentType == project.FMarshalByRefObjTypeDef)
                method.Attributes =  MethodFlags.Virtual;
            else
                method.Attributes =  MethodFlags.Override;
            // The ActualType property copies the getter's attributes and is tied to it through
            // ContainingType.
            instanceProperty = metaClass.AddProperty();
            instanceProperty.SetName( "ActualType", 
                    "ACTUALTYPE");
            instanceProperty.Attributes = method.Attributes;
            instanceProperty.Visibility = Visibility.Public;
            instanceProperty.Parameters.ResultType = project.FTypeTypeDef;
            instanceProperty.ContainingType = method;
            // The getter returns a ParameterExpression whose Type is classType, the class over its
            // own generic arguments.
            statement = new AssignNode(method.Body);
            statement.Target = new DefaultValueNode();
            statement.Source = new ParameterExpression();
            ((ParameterExpression)statement.Source).Type = classType;
            ((BlockNode2)method.Body).Add(statement);
            // MethodCount is read once, so methods added during the loop are not visited;
            // GetMetaClass is non-static and is left alone.
            if (classSymbol.Stage >= 3)
                for(int n = classSymbol.MethodCount - 1;n >= 0;n --)
                    BindGenericOverride(project, scope, classSymbol, classSymbol.GetMethod(n));
		}

		internal static bool EnsureMetaClass(SourcePosition position, ScopeContext scope, CompilerProject project, TypeSymbol type, bool addOnly)
		{
			// Links and generic instances are reduced to the definition first, so List<int> is
			// checked as List<T>.
			if(type != null && type.Kind == TypeKind.Link) type = ((TypeLinkDefinition)type).LinkTypeNo;
			if(type != null && type.Kind == TypeKind.GenericInstance) type = type.GenInstType;
			if(type == null) return false;
			if(type.MetaClass != null) return true;
			if(type.Kind == TypeKind.Class)
			{
				// A class before stage 1 is validated first; failure marks the project fatal, but
				// the metaclass is still attempted.
				if(((ClassSymbol)type).Stage < 1)
				{
					if(!TypeValidator.ValidateTypeDefinition(project, (ClassSymbol)type)) 
						project.HasFatalError = true;
				}

				if(((ClassSymbol)type).MetaClassSymbol == null)
				{
					// Without a scope, the session's root scope is used. In a built session, or
					// with addOnly, only the nested type is created; otherwise its members are
					// built too.
					if(scope == null) scope = ((Session)type.Context).RootScope;
					if((((Session)type.Context).isBuilt) || (addOnly)) AddMetaClass(project, scope, (ClassSymbol)type);
					else BuildMetaClassMembers(project, scope, (ClassSymbol)type);
				}
				// Returns true only if MetaClass is now set; types other than classes always
				// return false.
				if(type.MetaClass != null) return true;
			}
			return false;
		}
	}
}
