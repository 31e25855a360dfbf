/*
 * Asks the VMS server for its cameras, using the token's address and credentials, and turns each
 * Camera element of the reply into a descriptor, sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Mivolor.VMS.Web
{
    public class CameraDescriptorGateway
    {
        public List<CameraDescriptor> Select(Token token)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            List<CameraDescriptor> cameras = new List<CameraDescriptor>();

            // Each Camera element needs ID, Name and Disabled children; a missing child or an
            // unparsable GUID or boolean throws.
            foreach (
                XElement camera in
                    HttpClient.ExecuteAndReadXml(String.Format("{0}://{1}:{2}/rsapi/cameras?source=webclient&clientid={3}", token.Protocol, token.Hostname, token.Port, Common.ClientID),
                        token.Username,
                        token.Password)
                        .Root.Elements("Camera"))
            {
                CameraDescriptor cameraDescriptor = new CameraDescriptor(
                    System.Guid.Parse(camera.Element("ID").Value),
                    camera.Element("Name").Value);
                cameraDescriptor.Disabled = bool.Parse(camera.Element("Disabled").Value);

                cameras.Add(cameraDescriptor);
            }

            // Uses culture-sensitive comparison of the names.
            cameras.Sort((x, y) => x.Name.CompareTo(y.Name));
            return cameras;
        }
    }
}
