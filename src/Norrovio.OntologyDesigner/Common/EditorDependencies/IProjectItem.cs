/*
 * Describes one item of a project tree, a file or a folder: its file names and kind, its children
 * by index or by file name, and the ways to add, ensure, delete or remove items.
 */
namespace Norrovio.OntologyDesigner.Common.EditorDependencies
{
    public interface IProjectItem
    {
        string Path(int index);
        string FileName(int index);
        IProjectItem GetItem(int index);
        IProjectItem GetItem(string filename);
        IProjectItem AddFolder(string filename);
        IProjectItem AddFromDirectory(string filename);
        IProjectItem AddFromFile(string filename);
        IProjectItem EnsureFolder(string filename);
        IProjectItem EnsureFile(string filename);
        bool Exists(string filename);
        void Delete();
        void Remove();
        int Count { get; }
        int FileCount { get; }
        string Kind { get; }
    }
}
