/*
 * Lists, creates, updates and deletes LPR groups by sending XML to the server's groups URL through
 * HttpClient. The URL is built from the token's protocol, host and port plus Common.ClientID, and
 * the token's credentials are passed along. Select parses each LPRGroup element and sorts the
 * results by name. Insert and Update share UploadToServer and differ only in POST versus PUT.
 * Delete sends an id list with DELETE to the same URL.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Drawing;
using System.Globalization;

namespace Mivolor.VMS.Web
{
    public class LPRGroupsGateway
    {
        public List<LPRGroup> Select(Token token)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            List<LPRGroup> groups = new List<LPRGroup>();

            // Only direct LPRGroup children of the root are read. A group missing ID, Name or
            // Color makes .Value throw, and so does an ID that fails Guid.Parse.
            foreach (
                XElement group in
                    HttpClient.ExecuteAndReadXml(
                        String.Format(
                            "{0}://{1}:{2}/rsapi/modules/lpr/groups?source=webclient&clientid={3}", 
                            token.Protocol, 
                            token.Hostname, 
                            token.Port,
                            Common.ClientID),
                        token.Username,
                        token.Password)
                        .Root.Elements("LPRGroup"))
            {
                LPRGroup lprGroup = new LPRGroup();
                lprGroup.ID = System.Guid.Parse(group.Element("ID").Value);
                lprGroup.Name = group.Element("Name").Value;
                // Eight hex digits with the top bit set parse to a negative int instead of
                // overflowing, and FromArgb reads that int as packed ARGB. For example, "FFFF0000"
                // parses to -65536, which is opaque red.
                lprGroup.Color = Color.FromArgb(int.Parse(group.Element("Color").Value, NumberStyles.HexNumber));

                groups.Add(lprGroup);
            }

            // string.CompareTo is culture-sensitive, so the order follows the current culture.
            groups.Sort((x, y) => x.Name.CompareTo(y.Name));
            return groups;
        }

        public void Insert(Token token, LPRGroup group)
        {
            if (token == null || group == null)
            {
                throw new ArgumentNullException();
            }

            UploadToServer(token, group, "POST");
        }

        public void Update(Token token, LPRGroup group)
        {
            if (token == null || group == null)
            {
                throw new ArgumentNullException();
            }

            UploadToServer(token, group, "PUT");
        }

        public void Delete(Token token, Guid groupId)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            // The server receives even a single id wrapped in an LPRGroupIds list.
            XDocument xDoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"),
                new XElement("LPRGroupIds",
                    new XElement("LPRGroupId", groupId.ToString())));


            HttpClient.ExecuteAndReadBytes(String.Format(
                            "{0}://{1}:{2}/rsapi/modules/lpr/groups?source=webclient&clientid={3}",
                            token.Protocol,
                            token.Hostname,
                            token.Port,
                            Common.ClientID),
                token.Username,
                token.Password,
                "DELETE",
            xDoc);
        }

        private void UploadToServer(Token token, LPRGroup group, string httpMethod)
        {
            // The uint cast makes X8 print all eight digits with no sign. Opaque red, -65536,
            // becomes "FFFF0000", which Select parses back to the same color.
            XDocument xDoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"),
                new XElement("LPRGroups",
                    new XElement("LPRGroup",
                        new XElement("ID", group.ID),
                        new XElement("Name", group.Name),
                        new XElement("Color", ((uint)group.Color.ToArgb()).ToString("X8"))
                    )
                )
            );

            HttpClient.ExecuteAndReadBytes(String.Format(
                            "{0}://{1}:{2}/rsapi/modules/lpr/groups?source=webclient&clientid={3}",
                            token.Protocol,
                            token.Hostname,
                            token.Port,
                            Common.ClientID),
                token.Username,
                token.Password,
                httpMethod,
                xDoc);
        }
    }
}
