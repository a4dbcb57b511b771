/*
 * Reads and writes the Dept table and the Employee rows that belong to a department. An instance
 * carries one department's number, name, parent and lock flag. Add fills DeptNo from the database,
 * while Edit, View and GetValidStaff need DeptNo set first; the other methods take their inputs as
 * arguments. Department numbers nest by prefix, so sub-department and staff lookups use LIKE with
 * the given number plus '%'. Each query stores its text in the shared sql field before it runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using System.Collections.Generic;
using System.Text;

namespace Selnotec.Validate
{
    public class Dept
    {
        /// <summary>
        /// CS_Sales and CS_AfterSales begin with CS_DeptNo, which matches the prefix nesting that
        /// the queries rely on.
        /// </summary>
        public const string Product_DeptNo = "02";
        public const string Marketing_DeptNo = "03";
        public const string StoreHouse_DeptNo = "04";
        public const string CS_DeptNo = "05";
        public const string CS_Sales = "0501";
        public const string CS_AfterSales = "0502";
        public const string Delivery_DeptNO = "06";
        public const string FE_Dept = "08";
        public const string Logistics_DeptNo = "12";

        private string sql;
        private string mDeptNo;
        private string mDeptName;
        /// <summary>
        /// "0" marks a top-level department, which is the value ListBigDept filters on.
        /// </summary>
        private string mParentNo = "0";
        private bool mLocked;

        private string connString = DBConn.ConnString;

        public string DeptNo
        {
            get { return mDeptNo; }
            set { mDeptNo = value; }
        }
        public string DeptName
        {
            get { return mDeptName; }
            set { mDeptName = value; }
        }
        public string ParentNo
        {
            get { return mParentNo; }
            set { mParentNo = value; }
        }
        public bool Locked
        {
            get { return mLocked; }
            set { mLocked = value; }
        }

        public void Add()
        {
            sql = "ProcDeptInsert";
            // The cached parameters follow the procedure's declared order. Slot 0 is the name and
            // slot 1 the parent. Slot 2 is read back after execution as the new DeptNo, so it must
            // be an output parameter.
            SqlParameter[] para = SqlHelperParameterCache.GetSpParameterSet(connString, sql);
            para[0].Value = mDeptName;
            para[1].Value = mParentNo;
            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, sql, para);
            mDeptNo = para[2].Value.ToString();
        }
        public void Edit()
        {
            sql = "update Dept set DeptName=@DeptName,IsLocked=@IsLocked where DeptNo=@DeptNo";
            // A null DeptNo or DeptName is sent as an empty string, and Locked is sent as 0 or 1.
            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                new SqlParameter("@DeptNo", DeptNo ?? string.Empty),
                new SqlParameter("@DeptName", DeptName ?? string.Empty),
                new SqlParameter("@IsLocked", Convert.ToInt32(Locked)));
        }
        public void View()
        {
            sql = "select * from Dept(nolock) where DeptNo=@DeptNo";
            using (IDataReader reader = SqlHelper.ExecuteReader(connString, CommandType.Text, sql,
                new SqlParameter("@DeptNo", DeptNo ?? string.Empty)))
            {
                // When no row matches, DeptName and Locked keep their previous values.
                if (reader.Read())
                {
                    DeptName = reader["DeptName"].ToString();
                    Locked = Convert.ToBoolean(reader["IsLocked"]);
                }
            }
        }
        public DataTable ListAll()
        {
            sql = "select * from Dept";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 获取所有未锁定的部门
        /// </summary>
        /// <returns></returns>
        public DataTable ListValid()
        {
            sql = "select * from Dept where IsLocked=0";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql).Tables[0];
        }

        public DataTable ListBigDept()
        {
            sql = "select DeptNo,DeptName from Dept where ParentNo='0' and IsLocked=0";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql).Tables[0];
        }
        /// <summary>
        /// 根据父部门编号获取子部门
        /// </summary>
        /// <param name="parentDept"></param>
        /// <returns></returns>
        public DataTable ListSubDept(string parentDept)
        {
            // Matches every unlocked department whose ParentNo starts with parentDept, so "04"
            // returns the children of "04" and of any parent starting with "04". A null or empty
            // argument becomes '%' and matches every department that has a ParentNo.
            sql = "select DeptNo,DeptName from Dept where ParentNo like @ParentNo + '%' and isLocked=0";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql,
                new SqlParameter("@ParentNo", parentDept ?? string.Empty)).Tables[0];
        }
        /// <summary>
        /// 根据部门编号查询当前部门
        /// </summary>
        /// <param name="deptNo"></param>
        /// <returns></returns>
        public DataTable SearchDept(string deptNo)
        {
            sql = "select DeptNo,DeptName from Dept where DeptNo=@DeptNo";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql,
                new SqlParameter("@DeptNo", deptNo ?? string.Empty)).Tables[0];
        }
        /// <summary>
        /// 有效的部员工
        /// </summary>
        /// <returns></returns>
        public List<Staff> GetValidStaff()
        {
            // Returns null when no department is set, and an empty list when nobody matches.
            if (string.IsNullOrEmpty(mDeptNo))
                return null;
            // The prefix match includes staff of nested departments: with DeptNo "05" it also
            // returns employees in "0501" and "0502".
            sql = "select EmployeeNo,EmployeeName from Employee where DeptNo like @DeptNo + '%' and locked=0";
            List<Staff> list = new List<Staff>();
            using (IDataReader reader = SqlHelper.ExecuteReader(connString, CommandType.Text, sql,
                new SqlParameter("@DeptNo", mDeptNo)))
            {
                while (reader.Read())
                {
                    Staff staff = new Staff();
                    staff.EmployeeNo = reader[0].ToString();
                    staff.EmployeeName = reader[1].ToString();
                    list.Add(staff);
                }
            }
            return list;
        }
        /// <param name="sourceDeptNo"></param>
        /// <param name="targetDeptNo"></param>
        public void Merge(string sourceDeptNo, string targetDeptNo)
        {
            // Only employees whose DeptNo equals the source exactly are moved. Both statements run
            // in one batch, and the source department is locked rather than deleted.
            sql = @"update Employee set DeptNo=@TargetDeptNo where DeptNo=@SourceDeptNo;update Dept set IsLocked=1 where DeptNo=@SourceDeptNo;";
            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                new SqlParameter("@TargetDeptNo", targetDeptNo ?? string.Empty),
                new SqlParameter("@SourceDeptNo", sourceDeptNo ?? string.Empty));
        }


        public DataTable GetDepartmentList(IList<string> departmentIds, bool isLocked)
        {
            StringBuilder sqlbuilder = new StringBuilder();
            List<SqlParameter> paras = new List<SqlParameter>();
            sqlbuilder.AppendFormat("select * from Dept(nolock) where 1=1 and isLocked={0}", isLocked ? 1 : 0);
            // A null or empty departmentIds leaves just the lock filter, which returns every
            // department in that lock state.
            if ((departmentIds != null) && (departmentIds.Count > 0))
            {
                string s = string.Empty;
                int index = 0;
                foreach (string str in departmentIds)
                {
                    string name = "@Dept" + index++;
                    s += name + ",";
                    paras.Add(new SqlParameter(name, str ?? string.Empty));
                }
                // Drops the trailing comma; the Count check above guarantees that s is not empty.
                s = s.Substring(0, s.Length - 1);
                sqlbuilder.AppendFormat(" and (deptNo in ({0})", s);
                index = 0;
                // Reuses the @DeptN names made above, so both loops must enumerate in the same
                // order. For ["04","05"] the clause becomes (deptNo in (@Dept0,@Dept1) or parentNo
                // like (@Dept0 + '%') or parentNo like (@Dept1 + '%')).
                foreach (string str in departmentIds)
                {
                    sqlbuilder.AppendFormat(" or parentNo like (@Dept{0} + '%')", index++);
                }
                sqlbuilder.Append(")");
            }
            sql = sqlbuilder.ToString();
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql, paras.ToArray()).Tables[0];
        }

    }
}
