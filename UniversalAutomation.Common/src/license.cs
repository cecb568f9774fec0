using System;

namespace UniversalAutomation
{
    /// <summary>
    /// License information for billing and usage purposes
    /// </summary>
    public class License
    {
        /// <summary>
        /// Plain record. Seats and Expiration are stored as given.
        /// </summary>
        public string Licensee { get; set; }
        public int Seats { get; set; }
        public DateTime Expiration { get; set; }
        public string Key { get; set; }
    }
}
