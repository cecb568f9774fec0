/*
 * Declares a secret lookup by manager name and secret name, returning the secret as a string.
 */
namespace UniversalAutomation
{
    public interface ISecretManagerService
    {
        string GetSecret(string manager, string name);
    }
}
