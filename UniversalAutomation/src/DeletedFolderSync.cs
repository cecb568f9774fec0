namespace UniversalAutomation
{
    /// <summary>
    /// A folder whose directory is gone from the repository leaves the Folders table, with the
    /// folders under it. Runs after the scripts in it were removed.
    /// </summary>
    public class DeletedFolderSync : EntitySync<Folder>
    {
        private readonly IDatabase _database;
        private readonly IGitService _gitService;

        public DeletedFolderSync(IDatabase database, IGitService gitService)
        {
            _database = database;
            _gitService = gitService;
        }

        public override int Priority => 6;

        public override void Set(Folder entity)
        {
            RemoveIfMissing(entity);
        }

        public override void Remove(Folder entity)
        {
            RemoveIfMissing(entity);
        }

        public override void Sync(GitChange gitChange)
        {
            if (!gitChange.IsDirectory || gitChange.Type != ChangeType.Deleted || FolderSync.IsMetadata(gitChange.Path))
            {
                return;
            }

            var folder = FolderSync.FindFolder(_database, gitChange.Path);
            if (folder != null)
            {
                Delete(folder);
            }
        }

        /// <summary>
        /// Git reports no change for a directory that held no file, so a written or removed folder
        /// is checked against the repository too.
        /// </summary>
        private void RemoveIfMissing(Folder entity)
        {
            var path = FolderSync.GetPath(_database, entity);
            var folder = FolderSync.FindFolder(_database, path);
            if (folder != null && path.Length > 0 && !_gitService.DirectoryExists(path))
            {
                Delete(folder);
            }
        }

        private void Delete(Folder folder)
        {
            foreach (var child in _database.Folders.Where(m => m.Parent.Id == folder.Id).ToArray())
            {
                Delete(child);
            }
            _database.Folders.Delete(folder);
        }
    }
}
