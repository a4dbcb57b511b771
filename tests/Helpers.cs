/*
 * Builds and saves test objects and reaches the test database directly. NewDept and NewStaff add a
 * record and return the object, which then carries the number Add gave it. Read reloads a staff
 * member through View. Execute and Scalar run raw SQL for setup and checks.
 */
using System.Data;
using System.Linq;
using Microsoft.ApplicationBlocks.Data;
using Selnotec.Validate;
using Xunit;

// Log-ins share the static ClientInfo, and the tests share one database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    static class Helpers
    {
        /// <summary>
        /// Parent "0" makes a top-level department, which gets a two-digit number.
        /// </summary>
        public static Dept NewDept(string name, string parentNo = "0")
        {
            Dept dept = new Dept { DeptName = name, ParentNo = parentNo };
            dept.Add();
            return dept;
        }

        /// <summary>
        /// An empty RoleID leaves the new staff member without role privileges; tests rely on this
        /// when they expect GetOwnPriv to be empty.
        /// </summary>
        public static Staff NewStaff(string name, string deptNo, string roleId = "", string password = "secret")
        {
            Staff staff = new Staff { EmployeeName = name, DeptNo = deptNo, RoleID = roleId, Pwd = password };
            staff.Add();
            return staff;
        }

        /// <summary>A staff member as View reads it.</summary>
        public static Staff Read(string employeeNo)
        {
            Staff staff = new Staff { EmployeeNo = employeeNo };
            staff.View();
            return staff;
        }

        /// <summary>One column of a table, as text, in row order.</summary>
        public static string[] Column(DataTable table, string name)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToArray();
        }

        public static int Execute(string sql)
        {
            // Runs on DBConn.ConnString, so rows inserted here are visible to the classes under
            // test.
            return SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sql);
        }

        public static object Scalar(string sql)
        {
            return SqlHelper.ExecuteScalar(DBConn.ConnString, CommandType.Text, sql);
        }
    }
}
