/*
 * Persisted identity with a name, the source it comes from and its Role.
 */
namespace UniversalAutomation
{
    public class Identity : IModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public IdentitySource Source { get; set; }

        public Role Role { get; set; }
    }
}
