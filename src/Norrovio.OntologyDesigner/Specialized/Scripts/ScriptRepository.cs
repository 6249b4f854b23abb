using System.IO;

namespace Norrovio.OntologyDesigner.Specialized.Scripts
{
    /// <summary>
    /// Keeps the model-generation script (ModelGeneration.py) of the project whose
    /// definition is open.
    /// </summary>
    public static class ScriptRepository
    {
        public static string Script { get; private set; }

        public static void LoadFromFile(string path)
        {
            Script = File.ReadAllText(path);
        }
    }
}
