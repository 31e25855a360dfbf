/*
 * Holds the host, port, protocol and credentials for one web request. They are taken from the
 * request and from either the signed-in principal or an explicit user name and password. String
 * setters turn null into an empty string.
 */
using System.Web;
using System.Security.Principal;

namespace Mivolor.VMS.Web
{
	public class Token
	{
		private string _hostname = string.Empty;
		public string Hostname { get { return _hostname; } set { _hostname = value ?? string.Empty; } }
		private int    _port;
		public int    Port     { get { return _port; } set { _port = value; } }
		private string _username = string.Empty;
		public string Username { get { return _username; } set { _username = value ?? string.Empty; } }
		private string _password = string.Empty;
		public string Password { get { return _password; } set { _password = value ?? string.Empty; } }
		private string _protocol;
		/// <summary>
		/// Unlike the other string fields, this one starts null, but both constructors assign it
		/// through the setter, so a constructed token never returns null.
		/// </summary>
		public string Protocol { get { return _protocol; } set { _protocol = value ?? string.Empty; } }

		public Token (HttpRequest request, IPrincipal principal)
		{
			this.Hostname = Common.GetHost (request);
			this.Port = Common.GetPort (request);
            this.Protocol = Common.GetProtocol(request);
            this.Username = Common.GetUserName (principal);
			this.Password = Common.GetPassword (principal);
		}

		public Token (HttpRequest request, string userName, string password)
		{
			this.Hostname = Common.GetHost (request);
			this.Port = Common.GetPort (request);
            this.Protocol = Common.GetProtocol(request);
            this.Username = userName;
			this.Password = password;
		}
	}
}
