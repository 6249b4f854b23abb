/*
 * Wraps a Visual Studio output window pane behind IOutputPane and forwards clear, write and
 * activate calls to it unchanged.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Norrovio.OntologyDesigner.Common.EditorDependencies;

namespace Norrovio.OntologyDesigner.IdeAccess
{
    /// <summary>
    /// Provides common interface for accessing the IDE's output pane.
    /// </summary>
    class OutputPane : IOutputPane
    {
        private IVsOutputWindowPane outputPane;

        public OutputPane(IVsOutputWindowPane outputPane)
        {
            // A null pane is rejected here, so the forwarding methods need no checks of their own.
            if (outputPane == null)
                throw new ArgumentNullException(nameof(outputPane));
            this.outputPane = outputPane;
        }
        public void Clear()
        {
            outputPane.Clear();
        }

        public void OutputString(string message)
        {
            outputPane.OutputString(message);
        }
        public void Activate()
        {
            outputPane.Activate();
        }
    }
}
