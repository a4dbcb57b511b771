/*
 * Manages roles and their privileges in a SQL Server database: creating, renaming, deleting and
 * listing Role rows, and keeping RolePriv and EmployeePrivilege in step. Most instance methods act
 * on the RoleID and RoleName properties, so those must be set before calling them, while CopyPriv
 * and the staff methods take their IDs as arguments. All SQL passes through SqlHelper with
 * parameters built by CreateParameter, using a connection string fixed when the instance is
 * created. The sql field is rewritten by each call, so one instance is not meant for concurrent
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;

namespace Selnotec.Validate
{
    /// <summary>
    /// 角色权限
    /// </summary>
    public class Role
    {
        #region 常量

        /// <summary>
        /// 系统管理员
        /// </summary>
        public const string SYSTEM_ADMIN = "sysAdmin";
        /// <summary>
        /// 呼叫中心销售经理
        /// </summary>
        public const string CSMaster = "ccSalesMaster";
        /// <summary>
        /// 售后客服
        /// </summary>
        public const string AfterSales = "afterSales";
        /// <summary>
        /// 呼叫中心销售组长
        /// </summary>
        public const string CSTeamLeader = "ccSalesTeamLeader";
        /// <summary>
        /// 呼叫中心销售
        /// </summary>
        public const string CS = "ccSales";
        /// <summary>
        /// 外呼中心销售
        /// </summary>
        public const string OUT_CS = "ccOSales";
        /// <summary>
        /// 外呼中心销售组长
        /// </summary>
        public const string OUT_CSTeamLeader = "ccOSalesTeamLeader";

        /// <summary>
        /// 团购组客服
        /// </summary>
        public const string GP = "ccGroupSales";

        #endregion
        /// <summary>
        /// Holds the text of the most recent command and is overwritten by every method before it
        /// runs.
        /// </summary>
        string sql;

        #region  property
        /// <summary>
        /// Read from DBConn once per instance by the field initializer, so later changes to
        /// DBConn.ConnString do not affect an existing object.
        /// </summary>
        readonly string connString = DBConn.ConnString;

        string mRoleID;
        public string RoleID
        {
            get { return mRoleID; }
            set
            {
                mRoleID = value;
                //过滤SQL注入
                if (!string.IsNullOrEmpty(mRoleID))
                {
                    // Every single quote is removed, so "a'b" is stored as "ab"; null and empty
                    // values are kept as they are.
                    mRoleID = mRoleID.Replace("'", "");
                }
            }
        }
        string mRoleName;
        public string RoleName
        {
            get { return mRoleName; }
            set
            {
                mRoleName = value;
                //过滤SQL注入
                if (!string.IsNullOrEmpty(mRoleName))
                {
                    mRoleName = mRoleName.Replace("'", "");
                }
            }
        }
        bool mIsLock;
        public bool IsLock
        {
            get { return mIsLock; }
            set { mIsLock = value; }
        }
        #endregion
        #region  method

        private static SqlParameter CreateParameter(string name, string value)
        {
            // A null value is sent as an empty string, so a RoleID that was never set matches rows
            // with an empty RoleID rather than none.
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        /// 是否为呼叫中心角色销售角色
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public static bool IsMemberOfCallCeneter(string roleId)
        {
            // The check is case-sensitive: "ccSales" and "cs" return true, while "CS" returns
            // false. roleId must not be null.
            return roleId.StartsWith("cc") || roleId == "cs";
        }

        public void Add()
        {
            sql = @"insert into Role(RoleID,RoleName) values(@RoleID,@RoleName)";

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                CreateParameter("@RoleID", mRoleID), CreateParameter("@RoleName", mRoleName));
        }

        public void Rename()
        {
            sql = @"update  Role set RoleName=@RoleName where RoleID=@RoleID ";

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                CreateParameter("@RoleID", mRoleID), CreateParameter("@RoleName", mRoleName));
        }

        public void Delete()
        {
            // Three statements run as one batch in this order: employees holding the role are
            // reset to an empty RoleID, the role's RolePriv rows are removed, and then the Role
            // row itself is deleted.
            sql = "update Employee set RoleID='' where RoleID=@RoleID  delete from RolePriv  where  RoleID=@RoleID  delete from Role where  RoleID=@RoleID";

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql, CreateParameter("@RoleID", mRoleID));
        }

        public DataTable ListAll()
        {
            sql = @"select * from Role";

            // Only the first result table is returned.
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql).Tables[0];
        }

        public void ClearPriv()
        {
            // Removes only the role's own privilege list and leaves the rows already copied into
            // EmployeePrivilege.
            sql = @"delete from RolePriv where RoleID=@RoleID";

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql, CreateParameter("@RoleID", mRoleID));
        }

        /// <summary>
        /// Builds a single batch that adds the given privileges to the role and then grants them to
        /// its employees. Existing privileges are not removed, so replacing a role's set requires
        /// ClearPriv first.
        /// </summary>
        public void AddPriv(List<string> privID)
        {
            StringBuilder privSql = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(CreateParameter("@RoleID", mRoleID));
            int index = 0;
            foreach (string s in privID)
            {
                // Each privilege gets its own numbered parameter. For ["a","b"] the batch holds
                // two inserts, with @PrivID0 = "a" and @PrivID1 = "b", and all of them share
                // @RoleID.
                privSql.Append(string.Format(@"insert into RolePriv values(@RoleID,@PrivID{0}) ", index));
                parameters.Add(CreateParameter("@PrivID" + index, s));
                index++;
            }
            // Runs even for an empty list. The left join picks every role privilege an employee
            // with this role does not yet have, so employees receive only the missing rows.
            privSql.Append(
                "insert into employeePrivilege\r\nselect e.employeeno,r.privid  from  employee e\r\nINNER JOIN rolepriv r on e.roleid=r.roleid\r\nLEFT OUTER JOIN EmployeePrivilege ep on e.Employeeno=ep.Employeeno AND r.Privid=ep.privid\r\nwhere  \r\nr.roleid=@RoleID AND ep.privid is null");

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, privSql.ToString(), parameters.ToArray());
        }

        public void CopyPriv(string roleID, string baseRoleID)
        {
            // Appends every privilege of baseRoleID to roleID and ignores the RoleID property.
            sql = @"insert into RolePriv select @RoleID,PrivID from RolePriv where RoleID=@BaseRoleID";

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                CreateParameter("@RoleID", roleID), CreateParameter("@BaseRoleID", baseRoleID));
        }

        public List<string> GetPrivIDList()
        {
            sql = @"select PrivID from  RolePriv where RoleID=@RoleID order by privID";
            List<string> list = new List<string>();
            using (SqlDataReader myReader = SqlHelper.ExecuteReader(connString, CommandType.Text, sql, CreateParameter("@RoleID", mRoleID)))
            {
                while (myReader.Read())
                {
                    // Each PrivID is added as a string, in privID order.
                    list.Add(myReader[0].ToString());
                }
            }

            return list;
        }

        /// <summary>
        /// 去除员工的该角色的权限
        /// </summary>
        /// <param name="staffId"></param>
        /// <param name="roleId"></param>
        internal void RemovePrivToStaff(string staffId, string roleId)
        {
            // A null or empty roleId returns without touching the database.
            if (string.IsNullOrEmpty(roleId)) return;
            // Deletes every employee privilege that also appears in this role's list, including
            // ones the employee may hold through other means.
            sql = @"delete from employeePrivilege where employeeno=@StaffID and privID in (select privID from rolepriv where roleId=@RoleID)";

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                CreateParameter("@StaffID", staffId), CreateParameter("@RoleID", roleId));
        }

        /// <summary>
        /// 新增员工的该角色的权限
        /// </summary>
        /// <param name="staffId"></param>
        /// <param name="roleId"></param>
        internal void AddPrivToStaff(string staffId, string roleId)
        {
            if (string.IsNullOrEmpty(roleId)) return;
            // Inserts only the role privileges the employee lacks, so repeated calls add nothing
            // new.
            sql = @"insert into employeePrivilege select @StaffID,privID from rolepriv where roleId=@RoleID and privID not in (select PrivID from employeePrivilege where employeeno=@StaffID)";

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                CreateParameter("@StaffID", staffId), CreateParameter("@RoleID", roleId));
        }

        /// <summary>
        /// 获取组长的角色
        /// </summary>
        /// <returns></returns>
        public string GetCSTeamLeaderRole()
        {
            sql = "select dbo.GetTeamLeaderRoles()";

            // Returns whatever text the database function GetTeamLeaderRoles produces for the
            // single scalar value.
            return SqlHelper.ExecuteScalar(connString, CommandType.Text, sql).ToString();
        }

        #endregion
    }
}
