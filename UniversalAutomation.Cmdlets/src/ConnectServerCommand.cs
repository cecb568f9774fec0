/*
 * Records the server address and the optional app token for later use, adding a scheme to the
 * address when it has none.
 */
using Flurl;
using System;
using System.Management.Automation;
using System.Security;

namespace UniversalAutomation
{
    [Cmdlet(VerbsCommunications.Connect, "UAServer")]
    public class ConnectServerCommand : PSCmdlet
    {
        /// <summary>
        /// These are static, so the values stay set after the cmdlet ends, until the next connect
        /// overwrites them.
        /// </summary>
        internal static string ServerComputerName { get; private set; }
        internal static string Token { get; private set; }

        [Parameter(Mandatory = true)]
        public string ComputerName { get; set; }

        [Parameter]
        public string AppToken { get; set; }

        protected override void BeginProcessing()
        {
            if (!ComputerName.StartsWith("http", true, System.Globalization.CultureInfo.CurrentCulture))
            {
                ComputerName = "http://" + ComputerName;
            }
            ServerComputerName = ComputerName;
            // When -AppToken is omitted this stores null, which replaces any earlier token.
            Token = AppToken;
        }
    }
}
