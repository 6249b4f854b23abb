/*
 * Registers the designer as a Visual Studio package and as the editor for .definition files. On
 * initialization it gives the shell one editor factory, which then creates an editor pane for each
 * file opened with it.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Norrovio.OntologyDesigner
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideEditorExtension(typeof(OntologyDesignerEditorFactory), ".definition", 50,
        ProjectGuid = // this must be specified to open proper text editor by default
           VSConstants.CLSID.MiscellaneousFilesProject_string, TemplateDir = "Templates",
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

            // The factory keeps this package and passes it to every editor pane it creates.
            base.RegisterEditorFactory(new OntologyDesignerEditorFactory(this));
        }
    }
}
