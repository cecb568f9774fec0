using System.Collections.Generic;
using System.Linq;

namespace UniversalAutomation
{
    /// <summary>
    /// A folder is a directory of the repository. Git keeps no empty directory, so a new folder is
    /// written as its directory with an empty ".gitkeep" file in it. Directories that git adds
    /// become rows of the Folders table under their parent; ".ua" holds metadata, not folders.
    /// </summary>
    public class FolderSync : EntitySync<Folder>
    {
        public const string KeepFile = ".gitkeep";
        private readonly IDatabase _database;
        private readonly IGitService _gitService;

        public FolderSync(IDatabase database, IGitService gitService)
        {
            _database = database;
            _gitService = gitService;
        }

        /// <summary>
        /// Runs first, so that scripts find their folders.
        /// </summary>
        public override int Priority => 0;

        public override void Set(Folder entity)
        {
            var path = GetPath(_database, entity);
            _gitService.WriteFileAndCommit(path + "/" + KeepFile, string.Empty, "Added folder: " + path, "System");
        }

        public override void Remove(Folder entity)
        {
            var path = GetPath(_database, entity);
            _gitService.DeleteFileAndCommit(path, "Deleted folder: " + path, "System");
        }

        public override void Sync(GitChange gitChange)
        {
            if (!gitChange.IsDirectory || gitChange.Type != ChangeType.Added || IsMetadata(gitChange.Path))
            {
                return;
            }

            var parent = GetRoot(_database);
            foreach (var name in gitChange.Path.Split('/'))
            {
                var folder = _database.Folders.Where(m => m.Parent.Id == parent.Id && m.Name == name).FirstOrDefault();
                parent = folder ?? _database.Folders.Insert(new Folder { Name = name, Parent = parent });
            }
        }

        public static bool IsMetadata(string path)
        {
            return path == ".ua" || path.StartsWith(".ua/");
        }

        public static Folder GetRoot(IDatabase database)
        {
            return database.Folders.Where(m => m.Parent == null).First();
        }

        /// <summary>
        /// The folder's directory, relative to the repository; a folder without a parent stands
        /// under the root folder, whose path is empty.
        /// </summary>
        public static string GetPath(IDatabase database, Folder folder)
        {
            var names = new List<string>();
            var root = GetRoot(database);
            while (folder != null && folder.Id != root.Id)
            {
                names.Insert(0, folder.Name);
                folder = folder.Parent == null ? null : database.Folders.Get(folder.Parent.Id);
            }
            return string.Join("/", names);
        }

        /// <summary>
        /// The folder whose directory is the given path, or null.
        /// </summary>
        public static Folder FindFolder(IDatabase database, string path)
        {
            var folder = GetRoot(database);
            foreach (var name in path.Split('/').Where(m => m.Length > 0))
            {
                folder = database.Folders.Where(m => m.Parent.Id == folder.Id && m.Name == name).FirstOrDefault();
                if (folder == null)
                {
                    return null;
                }
            }
            return folder;
        }
    }
}
