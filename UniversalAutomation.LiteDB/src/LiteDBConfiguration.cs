/*
 * Connects the LiteDB backend to application startup. Configure tells Hangfire to use in-memory
 * storage and registers one shared LiteDBDatabase, built on first request from the stored file
 * name and a logger taken from the container.
 */
using Hangfire;
using Hangfire.MemoryStorage;
using Microsoft.Extensions.DependencyInjection;

namespace UniversalAutomation

{
    public class LiteDBConfiguration : IPersistenceConfiguration
    {
        private readonly string _connectionString;

        /// <summary>
        /// An instance of Database using the LiteDB flat file engine.
        /// </summary>
        /// <param name="connectionString">The filename of the Database</param>
        public LiteDBConfiguration(string connectionString)
        {
            _connectionString = connectionString;
        }
        public string Name => "LiteDB";

        public void Configure(
            IServiceCollection serviceCollection,
            IGlobalConfiguration hangfireConfiguration)
        {
            // Hangfire's own job state is kept in memory, so it does not survive a restart; only
            // application data goes to the LiteDB file.
            hangfireConfiguration.UseMemoryStorage();
            serviceCollection.AddSingleton<IDatabase>(serviceProvider => new LiteDBDatabase(_connectionString, serviceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILogger<LiteDBDatabase>>()));
        }

        public string ConnectionString => _connectionString;
    }
}
