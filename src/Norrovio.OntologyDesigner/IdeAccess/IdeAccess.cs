using System;
using Norrovio.OntologyDesigner.Common.EditorDependencies;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE80;

namespace Norrovio.OntologyDesigner.IdeAccess
{
    /// <summary>
    /// Provides interface for communication with the Visual Studio IDE. This includes:
    ///  - solution loading/closing
    ///  - representing individual files in the solution
    ///  - adding projects to the solution
    /// Also this interface exports the interface to the output pane of Visual Studio.
    /// </summary>
    class IdeAccess : IIdeAccess
    {
        private readonly DTE2 dte;

        /// <summary>
        /// Both arguments are required; the IDE pane is wrapped once here and shared through
        /// OutputPane.
        /// </summary>
        public IdeAccess(DTE2 dte, IVsOutputWindowPane outputPane)
        {
            if (dte == null)
                throw new ArgumentNullException(nameof(dte));
            if (outputPane == null)
                throw new ArgumentNullException(nameof(outputPane));

            this.dte = dte;
            OutputPane = new OutputPane(outputPane);
        }

        /// <summary>
        /// A new wrapper is built on each access, so it always reflects the currently open
        /// solution.
        /// </summary>
        public ISolution Solution
        {
            get { return new Solution(dte.Solution); }
        }


        public IOutputPane OutputPane { get; private set; }
    }
}
