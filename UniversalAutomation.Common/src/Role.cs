/*
 * Persisted role with a name and a description.
 */
namespace UniversalAutomation
{
    public class Role : IModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Shown as its name, for example in lists or logs.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
