// Stand-in for the dashboard framework's models: what its cmdlets build, with the values of
// their dynamic parameters kept in Properties under the parameter's name.
using System.Collections.Generic;
using System.Management.Automation;

namespace UniversalDashboard.Models
{
    public class Dashboard
    {
        public string Title { get; set; }
        public List<Page> Pages { get; set; } = new List<Page>();
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }

    public class Page
    {
        public string Name { get; set; }
        public string Content { get; set; }
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }

    public class Endpoint
    {
        public string Id { get; set; }
        public ScriptBlock ScriptBlock { get; set; }
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }

    public class DashboardOptions
    {
        public List<Endpoint> Endpoints { get; set; } = new List<Endpoint>();
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }
}
