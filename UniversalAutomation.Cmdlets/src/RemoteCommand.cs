/*
 * Base class for cmdlets that talk to the server. It adds ComputerName and AppToken parameters and
 * builds a new RestService from them each time the RestService property is read.
 */
using System;
using System.Linq;
using System.Management.Automation;

namespace UniversalAutomation
{
    public class RemoteCommand : PSCmdlet
    {
        [Parameter]
        public string ComputerName { get; set; }

        [Parameter]
        public string AppToken { get; set; }

        protected RestService RestService
        {
            get
            {
                // An explicit ComputerName wins; otherwise the server saved by
                // ConnectServerCommand is used. With neither, the getter throws, and the value it
                // picks is written back so later reads skip this step.
                if (ComputerName == null && ConnectServerCommand.ServerComputerName == null)
                {
                    throw new Exception("Specify a computer name or use the Connect-UAServer command.");
                }
        
                if (ComputerName == null)
                {
                    ComputerName = ConnectServerCommand.ServerComputerName;
                }

                if (this.AppToken == null)
                {
                    // Without an explicit token, a non-empty $Session:AppToken in the caller's
                    // session is preferred over the token stored by ConnectServerCommand. The
                    // result is kept in AppToken for later reads.
                    var sessionToken = this.InvokeCommand.InvokeScript("$Session:AppToken"
                        ).FirstOrDefault()?.BaseObject as string;
                    if (string.IsNullOrEmpty(sessionToken))
                    {
                        this.AppToken = ConnectServerCommand.Token;
                    }
                    else
                    {
                        this.AppToken = sessionToken;
                    }
                }

                return new RestService(ComputerName, AppToken);
            }
        }
    }
}
