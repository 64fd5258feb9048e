// Bodies of the login requests that CWebService sends as objects: each public property is one
// JSON key under its own name (ObjectHelper.ObjectToDictionary).
namespace packet
{
	/// <summary>
	/// login/login with an account: kind is the LoginKind, username/password the account (for
	/// SDK logins the SDK's mode and token), user_data what the SDK adds (a session id, a code).
	/// </summary>
	public class CAuth
	{
		public CAuth( int kind, string username, string password, string userData )
		{
			this.kind = kind;
			this.username = username;
			this.password = password;
			this.user_data = userData;
		}

		public int kind { get; private set; }
		public string username { get; private set; }
		public string password { get; private set; }
		public string user_data { get; private set; }
	}

	/// <summary>
	/// login/pelvoNoUrl: asks for the pelvoNo relogin URL; the session says who asks, so it carries
	/// nothing.
	/// </summary>
	public class CAuthISByLogin
	{
	}

	/// <summary>
	/// login/select_server on the portal: the game server chosen from the server list.
	/// </summary>
	public class CSelectGameServer
	{
		public CSelectGameServer( int serverId )
		{
			this.server_id = serverId;
		}

		public int server_id { get; private set; }
	}

	/// <summary>
	/// login/login on the chosen game server with the portal's code: game_id names the game
	/// (10000), account_id the portal account, action the request's own action.
	/// </summary>
	public class CLoginGameServer
	{
		public CLoginGameServer( int gameId, int accountId, string code, string action )
		{
			this.game_id = gameId;
			this.account_id = accountId;
			this.code = code;
			this.action = action;
		}

		public int game_id { get; private set; }
		public int account_id { get; private set; }
		public string code { get; private set; }
		public string action { get; private set; }
	}
}
