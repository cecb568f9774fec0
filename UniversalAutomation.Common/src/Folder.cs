namespace UniversalAutomation
{
    /// <summary>
    /// A directory of the repository. The root folder "/" has no Parent.
    /// </summary>
    public class Folder : IModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public Folder Parent { get; set; }
    }
}
