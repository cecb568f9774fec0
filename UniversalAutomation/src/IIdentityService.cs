/*
 * Declares identity operations: asynchronous retrieval, get-or-create by name with Git as the
 * default source, and app-token retrieval.
 */
using System.Threading.Tasks;

namespace UniversalAutomation
{
    public interface IIdentityService
    {
        Task<Identity> GetIdentityAsync();
        Identity GetOrCreateIdentity(string name, IdentitySource source = IdentitySource.Git);
        AppToken GetAppToken();
    }
}
