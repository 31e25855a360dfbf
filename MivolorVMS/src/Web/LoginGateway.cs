/*
 * Asks the server's rsapi/auth endpoint whether a token's credentials are valid, sending the user
 * name and the hashed password.
 */
using System;

namespace Mivolor.VMS.Web
{
    /// <summary>
    /// Шлюз к вспомогательным методам (используется для входа)
    /// </summary>
    public class LoginGateway
    {
        public bool CheckAuth(Token token)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            string result = HttpClient.ExecuteAndReadUTF8(
                String.Format("{0}://{1}:{2}/rsapi/auth?source=webclient&clientid={3}",
                    token.Protocol, token.Hostname, token.Port, Common.ClientID),
                token.Username, Common.HashPassword_Universal(token.Username, token.Password));
            // Only a response body of 'ok', in any letter case, counts as authenticated; any other
            // text returns false.
            return result.Equals(@"ok", StringComparison.OrdinalIgnoreCase);
        }
    }
}
