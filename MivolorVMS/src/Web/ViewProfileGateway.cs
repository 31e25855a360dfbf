/*
 * Fetches the server's view profiles in brief mode and turns each ViewProfile element into a
 * ViewProfile with its grid size and cells, returned sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Mivolor.VMS.Web
{
    public class ViewProfileGateway
    {
        public List<ViewProfile> Select(Token token)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            List<ViewProfile> profiles = new List<ViewProfile>();

            foreach (
                XElement group in
                    HttpClient.ExecuteAndReadXml(String.Format("{0}://{1}:{2}/rsapi/viewprofiles?mode=brief&source=webclient&clientid={3}", token.Protocol, token.Hostname, token.Port, Common.ClientID),
                        token.Username,
                        token.Password)
                        .Root.Elements("ViewProfile"))
            {
                ViewProfile viewProfile = new ViewProfile();
                viewProfile.ID = System.Guid.Parse(group.Element("ID").Value);
                viewProfile.Name = group.Element("Name").Value;
                // int.Parse uses the current culture and throws on missing or non-numeric values,
                // which aborts the whole list.
                viewProfile.RowCount = int.Parse(group.Element("RowCount").Value);
                viewProfile.ColumnCount = int.Parse(group.Element("ColumnCount").Value);

                // If a profile has no Cells element, it gets no cells. Cells keep their XML order,
                // which matters because Matrix places cells in list order.
                foreach (XElement cell in group.Elements("Cells").Elements("Cell"))
                {
                    ViewProfileCell viewProfileCell = new ViewProfileCell();
                    viewProfileCell.ColSpan = int.Parse(cell.Element("ColSpan").Value);
                    viewProfileCell.RowSpan = int.Parse(cell.Element("RowSpan").Value);
                    viewProfileCell.CameraID = System.Guid.Parse(cell.Element("CameraID").Value);

                    viewProfile.Cells.Add(viewProfileCell);
                }

                profiles.Add(viewProfile);
            }

            // Names are compared with the culture-sensitive string.CompareTo.
            profiles.Sort((x, y) => x.Name.CompareTo(y.Name));
            return profiles;
        }
    }
}
