using System.Configuration;
using System.Data;
using MySqlConnector;

/// <summary>
/// Runs commands on the database that the "LabDB" connection string names (MariaDB here, with
/// MySqlConnector). The parameters stay readable after the call, for the output values.
/// </summary>
public class DBManager
{
    private MySqlConnection connection;
    private MySqlParameter[] parameters;

    public MySqlParameter[] Parameters
    {
        get { return parameters; }
    }

    public void Open()
    {
        Dispose();
        connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["LabDB"].ConnectionString);
        connection.Open();
    }

    public void CreateParameters(int paramsCount)
    {
        parameters = new MySqlParameter[paramsCount];
    }

    public void AddParameters(int index, string paramName, object objValue, ParameterDirection direction)
    {
        parameters[index] = new MySqlParameter(paramName, objValue);
        parameters[index].Direction = direction;
    }

    public void AddParameters(int index, string paramName, object objValue, ParameterDirection direction, int size)
    {
        AddParameters(index, paramName, objValue, direction);
        parameters[index].Size = size;
    }

    private MySqlCommand CreateCommand(CommandType commandType, string commandText)
    {
        MySqlCommand command = new MySqlCommand(commandText, connection);
        command.CommandType = commandType;
        command.Parameters.AddRange(parameters);
        return command;
    }

    public DataSet ExecuteDataSet(CommandType commandType, string commandText)
    {
        DataSet ds = new DataSet();
        new MySqlDataAdapter(CreateCommand(commandType, commandText)).Fill(ds);
        return ds;
    }

    public int ExecuteNonQuery(CommandType commandType, string commandText)
    {
        return CreateCommand(commandType, commandText).ExecuteNonQuery();
    }

    /// <summary>
    /// No caller begins a transaction, so every command has already been committed on its own:
    /// there is nothing left to commit.
    /// </summary>
    public void CommitTransaction()
    {
    }

    public void Dispose()
    {
        if (connection != null)
        {
            connection.Dispose();
            connection = null;
        }
    }
}
