using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Eco.Handles;
using Eco.Handles.Design;
using Eco.Ide.Licensing;
using Eco.Ide.VS2005;
using Eco.Licensing;
using VsHost;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    public class ContextAndLicenceTests
    {
        /// <summary>Designer-event service and designer host: only what ContextController asks.</summary>
        public class Designers
        {
            public readonly Container Container = new Container();
            public ActiveDesignerEventHandler ActiveDesignerChanged;
            public IDesignerHost get_ActiveDesigner() { return StandIn.Of<IDesignerHost>(this); }
            public IContainer get_Container() { return Container; }
            public void add_ActiveDesignerChanged(ActiveDesignerEventHandler h) { ActiveDesignerChanged += h; }
            public void remove_ActiveDesignerChanged(ActiveDesignerEventHandler h) { ActiveDesignerChanged -= h; }
        }

        [Fact]
        public void ContextAgent_ListsTheRegisteredComponentsOfTheActiveDesigner()
        {
            Designers designers = new Designers();
            designers.Container.Add(new ElementHandle(), "handle1");
            designers.Container.Add(new Eco.Tree.EcoTreeDefinitionHandle(), "tree1");
            designers.Container.Add(new Component(), "other");
            Eco.Handles.Design.Registration.ContextAgentRegistration();
            ContextController.Instance.Initialize(StandIn.Of<IDesignerEventService>(designers));

            Assert.Equal(new[] { "handle1 (ElementHandle)", "tree1 (EcoTreeDefinitionHandle)" }, ContextController.Instance.GetContextItems());
        }

        class RecordingGui : LicensingGUI
        {
            public string Told;
            public override void ShowNotLicensed(IdeKind kind, string message) { Told = kind + ": " + message; }
        }

        class VisualStudio : IIdeKind
        {
            public IdeKind GetKind() { return IdeKind.VisualStudio2005; }
        }

        [Fact]
        public void LicenceCheck_RefusesAndTellsTheRegisteredGui()
        {
            RecordingGui gui = new RecordingGui();
            LicenseHandler.RegisterGUI(gui);
            LicenseHandler.RegisterIdeKind(new VisualStudio());

            Assert.Throws<LicenseException>(() => LicenseHandler.CheckLicense());
            Assert.StartsWith("VisualStudio2005: No valid ECO licence", gui.Told);
        }
    }
}
