/*
 * Tracks one designer-managed class whose parse tree may be split between a primary and an
 * optional secondary document, and finds its fields and method headers there. Callers set the
 * documents, class name and scopes. Refresh re-binds the class scopes, method and method
 * declaration to the nodes of the documents' current compilation units, so it belongs after a
 * reparse and before any lookup. FindField searches the primary scope before the secondary one.
 * FindMethodHeader matches a CodeDom method by escaped name and parameter names in the scope that
 * the method's user data selects.
 */
using System;
using System.Collections;

namespace CodeModel {
    using System.CodeDom;

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal class DesignerClassInfo {
        /// <summary>
        /// Must be set before Refresh or FindField: its Unit is validated and searched, and its
        /// Host serves type lookups and header comparisons for both scopes.
        /// </summary>
        internal ParseTree.CodeDocument PrimaryDocument;
        /// <summary>
        /// Optional; when null, Refresh neither validates nor searches a second unit.
        /// </summary>
        internal ParseTree.CodeDocument SecondaryDocument;
        /// <summary>
        /// Required by Refresh, which throws when it is null and otherwise replaces it with the
        /// matching class node of the current primary unit.
        /// </summary>
        private ParseTree.ClassBlockNode classScope;
        private ParseTree.ClassBlockNode secondaryClassScope;
        /// <summary>
        /// Refresh re-resolves this only when it is non-null, and re-resolves methodDeclaration
        /// only when both are non-null.
        /// </summary>
        private ParseTree.MethodNode method;
        private ParseTree.MethodDeclaration methodDeclaration;
        private string className;
        private CodeTypeDeclaration codeType;
        private CodeMemberMethod codeMethod;
        /// <summary>
        /// Both lists start empty, but the setters accept any value, null included; this class only
        /// stores them.
        /// </summary>
        private ArrayList items = new ArrayList();
        private ArrayList extraItems = new ArrayList();

        public DesignerClassInfo() {
        }

        public ParseTree.ClassBlockNode ClassScope {
            get { return this.classScope; }
            set { this.classScope = value; }
        }

        public ParseTree.ClassBlockNode SecondaryClassScope {
            get { return this.secondaryClassScope; }
            set { this.secondaryClassScope = value; }
        }

        public ParseTree.MethodNode Method {
            get { return this.method; }
            set { this.method = value; }
        }

        public ParseTree.MethodDeclaration MethodDeclaration {
            get { return this.methodDeclaration; }
            set { this.methodDeclaration = value; }
        }

        public string ClassName {
            get { return this.className; }
            set { this.className = value; }
        }

        public CodeTypeDeclaration CodeType {
            get { return this.codeType; }
            set { this.codeType = value; }
        }

        public CodeMemberMethod CodeMethod {
            get { return this.codeMethod; }
            set { this.codeMethod = value; }
        }

        public ArrayList Items {
            get { return this.items; }
            set { this.items = value; }
        }

        public ArrayList ExtraItems {
            get { return this.extraItems; }
            set { this.extraItems = value; }
        }


        /// <summary>
        /// True when either scope yields a field, by the same primary-then-secondary order as
        /// FindField.
        /// </summary>
        public bool HasField(string name) {
            return FindField(name) != null;
        }


        /// <summary>
        /// The primary scope wins when both scopes declare the name. Because name is passed by ref,
        /// a failed primary search can leave it escaped, so the secondary search gets the escaped
        /// form.
        /// </summary>
        public ParseTree.FieldNode FindField(string name) {
            var field = this.FindFieldInScope(this.classScope, ref name);

            if (field == null && this.secondaryClassScope != null)
                field = this.FindFieldInScope(this.secondaryClassScope, ref name);

            return field;
        }


        /// <summary>
        /// Returns the first header in the chosen scope whose name and parameter names all match,
        /// or null. Parameter types are not compared.
        /// </summary>
        public ParseTree.MethodHeaderNode FindMethodHeader(CodeMemberMethod codeMemberMethod) {
            var name = CoreModel.Helpers.EscapeReservedWord(codeMemberMethod.Name);
            // A true user-data flag selects the secondary scope; if that scope is null the method
            // returns null without trying the primary one.
            var scope = !DesignTime.CodeDomHelpers.ToBoolean(codeMemberMethod.UserData["Prirara_FromSecondaryFile"]) ? this.classScope : this.secondaryClassScope;
            if (scope != null) {
                foreach (object item in scope) {
                    var methodNode = item as ParseTree.MethodNode;
                    if (methodNode == null) {
                        continue;
                    }

                    var header = methodNode.Header;
                    if (header.Name != null && header.Name.Text == name) {
                        var parameters = header.GenericParams;
                        // A header with no parameter list counts as zero parameters, so a
                        // parameterless CodeDom method matches such a header once its name agrees.
                        if ((parameters != null ? parameters.GetCount() : 0) == codeMemberMethod.Parameters.Count) {
                            var matches = true;
                            var num = codeMemberMethod.Parameters.Count - 1;
                            for (var i = 0; i <= num; i++) {
                                var parameter = parameters.GetItem(i);
                                // Each declared parameter group must hold exactly one name, in the
                                // same position. For Foo(a, b), groups [a],[b] match, but a single
                                // group [a, b] has count 1 and fails.
                                var mismatch = parameter.Names.Count > 1 || parameter.Names[0].Text != CoreModel.Helpers.EscapeReservedWord(codeMemberMethod.Parameters[i].Name);
                                if (mismatch) {
                                    matches = false;
                                    break;
                                }
                            }

                            if (matches) {
                                return header;
                            }
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Validates both units, then rebinds class scopes, method and declaration by name or
        /// header equality, throwing when a required node is gone.
        /// </summary>
        public void Refresh() {
            var unit = this.PrimaryDocument.Unit;
            ParseTree.CompilationUnit secondaryUnit = null;
            bool found;
            if (this.SecondaryDocument != null) {
                secondaryUnit = this.SecondaryDocument.Unit;
            }

            if (unit.Namespace == null || unit.Namespace.Interface == null || unit.Namespace.Implementation == null) {
                throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.__n584b8051c3c323596531e196);
            }

            if (secondaryUnit != null && (secondaryUnit.Namespace == null || secondaryUnit.Namespace.Interface == null || secondaryUnit.Namespace.Implementation == null)) {
                throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.__n2a6d1f457de8e577f897bf6d);
            }

            if (this.classScope == null) {
                throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.ᩔ);
            }

            // Skips the rescan only when both scopes already belong to the current units. With no
            // secondary document this never holds, so a single-document class is always rescanned.
            if (ReferenceEquals(unit, this.classScope.Root) && secondaryUnit != null && this.secondaryClassScope != null && ReferenceEquals(secondaryUnit, this.secondaryClassScope.Root)) {
                return;
            }

            found = false;
            // Only classes declared directly in the interface section's declaration groups are
            // found, by exact, case-sensitive name. The first match ends both loops.
            var sections = unit.Namespace.Interface.Declarations;
            if (sections != null) {
                foreach (var section in sections) {
                    if (section != null) {
                        foreach (object item in section) {
                            var candidate = item as ParseTree.ClassBlockNode;
                            if (candidate != null && candidate.Name == this.className) {
                                this.classScope = candidate;
                                found = true;
                                break;
                            }
                        }
                    }

                    if (found) {
                        break;
                    }
                }
            }

            if (!found) {
                throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.__nac1e8c99a8fa32309d29846f);
            }

            // Unlike the primary search, a miss here does not throw and leaves the old
            // secondaryClassScope in place.
            if (secondaryUnit != null) {
                found = false;
                var secondarySections = secondaryUnit.Namespace.Interface.Declarations;
                if (secondarySections != null) {
                    foreach (var section in secondarySections) {
                        if (section != null) {
                            foreach (object item in section) {
                                var candidate = item as ParseTree.ClassBlockNode;
                                if (candidate != null && candidate.Name == this.className) {
                                    this.secondaryClassScope = candidate;
                                    found = true;
                                    break;
                                }
                            }
                        }

                        if (found) {
                            break;
                        }
                    }
                }
            }

            if (this.method != null) {
                // Records which scope held the method, so the declaration is looked up in the same
                // scope.
                var inPrimary = true;
                found = false;
                if (this.classScope != null) {
                    foreach (object item in this.classScope) {
                        var candidate = item as ParseTree.MethodNode;
                        // Both scopes compare headers through the primary document's host.
                        if (candidate != null && this.method.Header.IsEqual(candidate.Header, this.PrimaryDocument.Host)) {
                            this.method = candidate;
                            found = true;
                            break;
                        }
                    }
                }

                if (!found && this.secondaryClassScope != null) {
                    foreach (object item in this.secondaryClassScope) {
                        var candidate = item as ParseTree.MethodNode;
                        if (candidate != null && this.method.Header.IsEqual(candidate.Header, this.PrimaryDocument.Host)) {
                            this.method = candidate;
                            found = true;
                            inPrimary = false;
                            break;
                        }
                    }
                }

                if (!found) {
                    throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.ᨠ);
                }

                if (this.methodDeclaration != null) {
                    found = false;
                    // The declaration is matched against the newly found header, not the previous
                    // one.
                    var declaration = MethodLocator.FindMatchingMethod(inPrimary ? this.classScope : this.secondaryClassScope, this.method.Header, this.PrimaryDocument.Host);
                    if (declaration != null) {
                        this.methodDeclaration = declaration;
                        found = true;
                    }

                    if (!found) {
                        throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.ᨢ);
                    }
                }
            }
        }


        /// <summary>
        /// True when any of the names declared by the field node equals name exactly. A node
        /// holding "a, b" matches either name.
        /// </summary>
        private bool ContainsName(string name, ParseTree.FieldNode field) {
            var num = field.Count - 1;
            for (var i = 0; i <= num; i++) {
                if (field[i].Text == name) {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Tries the host's symbol table first, with upper-cased names for the type and the member.
        /// Only when that yields no FieldMember does it scan the parse tree with the escaped name,
        /// which is also written back to the caller.
        /// </summary>
        private ParseTree.FieldNode FindFieldInScope(ParseTree.ClassBlockNode scope, ref string name) {
            var type = this.PrimaryDocument.Host.FindType(CoreModel.Helpers.ToUpperFast(scope.FullName));
            object variable = type.GetVar(CoreModel.TypeFindMethodsMask.All, CoreModel.Helpers.ToUpperFast(name));
            var fieldSymbol = variable as CodeCompletion.FieldMember;
            if (fieldSymbol != null) {
                return fieldSymbol.Source;
            }

            name = CoreModel.Helpers.EscapeReservedWord(name);
            if (scope != null) {
                // Plain field nodes are checked directly, and field-list nodes one level down. The
                // first node that declares the name is returned.
                foreach (object item in scope) {
                    var field = item as ParseTree.FieldNode;
                    if (field != null) {
                        if (this.ContainsName(name, field)) {
                            return field;
                        }
                    }
                    else {
                        var fieldList = item as ParseTree.FieldListNode;
                        if (fieldList != null) {
                            foreach (object listItem in fieldList) {
                                var listField = listItem as ParseTree.FieldNode;
                                if (listField != null && this.ContainsName(name, listField)) {
                                    return listField;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
