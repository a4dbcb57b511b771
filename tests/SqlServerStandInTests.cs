using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using Selnotec.Validate;
using Xunit;

namespace Security.Tests
{
    /// <summary>What every job rests on: SqlHelper through SqlClient and the SQL Server stand-in.</summary>
    public class SqlServerStandInTests
    {
        [Fact]
        public void RejectedStatementIsSqlExceptionWithTheDatabaseMessage()
        {
            SqlException e = Assert.Throws<SqlException>(() =>
                SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, "update NoSuchTable set x=1"));
            Assert.Contains("nosuchtable", e.Message.ToLowerInvariant());
            // the connection is still usable afterwards
            Assert.Equal(1L, SqlHelper.ExecuteScalar(DBConn.ConnString, CommandType.Text, "select count(*) from Role where RoleID=@R",
                new SqlParameter("@R", "sysAdmin")));
        }

        [Fact]
        public void ParametersOfAProcedureComeInItsOrder()
        {
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, "[ProcEmployeeUpdatePwd]");
            Assert.Equal(new[] { "@EmployeeNo", "@OldPwd", "@Pwd", "@rs" }, System.Array.ConvertAll(parms, p => p.ParameterName));
            Assert.Equal(ParameterDirection.InputOutput, parms[3].Direction);
            Assert.Equal(32, parms[1].Size);
            Assert.NotSame(parms[0], SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, "ProcEmployeeUpdatePwd")[0]);
        }
    }
}
