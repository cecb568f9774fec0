/*
 * Points gRPC at the native library shipped beside this assembly, picked by operating system and
 * process architecture. A value already in the override variable is left alone, and a missing file
 * leaves the variable unset.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UniversalAutomation
{
    /// <summary>
    /// Inside a PowerShell process the runtime does not know this folder's native libraries, so
    /// gRPC is pointed at its library under runtimes/{rid}/native beside this assembly.
    /// </summary>
    public static class NativeBinaryLoader
    {
        private const string OverrideVariable = "GRPC_CSHARP_EXT_OVERRIDE_LOCATION";

        public static void LoadNativeLibraries()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(OverrideVariable)))
            {
                return;
            }

            // X64 gives x64, so on Windows the path ends in
            // runtimes/win-x64/native/grpc_csharp_ext.x64.dll. Any system other than Windows or
            // macOS is treated as Linux.
            var architecture = RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
            string rid, file;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                (rid, file) = ("win-" + architecture, $"grpc_csharp_ext.{architecture}.dll");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                (rid, file) = ("osx-" + architecture, $"libgrpc_csharp_ext.{architecture}.dylib");
            }
            else
            {
                (rid, file) = ("linux-" + architecture, $"libgrpc_csharp_ext.{architecture}.so");
            }

            // The path is built from the assembly's location, not the working directory.
            var path = Path.Combine(Path.GetDirectoryName(typeof(NativeBinaryLoader).Assembly.Location), "runtimes", rid, "native", file);
            if (File.Exists(path))
            {
                Environment.SetEnvironmentVariable(OverrideVariable, path);
            }
        }
    }
}
