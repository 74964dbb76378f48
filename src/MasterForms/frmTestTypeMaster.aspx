<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmTestTypeMaster.aspx.cs" Inherits="MasterForms_frmTestTypeMaster" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Test Type Master</title>
    <style type="text/css">
        .popup { position: fixed; top: 15%; left: 30%; padding: 12px; background: #fff; border: 2px solid #336; }
    </style>
    <script type="text/javascript">
        // A row's box unticks the header box when it is cleared, and ticks it when every row's box is ticked.
        function ChildClick(child, headerId) {
            var boxes = document.querySelectorAll("#<%= gdvTestTypes.ClientID %> input[type=checkbox]");
            var all = true;
            for (var i = 0; i < boxes.length; i++) {
                if (boxes[i].id != headerId && !boxes[i].checked) all = false;
            }
            document.getElementById(headerId).checked = all;
        }
        // The header box ticks or clears every row's box.
        function HeaderClick(header) {
            var boxes = document.querySelectorAll("#<%= gdvTestTypes.ClientID %> input[type=checkbox]");
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = header.checked;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h2>Test Type Master</h2>
        Category:
        <asp:DropDownList ID="ddltestcategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddltestcategory_SelectedIndexChanged" />
        <asp:Button ID="btnNewTestType" runat="server" Text="New" />
        <asp:Button ID="btnDeleteTestType" runat="server" Text="Delete" OnClick="btnDeleteTestType_Click" />
        <asp:GridView ID="gdvTestTypes" runat="server" AutoGenerateColumns="false" DataKeyNames="TestTypeId"
            AllowPaging="true" PageSize="10" AllowSorting="true" OnPageIndexChanging="gdvTestTypes_PageIndexChanging"
            OnRowCommand="gdvTestTypes_RowCommand" OnRowCreated="gdvTestTypes_RowCreated" OnSorting="gdvTestTypes_Sorting">
            <Columns>
                <asp:TemplateField HeaderText="Sr. No.">
                    <ItemTemplate><%# Container.DataItemIndex + 1 %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate><asp:CheckBox ID="ChkAll" runat="server" onclick="HeaderClick(this);" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="Chk" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Test Type" SortExpression="TestTypeNm">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkbtnTestTypeName" runat="server" Text='<%# Eval("TestTypeNm") %>'
                            CommandName="View" CommandArgument='<%# Eval("TestTypeId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField HeaderText="Category" DataField="TestCatNm" SortExpression="TestCatNm" />
                <asp:BoundField HeaderText="Description" DataField="TestTypeDescription" SortExpression="TestTypeDescription" />
                <asp:BoundField HeaderText="Observation" DataField="Observation" SortExpression="Observation" />
                <asp:BoundField HeaderText="Remark" DataField="Remark" SortExpression="Remark" />
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblMsg" runat="server" Text="No records found." Visible="false" />

        <asp:Panel ID="pnlNewTestType" runat="server" CssClass="popup" Style="display: none">
            <h3>New Test Type</h3>
            Category: <asp:DropDownList ID="ddladdtestCategory" runat="server" /><br />
            Test Type: <asp:TextBox ID="txtTestType" runat="server" /><br />
            Description: <asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" /><br />
            Observation:
            <asp:RadioButton ID="rdbtnYes" runat="server" GroupName="Observation" Text="Yes" />
            <asp:RadioButton ID="rdbtnNo" runat="server" GroupName="Observation" Text="No" Checked="true" /><br />
            Remark:
            <asp:RadioButton ID="rdBtnRemarkYes" runat="server" GroupName="Remark" Text="Yes" />
            <asp:RadioButton ID="rdBtnRemarkNo" runat="server" GroupName="Remark" Text="No" Checked="true" /><br />
            <asp:Button ID="btnSaveTestType" runat="server" Text="Save" OnClick="btnSaveTestType_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        </asp:Panel>
        <cc1:ModalPopupExtender ID="mdlPopupNewTestType" runat="server" TargetControlID="btnNewTestType" PopupControlID="pnlNewTestType" />

        <asp:Panel ID="pnlUpdateTestType" runat="server" CssClass="popup" Style="display: none">
            <h3>Edit Test Type</h3>
            Category: <asp:DropDownList ID="ddledittestcategory" runat="server" /><br />
            Test Type: <asp:TextBox ID="txtUpdateTestType" runat="server" /><br />
            Description: <asp:TextBox ID="txtUpdateDesc" runat="server" TextMode="MultiLine" /><br />
            Observation:
            <asp:RadioButton ID="rdbtnedityes" runat="server" GroupName="EditObservation" Text="Yes" />
            <asp:RadioButton ID="rdbtneditno" runat="server" GroupName="EditObservation" Text="No" Checked="true" /><br />
            Remark:
            <asp:RadioButton ID="rdBtnEditRemarkYes" runat="server" GroupName="EditRemark" Text="Yes" />
            <asp:RadioButton ID="rdBtnEditRemarkNo" runat="server" GroupName="EditRemark" Text="No" Checked="true" /><br />
            <asp:Button ID="btnUpdateTestType" runat="server" Text="Update" OnClick="btnUpdateTestType_Click" />
            <asp:Button ID="btnUpdateCancel" runat="server" Text="Cancel" />
        </asp:Panel>
        <cc1:ModalPopupExtender ID="mdlPopupUpdateTestType" runat="server" PopupControlID="pnlUpdateTestType" />
    </form>
</body>
</html>
