namespace CodeCompletion {
  using ParseTree;
  using CoreModel;
  using System;
  using System.Collections.Generic;
  using System.Reflection;

  /// <summary>
  /// Represents the meta class of parentType as a type named "MetaClass" that is nested in
  /// parentType. Its members are an "Instance" property backed by a NetManyDeclarations object, one
  /// "new" method for each constructor of parentType, and forwarders to parentType's static
  /// methods. These three sets are built lazily by init and kept for the life of the instance. Name
  /// lookups compare against upper-case names such as "NEW" and "INSTANCE".
  /// </summary>
  public class NetMetaClassTypeDeclaration : TypeReference {
    private TypeReference parentType;
    private NetManyDeclarations ms;
    private List<Member> fk;
    private NetMethodInfo[] _methodsArray;
    /// <summary>
    /// Each cache is built only while it is still null, so calling init again does no further work.
    /// </summary>
    private void init() {
      MethodList minfos;
      MemberEntry[] mems = null;
      if (ms == null) {
        ms = new NetManyDeclarations(this, this.Provider as CodeCompletionProvider);
      }
      if (_methodsArray == null) {
        minfos = new MethodList();
        parentType.GetConstructors(TypeFindMethodsMask.None, minfos);
        _methodsArray = new NetMethodInfo[minfos.Count];
        for( int xx = 0; xx < _methodsArray.Length; xx++) {
          _methodsArray[xx] = new NetMethodInfo(minfos.Item(xx), this, this.Provider as CodeCompletionProvider);
        }
      }
      if (fk == null) {
        fk = new List<Member>();
        // mems can remain null when the parent reports no members, and the loop bound handles that
        // case as zero iterations.
        parentType.GetMembers(ref mems);
        for (int x = 0; x < (mems == null ? 0 : mems.Length); x++) {
          // Keeps only static methods. Instance methods and static members that are not methods
          // are skipped.
          if (!mems[x].IsStatic || mems[x].MemberType != MemberTypes.Method) continue;
          // Each forwarder is owned by SelfType and marked as a meta class member, so it appears
          // as a member of this type.
          MemberForwarder forwarder = new MemberForwarder(SelfType, mems[x].Target as Member);
          forwarder.IsMetaClassMember = true;
          fk.Add(forwarder);
        }
      }
    }

    public NetMetaClassTypeDeclaration(TypeReference t, CodeDocument containerNode, CodeCompletionProvider projectFile)
      : base(containerNode, projectFile) {
      this.parentType = t;
      SetName("MetaClass", "METACLASS");
    }
    public override void GetMembers(ref MemberEntry[] minfos) {
      init();
      // The array size is one plus the two counts. For example, with 2 constructors and 3 static
      // methods there are 6 entries: "Instance" at index 0, "new" at 1 and 2, and the methods at 3
      // to 5.
      minfos = new MemberEntry[1 + _methodsArray.Length + fk.Count];
      MemberEntry info = new MemberEntry("Instance", MemberTypes.Property, AccessLevel.Public, true, ms);
      minfos[0] = info;
      int y = 1;
      for (int x = 0; x < _methodsArray.Length; x++) {
        minfos[y] = new MemberEntry("new", MemberTypes.Method, AccessLevel.Public, false, _methodsArray[x]);
        y++;
      }
      for (int x = 0; x < fk.Count; x++) {
        Member cinfo = fk[x];
        info = new MemberEntry(cinfo.Name, MemberTypes.Method, cinfo.Visibility, false, cinfo);
        minfos[y] = info;
        y++;
      }
    }
    public override void GetStaticProperties(CoreModel.TypeFindMethodsMask mt, string Name, bool exactName, MethodList mia) {
      // Only "INSTANCE" is recognised. Even then ms.OtherDeclaration is added only when exactName
      // is false, so an exact-name request adds nothing.
      if (Name == "INSTANCE") {
        init();
        if (!exactName) mia.Add(ms.OtherDeclaration);
      }
    }
    public override void GetProperties(CoreModel.TypeFindMethodsMask mt, string Name, bool exactName, MethodList mia) {
    }
    /// <summary>
    /// Answers true for "INSTANCE" without calling init, and false for every other name.
    /// </summary>
    public override bool HasStaticProperty(CoreModel.TypeFindMethodsMask mt, string Name, ref bool ambig) {
      if (Name == "INSTANCE") {
        ambig = false;
        return true;
      } else {
        return false;
      }
    }
    public override void GetMethods(TypeFindMethodsMask mt, string Name, MethodList mia) {
      // "NEW" returns the constructor wrappers and stops there, so a static method named "New" is
      // never returned by this lookup.
      if (Name == "NEW") {
        init();
        for (int x = 0; x < (_methodsArray == null ? 0 : _methodsArray.Length); x++) {
          mia.Add(_methodsArray[x]);
        }
        return;
      }
      init();
      for (int x = 0; x < fk.Count; x++) {
        Member ti = fk[x];
        // The comparison is ordinal and case-sensitive, so callers must pass the upper-case name.
        if (ti.UpperName == Name) mia.Add(ti);
      }
    }
    public override bool HasMethod(CoreModel.TypeFindMethodsMask mt, string Name) {
      // True for "NEW" even when parentType has no constructors.
      if (Name == "NEW") return true;
      init();
      for (int x = 0; x < fk.Count; x++) {
        Member ti = fk[x];
        if (ti.UpperName == Name) return true;
      }
      return false;
    }
    public override bool HasProperty(CoreModel.TypeFindMethodsMask mt, string Name, ref bool ambig) {
      return false;
    }
    public override TypeReference GetGenericType(int index) {
      return parentType.GetGenericType(index);
    }
    public override TypeReference IsMetaClassFor {
      get { return parentType; }
    }
    public override TypeReference NestedIn {
        get {return  parentType; }
    }
    public override AccessLevel NestedAccess {
        get { return AccessLevel.Public; }
    }
    public override int GenericArity {
        get { return parentType.GenericArity; }
    }
    public override bool HasMethodScope {
      get { return false; }
    }
    public override string FullName {
      // Relies on parentType's string conversion, followed by "/MetaClass".
      get { return parentType + "/MetaClass";}
    }
    public override bool IsExported {
        get { return true; }
    }
    public override TypeKind Kind {
      get { return TypeKind.Delegate; }
    }
  }
}
