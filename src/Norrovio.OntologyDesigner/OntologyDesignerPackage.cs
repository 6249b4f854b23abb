using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Norrovio.OntologyDesigner
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideEditorExtension(typeof(OntologyDesignerEditorFactory), ".definition", 50,
        ProjectGuid = // this must be specified to open proper text editor by default
           "{A2FE74E1-B743-11d0-AE1A-00A0C90FFFC3}", TemplateDir = "Templates",
        NameResourceID = 105, DefaultName = "Norrovio.OntologyDesigner")]
    [Guid(GuidList.guidOntologyDesignerPkgString)]
    public sealed class OntologyDesignerPackage : Package
    {
        public OntologyDesignerPackage()
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            base.RegisterEditorFactory(new OntologyDesignerEditorFactory(this));
        }
    }
}
