/*
 * Storage contract for the application: one table per model, plus Seed and FailOrphanedJobs. Each
 * table is an ITable over an IModel type, so every row is keyed by a long Id and can be queried
 * through IUaQueryable. The interface is IDisposable, so whoever obtains an instance should
 * dispose it.
 */
using System;
using UniversalAutomation.Common.Models;

namespace UniversalAutomation
{
	public interface IDatabase : IDisposable
	{
		void Seed();
		void FailOrphanedJobs();

		ITable<AppToken> AppTokens { get; }
		ITable<Computer> Computers { get; }
		ITable<GitStatus> GitStatus { get; }
		ITable<Folder> Folders { get; }
		ITable<Identity> Identities { get; }
		/// <summary>
		/// JobPagedViewModel filters, counts and pages this table.
		/// </summary>
		ITable<Job> Jobs { get; }
		ITable<JobFeedback> JobFeedback { get; }
		ITable<JobParameter> JobParameters { get; }
		ITable<JobPipelineOutput> JobPipelineOutput { get; }
		ITable<JobOutput> JobOutput { get; }
		ITable<PowerShellVersion> PowerShellVersions { get; }
		ITable<Schedule> Schedules { get; }
		ITable<Script> Scripts { get; }
		ITable<ScriptParameter> ScriptParameters { get; }
		ITable<ScriptTag> ScriptTags { get; }
		ITable<Settings> Settings { get; }
		ITable<SecretManager> SecretManagers { get; }
		ITable<Tag> Tags { get; }
		ITable<Role> Roles { get; }
		ITable<Variable> Variables { get; }
	}
}
