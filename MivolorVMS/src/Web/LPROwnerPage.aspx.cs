/*
 * Add/edit form for one LPR owner record. On the first request the id parameter selects the owner,
 * and a missing or invalid id gives a new blank owner. ShowValue copies it into the inputs and
 * loads the group checklist; the ID sits in the disabled textID field, and GetID reads it back on
 * postback. Saving runs buttonOk, ApplyChanges, FillOwner (which validates the plate and rebuilds
 * the owner from the inputs) and StoreValue, which inserts or updates through LPROwnersGateway
 * before the page redirects to the owners list.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Mivolor.VMS.Web
{
    public partial class LPROwnerPage : System.Web.UI.Page
    {
        protected Label labelH1;
        protected HyperLink linkBackToX;

        protected HtmlInputText textID;
        protected HtmlInputText textFirstName;
        protected HtmlInputText textFamilyName;
        protected HtmlInputText textMiddleName;
        protected HtmlInputText textPlate;
        protected HtmlInputText textModel;
        protected HtmlInputText textVinCode;
        protected HtmlInputText textWorkPlace;
        protected HtmlInputText textPosition;
        protected HtmlInputText textPhone;
        
        protected CheckBoxList listGroups;

        protected HtmlTextArea textDescription;

        protected Button buttonOk;
        protected Button buttonCancel;
        protected Button buttonDelete;


        protected void Page_Load(object sender, EventArgs e)
        {
            // Data is loaded only on the first request; on postbacks the inputs and checklist keep
            // their values through page state and posted form data.
            if (!IsPostBack)
            {
                try
                {
                    LPROwner owner = InitValue();
                    ShowValue(owner);
                }
                catch (Exception ex)
                {
                    Common.ShowError(this,
                        App_GlobalResources.Resources._CannotLoadDataError,
                        ex
                    );

                    // Disables saving after a failed load.
                    buttonOk.Enabled = false;
                }
            }
        }


        protected void buttonOk_Click(object sender, EventArgs e)
        {
            ApplyChanges(true);
        }

        protected void buttonCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect("~/LPROwnersPage.aspx");
        }

        protected void buttonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                Token token = new Token(Request, System.Web.HttpContext.Current.User);
                // Deletes by the ID held in textID, which is the record shown on the form.
                new LPROwnersGateway().Delete(token, GetID());

                Response.Redirect("~/LPROwnersPage.aspx");
            }
            catch (Exception ex)
            {
                Common.ShowError(this,
                    App_GlobalResources.Resources._CannotDeleteDataError,
                    ex
                );
            }
        }


        private LPROwner InitValue()
        {
            Guid id = Guid.Empty;
            // TryParse leaves Guid.Empty for a missing or malformed id, which is treated the same
            // as no id.
            Guid.TryParse(Request.Params["id"], out id);
            if (id == Guid.Empty)
            {
                return new LPROwner();
            }
            else
            {
                Token token = new Token(Request, System.Web.HttpContext.Current.User);
                // ShowValue handles a null result by disabling the OK button.
                return new LPROwnersGateway().Select(token, id);
            }
        }

        private void ShowValue(LPROwner value)
        {
            ShowCaption(value);

            // Delete is hidden and disabled when Common.IsValueShouldBeAdded is true for the
            // owner, i.e. for records that StoreValue would insert.
            buttonDelete.Enabled = buttonDelete.Visible = !Common.IsValueShouldBeAdded(value);
            // The message is JavaScript-encoded with surrounding quotes, so the confirm call stays
            // valid whatever the resource text holds; a false confirm result cancels the postback.
            buttonDelete.OnClientClick = "return confirm(" + System.Web.HttpUtility.JavaScriptStringEncode(App_GlobalResources.Resources.LPROwnerPage_DeleteMessage, true) + ");";

            // The ID is display-only, so the user can't change the value GetID later reads.
            textID.Disabled = true;
            if (value == null)
            {
                buttonOk.Enabled = false;
                return;
            }

            // Guid.Empty is shown as an empty field, so a new owner's GetID returns Guid.Empty on
            // save.
            textID.Value = value.ID != Guid.Empty ? value.ID.ToString() : String.Empty;
            textFirstName.Value = value.FirstName;
            textFamilyName.Value = value.FamilyName;
            textMiddleName.Value = value.MiddleName;
            textPlate.Value = value.Plate;
            textModel.Value = value.Model;
            textVinCode.Value = value.VinCode;
            textWorkPlace.Value = value.WorkPlace;
            textPosition.Value = value.Position;
            textPhone.Value = value.Phone;
            textDescription.Value = value.Description;

            LoadGroups(value);
        }

        /// <summary>
        /// Adds one checkbox per group from LPRGroupsGateway, checked when the owner's GroupIDs
        /// contains that group's ID. It is called only on first load, so groups are not reloaded on
        /// postback.
        /// </summary>
        private void LoadGroups(LPROwner value)
        {
            Token token = new Token(Request, System.Web.HttpContext.Current.User);

            // Заполнение списка
            foreach (LPRGroup group in new LPRGroupsGateway().Select(token))
            {
                ListItem item = new ListItem(group.Name, group.ID.ToString(), true);
                item.Selected = value.GroupIDs.Contains(group.ID);
                listGroups.Items.Add(item);
            }
        }

        /// <summary>
        /// Keeps the markup's heading for new owners and switches to the change title otherwise.
        /// </summary>
        private void ShowCaption(LPROwner value)
        {
            if (!Common.IsValueShouldBeAdded(value))
            {
                labelH1.Text =
                    App_GlobalResources.Resources.LPROwnerPage_ChangeTitle;
            }
        }


        /// <summary>
        /// buttonOk always passes true, so a successful save returns to the owners list; false
        /// would reopen this page for the saved ID. When FillOwner fails, it has already shown its
        /// error and nothing is stored.
        /// </summary>
        private void ApplyChanges(bool returnToCatalog)
        {
            try
            {
                LPROwner item;
                if (FillOwner(out item, true))
                {
                    StoreValue(item);
                    if (returnToCatalog)
                    {
                        Response.Redirect("~/LPROwnersPage.aspx");
                    }
                    else
                    {
                        Response.Redirect("~/LPROwnerPage.aspx?id=" + item.ID.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ShowError(this,
                    App_GlobalResources.Resources._CannotSaveDataError,
                    ex
                );
            }
        }


        private bool FillOwner(out LPROwner owner, bool isSaving)
        {
            // The plate is the only required field. It is trimmed before the check and stored
            // trimmed, e.g. '  A123BC ' becomes 'A123BC', while the other fields are stored as
            // typed.
            string plate = textPlate.Value.Trim();
            if (String.IsNullOrWhiteSpace(plate))
            {
                Common.ShowError(this,
                    App_GlobalResources.Resources.LPROwnerPage_EmptyPlate,
                    null);
                owner = null;
                return false;
            }

            owner = new LPROwner();

            // ID
            owner.ID = GetID();

            owner.FirstName = textFirstName.Value;
            owner.FamilyName = textFamilyName.Value;
            owner.MiddleName = textMiddleName.Value;
            owner.Plate = plate;
            owner.Model = textModel.Value;
            owner.VinCode = textVinCode.Value;
            owner.WorkPlace = textWorkPlace.Value;
            owner.Position = textPosition.Value;
            owner.Phone = textPhone.Value;

            // Description
            owner.Description = textDescription.Value;

            // Only checked items are added, and their values are the group GUIDs written by
            // LoadGroups.
            foreach (ListItem item in listGroups.Items)
            {
                if (item.Selected)
                {
                    owner.GroupIDs.Add(Guid.Parse(item.Value));
                }
            }

            return true;
        }

        private void StoreValue(LPROwner owner)
        {
            if (Common.IsValueShouldBeAdded(owner))
            {
                // A new owner gets a fresh GUID here, right before Insert.
                owner.ID = Guid.NewGuid();

                Token token = new Token(Request, System.Web.HttpContext.Current.User);
                new LPROwnersGateway().Insert(token, owner);
            }
            else
            {
                 Token token = new Token(Request, System.Web.HttpContext.Current.User);
                new LPROwnersGateway().Update(token, owner);
            }
        }

        /// <summary>
        /// Returns Guid.Empty when textID is empty or not a GUID.
        /// </summary>
        private Guid GetID()
        {
            Guid id = Guid.Empty;
            Guid.TryParse(textID.Value, out id);
            return id;
        }
    }
}
