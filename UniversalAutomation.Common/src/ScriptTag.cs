/*
 * Join record that links one Tag to one Script.
 */
namespace UniversalAutomation
{
    public class ScriptTag : IModel
    {
        public long Id { get; set; }

        public Tag Tag { get; set; }

        public Script Script { get; set; }
    }
}
