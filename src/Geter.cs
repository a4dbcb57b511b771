/*
 * Registers and queries warehouse pickers, packers, deliverers and hand-in staff through stored
 * procedures. Callers fill GeterID, GeterName, HouseCode and GeterType on an instance, then call
 * the method whose procedure reads them. The methods store their procedure name in sp and fill the
 * cached parameter set by position.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;

namespace Selnotec.Validate
{
    public class Geter
    {
        public enum GeterTypeEnum : int
        {
            /// <summary>
            /// 拣货员
            /// </summary>
            pick = 1,//1--拣货员Pick
            /// <summary>
            /// 包装员
            /// </summary>
            pack = 2,//2--包装员Pack
            /// <summary>
            /// 送货员
            /// </summary>
            deliver = 3,//3--送货员Deliver
            /// <summary>
            /// 会员领取员
            /// </summary>
            handin = 4,//4--会员领取员HandIN
        }

        protected string sp; // Store Procedure
        private string mGeterID;
        private string mGeterName;
        private string mHouseCode;
        private bool mIsCancel;

        protected string connString = DBConn.ConnString;

        public string GeterID
        {
            get { return mGeterID; }
            set { mGeterID = value; }
        }
        public string GeterName
        {
            get { return mGeterName; }
            set { mGeterName = value; }
        }
        public string HouseCode
        {
            get { return mHouseCode; }
            set { mHouseCode = value; }
        }
        public bool IsCancel
        {
            get { return mIsCancel; }
            set { mIsCancel = value; }
        }
        public GeterTypeEnum GeterType
        {
            get { return mGeterType; }
            set { mGeterType = value; }
        }
        /// <summary>
        /// New instances default to pick, so Add and GeterForHouse use that type unless GeterType
        /// is set.
        /// </summary>
        private GeterTypeEnum mGeterType = GeterTypeEnum.pick;


        /// <returns>true:新增；false：更新</returns>
        public bool Add()
        {
            sp = "ProcGeterInsertEx";
            // Parameter slots follow the procedure's declared order; the enum is sent as its
            // integer value, so deliver is sent as 3.
            SqlParameter[] para = SqlHelperParameterCache.GetSpParameterSet(connString, sp);
            para[0].Value = mGeterID;
            para[1].Value = mGeterName;
            para[2].Value = mHouseCode;
            para[3].Value = (int)mGeterType;
            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, sp, para);
            // Slot 4 is an output flag read after execution: true means a new row was inserted,
            // and false means an existing one was updated.
            return Convert.ToBoolean(para[4].Value);
        }

        public void Cancel()
        {
            sp = "ProcGeterCancel";
            SqlParameter[] para = SqlHelperParameterCache.GetSpParameterSet(connString, sp);
            // Only GeterID is sent; the other fields are ignored.
            para[0].Value = mGeterID;
            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, sp, para);
        }

        public DataTable GeterForHouse()
        {
            sp = "ProcGeterSelectByHouseCodeEx";
            SqlParameter[] para = SqlHelperParameterCache.GetSpParameterSet(connString, sp);
            para[0].Value = mHouseCode;
            para[1].Value = (int)mGeterType;
            return SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, sp, para).Tables[0];
        }


        public string LastestGeterID()
        {
            // HouseCode is the procedure's only input, so an empty one throws before any database
            // call.
            if (string.IsNullOrEmpty(mHouseCode))
                throw new Exception("请给HouseCode赋值");
            sp = "ProcGeterLastestID";
            SqlParameter[] para = SqlHelperParameterCache.GetSpParameterSet(connString, sp);
            para[0].Value = mHouseCode;
            SqlHelper.ExecuteNonQuery(connString, CommandType.StoredProcedure, sp, para);
            // The result comes back through output slot 1; a database NULL there yields an empty
            // string.
            return para[1].Value.ToString();
        }

    }
}
