using System;

namespace UniversalAutomation
{
    /// <summary>
    /// A table to store minted JWTs.
    /// </summary>
    public class AppToken : IModel
    {
        /// <summary>
        /// Primary key. Token holds the full signed string. Role is a copy taken at minting, so
        /// later role changes on the Identity don't alter it.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The minted token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// The identity that claimed the token.
        /// </summary>
        public Identity Identity { get; set; }
        

        /// <summary>
        /// A value to determine if a token has been revoked.
        /// </summary>
        public bool Revoked { get; set; }

        /// <summary>
        /// The role associated with the identity at the time of minting.
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// The time stamp of the token creation.
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// The time stamp of the token expiration.
        /// </summary>
        public DateTime Expiration { get; set; }

        /// <summary>
        /// The time stamp of the token revocation.
        /// </summary>
        public DateTime RevokedDate { get; set; }
    }
}
