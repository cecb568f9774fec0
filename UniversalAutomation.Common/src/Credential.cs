/*
 * Pairs a user name with a password held as a Variable.
 */
namespace UniversalAutomation
{
    public class Credential
    {
        public string UserName { get; set; }
        public Variable Password { get; set; }
    }
}
