using System;

namespace UniversalAutomation
{
    /// <summary>
    /// Agent configuration. The Jwt values must match the issuing side, because validation checks
    /// issuer, audience and key together.
    /// </summary>
    public class AgentSettings
    {
        /// <summary>
        /// Required for authenticating the heartbeat service.
        /// </summary>
        public string AliveKey { get; set; }
        
        /// <summary>
        /// Port that the agent will listen for jobs and heartbeats on.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Token issuer for client authentication.
        /// </summary>
        public string JwtIssuer { get; set; }

        /// <summary>
        /// Token audience for client authentication.
        /// </summary>
        public string JwtAudience { get; set; }

        /// <summary>
        /// Signing key for client token authentication.
        /// </summary>
        public string JwtSigningKey { get; set; }

        /// <summary>
        /// Path to the cloned repository.
        /// </summary>
        public string RepositoryPath { get; set; }

        /// <summary>
        /// Uri for the repository content.
        /// </summary>
        public string GitRemote { get; set; }

        /// <summary>
        /// User name for the remote repository
        /// </summary>
        public string GitRemoteUserName { get; set; }

        /// <summary>
        /// Password for the repository remote.
        /// </summary>
        public string GitRemotePassword { get; set; }

        /// <summary>
        /// Set this property to True to wait until a git sync for the master branch is complete before starting the UA service.
        /// </summary>
        public bool Wait { get; set; }

        /// <summary>
        /// Set this property to True to not use full network names and believe that the alive key is configured properly. This is as a performance optimization for scenarios where the API and agents are not exposed outside a local network.
        /// </summary>
        public bool LocalOnly { get; set; }

        /// <summary>
        /// The Url for the API server.
        /// </summary>
        public string ApiUrl { get; set; }
    }
}
