/*
 * Lists, fetches one, creates, updates and deletes LPR vehicle owners through the server's owners
 * URL, exchanging XML via HttpClient with the token's address and credentials. XElementToOwner and
 * OwnerToXElement are mirror images that use the same element names, so an owner written by Insert
 * or Update can be read back by either Select. Insert and Update differ only in POST versus PUT.
 * Delete sends a single id element with DELETE.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Mivolor.VMS.Web
{
    public class LPROwnersGateway
    {
        public List<LPROwner> Select(Token token)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            List<LPROwner> owners = new List<LPROwner>();

            foreach (
                XElement ownerNode in
                    HttpClient.ExecuteAndReadXml(
                        String.Format("{0}://{1}:{2}/rsapi/modules/lpr/owners?source=webclient&clientid={3}",
                            token.Protocol,
                            token.Hostname,
                            token.Port,
                            Common.ClientID),
                        token.Username,
                        token.Password)
                        .Root.Elements("LPROwner"))
            {
                // Each direct LPROwner child of the root is parsed the same way as in the
                // single-owner Select.
                LPROwner owner = XElementToOwner(ownerNode);
                owners.Add(owner);
            }

            // Owners are sorted by plate with the culture-sensitive string.CompareTo, and Plate is
            // never null here because XElement.Value is never null.
            owners.Sort((x, y) => x.Plate.CompareTo(y.Plate));
            return owners;
        }

        public LPROwner Select(Token token, Guid valueId)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            // The owner id goes in the URL path instead of the query. Guid.ToString gives the
            // hyphenated 36-character form.
            XElement ownerNode = HttpClient.ExecuteAndReadXml(String.Format("{0}://{1}:{2}/rsapi/modules/lpr/owners/{3}?source=webclient&clientid={4}", token.Protocol, token.Hostname, token.Port, valueId.ToString(), Common.ClientID),
                        token.Username,
                        token.Password)
                        .Root.Element("LPROwner");

            // A response whose root has no LPROwner child returns null instead of throwing, so
            // callers must check for null.
            if (ownerNode == null)
            {
                return null;
            }

            return XElementToOwner(ownerNode);
        }

        public void Insert(Token token, LPROwner owner)
        {
            if (token == null || owner == null)
            {
                throw new ArgumentNullException();
            }

            UploadToServer(token, owner, "POST");
        }

        public void Update(Token token, LPROwner owner)
        {
            if (token == null || owner == null)
            {
                throw new ArgumentNullException();
            }

            UploadToServer(token, owner, "PUT");
        }

        public void Delete(Token token, Guid ownerId)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            // The body is a single LPROwnerId root element, not the id list that the groups
            // gateway sends.
            XDocument xDoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"),
                new XElement("LPROwnerId", ownerId.ToString()));

            HttpClient.ExecuteAndReadBytes(String.Format("{0}://{1}:{2}/rsapi/modules/lpr/owners?source=webclient&clientid={3}", token.Protocol, token.Hostname, token.Port, Common.ClientID),
                        token.Username,
                        token.Password,
                        "DELETE", xDoc);
        }

        /// <summary>
        /// Insert and Update send the same one-owner document with no wrapper list, which Select
        /// then reads back with the same element names.
        /// </summary>
        private void UploadToServer(Token token, LPROwner owner, string httpMethod)
        {
            XDocument xDoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"),
                OwnerToXElement(owner));

            HttpClient.ExecuteAndReadBytes(String.Format("{0}://{1}:{2}/rsapi/modules/lpr/owners?source=webclient&clientid={3}", token.Protocol, token.Hostname, token.Port, Common.ClientID),
                        token.Username,
                        token.Password,
                        httpMethod,
                        xDoc);
        }

        /// <summary>
        /// Every listed child, including GroupIDs, must be present, or .Value throws
        /// NullReferenceException. The method also relies on a new LPROwner already having a
        /// non-null GroupIDs collection.
        /// </summary>
        private static LPROwner XElementToOwner(XElement ownerNode)
        {
            LPROwner owner = new LPROwner();

            owner.ID = Guid.Parse(ownerNode.Element("ID").Value);
            owner.FirstName = ownerNode.Element("FirstName").Value;
            owner.FamilyName = ownerNode.Element("FamilyName").Value;
            owner.MiddleName = ownerNode.Element("MiddleName").Value;
            owner.Plate = ownerNode.Element("Plate").Value;
            owner.Model = ownerNode.Element("Model").Value;
            owner.VinCode = ownerNode.Element("VinCode").Value;
            owner.WorkPlace = ownerNode.Element("WorkPlace").Value;
            owner.Position = ownerNode.Element("Position").Value;
            owner.Phone = ownerNode.Element("Phone").Value;
            owner.Description = ownerNode.Element("Description").Value;

            // Descendants finds GroupID elements at any depth under GroupIDs and keeps document
            // order. An empty GroupIDs element leaves the collection empty.
            foreach (XElement groupGuid in ownerNode.Element("GroupIDs").Descendants("GroupID"))
            {
                // new Guid(string) throws FormatException on malformed text, which aborts the
                // whole Select.
                owner.GroupIDs.Add(new Guid(groupGuid.Value));
            }

            return owner;
        }

        /// <summary>
        /// A null string field becomes an empty element, which XElementToOwner reads back as "", so
        /// null does not survive a round trip.
        /// </summary>
        private static XElement OwnerToXElement(LPROwner owner)
        {
            XElement ownerNode = new XElement("LPROwner",
                    new XElement("ID", owner.ID),
                    new XElement("FirstName", owner.FirstName),
                    new XElement("FamilyName", owner.FamilyName),
                    new XElement("MiddleName", owner.MiddleName),
                    new XElement("Plate", owner.Plate),
                    new XElement("Model", owner.Model),
                    new XElement("VinCode", owner.VinCode),
                    new XElement("WorkPlace", owner.WorkPlace),
                    new XElement("Position", owner.Position),
                    new XElement("Phone", owner.Phone),
                    new XElement("Description", owner.Description));

            // GroupIDs is always written, even when empty, because XElementToOwner requires the
            // element to exist.
            XElement guidsNode = new XElement("GroupIDs");
            foreach (Guid groupId in owner.GroupIDs)
            {
                guidsNode.Add(new XElement("GroupID", groupId.ToString()));
            }
            ownerNode.Add(guidsNode);

            return ownerNode;
        }
    }
}
