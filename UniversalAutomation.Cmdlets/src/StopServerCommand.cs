/*
 * Stops a server. The target can be a given process, the instance held in UAServer.Instance, or
 * both.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using UniversalAutomation.Cmdlets;

namespace UniversalAutomation
{
    [Cmdlet(VerbsLifecycle.Stop, "UAServer")]
    public class StopServerCommand : RemoteCommand
    {
        [Parameter(Position = 0)]
        public Process Server { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }


        protected override void ProcessRecord()
        {
            // The command throws only when neither target exists.
            if(UAServer.Instance == null && Server == null)
            {
                throw new Exception("Server is not running");
            }

            // A passed process is stopped directly. Execution then continues, so the current
            // instance may be stopped as well.
            if(Server != null)
            {
                new UAServer(Server).Stop(Force);
            }

            if(UAServer.Instance != null)
            {
                // A forced stop acts on the instance locally and clears Instance, so a later call
                // finds no server. Otherwise the server is asked over REST to shut down, and
                // Instance is left set.
                if(Force)
                {
                    UAServer.Instance.Stop(Force);
                    UAServer.Instance = null;
                }
                else
                {
                    RestService.StopServer();
                }
            }
        }
    }
}
