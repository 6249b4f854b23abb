/*
 * Write saves text under Root and returns the full path, and Dispose deletes Root together with
 * everything the tests left in it.
 */
using System;
using System.IO;

namespace Norrovio.OntologyDesigner.Tests
{
    /// <summary>
    /// Gives each test a directory of its own, deleted afterwards.
    /// </summary>
    public abstract class TempDirectoryTest : IDisposable
    {
        /// <summary>
        /// A random name under the temp path, created when the test instance is built.
        /// </summary>
        protected readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        protected string Write(string name, string text)
        {
            var path = Path.Combine(Root, name);
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
