using UniversalAutomationProtocol;
using Google.Protobuf;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void ExecuteScriptRequestSurvivesTheWire()
        {
            var request = new executeScriptRequest { Script = "param($a) $a", ParentId = -1, Port = 4000, ErrorAction = 1, ApiUrl = "http://localhost:5000" };
            request.Parameters.Add(new scriptParameter { Name = "a", Value = "<Objs />", Type = "string" });
            request.Variables.Add(new variable { Name = "UAJobId", Value = "7" });

            var parsed = executeScriptRequest.Parser.ParseFrom(request.ToByteArray());

            Assert.Equal(request, parsed);
            Assert.Equal("a", parsed.Parameters[0].Name);
            Assert.Equal("7", parsed.Variables[0].Value);
            Assert.Equal(-1, parsed.ParentId);
        }
    }
}
