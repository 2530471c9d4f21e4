namespace RepoCleanup
{
/// <summary>
/// Simple class reppresenting a repository entry for cleanup
/// </summary>
public sealed class RepositoryEntry
{
	/// <summary>
	/// The credentials are sent as plain parameters in the SOAP body.
	/// </summary>
	public string url, user, password;
	public RepositoryEntry(string ru, string u, string p) {
		url = ru; user = u; password = p;
	}
}
}
