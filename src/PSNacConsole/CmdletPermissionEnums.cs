namespace PSNacConsole
{
	public enum CmdletRequiresAdmin
	{
		Yes = 0,
		No = 1
	}

	public enum CmdletRequiresMasterPassword
	{
		Yes = 0,
		No = 1
	}
}
