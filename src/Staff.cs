/*
 * Maps one row of the Employee table onto an object and runs the database work for staff: create,
 * edit, look up, lock, log in, storehouse links, privileges and managed suppliers. Most instance
 * methods act on the employee in mEmployeeNo, so set EmployeeNo, or call View or a successful
 * Validate, before using them. Each call writes its SQL text or procedure name into the shared sql
 * field and then runs it through SqlHelper on DBConn.ConnString, so one instance should not serve
 * two calls at once. Login results are copied into ClientInfo and the privilege list. Role changes
 * go through Role.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Selnotec.ERP.Common;
using Selnotec.ERP.Common.Data;
using Selnotec.ERP.Common.Security;
using Microsoft.ApplicationBlocks.Data;
using System.Collections.Generic;
using System.Text;
using Selnotec.ERP.DAL;

namespace Selnotec.Validate
{
    /// <summary>
    /// Staff entity
    /// </summary>
    public class Staff
    {

        #region Privates

        /// <summary>
        /// The SQL to insert a privilege to new staff
        /// </summary>
        private const string AddPrivSql = "INSERT INTO EmployeePrivilege VALUES({0},{1}) ";

        /// <summary>
        /// 创建查询参数(空值按空字符串处理)
        /// </summary>
        private static SqlParameter NewParam(string name, object value)
        {
            // Turns null into an empty string, so a null argument is compared as '' rather than
            // NULL. Exists(null, "01") counts rows whose name is an empty string, not rows with no
            // name.
            return new SqlParameter(name, value ?? string.Empty);
        }

        #endregion

        /// <summary>
        /// 默认密码
        /// </summary>
        public const string DEFAULT_PASSWORD = "hello";

        /// <summary>
        /// 配送员roleid
        /// </summary>
        public const string DeliveryRole = "delivery";

        /// <summary>
        /// Holds the SQL text or procedure name of the latest call. Each method overwrites it
        /// before running, so its value lasts only for that call.
        /// </summary>
        private string  sql;
        /// <summary>
        /// Key for nearly every instance query. Add fills it from the insert procedure's output,
        /// and both three-argument login paths set it on success before loading privileges.
        /// </summary>
        private string mEmployeeNo;
        private string mDeptNo;
        private string mEmployeeName;
        private string mEmail;
        private string mMobile;
        private string mDuty;
        private bool mIsMaster;
        private string mHousecode;
        /// <summary>
        /// Edit compares this with the RoleID stored in the row to decide whether role privileges
        /// must be swapped.
        /// </summary>
        private string mRoleID;
        private string mPosNum;
        private string mDomainAccount;
        private bool mLocked;
        private string mHigherNo;
        public Staff()
        {

        }
        /// <summary>
        /// 添加工号
        /// </summary>
        public void Add()
        {
            // Inserts a new employee and gives it its role's default privileges. The insert
            // procedure creates the employee number and returns it. mLocked and mHigherNo are not
            // sent.
            sql = "ProcEmployeeInsertEx";
            // The cached parameter set comes back in the procedure's declared order. The indexes
            // below must match that order, so adding or moving a procedure parameter shifts every
            // assignment after it.
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mDeptNo;
            parms[1].Value = mPwd;
            parms[2].Value = mEmployeeName;
            parms[3].Value = mEmail;
            parms[4].Value = mMobile;
            parms[5].Value = mDuty;
            parms[6].Value = mIsMaster;
            parms[7].Value = mHousecode;
            parms[8].Value = mRoleID;
            parms[9].Value = mPosNum;
            parms[10].Value = mDomainAccount;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
            // The twelfth parameter is an output that holds the employee number the procedure
            // created. It has to be read before the privilege step, which uses it.
            mEmployeeNo = parms[11].Value.ToString();
            //插入工号默认具备的权限
            Role r = new Role();
            // Runs only after the row exists and mEmployeeNo is known. Role.AddPrivToStaff
            // receives the new number together with mRoleID.
            r.AddPrivToStaff(mEmployeeNo, mRoleID);
        }

        /// <summary>
        /// 检查域账户是否已经被使用
        /// </summary>
        /// <returns>true:合法域账户 false:域账户已经添加过</returns>
        public bool CheckDomainAccount()
        {
            // Looks only for a non-blank DomainAccount equal to the current one. A blank or
            // whitespace-only account matches no row, so the check returns true for it.
            string sql = @"select * from employee where DomainAccount = @DomainAccount and DomainAccount is not null and Rtrim(Ltrim(DomainAccount)) <> '' ";
            SqlParameter[] arParams = new SqlParameter[] { new SqlParameter("@DomainAccount", this.DomainAccount) };
            DataTable dt = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, arParams).Tables[0];
            // True when no other employee holds the account. Any match, including the employee's
            // own row during an edit, gives false.
            return dt.Rows.Count.Equals(0);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="curPwd">原密码</param>
        /// <param name="newPwd">新密码</param>
        /// <returns>true:更改成功false更改失败</returns>
        public bool EditPwd(string curPwd, string newPwd)
        {
            sql = "ProcEmployeeUpdatePwd";
            SqlParameter rs;
            // Both passwords go through MD5.Encrypt before they are sent, so the procedure
            // compares and stores the encrypted forms.
            SqlParameter[] parms = 
            {
                 new SqlParameter("@EmployeeNo", mEmployeeNo),
                new SqlParameter("@OldPwd", MD5.Encrypt(curPwd)),
                new SqlParameter("@Pwd", MD5.Encrypt(newPwd)),
                rs = new SqlParameter("@rs", SqlDbType.Bit)
            };
            // The procedure reports success through this bit output. Its value can only be read
            // after ExecuteNonQuery returns.
            rs.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
            // Returns whatever the procedure set. A wrong current password is reported here as
            // false rather than as an exception.
            return Convert.ToBoolean(rs.Value);
        }
        /// <summary>
        /// 判断员工是否已存在
        /// </summary>
        public bool Exists(string staffName, string deptNO)
        {
            //增加了部门的条件
            sql = "select count(*) from Employee where EmployeeName=@EmployeeName and DeptNO=@DeptNO";
            // Matches on both the name and the exact department number. The same name in another
            // department does not count as existing.
            return Convert.ToInt32(SqlHelper.ExecuteScalar(DBConn.ConnString, CommandType.Text, sql,
                NewParam("@EmployeeName", staffName), NewParam("@DeptNO", deptNO))) > 0;
        }

        /// <summary>
        /// 修改员工信息
        /// </summary>
        public void Edit()
        {
            // The old RoleID has to be read before ProcEmployeeUpdate runs, because that update
            // overwrites it and the privilege swap below needs the old value.
            sql = "select RoleID from Employee where EmployeeNO=@EmployeeNo";
            // When no row matches, ExecuteScalar returns null and ToString throws before anything
            // is updated. A NULL RoleID comes back as DBNull, which turns into "".
            string oldRoleID = SqlHelper.ExecuteScalar(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo)).ToString();
            sql = "ProcEmployeeUpdate";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            parms[1].Value = mDeptNo;
            // The password is written on every edit. A caller that never set Pwd sends mPwd's
            // initial value, which is DEFAULT_PASSWORD as given.
            parms[2].Value = mPwd;
            parms[3].Value = mEmployeeName;
            parms[4].Value = mEmail;
            parms[5].Value = mMobile;
            parms[6].Value = mDuty;
            parms[7].Value = mIsMaster;
            parms[8].Value = mHousecode;
            parms[9].Value = mLocked;
            parms[10].Value = mRoleID;
            parms[11].Value = mDomainAccount;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
            // Plain string comparison. If the old value is "" and the new one is null they count
            // as different, so the swap runs. When the role changes, the privileges tied to the
            // old role are removed before those of the new role are added.
            if (oldRoleID != mRoleID)
            {
                Role r = new Role();
                r.RemovePrivToStaff(mEmployeeNo, oldRoleID);
                r.AddPrivToStaff(mEmployeeNo, mRoleID);
            }
        }

        /// <summary>
        /// 更新配送员
        /// </summary>
        public void EditDeliverMan()
        {
            // A narrower update than Edit. It touches only name, email, mobile, lock state,
            // department and PosNum, and leaves role, password and privileges alone.
            sql = "[ProcEmployeeUpdateDeliverManEx]";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            parms[1].Value = mEmployeeName;
            parms[2].Value = mEmail;
            parms[3].Value = mMobile;
            parms[4].Value = mLocked;
            parms[5].Value = mDeptNo;
            parms[6].Value = mPosNum;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
        }

        /// <summary>
        /// 读取员工信息
        /// </summary>
        public void View()
        {
            // Loads the row for mEmployeeNo into the properties. Pwd, DomainAccount and HigherNo
            // are not read back.
            sql = "select * from Employee(nolock) where EmployeeNo=@EmployeeNo";
            using SqlDataReader dr = SqlHelper.ExecuteReader(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo));
            // If no row matches, every property keeps its earlier value. Nothing tells the caller
            // that the employee was not found.
            if (dr.Read())
            {
                EmployeeNo = dr["EmployeeNo"].ToString();
                DeptNo = dr["DeptNo"].ToString();
                EmployeeName = dr["EmployeeName"].ToString();
                Email = dr["Email"].ToString();
                Mobile = dr["Mobile"].ToString();
                Duty = dr["Duty"].ToString();
                IsMaster = Convert.ToBoolean(dr["IsMaster"]);
                Housecode = dr["Housecode"].ToString();
                // Convert.ToDateTime and Convert.ToBoolean throw on DBNull, so these columns must
                // hold values for View to finish.
                ExpireTime = Convert.ToDateTime(dr["ExpireTime"]);
                Locked = Convert.ToBoolean(dr["Locked"]);
                RoleID = dr["RoleID"].ToString();
                PosNum = dr["PosNum"].ToString();
            }
            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// 根据域账户查询用户
        /// </summary>
        /// <returns>登录结果，未找到用户时为exception</returns>
        public LoginResult ViewWithDomainId()
        {
            // Looks up by DomainAccount and takes the employee number and the stored password.
            // mDomainAccount has to be set before the call.
            sql = "select EmployeeNo,Pwd from Employee(nolock) where DomainAccount=@DomainAccount";
            DataSet dataSet = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@DomainAccount", mDomainAccount));
            // An account linked to two or more employees is raised as an exception instead of
            // picking one of them.
            if (dataSet.Tables[0].Rows.Count > 1)
            {
                //根据域账户查询出现多条数据exception抛出对象异常，调用方统一捕获。
                throw new Exception("Error!此域帐户对应多个用户帐户.Count:" + dataSet.Tables[0].Rows.Count);
            }
            else if (dataSet.Tables[0].Rows.Count == 1)
            {
                // Exactly one match: the stored Pwd value is passed on unchanged, and
                // ValidateWithDoman sends it to the procedure without encrypting it again. The
                // project ID is fixed to "OrderSystem".
                return ValidateWithDoman(dataSet.Tables[0].Rows[0]["EmployeeNo"].ToString(), dataSet.Tables[0].Rows[0]["Pwd"].ToString(), "OrderSystem");
            }
            // Zero rows: no login is tried and LoginResult.exception is returned.
            return LoginResult.exception;
        }

        /// <summary>
        /// 通过域账户验证
        /// </summary>
        public LoginResult ValidateWithDoman(string employeeNO, string password, string projectID)
        {
            employeeNO = StringHelper.ToDBC(employeeNO);//转化半角

            // Same procedure and parameter layout as Validate(employeeNO, password, projectID).
            // The difference is that password is sent exactly as received.
            sql = "ProcEmployeeValidateEx";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = employeeNO;
            parms[1].Value = password;
            parms[2].Value = projectID;
            // Host name, IP and MAC come from ClientInfo, so they must be filled before login.
            parms[3].Value = ClientInfo.HostName;
            parms[4].Value = ClientInfo.IP;
            parms[5].Value = ClientInfo.Mac;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);

            // Outputs 6 to 11 hold the result code, house code, name, master flag, department and
            // role. They are read after the call whatever the result.
            int loginResult = Convert.ToInt32(parms[6].Value);
            string houseCode = parms[7].Value.ToString();
            string userName = parms[8].Value.ToString();

            bool isMaster = Convert.ToBoolean(parms[9].Value);
            string deptNo = parms[10].Value.ToString();
            string roleID = parms[11].Value.ToString();

            // A positive result counts as success. Only then is the session state in ClientInfo
            // overwritten. On a failed login the earlier ClientInfo values stay as they were.
            if (loginResult > 0)
            {
                ClientInfo.StaffNO = employeeNO;
                ClientInfo.StaffName = userName;
                ClientInfo.PassWord = password;
                ClientInfo.WarehouseRegion = houseCode;
                ClientInfo.DeptNO = deptNo;
                ClientInfo.RoleID = roleID;
                ClientInfo.IsMaster = isMaster;

                // mEmployeeNo must be set before GetOwnPriv, because that query reads the field.
                // Reversing these two lines would load the privileges of the employee the object
                // held before.
                mEmployeeNo = employeeNO;
                ClientInfo.PrivList = GetOwnPriv();
            }

            // The numeric code is parsed by its digits. A code with no matching LoginResult member
            // still becomes an enum value instead of failing.
            return (LoginResult)Enum.Parse(typeof(LoginResult), loginResult.ToString());
        }
        /// <summary>
        /// 登录时检查帐号密码
        /// </summary>
        /// <param name="employeeNo">帐号</param>
        /// <param name="pwd">密码</param>
        public static bool IsExist(string employeeNo, string pwd)
        {
            // Pwd is compared as given, so the caller must pass it in the stored form. Locked
            // employees never match.
            string strSql = "SELECT COUNT(1) FROM Employee WHERE EmployeeNo = @EmployeeNo AND Pwd = @Pwd AND Locked = 0";
            object rs = SqlHelper.ExecuteScalar(DBConn.ConnString, CommandType.Text, strSql,
                NewParam("@EmployeeNo", employeeNo), NewParam("@Pwd", pwd));
            // Requires exactly one row. Two rows with the same number and password would give
            // false.
            return Convert.ToInt32(rs) == 1;
        }

        /// <summary>
        /// 登录时检查是否拥有某个权限
        /// </summary>
        /// <param name="employeeNo">员工ID</param>
        /// <param name="privId">权限ID</param>
        public static bool IsContainEmployeePrivileges(string employeeNo, string privId)
        {
            // Counts the rows for this employee and privilege pair.
            string strSql = "SELECT COUNT(PrivID) FROM EmployeePrivilege WHERE EmployeeNo = @EmployeeNo AND PrivId = @PrivId";
            object rs = SqlHelper.ExecuteScalar(DBConn.ConnString, CommandType.Text, strSql,
                NewParam("@EmployeeNo", employeeNo), NewParam("@PrivId", privId));
            // True only for a count of exactly one, so a duplicated grant row makes this false.
            return Convert.ToInt32(rs) == 1;
        }

        /// <summary>
        /// 分页查询全部员工
        /// </summary>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageNo">页数</param>
        /// <param name="records">out记录总数</param>
        /// <param name="pages">out页数</param>
        public DataSet PagingAll(int pageSize, int pageNo, out int records, out int pages)
        {
            // The page size and the page number go in. The procedure returns the rows and also
            // fills the total record count and the page count.
            sql = "ProcEmployeePaging";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = pageSize;
            parms[1].Value = pageNo;
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
            // The output values are read only after ExecuteDataset has finished the command.
            records = Convert.ToInt32(parms[2].Value);
            pages = Convert.ToInt32(parms[3].Value);
            return ds;
        }

        /// <summary>
        /// 我的部门信息
        /// </summary>
       public DataTable GetOurDept()
        {
            // The procedure chooses the rows from mEmployeeNo alone. Only the first result table
            // is returned.
            sql = "ProcEmployeeSelectOurDept";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);

            return ds.Tables[0];
        }
        /// <summary>
        /// 取得全部配送员
        /// </summary>
        public DataTable GetAllDeliverMan()
        {
            // Active employees whose RoleID is the same literal as DeliveryRole.
            sql = "select EmployeeNo,EmployeeName from Employee where Locked=0 and RoleID='delivery' ";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql);
            return ds.Tables[0];
        }

        /// <summary>
        /// 批量冻结
        /// </summary>
        public void MultiLock(string[] idList)
        {
            // Builds one parameter per id. With ["A","B"] the list is "@Id0,@Id1" after the last
            // comma is trimmed.
            string ids = "";
            List<SqlParameter> parms = new List<SqlParameter>();
            foreach (string id in idList)
            {
                // Names are taken from parms.Count before each Add, so they run 0, 1, 2 in input
                // order.
                string name = "@Id" + parms.Count;
                ids += name + ",";
                parms.Add(NewParam(name, id));
            }
            if (ids.Length > 0)
            {
                ids = ids.TrimEnd(',');
            }
            // A single batch locks the listed employees, stamps ExpireTime, clears their RoleID,
            // and then clears HigherNO for anyone who reported to them. Both statements use the
            // same parameter list.
            sql = "update Employee set Locked=1,ExpireTime=getdate(),RoleID='' where EmployeeNo in (" + ids + ")";
            sql = sql + "Update Employee Set HigherNO='' Where HigherNO in  (" + ids + ")";
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sql, parms.ToArray());
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageNo">页数</param>
        /// <param name="records">out记录总数</param>
        /// <param name="pages">out页数</param>
        public DataSet PagingByDeptNo(int pageSize, int pageNo, out int records, out int pages)
        {
            // Same as PagingAll but limited by mDeptNo. The page size and page number are
            // therefore shifted one position later in the parameter set.
            sql = "ProcEmployeePagingByDeptNo";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mDeptNo;
            parms[1].Value = pageSize;
            parms[2].Value = pageNo;
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
            records = Convert.ToInt32(parms[3].Value);
            pages = Convert.ToInt32(parms[4].Value);
            return ds;
        }
        public DataTable Query(string key)
        {
            // Matches an exact employee number or any part of a name. A null or empty key becomes
            // '', and LIKE '%%' then returns every row with a non-null name.
            sql = "select * from Employee where EmployeeNo=@Key or EmployeeName like '%' + @Key + '%'";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@Key", key));
            return ds.Tables[0];
        }
        /// <summary>
        /// 部门列表
        /// </summary>
        public DataTable ListByDeptNo(string deptNO)
        {
            // The department is matched as a prefix. "05" also takes "0501" and "0502", and an
            // empty value takes every active employee. Rows are sorted by OrderNO.
            sql = "select EmployeeNo,EmployeeName,RoleID,HigherNO from Employee where Locked=0 and DeptNo like @DeptNo + '%' order by OrderNO";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@DeptNo", deptNO));
            return ds.Tables[0];
        }

        /// <summary>
        /// 客服外部销售(根据公司类型，区分客服和外部销售)
        /// </summary>
        public DataTable ListCSSales(string deptNo)
        {
            // Unlike ListByDeptNo this is an exact department match, so sub-departments are not
            // included.
            sql = "select EmployeeNo,EmployeeName,RoleID,HigherNO from Employee where Locked=0 and DeptNo=@DeptNo";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@DeptNo", deptNo));
            return ds.Tables[0];
        }
        /// <summary>
        /// 客服
        /// </summary>
        public DataTable ListCSSales()
        {
            // Calls the exact-match overload with Dept.CS_Sales.
            return ListCSSales(Dept.CS_Sales);
        }
        /// <summary>
        /// 客服外部(取出公司类型为垫图，语言录入的客服和外部销售)
        /// </summary>
        public DataTable ListCSAndSalesOut()
        {
            // Two fixed department prefixes. No parameter is taken.
            sql = "select EmployeeNo,EmployeeName  from Employee where Locked=0 and (DeptNo like '05%' or DeptNo Like '1401%')";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql);
            return ds.Tables[0];
        }

        /// <summary>
        /// 外部销售
        /// </summary>
        public DataTable ListCSSalesOut()
        {
            // Calls the exact-match overload with a fixed department number.
            return ListCSSales("1401");
        }

        /// <summary>
        /// 只列出客服(根据公司类型，区分客服和外部销售)
        /// </summary>
        public DataTable ListCS(string deptNo)
        {
            // A prefix match like ListByDeptNo, but without the role, higher-number and sort
            // columns.
            sql = "select EmployeeNo,EmployeeName  from Employee where Locked=0 and DeptNo like @DeptNo + '%'";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@DeptNo", deptNo));
            return ds.Tables[0];
        }

        /// <summary>
        /// 只列出客服
        /// </summary>
        public DataTable ListCS()
        {
            // Calls the prefix overload with Dept.CS_DeptNo.
            return ListCS(Dept.CS_DeptNo);
        }

        /// <summary>
        /// 按部门号查询(联合Dept表，用 Employee.DeptNo 名)
        /// </summary>
        public DataTable GetByDeptNoWithDeptName()
        {
            // The department comes from mDeptNo and is matched as a prefix. The inner join leaves
            // out any employee whose DeptNo has no Dept row. Locked employees are included.
            sql = "select  Employee.*,Dept.DeptName from Employee,Dept where Employee.DeptNo =Dept.DeptNo and  Employee.DeptNo like @DeptNo + '%' order by Employee.DeptNo";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@DeptNo", mDeptNo));
            return ds.Tables[0];
        }

        public DataTable GetTeamLeaders(string deptNo)
        {
            // Only the department is passed. Which employees count as leaders is decided inside
            // the procedure.
            sql = "ProcGetTeamLeaders";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = deptNo;
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
            return ds.Tables[0];
        }

        public DataTable ListByRuleID(string ruleID)
        {
            // The role is a parameter, while the department is a fixed literal in the SQL.
            sql = "select EmployeeNo,EmployeeName from Employee where Locked=0 and DeptNo='0501' and roleid=@RoleID";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@RoleID", ruleID));
            return ds.Tables[0];
        }

        public DataTable ListByHigherNo(string higherNo)
        {
            // Active direct reports of one employee, matched on HigherNo.
            sql = "select EmployeeNo,EmployeeName from Employee where Locked=0  and HigherNo=@HigherNo";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@HigherNo", higherNo));
            return ds.Tables[0];
        }

        /// <summary>
        /// 根据组长ID取得组员信息
        /// </summary>
        /// <param name="higherNo">组长ID</param>
        /// <param name="isLocked">组员状态</param>
        /// <returns>DataTable：EmployeeNo、EmployeeName</returns>
        public DataTable GetEmployeesByTeamLeaderId(string higherNo, bool isLocked)
        {
            // Only the bool is formatted into the text, as 1 or 0. higherNo stays a parameter.
            sql = string.Format("select EmployeeNo,EmployeeName from Employee(nolock) where HigherNo=@HigherNo and locked={0}", isLocked ? 1 : 0);
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@HigherNo", higherNo));
            return ds.Tables[0];
        }

        /// <summary>
        /// 根据部门ID取得组长
        /// </summary>
        /// <param name="departmentId">部门ID</param>
        /// <param name="isLocked">状态</param>
        /// <returns>DataTable：EmployeeNo、EmployeeName</returns>
        public DataTable GetTeamLeaderEmployeesByDepartmentId(string departmentId, bool isLocked)
        {
            // Leader status comes from a fixed list of RoleID values in the SQL. The department is
            // a prefix match and the lock state is formatted in as 1 or 0.
            sql = string.Format("select EmployeeNo,EmployeeName from Employee(nolock) where roleid in('csMaster','csTeamLeader','ccSalesMaster', 'ccSalesTeamLeader', 'ccFCSTeamLeader','ccBCSMaster','ccOCSTeamLeader','ccOSalesTeamLeader') and deptNo like @DepartmentId + '%' and locked={0}", isLocked ? 1 : 0);
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@DepartmentId", departmentId));
            return ds.Tables[0];
        }

        /// <summary>
        ///  按部门号查询(联合Dept表，用 Employee.DeptNo 名)
        /// </summary>
        public DataTable GetAllDeliverManWithDeptName()
        {
            // All delivery-role employees, locked ones included, each with its department name.
            // Employees whose DeptNo has no Dept row are left out.
            sql = "select  Employee.*,Dept.DeptName from Employee,Dept where Employee.DeptNo =Dept.DeptNo and RoleID='delivery'  order by Employee.DeptNo  ";
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql);
            return ds.Tables[0];
        }

        /// <summary>
        /// 根据公司类型列出客服
        /// </summary>
        public DataTable ListByCS(string companyType)
        {
            // companyType must not be null, since Equals is called on it. A match calls ListByCS()
            // and anything else falls through to two fixed department numbers.
            if (companyType.Equals(Dept.CS_DeptNo))
            {
                return ListByCS();
            }
            else
            {
                // No Locked filter here, so frozen employees are returned too.
                sql = "select EmployeeNo,EmployeeName from Employee where DeptNo='1401' or DeptNo='1402'";
                DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql);
                return ds.Tables[0];
            }
        }

        /// <summary>
        /// 取得客服列表
        /// </summary>
        /// <returns>EmployeeNo,EmployeeName</returns>
        public DataTable ListByCS()
        {
            // The two Dept constants are formatted into the SQL text as exact department numbers.
            // Locked employees are included.
            sql = string.Format("select EmployeeNo,EmployeeName from Employee(nolock) where DeptNo='{0}' or DeptNo='{1}'", Dept.CS_Sales, Dept.CS_AfterSales);
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql);
            return ds.Tables[0];
        }

        /// <summary>
        /// 清楚关联(StorehouseEmployee表)
        /// </summary>
        public void ClearHouseRel()
        {
            // Removes every storehouse link for mEmployeeNo. Calling this and then AddHouseRel for
            // each house replaces the whole set.
            sql = "delete from StorehouseEmployee where EmployeeNo=@EmployeeNo";
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo));
        }

        /// <summary>
        /// 新增关联(StorehouseEmployee表)
        /// </summary>
        public void AddHouseRel(string houseNo)
        {
            // Adds one link between houseNo and mEmployeeNo. Repeated links are handled, or not,
            // by the procedure.
            sql = "ProcStorehouseEmployeeInsert";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = houseNo;
            parms[1].Value = mEmployeeNo;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
        }

        /// <summary>
        /// 获得员工对应库房(StorehouseEmployee表)
        /// </summary>
        public ArrayList GetHouseRel()
        {
            // Returns the house codes as strings in an ArrayList. An employee with no links gets
            // an empty list.
            sql = "select HouseCode from StorehouseEmployee where EmployeeNo=@EmployeeNo";
            SqlDataReader dr = SqlHelper.ExecuteReader(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo));
            ArrayList arrList = new ArrayList();
            while (dr.Read())
            {
                arrList.Add(dr[0].ToString());
            }
            dr.Dispose();
            dr.Close();
            return arrList;
        }

        /// <summary>
        /// 获得员工所有库房信息(StorehouseEmployee表+StoreHouse表)
        /// </summary>
        public DataTable GetOwnHouses()
        {
            // Joins the links with StoreHouse and keeps houses whose isCancelled is 0. Results are
            // sorted by house code.
            sql = @"SELECT StoreHouse.HouseCode,HouseName,HouseType,ProductType
FROM StorehouseEmployee,StoreHouse
WHERE EmployeeNo=@EmployeeNo and StoreHouse.Housecode= StorehouseEmployee.HouseCode
and isCancelled=0
ORDER BY HouseCode ASC";
            return SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo)).Tables[0];
        }
        /// <summary>
        /// 获取员工的的手工样订单库房信息( 除去上海剪线样品库房) (StorehouseEmployee表+StoreHouse表)
        /// </summary>
        public DataTable GetOwnHousesSample()
        {
            // Same query as GetOwnHouses with one fixed house code left out.
            sql = @"SELECT StoreHouse.HouseCode,HouseName,HouseType,ProductType
FROM StorehouseEmployee,StoreHouse
WHERE EmployeeNo=@EmployeeNo and StoreHouse.Housecode= StorehouseEmployee.HouseCode
and isCancelled=0 and StoreHouse.HouseCode<> '0902'
ORDER BY HouseCode ASC";
            return SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo)).Tables[0];
        }
        /// <summary>
        /// 获得员工的对应type的库房
        /// </summary>
        public string GetOwnTypedHouse(byte type)
        {
            // The byte is formatted straight into the text, so type 2 becomes "HouseType=2". There
            // is no ORDER BY and no isCancelled filter.
            sql = @"SELECT StoreHouse.HouseCode,HouseName
FROM StorehouseEmployee,StoreHouse
WHERE EmployeeNo=@EmployeeNo and StoreHouse.Housecode= StorehouseEmployee.HouseCode
and HouseType=" + type;
            // ExecuteScalar keeps only the first column of the first row, so the caller gets a
            // HouseCode and never HouseName. When several houses match, which one comes first is
            // not defined.
            object o = SqlHelper.ExecuteScalar(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo));
            if (o == null)
            {
                return string.Empty;
            }
            else return o.ToString();
        }

        /// <summary>
        /// 获得该工号拥有的权限(EmployeePrivilege表)
        /// </summary>
        public List<string> GetOwnPriv()
        {
            // A local sql hides the field, so this method leaves the shared sql untouched. It must
            // run after mEmployeeNo is set.
            string sql = "select PrivID from EmployeePrivilege(nolock) where EmployeeNO=@EmployeeNo";
            List<string> privList = new List<string>();
            using (SqlDataReader reader = SqlHelper.ExecuteReader(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo)))
            {
                while (reader.Read())
                {
                    privList.Add(reader[0].ToString());
                }
            }
            return privList;
        }

        public LoginResult Validate(string projectID, string hostName, string ip,
            string mac, out string msg, out string mainHouse, out string userName, out string deptNo, out bool isMaster, out List<string> arrPriv)
        {
            // Older login path. It reads mEmployeeNo and mPwd, the latter already encrypted by the
            // Pwd setter, and takes the client details as arguments instead of reading ClientInfo.
            // It returns the results through out parameters and does not write ClientInfo.
            sql = "ProcEmployeeValidate";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            parms[1].Value = mPwd;
            parms[2].Value = projectID;
            parms[3].Value = hostName;
            parms[4].Value = ip;
            parms[5].Value = mac;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
            int loginResult = Convert.ToInt32(parms[6].Value);
            // msg is always returned empty.
            msg = "";
            mainHouse = parms[7].Value.ToString();
            userName = parms[8].Value.ToString();

            isMaster = Convert.ToBoolean(parms[9].Value);
            deptNo = parms[10].Value.ToString();

            // arrPriv stays null on a failed login, so callers must check for null before using
            // it.
            arrPriv = null;
            if (loginResult > 0)
            {
                arrPriv = GetOwnPriv();
            }
            return (LoginResult)Enum.Parse(typeof(LoginResult), loginResult.ToString());
        }

        public LoginResult Validate(string employeeNO, string password, string projectID)
        {
            employeeNO = StringHelper.ToDBC(employeeNO);//转化半角

            sql = "ProcEmployeeValidateEx";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = employeeNO;
            // The plain password is encrypted here. ClientInfo.PassWord below keeps the plain
            // text, whereas ValidateWithDoman stores the value it was given.
            parms[1].Value = MD5.Encrypt(password);
            parms[2].Value = projectID;
            parms[3].Value = ClientInfo.HostName;
            parms[4].Value = ClientInfo.IP;
            parms[5].Value = ClientInfo.Mac;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);

            int loginResult = Convert.ToInt32(parms[6].Value);
            string houseCode = parms[7].Value.ToString();
            string userName = parms[8].Value.ToString();

            bool isMaster = Convert.ToBoolean(parms[9].Value);
            string deptNo = parms[10].Value.ToString();
            string roleID = parms[11].Value.ToString();

            if (loginResult > 0)
            {
                ClientInfo.StaffNO = employeeNO;
                ClientInfo.StaffName = userName;
                ClientInfo.PassWord = password;
                ClientInfo.WarehouseRegion = houseCode;
                ClientInfo.DeptNO = deptNo;
                ClientInfo.RoleID = roleID;
                ClientInfo.IsMaster = isMaster;

                // Same ordering rule as in ValidateWithDoman: the number has to be set before
                // GetOwnPriv reads it.
                mEmployeeNo = employeeNO;
                ClientInfo.PrivList = GetOwnPriv();
            }
            return (LoginResult)Enum.Parse(typeof(LoginResult), loginResult.ToString());
        }
        /// <summary>
        /// 退出系统
        /// </summary>
        public void Logout()
        {
            // The procedure receives only mEmployeeNo. ClientInfo is not cleared here.
            sql = "ProcEmployeeLogout";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
        }

        public DataTable GetByPriv(string privID)
        {
            // Active employees who hold the given privilege.
            sql = @"SELECT EmployeeNo,EmployeeName 
FROM Employee
WHERE EmployeeNO in (select EmployeeNO from EmployeePrivilege where PrivID=@PrivID)
and  Locked = 0";
            return SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@PrivID", privID)).Tables[0];
        }

        public DataTable GetByPriv(string privID, string deptNo)
        {
            // Same as the one-argument overload plus an exact department match.
            sql = @"SELECT EmployeeNo,EmployeeName 
FROM Employee
WHERE EmployeeNO in (select EmployeeNO from EmployeePrivilege where PrivID=@PrivID)
and  Locked = 0 and DeptNo=@DeptNo";
            return SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql,
                NewParam("@PrivID", privID), NewParam("@DeptNo", deptNo)).Tables[0];
        }

        public void SetTeamLeader()
        {
            // Only mEmployeeNo is passed. What changes is decided by the procedure.
            sql = "ProcEmployeeSetTeamLeader";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
        }

        public void CancelTeamLeader()
        {
            // The reverse of SetTeamLeader, again keyed by mEmployeeNo.
            sql = "ProcEmployeeCancelTeamLeader";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
        }

        public void ChangeGroup(string higherNo)
        {
            // Moves mEmployeeNo under higherNo.
            sql = "ProcEmployeeChangeGroup";
            SqlParameter[] parms = SqlHelperParameterCache.GetSpParameterSet(DBConn.ConnString, sql);
            parms[0].Value = mEmployeeNo;
            parms[1].Value = higherNo;
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.StoredProcedure, sql, parms);
        }

        public void Lock(string employeeNo)
        {
            // Uses the argument, not mEmployeeNo. Unlike MultiLock it leaves RoleID alone. The
            // second statement in the batch detaches anyone who reported to this employee.
            sql = "Update Employee Set Locked=1,ExpireTime=getdate()  Where EmployeeNo=@EmployeeNo";
            sql = sql + " Update Employee Set HigherNO='' Where HigherNO=@EmployeeNo";
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", employeeNo));
        }

        public void ClearPrivilege()
        {
            // Removes every privilege row for mEmployeeNo. Call it before AddPrivilege when
            // replacing the set, because AddPrivilege does not delete anything itself.
            sql = "delete from EmployeePrivilege where EmployeeNo=@EmployeeNo";
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sql, NewParam("@EmployeeNo", mEmployeeNo));
        }

        /// <summary>
        /// 增加权限
        /// </summary>
        public void AddPrivilege(List<string> privID)
        {
            // Builds one INSERT per privilege from AddPrivSql and sends them as one batch. The
            // VALUES list has no column names, so it depends on the table's column order.
            StringBuilder strBuilder = new StringBuilder();
            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(NewParam("@EmployeeNo", mEmployeeNo));
            int index = 0;
            foreach (string id in privID)
            {
                // For ["P1","P2"] the batch holds two inserts using @PrivID0 and @PrivID1. All of
                // them share @EmployeeNo.
                string name = "@PrivID" + index++;
                strBuilder.Append(string.Format(AddPrivSql, "@EmployeeNo", name));
                parms.Add(NewParam(name, id));
            }
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, strBuilder.ToString(), parms.ToArray());
        }


        /// <summary>
        /// 保存用户当前所选的管理的供应商列表
        /// </summary>
        public void SaveManageSuppliers()
        {
            // One batch deletes the employee's supplier rows and then inserts every id in
            // manageSuppliers. With an empty list the batch only deletes.
            System.Text.StringBuilder sqlString = new System.Text.StringBuilder();
            sqlString.Append("delete from EmployeeSupplier where EmployeeNo=@EmployeeNo;");

            foreach (int supplierId in this.manageSuppliers)
            {
                // The ids are ints and are formatted into the text directly. The employee number
                // stays a parameter.
                sqlString.AppendFormat("insert into EmployeeSupplier values(@EmployeeNo,{0});"
                    , supplierId);
            }

            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sqlString.ToString(), NewParam("@EmployeeNo", this.mEmployeeNo));
        }

        /// <summary>
        /// 取得用户当前所选的管理的供应商列表
        /// </summary>
        public List<int> GetManageSuppliers()
        {
            // Reads the saved rows into a new list. manageSuppliers is not filled, so
            // ManageSuppliers does not show what is stored until the caller copies the result into
            // it.
            List<int> l = new List<int>();
            using (IDataReader r = SqlHelper.ExecuteReader(DBConn.ConnString, CommandType.Text,
                "select supplierId from EmployeeSupplier where EmployeeNo=@EmployeeNo", NewParam("@EmployeeNo", this.mEmployeeNo)))
            {
                while (r.Read())
                {
                    // GetInt32 expects supplierId to be an int column, and it throws on NULL.
                    l.Add(r.GetInt32(0));
                }
            }

            return l;
        }

        /// <summary>
        /// Working list that SaveManageSuppliers writes. Callers change it through the
        /// ManageSuppliers getter, which returns this same instance.
        /// </summary>
        private List<int> manageSuppliers = new List<int>();
        /// <summary>
        /// 用户当前所选的管理的供应商列表
        /// (需要执行SaveManageSuppliers，列表才开始生效)
        /// </summary>
        public List<int> ManageSuppliers
        {
            get { return this.manageSuppliers; }
        }



        /// <summary>
        /// 批量增加同一个权限
        /// </summary>
        /// <param name="privId"></param>
        /// <param name="staffIds">批量用户</param>
        public void MultiAddPrivilege(string privId, IList<string> staffIds)
        {
            //执行前先批量清除
            MultiDelPrivilege(privId, staffIds);

            // The delete above runs as its own command, so if the inserts fail after it, the
            // privilege has already been removed for these staff.
            StringBuilder sqlString = new StringBuilder();
            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(NewParam("@PrivID", privId));
            foreach (string staffId in staffIds)
            {
                // Named from parms.Count, which already holds @PrivID. The first staff parameter
                // is therefore @StaffId1, then @StaffId2, and so on.
                string name = "@StaffId" + parms.Count;
                sqlString.AppendFormat("insert into EmployeePrivilege(EmployeeNO,PrivID) values({0},@PrivID);"
                    , name);
                parms.Add(NewParam(name, staffId));
            }

            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sqlString.ToString(), parms.ToArray());
        }
        /// <summary>
        /// 批量按照目标人物增加权限，策划提出
        /// </summary>
        /// <param name="personId">基准用户ID</param>
        /// <param name="staffIds">批量用户</param>
        public void MultiAddPrivilegeWithPerson(string personId, IList<string> staffIds)
        {
            // Copies one employee's privilege set onto each listed employee. The source rows are
            // read first, outside the transaction. Then a single command inside the transaction
            // deletes and re-inserts for every target.
            SqlTransaction trans = null;
            SqlConnection conn = null;
            try
            {
                string cmdText = "select * from EmployeePrivilege where EmployeeNO = @PersonId";
                DataTable table = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, cmdText, NewParam("@PersonId", personId)).Tables[0];

                conn = new SqlConnection(DBConn.ConnString);
                conn.Open();
                trans = conn.BeginTransaction();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.Transaction = trans;
                cmd.CommandType = CommandType.Text;
                string sqlstrs = string.Empty;
                // One parameter for each source privilege, shared by every target. With 2
                // privileges and 3 staff the batch holds 3 deletes and 6 inserts that use
                // @PrivID0, @PrivID1 and @StaffId0 to @StaffId2.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    cmd.Parameters.Add(NewParam("@PrivID" + i, table.Rows[i]["PrivID"]));
                }
                int staffIndex = 0;
                //将导出基准员工权限写入选定员工权限中
                foreach (string staffId in staffIds)
                {
                    string staffParam = "@StaffId" + staffIndex++;
                    cmd.Parameters.Add(NewParam(staffParam, staffId));
                    // Each target's delete comes before its inserts. If personId is also a target,
                    // its privileges are restored from values already captured in the parameters.
                    sqlstrs += "delete from EmployeePrivilege where EmployeeNO = " + staffParam + " \n ";
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        sqlstrs += "insert into EmployeePrivilege(EmployeeNO,PrivID) values(" + staffParam + ", @PrivID" + i + ")  \n ";
                    }
                }
                cmd.CommandText = sqlstrs;
                cmd.ExecuteNonQuery();
                // Commit happens only after the whole batch has run. Any exception rolls it back
                // and is rethrown, and the connection is disposed either way.
                trans.Commit();
            }
            catch (Exception)
            {
                if (trans != null)
                    trans.Rollback();
                throw;
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// 批量清除同一权限
        /// </summary>
        /// <param name="privId"></param>
        /// <param name="staffIds">批量用户</param>
        public void MultiDelPrivilege(string privId,IList<string> staffIds)
        {
            // A null or empty list is rejected before any SQL runs. MultiAddPrivilege depends on
            // this to stop before it inserts.
            if (staffIds == null || staffIds.Count == 0) throw new ArgumentNullException("staffIds");

            sql = "delete from EmployeePrivilege where PrivId=@PrivId and EmployeeNo in ({0})";
            // The IN list text comes from ValueArrayToQueryString and is placed into the statement
            // with string.Format. The privilege stays a parameter.
            sql = string.Format(sql, Selnotec.ERP.Common.Data.Common.ValueArrayToQueryString(staffIds));
            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sql, NewParam("@PrivId", privId));
        }

        /// <summary>
        /// 批量修改密码
        /// </summary>
        /// <param name="newPwd">新密码</param>
        /// <param name="staffIds">批量用户</param>
        public void MultiUpdatePassword(string newPwd, IList<string> staffIds)
        {
            // A null or empty list is rejected before any SQL runs.
            if (staffIds == null || staffIds.Count == 0) throw new ArgumentNullException("staffIds");

            sql = "update Employee set Pwd='{0}' where EmployeeNo in ({1})";
            // The new password goes through MD5.Encrypt, and a single UPDATE sets that value for
            // every listed employee.
            sql = string.Format(sql, Selnotec.ERP.Common.Security.MD5.Encrypt(newPwd),
                Selnotec.ERP.Common.Data.Common.ValueArrayToQueryString(staffIds));

            SqlHelper.ExecuteNonQuery(DBConn.ConnString, CommandType.Text, sql);
        }
        /// <summary>
        /// 根据部门Id查询用户列表
        /// </summary>
        /// <param name="departmentId">部门ID</param>
        /// <param name="isLocked">状态</param>
        /// <returns>DataTable：全部字段</returns>
        public DataTable GetUserListByDepartmentId(string departmentId, bool isLocked)
        {
            // Exact department match. The lock state is formatted in as 1 or 0.
            sql = string.Format("select * from Employee(nolock) where deptNo=@DepartmentId and locked={0}", isLocked ? 1 : 0);
            DataSet ds = SqlHelper.ExecuteDataset(DBConn.ConnString, CommandType.Text, sql, NewParam("@DepartmentId", departmentId));
            return ds.Tables[0];
        }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string EmployeeNo
        {
            get { return mEmployeeNo; }
            set { mEmployeeNo = value; }
        }

        /// <summary>
        /// 用户部门ID
        /// </summary>
        public string DeptNo
        {
            get { return mDeptNo; }
            set { mDeptNo = value; }
        }
        /// <summary>
        /// Starts at DEFAULT_PASSWORD as given. Only values assigned through Pwd pass through
        /// MD5.Encrypt, so Add and Edit send this initial value when Pwd is never set.
        /// </summary>
        private string mPwd = DEFAULT_PASSWORD;

        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd
        {
            get { return mPwd; }
            set
            {
                mPwd = value;
                // Null or empty values are stored as they are, without encryption. Every other
                // value is encrypted on assignment, so reading Pwd back never returns the plain
                // text.
                if (!string.IsNullOrEmpty(mPwd))
                {
                    mPwd = Selnotec.ERP.Common.Security.MD5.Encrypt(mPwd);
                }
            }
        }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string EmployeeName
        {
            get { return mEmployeeName; }
            set { mEmployeeName = value; }
        }

        /// <summary>
        /// 电子邮件
        /// </summary>
        public string Email
        {
            get { return mEmail; }
            set { mEmail = value; }
        }

        /// <summary>
        /// 手机
        /// </summary>
        public string Mobile
        {
            get { return mMobile; }
            set { mMobile = value; }
        }

        /// <summary>
        /// 职位
        /// </summary>
        public string Duty
        {
            get { return mDuty; }
            set { mDuty = value; }
        }

        /// <summary>
        /// 是否有管理权
        /// </summary>
        public bool IsMaster
        {
            get { return mIsMaster; }
            set { mIsMaster = value; }
        }

        /// <summary>
        /// 库房代码
        /// </summary>
        public string Housecode
        {
            get { return mHousecode; }
            set { mHousecode = value; }
        }
        /// <summary>
        /// Fixed value parsed when the object is built. DateTime.Parse uses the current culture,
        /// and View replaces the value with the row's ExpireTime.
        /// </summary>
        private DateTime mExpireTime= DateTime.Parse("2099/1/1");

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpireTime
        {
            get { return mExpireTime; }
            set { mExpireTime = value; }
        }

        /// <summary>
        /// 角色类型ID
        /// </summary>
        public string RoleID
        {
            get { return mRoleID; }
            set { mRoleID = value; }
        }

        /// <summary>
        /// 配送员编号
        /// </summary>
        public string PosNum
        {
            get { return mPosNum; }
            set { mPosNum = value; }
        }


        /// <summary>
        /// 域账户
        /// </summary>
        public string DomainAccount
        {
            get { return mDomainAccount; }
            set { mDomainAccount = value; }
        }

        /// <summary>
        /// 是否冻结
        /// </summary>
        public bool Locked
        {
            get { return mLocked; }
            set { mLocked = value; }
        }

        /// <summary>
        /// 组长ID
        /// </summary>
        public string HigherNo
        {
            get { return mHigherNo; }
            set { mHigherNo = value; }
        }
    }
}
