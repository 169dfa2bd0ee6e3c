// Stand-in for the Pascal-style runtime's Classes layer (Elrevia.Vcl): TStringList, and the
// component and persistence helpers that a System.ComponentModel.Component written against the
// runtime hands its TComponent/TPersistent methods to. State (name, tag, owner, owned components,
// free notifications, flags) is kept per component here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
    [AttributeUsage(AttributeTargets.All)] public sealed class VariantAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class TComponentNameAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HMODULEAttribute : Attribute { }

    public enum TOperation { opInsert, opRemove }

    public delegate void TGetChildProc(Component child);

    /// <summary>The component's TComponent half, called through the interface.</summary>
    public interface IComponentVirtuals
    {
        void SetName(string NewName);
        void GetChildren(TGetChildProc Proc, Component Root);
        Component GetChildOwner();
        Component GetChildParent();
        void Loaded();
        void Notification(Component AComponent, TOperation Operation);
        void PaletteCreated();
        void ReadState(TReader Reader);
        void SetChildOrder(Component Child, int Order);
        void Updating();
        void Updated();
        void ValidateRename(Component AComponent, string CurName, string NewName);
        void ValidateContainer(Component AComponent);
        void ValidateInsert(Component AComponent);
        void WriteState(TWriter Writer);
    }

    /// <summary>The component's TPersistent half, called through the interface.</summary>
    public interface IPersistentVirtuals
    {
        void DefineProperties(TFiler Filer);
        MarshalByRefObject GetOwner();
        void AssignTo(MarshalByRefObject Dest);
    }

    public interface IDesignerNotify
    {
        void Modified();
        void Notification(MarshalByRefObject AnObject, TOperation Operation);
    }

    /// <summary>Reads or writes a component's properties; the root is the component being filed.</summary>
    public abstract class TFiler
    {
        public Component Root;
        public Component LookupRoot;
        public Component Ancestor;
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    public class TReader : TFiler
    {
        public Component Owner;
        public Component Parent;
    }

    public class TWriter : TFiler
    {
    }

    public class TBasicAction : Component
    {
        public virtual bool HandlesTarget(object target) { return false; }
        public virtual void ExecuteTarget(object target) { }
        public virtual void UpdateTarget(object target) { }
    }

    public class TComponentSite : ISite
    {
        private readonly Component component;
        public TComponentSite(Component component) { this.component = component; }
        public IComponent Component { get { return component; } }
        public IContainer Container { get { return null; } }
        public bool DesignMode { get { return TComponentHelper.State(component).Designing; } }
        public string Name
        {
            get { return TComponentHelper.GetName(component); }
            set { TComponentHelper.SetName(component, value); }
        }
        public object GetService(Type serviceType) { return null; }
    }

    public class TComponentEnumerator
    {
        private readonly List<Component> list;
        private int index = -1;
        public TComponentEnumerator(List<Component> list) { this.list = list; }
        public Component Current { get { return list[index]; } }
        public bool MoveNext() { return ++index < list.Count; }
    }

    public class TStringList : MarshalByRefObject, IDisposable
    {
        private readonly List<string> strings = new List<string>();
        private readonly List<object> objects = new List<object>();

        public int Count { get { return strings.Count; } }
        public string get_Strings(int i) { return strings[i]; }
        public void set_Strings(int i, string s) { strings[i] = s; }
        public object get_Objects(int i) { return objects[i]; }
        public void set_Objects(int i, object o) { objects[i] = o; }
        public string this[int i] { get { return strings[i]; } set { strings[i] = value; } }

        public int Add(string s) { return AddObject(s, null); }

        public int AddObject(string s, object o)
        {
            strings.Add(s);
            objects.Add(o);
            return strings.Count - 1;
        }

        public void AddStrings(TStringList other)
        {
            for (int i = 0; i < other.Count; i++)
                AddObject(other.strings[i], other.objects[i]);
        }

        public void Assign(TStringList source)
        {
            Clear();
            AddStrings(source);
        }

        public void Delete(int i)
        {
            strings.RemoveAt(i);
            objects.RemoveAt(i);
        }

        /// <summary>Index of s, compared without regard to case; -1 when absent.</summary>
        public int IndexOf(string s)
        {
            for (int i = 0; i < strings.Count; i++)
                if (string.Compare(strings[i], s, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            return -1;
        }

        public void Clear()
        {
            strings.Clear();
            objects.Clear();
        }

        public void Free() { Dispose(); }
        public void Dispose() { }
    }

    public static class TComponentHelper
    {
        internal sealed class ComponentState
        {
            public string Name = "";
            public object Tag;
            public Component Owner;
            public Component Parent;
            public readonly List<Component> Components = new List<Component>();
            public readonly List<Component> FreeNotifies = new List<Component>();
            public bool Designing, Ancestor, Inline, DesignInstance, SubComponent, Loading, Updating, Destroying;
        }

        private static readonly ConditionalWeakTable<object, ComponentState> states = new ConditionalWeakTable<object, ComponentState>();

        internal static ComponentState State(object c) { return states.GetValue(c, k => new ComponentState()); }

        private static IComponentVirtuals Intf(Component c) { return c as IComponentVirtuals; }

        /// <summary>The constructor's work: the owner, if any, takes the new component.</summary>
        public static void Create(Component self, Component AOwner)
        {
            State(self);
            if (AOwner != null)
                InsertComponent(AOwner, self);
        }

        public static string GetName(Component self) { return State(self).Name; }

        public static void SetName(Component self, string newName)
        {
            newName = newName ?? "";
            ComponentState s = State(self);
            if (s.Name == newName)
                return;
            if (newName != "" && !IsValidIdent(newName))
                throw new ArgumentException("'" + newName + "' is not a valid component name");
            if (s.Owner != null)
                DoValidateRename(s.Owner, self, s.Name, newName);
            else
                DoValidateRename(self, null, s.Name, newName);
            ChangeName(self, newName);
        }

        private static void DoValidateRename(Component on, Component a, string cur, string nw)
        {
            var i = Intf(on);
            if (i != null) i.ValidateRename(a, cur, nw); else ValidateRename(on, a, cur, nw);
        }

        private static bool IsValidIdent(string s)
        {
            if (!(char.IsLetter(s[0]) || s[0] == '_')) return false;
            foreach (char c in s)
                if (!(char.IsLetterOrDigit(c) || c == '_')) return false;
            return true;
        }

        public static bool stored_Name(Component self) { return State(self).Name != ""; }
        public static object GetTag(Component self) { return State(self).Tag; }
        public static void SetTag(Component self, object value) { State(self).Tag = value; }
        public static void ChangeName(Component self, string newName) { State(self).Name = newName ?? ""; }

        /// <summary>No properties beyond the published ones are filed.</summary>
        public static void DefineProperties(Component self, TFiler filer) { }

        public static void GetChildren(Component self, TGetChildProc proc, Component root) { }
        public static Component GetChildOwner(Component self) { return null; }
        public static Component GetChildParent(Component self) { return self; }
        public static MarshalByRefObject GetOwner(Component self) { return State(self).Owner; }
        public static TComponentSite GetSiteObject(Component self) { return new TComponentSite(self); }

        public static void HandleDisposed(Component self, object sender, EventArgs args)
        {
            var c = sender as Component;
            if (c != null)
                RemoveComponent(self, c);
        }

        public static void Loaded(Component self) { State(self).Loading = false; }

        /// <summary>A component that is removed is dropped from the owned list and free notifications.</summary>
        public static void Notification(Component self, Component aComponent, TOperation operation)
        {
            if (operation != TOperation.opRemove || aComponent == null)
                return;
            ComponentState s = State(self);
            s.FreeNotifies.Remove(aComponent);
            foreach (Component c in s.Components.ToArray())
            {
                var i = Intf(c);
                if (i != null) i.Notification(aComponent, operation); else Notification(c, aComponent, operation);
            }
        }

        public static void PaletteCreated(Component self) { }

        /// <summary>Takes the name and properties a reader has for this component.</summary>
        public static void ReadState(Component self, TReader reader)
        {
            object v;
            if (reader.Properties.TryGetValue("Name", out v)) ChangeName(self, (string)v);
            if (reader.Properties.TryGetValue("Tag", out v)) SetTag(self, v);
        }

        public static void WriteState(Component self, TWriter writer)
        {
            writer.Properties["Name"] = GetName(self);
            if (GetTag(self) != null) writer.Properties["Tag"] = GetTag(self);
        }

        public static void SetAncestor(Component self, bool value) { State(self).Ancestor = value; }

        public static void SetDesigning(Component self, bool value, bool setChildren)
        {
            ComponentState s = State(self);
            s.Designing = value;
            if (setChildren)
                foreach (Component c in s.Components)
                    SetDesigning(c, value, true);
        }

        public static void SetInline(Component self, bool value) { State(self).Inline = value; }
        public static void SetDesignInstance(Component self, bool value) { State(self).DesignInstance = value; }

        public static void SetChildOrder(Component self, Component child, int order) { }

        public static void Updating(Component self) { State(self).Updating = true; }
        public static void Updated(Component self) { State(self).Updating = false; }

        /// <summary>Refuses a name another owned component already has.</summary>
        public static void ValidateRename(Component self, Component aComponent, string curName, string newName)
        {
            if (aComponent != null && !string.IsNullOrEmpty(newName) && string.Compare(curName, newName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                Component found = FindComponent(self, newName);
                if (found != null && found != aComponent)
                    throw new ArgumentException("A component named " + newName + " already exists");
            }
        }

        public static void ValidateContainer(Component self, Component aComponent)
        {
            var i = Intf(aComponent);
            if (i != null) i.ValidateInsert(self); else ValidateInsert(aComponent, self);
        }

        public static void ValidateInsert(Component self, Component aComponent) { }

        public static void DestroyComponents(Component self)
        {
            ComponentState s = State(self);
            while (s.Components.Count > 0)
            {
                Component c = s.Components[s.Components.Count - 1];
                RemoveComponent(self, c);
                c.Dispose();
            }
        }

        public static void Destroying(Component self)
        {
            ComponentState s = State(self);
            if (s.Destroying) return;
            s.Destroying = true;
            foreach (Component c in s.Components)
                Destroying(c);
        }

        public static bool ExecuteAction(Component self, TBasicAction action)
        {
            if (action != null && action.HandlesTarget(self))
            {
                action.ExecuteTarget(self);
                return true;
            }
            return false;
        }

        public static bool UpdateAction(Component self, TBasicAction action)
        {
            if (action != null && action.HandlesTarget(self))
            {
                action.UpdateTarget(self);
                return true;
            }
            return false;
        }

        public static Component FindComponent(Component self, string aName)
        {
            if (string.IsNullOrEmpty(aName)) return null;
            foreach (Component c in State(self).Components)
                if (string.Compare(GetName(c), aName, StringComparison.OrdinalIgnoreCase) == 0)
                    return c;
            return null;
        }

        public static void FreeNotification(Component self, Component aComponent)
        {
            if (aComponent == null || aComponent == self) return;
            if (!State(self).FreeNotifies.Contains(aComponent)) State(self).FreeNotifies.Add(aComponent);
            if (!State(aComponent).FreeNotifies.Contains(self)) State(aComponent).FreeNotifies.Add(self);
        }

        public static void RemoveFreeNotification(Component self, Component aComponent)
        {
            if (aComponent == null) return;
            State(self).FreeNotifies.Remove(aComponent);
            State(aComponent).FreeNotifies.Remove(self);
        }

        public static TComponentEnumerator GetEnumerator(Component self) { return new TComponentEnumerator(State(self).Components); }
        public static Component GetParentComponent(Component self) { return State(self).Parent; }
        public static bool HasParent(Component self) { return false; }

        public static string GetNamePath(Component self) { return GetName(self); }

        public static void InsertComponent(Component self, Component aComponent)
        {
            ValidateContainer(aComponent, self);
            ComponentState cs = State(aComponent);
            if (cs.Name != "")
                DoValidateRename(self, aComponent, null, cs.Name);
            State(self).Components.Add(aComponent);
            cs.Owner = self;
            aComponent.Disposed += (sender, args) => HandleDisposed(self, sender, args);
            var i = Intf(self);
            if (i != null) i.Notification(aComponent, TOperation.opInsert);
        }

        public static void RemoveComponent(Component self, Component aComponent)
        {
            ComponentState s = State(self);
            if (!s.Components.Remove(aComponent)) return;
            State(aComponent).Owner = null;
            var i = Intf(self);
            if (i != null) i.Notification(aComponent, TOperation.opRemove); else Notification(self, aComponent, TOperation.opRemove);
        }

        public static void SetParentComponent(Component self, Component value) { State(self).Parent = value; }
        public static void SetSubComponent(Component self, bool isSubComponent) { State(self).SubComponent = isSubComponent; }

        public static bool IsImplementorOf(Component self, object i) { return i != null && ReferenceEquals(i, self); }

        public static bool ReferenceInterface(Component self, object i, TOperation operation)
        {
            var c = i as Component;
            if (c == null) return false;
            if (operation == TOperation.opInsert) FreeNotification(self, c); else RemoveFreeNotification(self, c);
            return true;
        }

        public static void ChangeComponentName(Component instance, string newName) { SetName(instance, newName); }
        public static void SetComponentParent(Component instance, Component parent) { SetParentComponent(instance, parent); }

        /// <summary>COM registration of the class; there is no COM server to register with here.</summary>
        public static void UpdateRegistry(TClass self, bool register, string classID, string progID) { }
    }

    public static class TPersistentHelper
    {
        /// <summary>The destination's AssignTo is asked when the source can't copy itself.</summary>
        public static void Assign(MarshalByRefObject self, MarshalByRefObject source)
        {
            var p = source as IPersistentVirtuals;
            if (p != null)
                p.AssignTo(self);
            else
                AssignTo(source, self);
        }

        public static void AssignTo(MarshalByRefObject self, MarshalByRefObject dest)
        {
            throw new InvalidCastException("Cannot assign a " + (self == null ? "nil" : self.GetType().Name) + " to a " + (dest == null ? "nil" : dest.GetType().Name));
        }

        public static IDesignerNotify GetRootDesigner(MarshalByRefObject self)
        {
            var p = self as IPersistentVirtuals;
            MarshalByRefObject owner = p != null ? p.GetOwner() : null;
            return owner == null ? null : GetRootDesigner(owner);
        }
    }
}
