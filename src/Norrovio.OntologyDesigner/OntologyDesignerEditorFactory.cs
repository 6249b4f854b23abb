/*
 * Creates ontology editor panes when Visual Studio opens a file handled by this editor. SetSite
 * must run first, since it supplies the service provider that each new pane gets.
 * CreateEditorInstance accepts only fresh opens with no existing document data, and returns one
 * pane as both view and document data. Only the primary logical view is mapped.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.VisualStudio.OLE.Interop;
using System.Windows.Interactivity;

namespace Norrovio.OntologyDesigner
{
    /// <summary>
    /// This Guid must match the identifier that GuidList parses for
    /// guidOntologyDesignerEditorFactory, which is also returned as the command UI Guid.
    /// </summary>
    [Guid(GuidList.guidOntologyDesignerEditorFactoryString)]
    public sealed class OntologyDesignerEditorFactory : IVsEditorFactory, IDisposable
    {
        #region Fields
        private OntologyDesignerPackage package;
        private ServiceProvider serviceProvider;
        #endregion

        private static void LoadSystemWindowsInteractivity()
        {
            // Referring to Behavior makes the runtime resolve the System.Windows.Interactivity
            // assembly when this method is compiled, before any editor pane exists.
            var dummy = typeof(Behavior);
        }

        static OntologyDesignerEditorFactory()
        {
            LoadSystemWindowsInteractivity();
        }

        #region Ctor

        public OntologyDesignerEditorFactory(OntologyDesignerPackage newPackage)
        {
            if (newPackage == null)
                throw new ArgumentNullException(nameof(newPackage));
            package = newPackage;
            // Stays null until SetSite runs; GetService and new panes depend on it.
            serviceProvider = null;
        }

        #endregion

        #region IVsEditorFactory Members

        public void Dispose()
        {
            if (serviceProvider != null)
                serviceProvider.Dispose();
        }

        public int Close()
        {
            return VSConstants.S_OK;
        }

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
        {
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = GuidList.guidOntologyDesignerEditorFactory;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            // Passes when either CEF_OPENFILE or CEF_SILENT is set; any other request is rejected.
            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
                return VSConstants.E_INVALIDARG;

            // Existing document data is never shared, so the shell must open this file in a new
            // instance.
            if (punkDocDataExisting != IntPtr.Zero)
                return VSConstants.VS_E_INCOMPATIBLEDOCDATA;

            OntologyDesignerEditorPane newEditorPane = new OntologyDesignerEditorPane(package, serviceProvider);
            // The pane is both view and document data, because it implements IVsPersistDocData2
            // itself.
            ppunkDocView = Marshal.GetIUnknownForObject(newEditorPane);
            ppunkDocData = Marshal.GetIUnknownForObject(newEditorPane);
            pbstrEditorCaption = "";

            return VSConstants.S_OK;
        }

        public object GetService(Type serviceType)
        {
            if (serviceProvider == null)
                throw new InvalidOperationException("Internal error: serviceProvider is null!");
            return serviceProvider.GetService(serviceType);
        }

        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            pbstrPhysicalView = null;
            // Only the primary view is supported, and it needs no physical view name, so
            // pbstrPhysicalView stays null.
            if (VSConstants.LOGVIEWID_Primary == rguidLogicalView)
                return VSConstants.S_OK;

            return VSConstants.E_NOTIMPL;
        }

        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            // Each call replaces the provider, and later panes use the new one.
            serviceProvider = new ServiceProvider(psp);
            return VSConstants.S_OK;
        }

        #endregion
    }
}
