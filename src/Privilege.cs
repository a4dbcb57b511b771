/*
 * Manages rows of the Privilege table and the tables that bind privileges to roles and employees.
 * The constants name fixed privilege IDs. An instance carries one privilege's fields: Add, Edit,
 * SetLock and Delete act on PrivID, which must be set first, while GetModel builds a fresh
 * instance from the database. The List methods return functional privileges (Type null or 1), and
 * the data-privilege methods work with Type 4. GetCurrentSerialNo proposes the next ID for a
 * one-letter prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using System.Collections;

namespace Selnotec.Validate
{
    /// <summary>
    /// 功能权限
    /// </summary>
    public class Privilege
    {
        #region 业务权限
        /// <summary>
        /// 订单报表（统计）
        /// </summary>
        public const string SaleStatSummary = "S004";
        /// <summary>
        /// 所有采购合同
        /// </summary>
        public const string PRIV_ManageAllPurchaseContracts = "1062";
        /// <summary>
        /// 供应商档案管理(不包含修改付款方式权限。修改付款方式权限为‘1084’)
        /// </summary>
        public const string PRIV_MANAGE_ALL_SUPPLIERS = "1078";

        /// <summary>
        /// 查看所有商品
        /// </summary>
        public const string PRIV_VIEW_ALL_PRODUCT = "1145";

        /// <summary>
        /// 查看采购单金额
        /// </summary>
        public const string PRIV_VIEW_PO_MONEY = "1083";

        /// <summary>
        /// 改订单后续状态
        /// </summary>
        public const string PRIV_PRIOR = "2114";

        /// <summary>
        /// 改订单目标送货员
        /// </summary>
        public const string PRIV_ASSIGN = "2115";

        /// <summary>
        /// 改订单实际送货员
        /// </summary>
        public const string PRIV_EXECUTE = "2116";

        /// <summary>
        /// 选择工具栏设置的查询条件
        /// </summary>
        public const string PRIV_SELECT_CONDITION = "2120";
        /// <summary>
        /// 完成回访
        /// </summary>
        public const string PRIV_CONFIRMRELATION = "2121";
        /// <summary>
        /// 任务处理（已废弃）
        /// </summary>
        public const string PRIV_PRETREATMENT = "2122";
        /// <summary>
        /// 批量发短信邮件
        /// </summary>
        public const string PRIV_SENDMSGEMAIL = "2128";
        /// <summary>
        /// 修改客户页价格
        /// </summary>
        public const string PrivModifyPrice = "2034";
        /// <summary>
        /// 出库单完结
        /// </summary>
        public const string PrivHandlingAfterSales = "2135";
        /// <summary>
        /// 现场批量生成换货单
        /// </summary>
        public const string PrivCrateMoreThanOneExchageOnSite = "2140";

        #endregion 业务权限

        private const int PRIV_ID_LENGTH = 4;



        private string sql;
        private string mPrivID;
        private string mPrivIntro;
        private short appId;
        private string remark;
        private bool mIsLock;

        private string connString = DBConn.ConnString;

        #region property

        public string PrivID
        {
            get { return mPrivID; }
            set { mPrivID = value; }
        }
        public string PrivIntro
        {
            get { return mPrivIntro; }
            set
            {
                // Single quotes are stripped on assignment, so "user's list" is stored as "users
                // list"; null and empty values pass through unchanged.
                mPrivIntro = value;
                if (!string.IsNullOrEmpty(mPrivIntro))
                {
                    mPrivIntro = mPrivIntro.Replace("'", "");
                }
            }
        }
        public short AppId
        {
            get { return appId; }
            set { appId = value; }
        }
        public string Remark
        {
            get { return remark; }
            set
            {
                // Same quote stripping as PrivIntro.
                remark = value;
                if (!string.IsNullOrEmpty(remark))
                {
                    remark = remark.Replace("'", "");
                }
            }
        }
        public bool IsLock
        {
            get { return mIsLock; }
            set { mIsLock = value; }
        }


        #endregion property

        /// <param name="id">PrivID</param>
        public bool Exists(string id)
        {
            sql = "select count(*) from Privilege where PrivId=@PrivID";
            // True when at least one row has this ID; a null id is searched as the empty string.
            return Convert.ToInt32(SqlHelper.ExecuteScalar(connString, CommandType.Text, sql,
                new SqlParameter("@PrivID", id ?? string.Empty))) > 0;
        }

        public void Add()
        {
            // Neither this insert nor Edit sets IsLock; in this class, only SetLock changes it.
            sql = "insert into Privilege(PrivID,PrivIntro,AppId,Remark) values(@PrivID,@PrivIntro,@AppId,@Remark)";
            SqlParameter[] para = new SqlParameter[]
            {
                new SqlParameter("@PrivID", mPrivID ?? string.Empty),
                new SqlParameter("@PrivIntro", mPrivIntro ?? string.Empty),
                new SqlParameter("@AppId", appId),
                new SqlParameter("@Remark", remark ?? string.Empty)
            };
            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql, para);
        }

        public void Edit()
        {
            // Rows are matched by PrivID, so the ID itself cannot be changed here.
            sql = "update Privilege set PrivIntro=@PrivIntro,appId=@AppId,Remark=@Remark where PrivID=@PrivID ";
            SqlParameter[] para = new SqlParameter[]
            {
                new SqlParameter("@PrivID", mPrivID ?? string.Empty),
                new SqlParameter("@PrivIntro", mPrivIntro ?? string.Empty),
                new SqlParameter("@AppId", appId),
                new SqlParameter("@Remark", remark ?? string.Empty)
            };
            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql, para);
        }

        public Privilege GetModel(string id)
        {
            sql = "SELECT  PrivID,PrivIntro,IsLock,AppId,Remark FROM Privilege WHERE PrivId=@PrivID";
            // Stays null when no row matches the id.
            Privilege Priv = null;
            using (IDataReader reader = SqlHelper.ExecuteReader(connString, CommandType.Text, sql,
                new SqlParameter("@PrivID", id ?? string.Empty)))
            {
                if (reader.Read())
                {
                    Priv = new Privilege();
                    // PrivID is copied from the argument. Column positions follow the SELECT list,
                    // so reordering that list would assign values to the wrong fields.
                    Priv.PrivID = id;
                    Priv.PrivIntro = reader[1].ToString();
                    Priv.IsLock = Convert.ToBoolean(reader[2]);
                    Priv.AppId = Convert.ToInt16(reader[3]);
                    // Written straight to the field, bypassing the Remark setter, so quotes read
                    // from the database are kept; PrivIntro above goes through its setter and
                    // loses them.
                    Priv.remark = reader[4].ToString();
                }
            }
            return Priv;
        }

        public void SetLock(bool locked, bool unbindingEmployee)
        {
            sql = "update Privilege set IsLock={0} where PrivID=@PrivID";
            // The lock flag is formatted into the text as 0 or 1, while the ID stays a parameter.
            sql = string.Format(sql, Convert.ToInt32(locked));
            // Unbinding applies only when locking: the appended deletes remove the privilege from
            // RolePriv and EmployeePrivilege in the same batch, and unlocking never restores those
            // bindings.
            if (locked && unbindingEmployee)
            {
                sql += " delete from RolePriv where PrivID=@PrivID";
                sql += " delete from EmployeePrivilege where PrivID=@PrivID";
            }

            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                new SqlParameter("@PrivID", mPrivID ?? string.Empty));
        }

        public void Delete()
        {
            // Removes the privilege and all of its role and employee bindings in one batch;
            // EmployeeDataPrivilege rows are not touched.
            sql = "delete from Privilege where PrivId=@PrivID;\r\ndelete from RolePriv where PrivID=@PrivID;\r\ndelete from EmployeePrivilege where PrivID=@PrivID;";
            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                new SqlParameter("@PrivID", mPrivID ?? string.Empty));
        }

        public DataTable GetDataPrivilege()
        {
            // Returns unlocked data privileges whose ID starts with D, with the columns renamed to
            // Code and Name.
            sql = "SELECT PrivID AS Code, PrivIntro AS Name FROM dbo.Privilege WHERE PrivID LIKE 'D%' AND [Type]='4' AND IsLock='0'";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql).Tables[0];
        }

        public DataTable GetDataPrivilegeData(string privId)
        {
            sql = "SELECT * FROM dbo.Privilege where PrivID=@PrivID and Type=4";
            DataTable dt = SqlHelper.ExecuteDataset(connString, CommandType.Text, sql,
                new SqlParameter("@PrivID", privId ?? string.Empty)).Tables[0];
            // With no matching Type 4 row, the result is null rather than an empty table.
            if (dt.Rows.Count > 0)
            {
                // The Remark text of the first matching row is run as the query, and that query's
                // first result table is returned.
                return SqlHelper.ExecuteDataset(connString, CommandType.Text, dt.Rows[0]["Remark"].ToString()).Tables[0];
            }
            else return null;
        }

        public DataTable GetEmployeeDataPrivilege(string employeeNo, string privId)
        {
            // The b.Type=4 filter in WHERE drops rows that have no matching Privilege, so the LEFT
            // JOIN returns only data privileges that exist.
            sql = "SELECT a.Data FROM dbo.EmployeeDataPrivilege a LEFT JOIN dbo.Privilege b ON a.PrivID=b.PrivID where a.EmployeeNo=@EmployeeNo and a.PrivID=@PrivID and b.Type=4";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql,
                new SqlParameter("@EmployeeNo", employeeNo ?? string.Empty),
                new SqlParameter("@PrivID", privId ?? string.Empty)).Tables[0];
        }

        public void SaveEmployeeDataPrivilege(string employeeNo, string privId, IList<string> privList)
        {
            // Replaces the employee's data for this privilege: existing rows are deleted first,
            // then one row is inserted per item. An empty list therefore clears them, and a null
            // list throws at the foreach after the delete has run.
            sql = "delete from EmployeeDataPrivilege where EmployeeNo=@EmployeeNo and PrivID=@PrivID";
            SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                new SqlParameter("@EmployeeNo", employeeNo ?? string.Empty),
                new SqlParameter("@PrivID", privId ?? string.Empty));
            foreach (string priv in privList)
            {
                sql = "insert into EmployeeDataPrivilege(EmployeeNo,PrivId,Data)values(@EmployeeNo,@PrivID,@Data)";
                SqlHelper.ExecuteNonQuery(connString, CommandType.Text, sql,
                    new SqlParameter("@EmployeeNo", employeeNo ?? string.Empty),
                    new SqlParameter("@PrivID", privId ?? string.Empty),
                    new SqlParameter("@Data", priv ?? string.Empty));
            }
        }

        public DataTable ListAll()
        {
            // isnull(TYPE,1)=1 treats a missing Type as a functional privilege, and the inner join
            // leaves out privileges whose appid has no 'App' code in StatusCodeInfo.
            sql = @"SELECT  PrivID,PrivIntro,IsLock,s.CodeDesc as AppName
            ,Remark FROM Privilege p  join StatusCodeInfo s on p.appid=s.codeno and s.CodeType='App'
where isnull(TYPE,1)=1 order by appid,privid";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql).Tables[0];
        }
        public DataTable ListByAppId(string appId)
        {
            sql = @"SELECT  PrivID,PrivIntro,IsLock,s.CodeDesc as AppName
            ,Remark FROM Privilege p  join StatusCodeInfo s on p.appid=s.codeno and s.CodeType='App'
where isnull(TYPE,1)=1  and appid=@AppId order by privid";
            // Same filter as ListAll, narrowed to one appId; a null appId is sent as the empty
            // string.
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql,
                new SqlParameter("@AppId", appId ?? string.Empty)).Tables[0];
        }


        public DataTable ListPub()
        {
            // Like ListAll, but returns only unlocked privileges and leaves out the IsLock column.
            sql = @"SELECT  PrivID,PrivIntro,s.CodeDesc as AppName 
            ,Remark FROM Privilege  p  join StatusCodeInfo s on p.appid=s.codeno and s.CodeType='App'
 where isLock=0 and isnull(TYPE,1)=1 order by appid,privid";
            return SqlHelper.ExecuteDataset(connString, CommandType.Text, sql).Tables[0];
        }

        /// <param name="prefix">
        /// 前缀
        /// </param>
        public string GetCurrentSerialNo(string prefix)
        {
            // The prefix must be exactly one non-blank character after trimming, which lets
            // Substring(1) below strip it from the stored ID.
            if (string.IsNullOrEmpty(prefix) || prefix.Trim().Length == 0)
                throw new ArgumentNullException("prefix");
            if (prefix.Trim().Length > 1)
                throw new ArgumentException("the length of prefix must be 1");
            // max compares strings, so the result is the highest ID in text order among those
            // starting with the prefix.
            sql = "select max(privId) from Privilege where PrivID like @Prefix + '%'";
            object obj = SqlHelper.ExecuteScalar(connString, CommandType.Text, sql,
                new SqlParameter("@Prefix", prefix));
            // When no ID with this prefix exists yet, the sequence starts at 001.
            if (obj == null || obj == DBNull.Value)
            {
                return prefix + "001";
            }
            else
            {
                // Prefix "D" with max "D007" gives 7 + 1 = 8, which is padded to "008" and
                // returned as "D008". A suffix that is not all digits makes int.Parse throw, and
                // "D999" yields "D1000" because PadLeft only adds digits.
                int i = int.Parse(obj.ToString().Substring(1)) + 1;
                string s = i.ToString();
                s = s.PadLeft(3, '0');
                return prefix + s;
            }
        }
    }



}
