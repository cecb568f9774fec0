/*
 * Checks model classes with no server: building query parameters for job paging, turning
 * PSSerializer's CliXml into JSON, schedule equality across its cron and ScheduleInfo forms, and
 * validating and renewing JSON web tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Newtonsoft.Json.Linq;
using UniversalAutomation.ViewModels;
using Xunit;

namespace UniversalAutomation.Tests
{
    public class ModelTests
    {
        private const string SigningKey = "a signing key that is long enough for HS256";

        [Fact]
        public void ToQueryParametersWritesOnlySetValues()
        {
            Assert.Empty(new JobPagedViewModel().ToQueryParameters());

            var parameters = new JobPagedViewModel { Status = JobStatus.Failed, Skip = 0, Take = 10, OrderBy = "Id" }.ToQueryParameters();

            // OrderDirection is written as Descending though it was not set, so it has a default.
            // Skip 0 is written too, so only unset values are left out, not zero ones.
            Assert.Equal(new Dictionary<string, string>
            {
                ["Status"] = "Failed", ["Skip"] = "0", ["Take"] = "10", ["OrderBy"] = "Id", ["OrderDirection"] = "Descending"
            }, parameters);
        }

        [Fact]
        public void CliXmlToJsonReadsWhatPSSerializerWrites()
        {
            var json = JObject.Parse(CliXmlToJson.ToJson(PSSerializer.Serialize(new Tag("disk", "fast", "red") { Id = 42 })));

            Assert.Equal("UniversalAutomation.Tag", json["name"]);
            // Children are in the order Id, Name, Color, Description. The constructor's second
            // argument ("fast") lands under Description and the third under Color.
            Assert.Equal(new[] { "Id=42", "Name=disk", "Color=red", "Description=fast" }, json["children"].Select(m => m["name"] + "=" + m["value"]));
            // Data that isn't XML is returned unchanged by JsonData.
            Assert.Equal("not xml", new JobPipelineOutput { Data = "not xml" }.JsonData);
        }

        [Fact]
        public void SchedulesAreEqualOnAnyMatchingForm()
        {
            // The time zone is ignored when the crons match.
            Assert.Equal(new Schedule { Cron = "0 * * * *" }, new Schedule { Cron = "0 * * * *", TimeZoneString = "Europe/Berlin" });
            Assert.NotEqual(new Schedule { Cron = "0 * * * *" }, new Schedule { Cron = "1 * * * *" });
            Assert.False(new ScheduleInfo(5).Equals(new ScheduleInfo(6)));
            // ScheduleInfo(90) equals a continuous schedule with a 90-second delay, so its integer
            // is seconds.
            Assert.True(new ScheduleInfo(90).Equals(new Schedule { Continuous = true, Delay = TimeSpan.FromSeconds(90) }));
        }

        [Fact]
        public void JsonWebTokenValidatesOnlyWithUserRoleAndRenews()
        {
            var helper = new JsonWebTokenHelper("audience", "issuer", SigningKey);
            var user = helper.GenerateJwt("adam", DateTime.UtcNow.AddMinutes(5), "adam", new[] { "User" });
            var admin = helper.GenerateJwt("adam", DateTime.UtcNow.AddMinutes(5), "adam", new[] { "Administrator" });

            // Only a token with the User role validates; a different key or audience fails too.
            Assert.True(helper.IsValidUserJwt(user));
            Assert.False(helper.IsValidUserJwt(admin));
            Assert.False(new JsonWebTokenHelper("audience", "issuer", SigningKey + " but another").IsValidUserJwt(user));
            Assert.False(new JsonWebTokenHelper("other", "issuer", SigningKey).IsValidUserJwt(user));

            var renewed = helper.RenewToken(user);
            Assert.NotEqual(user, renewed);
            Assert.True(helper.IsValidUserJwt(renewed));
            // Renewing a token that fails validation gives an empty string.
            Assert.Equal(string.Empty, helper.RenewToken(admin));
        }
    }
}
