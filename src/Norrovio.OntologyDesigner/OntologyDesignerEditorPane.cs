/*
 * Hosts one ontology editor in a Visual Studio document window, as both its view and its document
 * data. The shell drives it through LoadDocData, SaveDocData, RenameDocData and Close. Loading
 * finds the containing project, collects template files, and looks up a base definition and a
 * settings file in fixed project folders before handing a new Document to the Editor control. A
 * file-change subscription, held by fileCookie, follows the current path, and saves suspend it so
 * the pane's own writes don't set off the reload prompt. Saving base.definition also rebuilds
 * Native.definition beside it from base and Empty.definition.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Norrovio.OntologyDesigner.Common;
using Norrovio.OntologyDesigner.IdeAccess;
using Norrovio.OntologyDesigner.Specialized.Scripts;
using Norrovio.Utils.Helpers;
using System.Windows;
using EnvDTE80;
using EnvDTE;
using System.Windows.Interactivity;
using System.Xml;
using System.Linq;

namespace Norrovio.OntologyDesigner
{
    /// <summary>
    /// Represents the editor pane which is created by OntologyDesignerEditorFactory. It
    /// contains all UI elements of the visual content of the editor, including:
    ///  - toolbox
    ///  - tree view for displaying package items (containing class, properties, containers,
    ///    and value lists)
    ///  - view for display details about selected item
    /// Also, this class implements all APIs through which the Visual Studio communicates
    /// with the editor, including:
    ///  - IVsPersistDocData2 - for loading and saving ontology files
    ///  - IVsFileChangeEvents - for reloading the file if it is modified from outside
    ///  - IPersistFileFormat - there is no support for this interface, its methods
    ///    return E_NOTIMPL.
    /// </summary>
    [ComVisible(true)]
    public sealed class OntologyDesignerEditorPane : WindowPane, IVsPersistDocData2, IPersistFileFormat, IVsFileChangeEvents
    {
        /// <summary>
        /// Fixed identifier of the "Ontology" output pane. The constructor looks it up and creates
        /// it only if it is absent, so every editor writes to the same pane.
        /// </summary>
        private static readonly Guid OntologyOutputPane = new Guid("7A2DC82A-12D9-4DB9-AF6E-BB794CE0D3A0");
        
        #region Fields
        private OntologyDesignerPackage package;
        /// <summary>
        /// Comes from the factory and is used for DTE, the file-change service and the output
        /// window.
        /// </summary>
        private ServiceProvider serviceProvider;
        /// <summary>
        /// Contains the editor's top-level control. The Content property of the parent
        /// (WindowPane class) is taken from this variable.
        /// </summary>
        private Norrovio.OntologyDesigner.Common.Editor editorControl;
        /// <summary>
        /// Contains document definition which is being edited. If no document is loaded
        /// this will be null.
        /// </summary>
        private Norrovio.OntologyDesigner.Common.Document document;
        /// <summary>
        /// Contains the full path of the file from which the definition was loaded. If no
        /// file was loaded, this will be null.
        /// </summary>
        private string documentPath;
        /// <summary>
        /// Contains the interface for handling file events (changes, rename, etc), received
        /// from IDE.
        /// </summary>
        private IVsFileChangeEx fileChangeEx;
        /// <summary>
        /// Contains the cookie which Visual Studio got from fileChangeEx object that relates
        /// to the currently opened document.
        /// </summary>
        private uint fileCookie;
        #endregion

        /// <summary>
        /// The editor is detached first. The subscription, path and document are released only when
        /// a document is loaded, so repeated calls just clear the editor again.
        /// </summary>
        private void DoCloseDocument()
        {
            editorControl.SetDocument(null);
            if (document != null)
            {
                fileChangeEx.UnadviseFileChange(fileCookie);
                fileCookie = 0;
                documentPath = null;
                document.Dispose();
                document = null;
            }
        }

        /// <summary>
        /// Compares only the file name, ignoring case, so base.definition matches in any folder.
        /// </summary>
        private bool isFileSpecialEditableNativeFile(string fileName)
        {
            return Path.GetFileName(fileName).ToLower() == "base.definition";
        }
        private bool isNativeDefFile(string fileName)
        {
            return Path.GetFileName(fileName).ToLower() == "native.definition";
        }

        private void DoLoadDocument(string pszMkDocument)
        {
            // Native.definition is built from base.definition on save, so opening it is refused.
            // LoadDocData turns this exception into the editor's error message.
            if(isNativeDefFile(pszMkDocument))
            {
                throw new Exception("You cannot open or edit the native definition. Open base.definition to edit the Native definition. ");
            }
            string definitionFileName;
            // Example: opening base.definition uses Empty.definition as its base definition, and
            // any other file uses Native.definition.
            if (isFileSpecialEditableNativeFile(pszMkDocument))
            {
                definitionFileName = "Empty.definition";
            }
            else
            {
                definitionFileName = "Native.definition";
            }
            // The definition files are looked up relative to the project that contains the opened
            // file.
            var ideProject = ((DTE2)serviceProvider.GetService(typeof(EnvDTE.DTE))).Solution.FindProjectItem(pszMkDocument).ContainingProject;
            var templatePaths = new List<string>();
            ProjectItem templateFolder;
            try
            {
                // When the folder is missing, this lookup throws ArgumentException, which means
                // there are no templates.
                templateFolder = ideProject.ProjectItems.Item("DefinitionTemplates");
            }
            catch (ArgumentException)
            {
                templateFolder = null;
            }
            // Templates are collected only from a physical folder, including its subfolders.
            if (templateFolder != null && new Guid(templateFolder.Kind) == VSConstants.GUID_ItemType_PhysicalFolder)
                GetTemplates(templateFolder, templatePaths);
            
            string nativeDefinitionPath = null;
            ProjectItem nativeDefinitionItem;
            
            try
            {
                // First location tried: WAF.Server/Common/Definitions.
                var folder = ideProject.ProjectItems.Item("WAF.Server").ProjectItems.Item("Common").ProjectItems.Item("Definitions");
                var item = folder
                    .ProjectItems.Item(definitionFileName);
                try
                {
                    // Any failure to load ModelGeneration.py from the same folder is ignored, so
                    // the document still opens without it.
                    ScriptRepository.LoadFromFile(folder.ProjectItems.Item("ModelGeneration.py").FileNames[0]);
                }
                catch { }
                if (item == null || new Guid(item.Kind) != VSConstants.GUID_ItemType_PhysicalFile)
                    nativeDefinitionItem = null;
                else
                    nativeDefinitionItem = item;
            }
            catch
            {
                // Any failure along the folder path counts as not found, and the fallback is tried
                // next.
                nativeDefinitionItem = null;
            }
            if (nativeDefinitionItem == null)
            {
                try
                {
                    // Fallback location: WAF/Files/Definitions, with the same name and kind
                    // checks.
                    var item = ideProject.ProjectItems.Item("WAF").ProjectItems.Item("Files").ProjectItems.Item("Definitions").ProjectItems.Item(definitionFileName);
                    if (item == null || new Guid(item.Kind) != VSConstants.GUID_ItemType_PhysicalFile)
                        nativeDefinitionItem = null;
                    else
                        nativeDefinitionItem = item;
                }
                catch
                {
                    nativeDefinitionItem = null;
                }
            }
            // Without a base definition in either location, loading stops and nothing is
            // subscribed.
            if (nativeDefinitionItem != null)
                nativeDefinitionPath = nativeDefinitionItem.FileNames[0];
            else
                throw new InvalidOperationException("Cannot open ontology: missing native definitions file!");

            string settingDefinitionPath = null;
            ProjectItem settingDefinitionItem;
            // SettingDefinitions.xml is searched for in the same two folders, in the same order.
            try
            {
                var item = ideProject.ProjectItems.Item("WAF.Server").ProjectItems.Item("Common").ProjectItems.Item("Definitions").ProjectItems.Item("SettingDefinitions.xml");
                if (item == null || new Guid(item.Kind) != VSConstants.GUID_ItemType_PhysicalFile)
                    settingDefinitionItem = null;
                else
                    settingDefinitionItem = item;
            }
            catch
            {
                settingDefinitionItem = null;
            }
            if (settingDefinitionItem == null)
            {
                try
                {
                    var item = ideProject.ProjectItems.Item("WAF").ProjectItems.Item("Files").ProjectItems.Item("Definitions").ProjectItems.Item("SettingDefinitions.xml");
                    if (item == null || new Guid(item.Kind) != VSConstants.GUID_ItemType_PhysicalFile)
                        settingDefinitionItem = null;
                    else
                        settingDefinitionItem = item;
                }
                catch
                {
                    settingDefinitionItem = null;
                }
            }
            if (settingDefinitionItem != null)
                settingDefinitionPath = settingDefinitionItem.FileNames[0];
            else
                throw new InvalidOperationException("Cannot open ontology: missing settings definition file!");

            // Document is created before the subscription and the path are set, so a constructor
            // failure leaves no watcher behind.
            document = new Norrovio.OntologyDesigner.Common.Document(pszMkDocument, templatePaths, nativeDefinitionPath, settingDefinitionPath, new IdeAccess.Project(ideProject));
            // Watches time and size changes; the cookie is needed later to unadvise and to pause
            // notifications.
            fileChangeEx.AdviseFileChange(pszMkDocument, (uint)(_VSFILECHANGEFLAGS.VSFILECHG_Time | _VSFILECHANGEFLAGS.VSFILECHG_Size), this, out fileCookie);
            documentPath = pszMkDocument;
            editorControl.SetDocument(document);
        }
        /// <summary>
        /// Adds every physical file with a .templatedefinition extension, in any letter case,
        /// walking subfolders depth first and skipping other items. Example:
        /// Templates/A.templateDefinition and Templates/Sub/B.TEMPLATEDEFINITION are both added.
        /// </summary>
        private void GetTemplates(ProjectItem templateFolder, List<string> templatePaths)
        {
            for (int i = 1; i <= templateFolder.ProjectItems.Count; i++)
            {
                var item = templateFolder.ProjectItems.Item(i);
                if (new Guid(item.Kind) == VSConstants.GUID_ItemType_PhysicalFile && Path.GetExtension(item.FileNames[0]).ToLower() == ".templatedefinition")
                    templatePaths.Add(item.FileNames[0]);
                else if (new Guid(item.Kind) == VSConstants.GUID_ItemType_PhysicalFolder)
                    GetTemplates(item, templatePaths);
            }
        }

        #region Ctor
        public OntologyDesignerEditorPane(OntologyDesignerPackage newPackage, ServiceProvider newServiceProvider)
        {
            ObjectHelper.CheckNotNull(newPackage, nameof(newPackage));
            ObjectHelper.CheckNotNull(newServiceProvider, nameof(newServiceProvider));

            package = newPackage;
            serviceProvider = newServiceProvider;
            var dte = (DTE2)serviceProvider.GetService(typeof(EnvDTE.DTE));
            // The file-change service drives external-change detection through the
            // IVsFileChangeEvents methods of this pane.
            fileChangeEx = (IVsFileChangeEx)serviceProvider.GetService(typeof(IVsFileChangeEx));

            var output = serviceProvider.GetService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            IVsOutputWindowPane myPane;
            Guid guid = OntologyOutputPane;

            // If the pane does not exist yet, it is created (visible at first, cleared with the
            // solution) and then fetched again.
            if (output.GetPane(ref guid, out myPane) != VSConstants.S_OK)
            {
                output.CreatePane(ref guid, "Ontology", 1, 1);
                output.GetPane(ref guid, out myPane);
            }

            var ideAccess = new Norrovio.OntologyDesigner.IdeAccess.IdeAccess(dte, myPane);

            // The Editor reaches the solution and the output pane through this IDE access object.
            editorControl = new Norrovio.OntologyDesigner.Common.Editor(ideAccess);
        
            // A document arrives only later, through LoadDocData.
            document = null;
            documentPath = null;
            fileCookie = 0;
        }
        #endregion
        #region WindowPane overrides
        public override object Content
        {
            // WindowPane shows the Editor control as the window content.
            get { return editorControl; }
        }
        #endregion
        #region IVsPersistDocData Members


        public int Close()
        {
            DoCloseDocument();
            return VSConstants.S_OK;
        }

        public int GetGuidEditorType(out Guid pClassID)
        {
            pClassID = GuidList.guidOntologyDesignerEditorFactory;
            return VSConstants.S_OK;
        }

        public int IsDocDataDirty(out int pfDirty)
        {
            // Dirty only when a document is loaded and its definition reports changes.
            pfDirty = document != null && document.Definition.Changed ? 1 : 0;
            return VSConstants.S_OK;
        }

        public int IsDocDataReadOnly(out int pfReadOnly)
        {
            pfReadOnly = 0;
            return VSConstants.S_OK;
        }

        public int IsDocDataReloadable(out int pfReloadable)
        {
            // The shell is told the document can't be reloaded; FilesChanged handles external
            // changes with its own prompt.
            pfReloadable = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Always returns S_OK. A failed load is cleaned up and its nested exception messages
        /// appear in the editor, so the window still opens.
        /// </summary>
        public int LoadDocData(string pszMkDocument)
        {
            DoCloseDocument();
            try
            {
                DoLoadDocument(pszMkDocument);
            }
            catch (Exception ex)
            {
                // Releases anything DoLoadDocument set up before it threw.
                DoCloseDocument();
                editorControl.SetDocument(null);
                editorControl.SetErrorMessage(ExceptionHelper.GetNestedMessages(ex));
            }
            return VSConstants.S_OK;
        }

        public int OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
        {
            return VSConstants.S_OK;
        }

        public int ReloadDocData(uint grfFlags)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The watch moves from the old path to the new one, now on timestamp changes only. With no
        /// document loaded, renaming is reported as not implemented.
        /// </summary>
        public int RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
        {
            if (document != null)
            {
                fileChangeEx.UnadviseFileChange(fileCookie);
                documentPath = null;
                document.Rename(pszMkDocumentNew);
                fileChangeEx.AdviseFileChange(pszMkDocumentNew, (uint)_VSFILECHANGEFLAGS.VSFILECHG_Time, this, out fileCookie);
                documentPath = pszMkDocumentNew;
                return VSConstants.S_OK;
            }
            return VSConstants.E_NOTIMPL;
        }

        public int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
        {
            // With no document there is nothing to save, so the save is reported as canceled.
            if (document == null)
            {
                pfSaveCanceled = 1;
                pbstrMkDocumentNew = "";
                return VSConstants.E_NOTIMPL;
            }
            pbstrMkDocumentNew = "";
            pfSaveCanceled = 0;
            switch(dwSave)
            {
                // Save, SilentSave and SaveCopyAs all write the document to its current file.
                case VSSAVEFLAGS.VSSAVE_Save:
                case VSSAVEFLAGS.VSSAVE_SilentSave:
                case VSSAVEFLAGS.VSSAVE_SaveCopyAs:
                    try
                    {
                        // Notifications are paused around the write, and SyncFile refreshes the
                        // service's snapshot so this save is not reported as an outside change.
                        fileChangeEx.IgnoreFile(fileCookie, null, 1);
                        document.Save();
                        pbstrMkDocumentNew = document.Filename;
                        fileChangeEx.SyncFile(documentPath);
                        fileChangeEx.IgnoreFile(fileCookie, null, 0);
                    }
                    catch
                    {
                        // Any exception marks the save as canceled instead of failing the call.
                        pfSaveCanceled = 1;
                    }
                break;
                case VSSAVEFLAGS.VSSAVE_SaveAs:
                    try
                    {
                        // Save As uses its own dialog. If the user cancels, nothing changes and
                        // the save is not marked canceled.
                        var dialog = new Microsoft.Win32.SaveFileDialog();
                        dialog.Filter = "Ontology definition files (*.definition)|*.definition";
                        if (dialog.ShowDialog() == true)
                        {
                            // The watch moves to the chosen file; documentPath stays null while
                            // the save runs.
                            fileChangeEx.UnadviseFileChange(fileCookie);
                            documentPath = null;

                            document.Save(dialog.FileName);
                            pbstrMkDocumentNew = dialog.FileName;

                            fileChangeEx.AdviseFileChange(dialog.FileName, (uint)_VSFILECHANGEFLAGS.VSFILECHG_Time, this, out fileCookie);
                            documentPath = dialog.FileName;
                        }
                    }
                    catch
                    {
                        pfSaveCanceled = 1;
                    }
                break;
                default:
                // Any other save flag throws instead of returning an HRESULT.
                throw new InvalidEnumArgumentException("Unsupported VSSAVEFLAGS value!");
            }
            // After base.definition is saved, Native.definition is rebuilt next to it. Example:
            // saving C:\p\Defs\base.definition reads C:\p\Defs\Empty.definition and writes
            // C:\p\Defs\Native.definition.
            if(documentPath != null && isFileSpecialEditableNativeFile(documentPath))
            {
                string emptyPath = Path.GetDirectoryName(documentPath) + "\\" + "Empty.definition";
                string basePath = documentPath;
                string nativePath = Path.GetDirectoryName(documentPath) + "\\" + "Native.definition";

                var emptyDoc = new XmlDocument();
                // Both files must contain the Definition, PropertyClasses and ContentClasses
                // elements, since First() throws otherwise, and that exception leaves SaveDocData
                // after the save has already been written.
                emptyDoc.Load(emptyPath);

                var baseDoc = new XmlDocument();
                baseDoc.Load(basePath);

                // Base's PropertyClasses is dropped and recreated as the last child of Definition,
                // holding Empty's content.
                removeNodes("/Definition/PropertyClasses", baseDoc);

                var baseDef = baseDoc.SelectNodes("/Definition").Cast<XmlElement>().First();
                var baseProperties = (XmlElement)baseDef.AppendChild(baseDoc.CreateElement("PropertyClasses"));

                baseProperties.InnerXml = emptyDoc.SelectNodes("/Definition/PropertyClasses").Cast<XmlElement>().First().InnerXml;

                var baseContent = baseDoc.SelectNodes("/Definition/ContentClasses").Cast<XmlElement>().First();
                // Empty's content classes are placed before base's own content classes.
                baseContent.InnerXml = emptyDoc.SelectNodes("/Definition/ContentClasses").Cast<XmlElement>().First().InnerXml + baseContent.InnerXml;


                baseProperties.InnerXml = emptyDoc.SelectNodes("/Definition/PropertyClasses").Cast<XmlElement>().First().InnerXml;

                //this will make the document a "native"-definition. 
                baseDef.SetAttribute("Type", "Native");

                // Only Native.definition is written; the in-memory changes to baseDoc never reach
                // base.definition.
                baseDoc.Save(nativePath);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes every element matching the XPath, clearing its children and attributes before
        /// detaching it from its parent.
        /// </summary>
        private void removeNodes(string name, XmlDocument doc)
        {
            foreach (XmlElement node in doc.SelectNodes(name))
            {
                node.RemoveAll();

                node.ParentNode.RemoveChild(node);
            }
        }

        public int SetDocDataDirty(int fDirty)
        {
            // The shell cannot set dirty or read-only state; that state comes only from the loaded
            // document.
            return VSConstants.E_NOTIMPL;
        }

        public int SetDocDataReadOnly(int fReadOnly)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int SetUntitledDocPath(string pszDocDataPath)
        {
            return VSConstants.S_OK;
        }
        #endregion
        #region IVsFileChangeEvents Members
        public int DirectoryChanged(string pszDirectory)
        {
            return VSConstants.S_OK;
        }

        public int FilesChanged(uint cChanges, string[] rgpszFile, uint[] rggrfChange)
        {
            foreach (var file in rgpszFile)
            {
                // Paths are compared ignoring case, so a change reported under any letter case
                // still matches.
                if (file.ToLowerInvariant() == documentPath.ToLowerInvariant())
                {
                    // BeginInvoke posts the prompt to the UI thread and returns, so this callback
                    // doesn't wait on the user.
                    ThreadHelper.Generic.BeginInvoke(
                        () =>
                            {
                                if (MessageBox.Show(
                                        StringHelper.FillWith(
                                            "The file {0} was changed outside the editor. Do you want to reload it?", file),
                                        "Ontology designer", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                                    MessageBoxResult.Yes)
                                {
                                    // The old cookie is paused before closing; DoLoadDocument then
                                    // subscribes again, and the sync and resume below use the new
                                    // cookie.
                                    fileChangeEx.IgnoreFile(fileCookie, null, 1);
                                    DoCloseDocument();
                                    try
                                    {
                                        DoLoadDocument(file);
                                        fileChangeEx.SyncFile(documentPath);
                                        fileChangeEx.IgnoreFile(fileCookie, null, 0);
                                    }
                                    catch (Exception ex)
                                    {
                                        // On a failed reload the editor is left empty and shows
                                        // the error messages.
                                        DoCloseDocument();
                                        editorControl.SetErrorMessage(ExceptionHelper.GetNestedMessages(ex));
                                    }
                                }
                            });
                }
            }
            return VSConstants.S_OK;
        }
        #endregion
        #region NotImplemented IPersistFileFormat members
        public int GetClassID(out Guid pClassID)
        {
            pClassID = Guid.Empty;
            return VSConstants.E_NOTIMPL;
        }

        public int IsDirty(out int pfIsDirty)
        {
            pfIsDirty = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int InitNew(uint nFormatIndex)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int Load(string pszFilename, uint grfMode, int fReadOnly)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int Save(string pszFilename, int fRemember, uint nFormatIndex)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int SaveCompleted(string pszFilename)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetCurFile(out string ppszFilename, out uint pnFormatIndex)
        {
            ppszFilename = null;
            pnFormatIndex = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int GetFormatList(out string ppszFormatList)
        {
            ppszFormatList = null;
            return VSConstants.E_NOTIMPL;
        }

        #endregion
    }
}
