using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace UniversalAutomation
{
    public class Script : IModel
    {
        /// <summary>
        /// Properties marked SerializerIgnore are excluded by serializers that honour the
        /// attribute. This leaves the script's portable metadata.
        /// </summary>
        [SerializerIgnore]
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The time the file was created. The API host is UTC by default.
        /// </summary>
        [SerializerIgnore]
        public DateTime CreatedTime { get; set; }

        public double ManualTime { get; set; }

        /// <summary>
        /// Part of the Git object model. This is actually the id of the file itself.
        /// But it works well for storing state in the UA world.
        /// </summary>
        [SerializerIgnore]
        public string CommitId { get; set; }

        [SerializerIgnore]
        public string Content { get; set; }
        [SerializerIgnore]
        public List<ScriptParameter> ScriptParameters { get; set; }

        [SerializerIgnore]
        public Identity Identity { get; set; }

        public List<Tag> Tags { get; set; }

        /// <summary>
        /// Schedules and Tags are null unless populated.
        /// </summary>
        public List<Schedule> Schedules { get; set; }

        public ScriptStatus Status { get; set; }
        [SerializerIgnore]
        public Folder Folder {get;set;}
        [SerializerIgnore]
        public string FullPath { get; set; }
        public string RequiredPowerShellVersion { get; set; }
        public ActionPreference ErrorAction { get; set; }
        public string CommitNotes { get; set; }
        public bool DisableManualInvocation { get; set; }
    }
}
