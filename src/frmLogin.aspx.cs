using System;
using System.Data;

public partial class frmLogin : System.Web.UI.Page
{
    AccessDB dbobj = new AccessDB();

    /// <summary>
    /// Signs the user in: a user whose name and password match gets UserId and UserRole in the
    /// session and goes to the Test Type Master; anyone else stays here with a message.
    /// </summary>
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        DataSet ds;
        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(2);
            dbobj.dbManager.AddParameters(0, "@UserNm", txtUserName.Text.Trim(), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@Password", txtPassword.Text, ParameterDirection.Input);
            ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbUserLogin");
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
        if (ds.Tables.Count != 0 && ds.Tables[0].Rows.Count > 0)
        {
            Session["UserId"] = ds.Tables[0].Rows[0]["UserId"];
            Session["UserRole"] = ds.Tables[0].Rows[0]["UserRole"];
            Response.Redirect("~/MasterForms/frmTestTypeMaster.aspx");
        }
        lblMsg.Text = "Invalid user name or password.";
    }
}
