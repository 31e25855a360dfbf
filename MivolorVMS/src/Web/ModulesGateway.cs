namespace Mivolor.VMS.Web
{
    using System;

    public class ModulesGateway
    {
        /// <summary>
        /// LPR module Guid
        /// </summary>
        private static readonly Guid LPRModuleID = new Guid("{12F7CDA9-EC68-4FA0-A14F-F1C86E22088C}");

        /// <summary>
        /// Determines whether it is possible to access LPR module.
        /// </summary>
        /// <param name="token">Contains authentication data.</param>
        /// <returns>True if it is possible to access LPR module, otherwise false.</returns>
        /// <exception cref="ArgumentNullException">Thrown if 'token' is null.</exception>
        public bool GetCanAccessLPR(Token token)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            string requestUri = string.Format(
                "{0}://{1}:{2}/rsapi/modules/getcanaccessmodule?moduleid={3}&source=webclient&clientid={4}",
                token.Protocol,
                token.Hostname,
                token.Port,
                ModulesGateway.LPRModuleID.ToString(),
                Common.ClientID);

            return HttpClient.ExecuteAndReadXml(requestUri, token.Username, token.Password).Element("Result").Value.ToLowerInvariant() == "true";
        }
    }
}
