using System.Linq;

namespace UniversalAutomation
{
    /// <summary>
    /// Provides a manual task interface to obtain feedback from users.
    /// This is typically served from the API to authorized users that contains
    /// validation functions.
    /// </summary>
    public class JobFeedback : IModel
    {
        /// <summary>
        /// Complete marks whether a user has answered. Data and Message carry the request and
        /// reply.
        /// </summary>
        public long Id { get; set; }

        public string Data { get; set; }

        public string Message { get; set; }

        public bool Complete { get; set; }

        public Identity Identity { get; set; }

        public Job Job { get; set; }
    }
}
