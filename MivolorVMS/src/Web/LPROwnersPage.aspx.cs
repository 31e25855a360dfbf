/*
 * Lists all LPR owners in a grid and sends the user to LPROwnerPage to add one or edit a selected
 * row; the grid is bound once, on the first request.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Mivolor.VMS.Web
{
    public partial class LPROwnersPage : System.Web.UI.Page
    {
        protected Label labelH1;
        protected HyperLink linkBackToX;
        protected Button buttonAdd;

        protected GridView gridView;


        protected void Page_Load(object sender, EventArgs e)
        {
            // On postbacks the rows come back from the grid's view state instead of a new query.
            if (!IsPostBack)
            {
                LoadGridView();
            }
        }


        protected void buttonAdd_Click(object sender, EventArgs e)
        {
            // Without an id parameter, the owner form opens for a new record.
            Response.Redirect("~/LPROwnerPage.aspx");
        }

        // https://msdn.microsoft.com/ru-ru/library/system.web.ui.webcontrols.gridview.rowcommand(v=vs.110).aspx
        protected void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // If multiple buttons are used in a GridView control, use the
            // CommandName property to determine which button was clicked.
            if (e.CommandName == "Navigate")
            {
                // Convert the row index stored in the CommandArgument
                // property to an Integer.
                Int32 index = Convert.ToInt32(e.CommandArgument);

                GridViewRow row = gridView.Rows[index];
                // The row's data key is cast to Guid and becomes the edit page's id parameter, so
                // the grid's key field must hold Guid values.
                Guid id = (Guid)gridView.DataKeys[row.DataItemIndex].Value;

                Response.Redirect("~/LPROwnerPage.aspx?id=" + id.ToString());
            }
        }

        private void LoadGridView(string orderClause = null)
        {
            try
            {
                Token token = new Token(Request, System.Web.HttpContext.Current.User);
                // Gets every owner with a token built from the request and the current user; with
                // AutoGenerateColumns off, only explicitly defined columns are shown.
                List<LPROwner> owners = new LPROwnersGateway().Select(token);

                gridView.AutoGenerateColumns = false;
                gridView.DataSource = owners;
                gridView.DataBind();
            }
            catch (Exception ex)
            {
                Common.ShowError(this,
                    App_GlobalResources.Resources._CannotLoadDataError,
                    ex
                );
            }
        }
    }
}
