namespace UniversalAutomation
{
    /// <summary>
    /// The storage backend that the server's start chose; Startup hands it the services to
    /// configure.
    /// </summary>
    public static class PersistenceService
    {
        public static IPersistenceConfiguration Configuration { get; set; }
    }
}
