/*
 * Persisted computer record with a name; Job uses it for both its agent and its target.
 */
namespace UniversalAutomation
{
    public class Computer : IModel
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
