using System.Data;

namespace Garrotro.Adf.Data
{
    /// <summary>
    /// Создаёт команды вызова хранимых процедур
    /// </summary>
    public class CommandManager
    {
        public AdfCommand CreateCommand(AdfConnection connection, string procedureName)
        {
            return new AdfCommand(procedureName, connection, CommandType.StoredProcedure);
        }
    }
}
