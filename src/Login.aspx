<%-- Stand-in for the support portal that signs users in and hands them over to the dashboard. --%>
<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<body>
    <form method="get" action="dashboard.aspx">
        <input name="UserName" placeholder="UserName" />
        <input name="UserID" placeholder="UserID" />
        <input name="GUID" placeholder="GUID" />
        <input name="Customer_ID" placeholder="Customer_ID" />
        <input name="Customer_Name" placeholder="Customer_Name" />
        <input name="AppMode" placeholder="AppMode" />
        <input type="submit" value="Sign in" />
    </form>
</body>
</html>
