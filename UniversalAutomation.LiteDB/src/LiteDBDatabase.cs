/*
 * Opens one LiteDB file and exposes each stored entity type as a table object, all sharing a
 * single repository. A static constructor registers, once per process on the global mapper, which
 * properties are stored as references to documents in other collections rather than embedded. The
 * constructor creates the file's directory if needed, opens the file and builds every table.
 * FailOrphanedJobs and Seed then act on the data through those tables. Dispose closes the
 * repository and, with it, access for every table.
 */
using LiteDB;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;

namespace UniversalAutomation
{
    public class LiteDBDatabase : IDatabase, IDisposable
    {
        private readonly ILogger _logger;
        private readonly LiteRepository _repository;
        private readonly string _connectionString;

        /// <summary>
        /// BsonMapper.Global is process-wide, so these mappings apply to every LiteDB use in the
        /// process, not just this instance. Each DbRef stores only the referenced document's id and
        /// the named collection, and the referenced object is filled in on read only when the query
        /// calls Include for that property. The name given must be the collection the referenced
        /// type is stored in. List properties such as Parameters and Tags store a list of
        /// references.
        /// </summary>
        static LiteDBDatabase()
        {
            BsonMapper.Global.Entity<AppToken>().DbRef(x => x.Identity, "identity");
            BsonMapper.Global.Entity<Folder>().DbRef(x => x.Parent, "folder");
            BsonMapper.Global.Entity<Job>().DbRef(x => x.Script, "script");
            BsonMapper.Global.Entity<Job>().DbRef(x => x.Parameters, "jobParameter");
            BsonMapper.Global.Entity<Job>().DbRef(x => x.ParentJob, "job");
            BsonMapper.Global.Entity<Job>().DbRef(x => x.Identity, "identity");
            BsonMapper.Global.Entity<Job>().DbRef(x => x.JobOutput, "jobOutput");
            BsonMapper.Global.Entity<Job>().DbRef(x => x.AppToken, "appToken");
            BsonMapper.Global.Entity<Job>().DbRef(x => x.Computer, "computer");
            // Password is stored as a reference into the variable collection, not as an embedded
            // value.
            BsonMapper.Global.Entity<Job>().DbRef(x => x.Password, "variable");
            BsonMapper.Global.Entity<JobFeedback>().DbRef(x => x.Job, "job");
            BsonMapper.Global.Entity<JobFeedback>().DbRef(x => x.Identity, "identity");
            BsonMapper.Global.Entity<JobParameter>().DbRef(x => x.Job, "job");
            BsonMapper.Global.Entity<JobPipelineOutput>().DbRef(x => x.Job, "job");
            BsonMapper.Global.Entity<JobOutput>().DbRef(x => x.Job, "job");
            BsonMapper.Global.Entity<Schedule>().DbRef(x => x.Identity, "identity");
            BsonMapper.Global.Entity<Schedule>().DbRef(x => x.Script, "script");
            BsonMapper.Global.Entity<ScriptParameter>().DbRef(x => x.Script, "script");
            BsonMapper.Global.Entity<Script>().DbRef(x => x.ScriptParameters, "scriptParameter");
            BsonMapper.Global.Entity<Script>().DbRef(x => x.Tags, "tag");
            BsonMapper.Global.Entity<Script>().DbRef(x => x.Identity, "identity");
            BsonMapper.Global.Entity<Script>().DbRef(x => x.Folder, "folder");
            BsonMapper.Global.Entity<Identity>().DbRef(x => x.Role, "role");
            BsonMapper.Global.Entity<Variable>().DbRef(x => x.SecretManager, "secretManager");
        }

        public LiteDBDatabase(string connectionString, ILogger<LiteDBDatabase> logger)
        {
            _logger = logger;
            _connectionString = connectionString;
            // The directory must exist before the database is opened. Direct mode keeps the file
            // open for the whole life of this object, until Dispose.
            FileInfo f = new FileInfo(connectionString);
            // FileInfo resolves relative names against the current directory, so for "data/ua.db"
            // the data folder is created there; for a bare "ua.db" the directory is the current
            // one and already exists.
            if (!f.Directory.Exists)
            {
                Directory.CreateDirectory(f.Directory.FullName);
            }
            _repository = new LiteRepository(
                new ConnectionString
                {
                    Filename = connectionString,
                    Connection = ConnectionType.Direct
                });
            // Every table receives the same repository and therefore the same open file, and every
            // table logs through this one logger.
            AppTokens = new LiteDBTable<AppToken>(_repository, logger);
            Computers = new LiteDBTable<Computer>(_repository, logger);
            GitStatus = new LiteDBTable<GitStatus>(_repository, logger);
            Folders = new LiteDBTable<Folder>(_repository, logger);
            Identities = new LiteDBTable<Identity>(_repository, logger);
            Jobs = new LiteDBTable<Job>(_repository, logger);
            JobFeedback = new LiteDBTable<JobFeedback>(_repository, logger);
            JobParameters = new LiteDBTable<JobParameter>(_repository, logger);
            JobPipelineOutput = new LiteDBTable<JobPipelineOutput>(_repository, logger);
            JobOutput = new LiteDBTable<JobOutput>(_repository, logger);
            PowerShellVersions = new LiteDBTable<PowerShellVersion>(_repository, logger);
            Settings = new LiteDBTable<Settings>(_repository, logger);
            Schedules = new LiteDBTable<Schedule>(_repository, logger);
            Scripts = new LiteDBTable<Script>(_repository, logger);
            ScriptParameters = new LiteDBTable<ScriptParameter>(_repository, logger);
            ScriptTags = new LiteDBTable<ScriptTag>(_repository, logger);
            SecretManagers = new LiteDBTable<SecretManager>(_repository, logger);
            Tags = new LiteDBTable<Tag>(_repository, logger);
            Roles = new LiteDBTable<Role>(_repository, logger);
            Variables = new LiteDBTable<Variable>(_repository, logger);
        }

        /// <summary>
        /// Jobs still Queued or Running at startup have no live execution left behind them.
        /// Call this before new jobs are queued, or jobs just started would be marked failed as
        /// well.
        /// </summary>
        public void FailOrphanedJobs()
        {
            // ToArray runs the whole query before the first update, so the loop never writes to
            // documents it is still reading. Example: three jobs that are Running, Queued and
            // Completed leave the first two Failed and the third unchanged. Each job is written
            // back with its own Update call; when no job matches, nothing is written.
            foreach (var job in Jobs.Where(m => m.Status == JobStatus.Running || m.Status == JobStatus.Queued).ToArray())
            {
                job.Status = JobStatus.Failed;
                Jobs.Update(job);
            }
        }

        /// <summary>
        /// Each of the three checks is independent, and a collection is filled only when it is
        /// empty, so repeated calls add nothing. The three roles are inserted only if no role
        /// exists at all. If just one role was deleted, it is not restored.
        /// </summary>
        public void Seed()
        {
            //Create a root folder
            if (!Folders.Get().Any())
            {
                // The root folder is inserted without a Parent, so its folder reference stays
                // empty.
                Folders.Insert(new Folder
                {
                    Name = "/"
                });
            }

            if (!Settings.Get().Any())
            {
                Settings.Insert(new Settings
                {
                    LogLevel = "Error"
                });
            }

            if (!Roles.Get().Any())
            {
                Roles.Insert(new Role
                {
                    Name = "Administrator",
                    Description = "Administrators can manage settings of UA, create and edit any entity within UA and view all the entities within UA."
                });
                Roles.Insert(new Role
                {
                    Name = "Operator",
                    Description = "Operators have access to manage and execute scripts, create other entities within UA but cannot manage UA itself."
                });
                Roles.Insert(new Role
                {
                    Name = "Reader",
                    Description = "Readers have read-only access to UA. They cannot make changes to any entity within the system."
                });
            }
        }

        /// <summary>
        /// Each table is assigned only in the constructor; the private setters keep callers from
        /// replacing a table.
        /// </summary>
        public ITable<AppToken> AppTokens { get; private set; }

        public ITable<GitStatus> GitStatus { get; private set; }

        public ITable<Computer> Computers { get; private set; }

        public ITable<Folder> Folders { get; private set; }

        public ITable<Identity> Identities { get; private set; }

        public ITable<Job> Jobs { get; private set; }

        public ITable<JobFeedback> JobFeedback { get; private set; }

        public ITable<JobParameter> JobParameters { get; private set; }

        public ITable<JobPipelineOutput> JobPipelineOutput { get; private set; }

        public ITable<JobOutput> JobOutput { get; private set; }

        public ITable<PowerShellVersion> PowerShellVersions { get; private set; }

        public ITable<Schedule> Schedules { get; private set; }

        public ITable<Script> Scripts { get; private set; }

        public ITable<ScriptParameter> ScriptParameters { get; private set; }

        public ITable<ScriptTag> ScriptTags { get; private set; }

        public ITable<SecretManager> SecretManagers { get; private set; }

        public ITable<Settings> Settings { get; private set; }

        public ITable<Tag> Tags { get; private set; }

        public ITable<Role> Roles { get; private set; }


        public ITable<Variable> Variables { get; private set; }


        /// <summary>
        /// Closes the shared file that every table built in the constructor reads and writes, so
        /// none of those tables should be used afterwards.
        /// </summary>
        public void Dispose()
        {
            _repository.Dispose();
        }
    }
}
