/// <summary>
/// Gives a page its data access: one DBManager over the site's database.
/// </summary>
public class AccessDB
{
    public DBManager dbManager = new DBManager();
}
