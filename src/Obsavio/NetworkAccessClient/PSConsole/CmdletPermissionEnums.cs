/*
 * Values a cmdlet uses to declare its admin and master-password requirements.
 */
namespace Obsavio.NetworkAccessClient.PSConsole
{
	public enum CmdletRequiresAdmin
	{
		Yes = 0,
		No = 1,
		ContextBased = 2
	}

	public enum CmdletRequiresMasterPassword
	{
		Yes = 0,
		No = 1
	}
}
