<%-- Stand-in for the outside sign-in service, which is not rebuilt here: it signs in the user
     that the query string names, with no password, and keeps it in the session. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        FT.UserInfo oUserInfo = new FT.UserInfo { MFConString = System.Configuration.ConfigurationManager.ConnectionStrings["MF"].ConnectionString };
        Session[FT.SessionManager.LOGGEDIN_USER] = new FT.LoggedinUser { UserUniqueId = Request["UserUniqueId"], XPlazaGroupId = Convert.ToInt32(Request["XPlazaGroupId"]), UserInfo = oUserInfo };
        Response.Write("Signed in as user " + Request["UserUniqueId"] + " of group " + Request["XPlazaGroupId"]);
    }
</script>
