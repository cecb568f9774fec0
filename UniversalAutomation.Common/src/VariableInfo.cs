/*
 * Names a variable with either a plain value or the name of a secret manager.
 */
namespace UniversalAutomation
{
    public class VariableInfo
    {
        public VariableInfo(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Leaves Value null; only Name and SecretManager are set.
        /// </summary>
        public VariableInfo(string name, string secretManager, bool secret)
        {
            Name = name;
            SecretManager = secretManager;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public string SecretManager { get; set; }
    }
}
