// Stand-in for the dashboard framework's cmdlets. Each offers the dynamic parameters that an
// extension adds to its static DynamicParameters, and carries what they are given into the
// model's Properties; Start-UDRestApi starts the host.
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Net;
using UniversalDashboard.Models;
using UniversalDashboard.Services;

namespace UniversalDashboard.Cmdlets
{
    /// <summary>
    /// A cmdlet whose DynamicParameters, one dictionary for each cmdlet type, an extension fills.
    /// </summary>
    public abstract class ExtensibleCmdlet<T> : PSCmdlet, IDynamicParameters where T : ExtensibleCmdlet<T>
    {
        private RuntimeDefinedParameterDictionary _bound;

        public static RuntimeDefinedParameterDictionary DynamicParameters { get; } = new RuntimeDefinedParameterDictionary();

        /// <summary>
        /// A copy for each call, so that no value stays behind for the next one.
        /// </summary>
        public object GetDynamicParameters()
        {
            _bound = new RuntimeDefinedParameterDictionary();
            foreach (var parameter in DynamicParameters.Values)
            {
                _bound.Add(parameter.Name, new RuntimeDefinedParameter(parameter.Name, parameter.ParameterType, parameter.Attributes));
            }
            return _bound;
        }

        protected void Carry(Dictionary<string, object> properties)
        {
            foreach (var parameter in _bound.Values.Where(m => m.IsSet))
            {
                properties[parameter.Name] = parameter.Value is SwitchParameter flag ? flag.IsPresent : parameter.Value;
            }
        }
    }

    [Cmdlet(VerbsCommon.New, "UDPage")]
    public class NewPageCommand : ExtensibleCmdlet<NewPageCommand>
    {
        [Parameter(Mandatory = true)]
        public string Name { get; set; }

        [Parameter]
        public string Content { get; set; }

        protected override void EndProcessing()
        {
            var page = new Page { Name = Name, Content = Content };
            Carry(page.Properties);
            WriteObject(page);
        }
    }

    [Cmdlet(VerbsCommon.New, "UDEndpoint")]
    public class NewEndpointCommand : ExtensibleCmdlet<NewEndpointCommand>
    {
        [Parameter(Mandatory = true)]
        public string Id { get; set; }

        [Parameter(Mandatory = true)]
        public ScriptBlock Endpoint { get; set; }

        protected override void EndProcessing()
        {
            var endpoint = new Endpoint { Id = Id, ScriptBlock = Endpoint };
            Carry(endpoint.Properties);
            WriteObject(endpoint);
        }
    }

    [Cmdlet(VerbsCommon.New, "UDDashboard")]
    public class NewDashboardCommand : ExtensibleCmdlet<NewDashboardCommand>
    {
        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public Page[] Pages { get; set; }

        protected override void EndProcessing()
        {
            var dashboard = new Dashboard { Title = Title, Pages = Pages?.ToList() ?? new List<Page>() };
            Carry(dashboard.Properties);
            WriteObject(dashboard);
        }
    }

    /// <summary>
    /// Starts the host on the given address and port (0 takes a free one) and writes it.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, "UDRestApi")]
    public class StartRestApiCommand : ExtensibleCmdlet<StartRestApiCommand>
    {
        [Parameter]
        public Dashboard Dashboard { get; set; }

        [Parameter]
        public Endpoint[] Endpoint { get; set; }

        [Parameter]
        public string Address { get; set; } = IPAddress.Loopback.ToString();

        [Parameter]
        public int Port { get; set; }

        protected override void EndProcessing()
        {
            var options = new DashboardOptions { Endpoints = Endpoint?.ToList() ?? new List<Endpoint>() };
            Carry(options.Properties);
            WriteObject(ServerStartup.Start(new DashboardService(Dashboard ?? new Dashboard(), options), IPAddress.Parse(Address), Port));
        }
    }
}
