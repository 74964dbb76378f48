using System.Data;

/// <summary>
/// Functions shared by the site's pages: the audit trail.
/// </summary>
public class clsFunction
{
    public enum eActionCategory { testTypeMaster, editTestType, deleteTestType }

    public enum eActionComment { InsertTesttype, UpdateTestType, DeleteTestType }

    /// <summary>
    /// Writes one row of the audit trail: who did what to which record of which table, and when.
    /// </summary>
    public void Insert_AuditData(int UserId, string ActionDate, int ActionCategory, int RecordId, string TableName, int ActionComment, string Status)
    {
        AccessDB dbobj = new AccessDB();
        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@UserId", UserId, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@ActionDate", ActionDate, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@ActionCategory", ActionCategory, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@RecordId", RecordId, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@TableName", TableName, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@ActionComment", ActionComment, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@Status", Status, ParameterDirection.Input);
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbAuditTrail");
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }
}
