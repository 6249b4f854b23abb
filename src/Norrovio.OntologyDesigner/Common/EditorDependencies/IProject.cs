/*
 * Abstracts the project passed to a Document: its files and items reached by index or file name,
 * ways to add or ensure folders and files, and its name, kind and counts.
 */
namespace Norrovio.OntologyDesigner.Common.EditorDependencies
{
    public interface IProject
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
        string FullName { get; }
        int Count { get; }
        bool IsWebsite { get; }
        string Name { get; }
        string Kind { get; }
        int FileCount { get; }
    }
}
