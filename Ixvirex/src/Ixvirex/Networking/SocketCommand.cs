namespace Ixvirex.Networking
{
	/// <summary>
	/// One line from the lobby server: the key (the command it answers) and its JSON text, empty
	/// when the line has none.
	/// </summary>
	public class SocketCommand
	{
		public SocketCommand(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; private set; }

		public string Value { get; private set; }
	}
}
