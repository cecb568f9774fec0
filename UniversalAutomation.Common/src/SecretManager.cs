namespace UniversalAutomation
{
    /// <summary>
    /// Registers a script so that the system is able to fetch managed password values.
    /// </summary>
    public class SecretManager : IModel
    {
        /// <summary>
        /// The get and set scripts are referenced by name, so renaming a script breaks resolution.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// The display name for this secret manager.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The name of the script used to fetch the secret.
        /// </summary>
        public string GetSecretScript { get; set; }
        /// <summary>
        /// The name of the script used to set the value of the secret.
        /// </summary>
        public string SetSecretScript { get; set; }
        /// <summary>
        /// A detailed description.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The minimum PowerShell version for resolving this variable.
        /// </summary>
        public string RequiredPowerShellVersion { get; set; }
    }
}
