/*
 * DatabaseTests gives every test a LiteDB file in a new temporary folder and removes both on
 * disposal. xUnit builds a new class instance for each test method, so no test sees another's
 * rows. StoreTests checks that seeding can be repeated, that orphaned jobs are failed, that
 * Include loads references, how Page orders and slices, and how JobPagedViewModel groups statuses.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging.Abstractions;
using UniversalAutomation.ViewModels;
using Xunit;

namespace UniversalAutomation.Tests
{
    /// <summary>
    /// A LiteDB store in a new folder of its own for each test.
    /// </summary>
    public abstract class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A GUID folder name keeps each instance's file apart from every other.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        protected readonly LiteDBDatabase _database;

        protected DatabaseTests()
        {
            _database = new LiteDBDatabase(Path.Combine(_folder, "ua.db"), NullLogger<LiteDBDatabase>.Instance);
        }

        public void Dispose()
        {
            // The database is disposed first so its file is released before its folder is deleted.
            _database.Dispose();
            Directory.Delete(_folder, true);
        }
    }

    public class StoreTests : DatabaseTests
    {

        [Fact]
        public void SeedAddsRootFolderSettingsAndRolesOnce()
        {
            // Seeding twice still gives one root folder, one settings record and three roles.
            _database.Seed();
            _database.Seed();

            var folder = Assert.Single(_database.Folders.Get());
            Assert.Equal("/", folder.Name);
            Assert.Null(folder.Parent);
            Assert.Single(_database.Settings.Get());
            Assert.Equal(new[] { "Administrator", "Operator", "Reader" }, _database.Roles.Get().Select(m => m.Name).OrderBy(m => m));
        }

        [Fact]
        public void FailOrphanedJobsFailsQueuedAndRunningJobs()
        {
            // Only Queued and Running jobs become Failed, and WaitingOnFeedback is left alone.
            // Ordering by Id restores insert order for the comparison.
            foreach (var status in new[] { JobStatus.Queued, JobStatus.Running, JobStatus.Completed, JobStatus.WaitingOnFeedback })
            {
                _database.Jobs.Insert(new Job { Status = status });
            }

            _database.FailOrphanedJobs();

            Assert.Equal(new[] { JobStatus.Failed, JobStatus.Failed, JobStatus.Completed, JobStatus.WaitingOnFeedback },
                _database.Jobs.Get().OrderBy(m => m.Id).Select(m => m.Status));
        }

        [Fact]
        public void WhereWithIncludeLoadsTheReferencedEntity()
        {
            var script = _database.Scripts.Insert(new Script { Name = "a.ps1", FullPath = "a.ps1" });
            var other = _database.Scripts.Insert(new Script { Name = "b.ps1", FullPath = "b.ps1" });
            _database.Jobs.Insert(new Job { Script = script });
            _database.Jobs.Insert(new Job { Script = other });

            // Without Include the job's Script holds only its Id, which is why Name is null in the
            // second query.
            var job = _database.Jobs.Where(m => m.Script.Id == script.Id).Include(m => m.Script).Single();

            Assert.Equal("a.ps1", job.Script.Name);
            Assert.Null(_database.Jobs.Where(m => m.Script.Id == script.Id).Single().Script.Name);
        }

        [Fact]
        public void PageOrdersThenSlices()
        {
            foreach (var minute in new[] { 3, 1, 4, 2, 5 })
            {
                _database.Jobs.Insert(new Job { StartTime = new DateTime(2020, 1, 1, 0, minute, 0, DateTimeKind.Utc) });
            }

            // Ascending minutes 1 to 5, skipping 1 and taking 2, gives 2 and 3; descending,
            // skipping 0 and taking 2, gives 5 and 4.
            var ascending = _database.Jobs.Page(m => m.StartTime, OrderDirection.Ascending, 1, 2);
            var descending = _database.Jobs.Page(m => m.StartTime, OrderDirection.Descending, 0, 2);

            Assert.Equal(new[] { 2, 3 }, ascending.Select(m => m.StartTime.Minute));
            Assert.Equal(new[] { 5, 4 }, descending.Select(m => m.StartTime.Minute));
        }

        [Fact]
        public void JobPagedViewModelGroupsStatusesAndCountsBeforePaging()
        {
            // The eight jobs get ids 1 to 8. Active covers Queued, Running, Canceling and
            // WaitingOnFeedback, so 4. Historical covers ids 5 to 8, so its total is 4 before
            // paging, and skipping 1 and taking 2 by id gives 6 and 7.
            foreach (var status in new[] { JobStatus.Queued, JobStatus.Running, JobStatus.Canceling, JobStatus.WaitingOnFeedback, JobStatus.Completed, JobStatus.Failed, JobStatus.Canceled, JobStatus.Completed })
            {
                _database.Jobs.Insert(new Job { Status = status });
            }

            var active = new JobPagedViewModel { Status = JobStatus.Active };
            active.PopulatePage(_database);
            var historical = new JobPagedViewModel { Status = JobStatus.Historical, Skip = 1, Take = 2, OrderBy = "id", OrderDirection = OrderDirection.Ascending };
            historical.PopulatePage(_database);
            var completed = new JobPagedViewModel { Status = JobStatus.Completed };
            // The extra filter leaves id 8, since completed job 5 fails Id > 5.
            completed.PopulatePage(_database, m => m.Id > 5);

            Assert.Equal(4, active.Total);
            Assert.Equal(4, active.Page.Count());
            Assert.Equal(4, historical.Total);
            Assert.Equal(new long[] { 6, 7 }, historical.Page.Select(m => m.Id));
            Assert.Equal(new long[] { 8 }, completed.Page.Select(m => m.Id));
        }
    }
}
