/*
 * Decides whether a request counts as local: every request does when process 1's cgroup file
 * mentions docker, otherwise the connection's remote and local addresses are compared.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Linq;
using System.Net;
using System.IO;

namespace UniversalDashboard.Utilities
{
    public static class HttpRequestExtensions
    {
        public static bool IsLocal(this HttpRequest req)
        {
            try
            {
                // Any error reading the cgroup file is swallowed, and the check falls through to
                // the address tests.
                if(File.Exists("/proc/1/cgroup") && File.ReadAllText("/proc/1/cgroup").Contains("docker"))
                {
                    return true;
                }
            }
            catch
            {

            }

            var connection = req.HttpContext.Connection;
            if (connection.RemoteIpAddress != null)
            {
                if (connection.LocalIpAddress != null)
                {
                    if (IPAddress.IsLoopback(connection.RemoteIpAddress) && IPAddress.IsLoopback(connection.LocalIpAddress))
                    {
                        return true;
                    }
                    else
                    {
                        return connection.RemoteIpAddress.Equals(connection.LocalIpAddress);
                    }
                }
                else
                {
                    return IPAddress.IsLoopback(connection.RemoteIpAddress);
                }
            }

            //for in memory TestServer or when dealing with default connection info
            if (connection.RemoteIpAddress == null && connection.LocalIpAddress == null)
            {
                return true;
            }

            // Reached only when the remote address is null but the local one is set.
            return false;
        }
    }
}
