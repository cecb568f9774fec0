/*
 * A parameter declared by a script, with its display name, type and a default value held as text.
 */
using System;

namespace UniversalAutomation
{
    public class ScriptParameter : IModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Type { get; set; }

        public Script Script { get; set; }

        public string DefaultValue { get; set; }
    }
}
