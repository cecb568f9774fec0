#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace UniversalAutomationProtocol {

  /// <summary>Holder for reflection information generated from protos/protocol.proto</summary>
  public static class ProtocolReflection {
     /// <summary>
     /// Assigned only in the static constructor. After that, the same descriptor instance is shared
     /// by every caller for the life of the process.
     /// </summary>
     private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Returns the cached instance without rebuilding it. The first read triggers the static
    /// constructor, so the value is already built when it is returned.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Runs once per application domain. If decoding or descriptor construction throws here, the
    /// runtime wraps the error in a TypeInitializationException, and every later use of this class
    /// fails with that same exception.
    /// </summary>
    static ProtocolReflection() {
      // The string pieces are joined before decoding, so only the full concatenation has to be
      // valid Base64. A corrupted piece makes Convert.FromBase64String throw a FormatException.
      // These bytes are tied to the type table below, so edit neither one by hand without
      // regenerating both.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVwcm90b3MvcHJvdG9jb2wucHJvdG8SG1VuaXZlcnNhbEF1dG9tYXRpb25Q",
            "cm90b2NvbCINCgtudWxsTWVzc2FnZSIpChZyZXF1ZXN0RmVlZGJhY2tSZXF1",
            "ZXN0Eg8KB21lc3NhZ2UYASABKAkiOwoXcmVxdWVzdEZlZWRiYWNrUmVzcG9u",
            "c2USEAoIcmVzcG9uc2UYASABKAkSDgoGY2FuY2VsGAIgASgIIpEBChVyZXBv",
            "cnRQcm9ncmVzc1JlcXVlc3QSEAoIYWN0aXZpdHkYASABKAkSGAoQY3VycmVu",
            "dE9wZXJhdGlvbhgCIAEoCRIXCg9wZXJjZW50Q29tcGxldGUYAyABKAUSGAoQ",
            "c2Vjb25kc1JlbWFpbmluZxgEIAEoBRIZChFzdGF0dXNEZXNjcmlwdGlvbhgF",
            "IAEoCSI/ChB3cml0ZUhvc3RSZXF1ZXN0Eg8KB21lc3NhZ2UYASABKAkSDAoE",
            "dHlwZRgCIAEoCRIMCgRkYXRhGAMgASgJIisKFXJlcG9ydFJ1bnNwYWNlUmVx",
            "dWVzdBISCgpydW5zcGFjZUlkGAEgASgFIjwKD3NjcmlwdFBhcmFtZXRlchIM",
            "CgRuYW1lGAEgASgJEg0KBXZhbHVlGAIgASgJEgwKBHR5cGUYAyABKAkiJwoI",
            "dmFyaWFibGUSDAoEbmFtZRgBIAEoCRINCgV2YWx1ZRgCIAEoCSKeAgoUZXhl",
            "Y3V0ZVNjcmlwdFJlcXVlc3QSDgoGc2NyaXB0GAEgASgJEkAKCnBhcmFtZXRl",
            "cnMYAiADKAsyLC5Vbml2ZXJzYWxBdXRvbWF0aW9uUHJvdG9jb2wuc2NyaXB0",
            "UGFyYW1ldGVyEhAKCHBhcmVudElkGAMgASgDEhAKCGFwcFRva2VuGAQgASgJ",
            "Eg4KBmFwaVVybBgFIAEoCRINCgVkZWJ1ZxgGIAEoCBIMCgRwb3J0GAcgASgF",
            "EjgKCXZhcmlhYmxlcxgIIAMoCzIlLlVuaXZlcnNhbEF1dG9tYXRpb25Qcm90",
            "b2NvbC52YXJpYWJsZRITCgtlcnJvckFjdGlvbhgJIAEoBRIUCgxjb21wdXRl",
            "ck5hbWUYCiABKAkiigEKFWV4ZWN1dGVTY3JpcHRSZXNwb25zZRIPCgdzdWNj",
            "ZXNzGAEgASgIEg0KBWVycm9yGAIgASgJEj8KDHNjcmlwdE91dHB1dBgDIAMo",
            "CzIpLlVuaXZlcnNhbEF1dG9tYXRpb25Qcm90b2NvbC5zY3JpcHRPdXRwdXQS",
            "EAoIY2FuY2VsZWQYBCABKAgiKgoMc2NyaXB0T3V0cHV0EgwKBGRhdGEYASAB",
            "KAkSDAoEdHlwZRgCIAEoCTLpAwofVW5pdmVyc2FsRGFzaGJvYXJkQ2xpZW50",
            "U2VydmljZRJiCgV3cml0ZRItLlVuaXZlcnNhbEF1dG9tYXRpb25Qcm90b2Nv",
            "bC53cml0ZUhvc3RSZXF1ZXN0GiguVW5pdmVyc2FsQXV0b21hdGlvblByb3Rv",
            "Y29sLm51bGxNZXNzYWdlIgAScAoOcmVwb3J0UHJvZ3Jlc3MSMi5Vbml2ZXJz",
            "YWxBdXRvbWF0aW9uUHJvdG9jb2wucmVwb3J0UHJvZ3Jlc3NSZXF1ZXN0Gigu",
            "VW5pdmVyc2FsQXV0b21hdGlvblByb3RvY29sLm51bGxNZXNzYWdlIgAScAoO",
            "cmVwb3J0UnVuc3BhY2USMi5Vbml2ZXJzYWxBdXRvbWF0aW9uUHJvdG9jb2wu",
            "cmVwb3J0UnVuc3BhY2VSZXF1ZXN0GiguVW5pdmVyc2FsQXV0b21hdGlvblBy",
            "b3RvY29sLm51bGxNZXNzYWdlIgASfgoPcmVxdWVzdEZlZWRiYWNrEjMuVW5p",
            "dmVyc2FsQXV0b21hdGlvblByb3RvY29sLnJlcXVlc3RGZWVkYmFja1JlcXVl",
            "c3QaNC5Vbml2ZXJzYWxBdXRvbWF0aW9uUHJvdG9jb2wucmVxdWVzdEZlZWRi",
            "YWNrUmVzcG9uc2UiADLfAgoYVW5pdmVyc2FsRGFzaGJvYXJkU2VydmVyEngK",
            "DUV4ZWN1dGVTY3JpcHQSMS5Vbml2ZXJzYWxBdXRvbWF0aW9uUHJvdG9jb2wu",
            "ZXhlY3V0ZVNjcmlwdFJlcXVlc3QaMi5Vbml2ZXJzYWxBdXRvbWF0aW9uUHJv",
            "dG9jb2wuZXhlY3V0ZVNjcmlwdFJlc3BvbnNlIgASYQoJQ2FuY2VsSm9iEigu",
            "VW5pdmVyc2FsQXV0b21hdGlvblByb3RvY29sLm51bGxNZXNzYWdlGiguVW5p",
            "dmVyc2FsQXV0b21hdGlvblByb3RvY29sLm51bGxNZXNzYWdlIgASZgoOU2h1",
            "dGRvd25TZXJ2ZXISKC5Vbml2ZXJzYWxBdXRvbWF0aW9uUHJvdG9jb2wubnVs",
            "bE1lc3NhZ2UaKC5Vbml2ZXJzYWxBdXRvbWF0aW9uUHJvdG9jb2wubnVsbE1l",
            "c3NhZ2UiAGIGcHJvdG8z"));
      // The empty array means the descriptor imports no other proto files. The null in the outer
      // GeneratedClrTypeInfo means the file declares no enum types. Each inner entry lists a
      // message's class, parser and C# property names, and uses null for oneofs, enums and nested
      // types. Entries are paired with messages by position, and property names with fields by
      // position. For example, executeScriptRequest lists ten properties, Script through
      // ComputerName. nullMessage passes null because it has no fields. Reordering any entry or
      // name without regenerating the bytes would misbind the reflection data.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.nullMessage), global::UniversalAutomationProtocol.nullMessage.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.requestFeedbackRequest), global::UniversalAutomationProtocol.requestFeedbackRequest.Parser, new[]{ "Message" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.requestFeedbackResponse), global::UniversalAutomationProtocol.requestFeedbackResponse.Parser, new[]{ "Response", "Cancel" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.reportProgressRequest), global::UniversalAutomationProtocol.reportProgressRequest.Parser, new[]{ "Activity", "CurrentOperation", "PercentComplete", "SecondsRemaining", "StatusDescription" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.writeHostRequest), global::UniversalAutomationProtocol.writeHostRequest.Parser, new[]{ "Message", "Type", "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.reportRunspaceRequest), global::UniversalAutomationProtocol.reportRunspaceRequest.Parser, new[]{ "RunspaceId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.scriptParameter), global::UniversalAutomationProtocol.scriptParameter.Parser, new[]{ "Name", "Value", "Type" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.variable), global::UniversalAutomationProtocol.variable.Parser, new[]{ "Name", "Value" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.executeScriptRequest), global::UniversalAutomationProtocol.executeScriptRequest.Parser, new[]{ "Script", "Parameters", "ParentId", "AppToken", "ApiUrl", "Debug", "Port", "Variables", "ErrorAction", "ComputerName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.executeScriptResponse), global::UniversalAutomationProtocol.executeScriptResponse.Parser, new[]{ "Success", "Error", "ScriptOutput", "Canceled" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::UniversalAutomationProtocol.scriptOutput), global::UniversalAutomationProtocol.scriptOutput.Parser, new[]{ "Data", "Type" }, null, null, null)
          }));
    }
  }
}

#endregion Designer generated code
