/*
 * Describes one storage backend by name and connection string, and in Configure registers its
 * services into dependency injection and Hangfire's global configuration.
 */
using Hangfire;
using Microsoft.Extensions.DependencyInjection;

namespace UniversalAutomation
{
	public interface IPersistenceConfiguration
	{
		string Name { get; }
		string ConnectionString { get; }
		void Configure(IServiceCollection serviceCollection, IGlobalConfiguration hangfireConfiguration);
	}
}
