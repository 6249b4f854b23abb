/*
 * Holds the package and editor-factory identifiers as strings for use in attributes, plus the
 * factory identifier parsed once into a Guid.
 */
using System;

namespace Norrovio.OntologyDesigner
{
    static class GuidList
    {
        public const string guidOntologyDesignerPkgString = "bc588bf9-cdce-4153-942f-14619edbce7f";
        public const string guidOntologyDesignerEditorFactoryString = "18832a57-88f4-4b4e-8a56-8ced914a8b7b";

        public static readonly Guid guidOntologyDesignerEditorFactory = new Guid(guidOntologyDesignerEditorFactoryString);
    };
}
