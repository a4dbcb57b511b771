/*
 * Returns the database connection string: ERP_CONNSTRING from the environment, read again on every
 * access, or else a fixed string for a SQL Server on localhost.
 */
using System;

namespace Selnotec.ERP.DAL
{
    /// <summary>
    /// 数据库连接串：环境变量 ERP_CONNSTRING，未设置时为本机的 SQL Server
    /// </summary>
    public class DBConn
    {
        public static string ConnString
        {
            get
            {
                return Environment.GetEnvironmentVariable("ERP_CONNSTRING")
                    ?? "Data Source=localhost,1433;Initial Catalog=ERP;User ID=sa;Password=sa;Encrypt=false";
            }
        }
    }
}
