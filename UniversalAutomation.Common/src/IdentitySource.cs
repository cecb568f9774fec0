/*
 * Where an identity comes from: the Git repository or the API.
 */
namespace UniversalAutomation
{
	public enum IdentitySource
	{
		Git,
		Api
	}
}
