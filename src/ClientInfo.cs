/*
 * Holds the signed-in user's session data in static fields shared by the whole process. Callers
 * set the staff number, name, password, department, role, privilege list and warehouse region,
 * while the IP and MAC addresses are looked up on first read and cached. Derived checks such as
 * IsSystemAdmin, IsWarehouseStaff and IsInMyPriv read those fields, so they give meaningful
 * answers only after the setters have run.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Management;

namespace Selnotec.Validate
{
    public enum LoginResult
    {
        invalidID = -1,
        invalidPassword=-2,
        success=1,
        exception=0
    }
    public class ClientInfo
    {
        protected static string deptNo;
        protected static string ip;
        protected static bool isMaster;
        protected static string password;
        protected static string mac;
        protected static List<string> privList;
        protected static string roleID;
        protected static string staffName;
        protected static string staffNo;
        protected static string wareHouseRegion;

        public static string HostName
        {
            get
            {
                // Not cached: every read asks Dns for the current host name.
                return Dns.GetHostName();
            }
        }
        public static string StaffNO
        {
            get { return staffNo; }
            set { staffNo = value; }
        }
        public static string PassWord
        {
            get { return password; }
            set { password = value; }
        }
        public static string StaffName
        {
            get { return staffName; }
            set { staffName = value; }
        }
        /// <summary>
        /// 姓名(工号)
        /// </summary>
        public static string StaffNameAndNo
        {
            // Null parts format as empty text; staffName "Clerk" and staffNo "0012" give
            // "Clerk(0012)".
            get { return string.Format("{0}({1})", staffName, staffNo); }
        }

        /// <summary>
        /// 部门编号
        /// </summary>
        public static string DeptNO
        {
            get { return deptNo; }
            set { deptNo = value; }
        }
        public static List<string> PrivList
        {
            get { return ClientInfo.privList; }
            set { ClientInfo.privList = value; }
        }
        public static string RoleID
        {
            get { return roleID; }
            set { roleID = value; }
        }
        public static bool IsSystemAdmin
        {
            get { return roleID == Role.SYSTEM_ADMIN; }
        }


        public static bool IsWarehouseStaff
        {
            // DeptNO must be set first, because StartsWith on a null deptNo throws; any deptNo
            // beginning with "04", such as "0401", also counts.
            get { return deptNo.StartsWith(Dept.StoreHouse_DeptNo); }
        }

        public static bool IsMaster
        {
            get { return isMaster; }
            set { isMaster = value; }
        }

        public static string IP
        {
            get
            {
                // An empty lookup result is not cached, so the next read tries again.
                if (string.IsNullOrEmpty(ip))
                {
                    ip=NetWork.GetIPAddress();
                }
                return ip;
            }
        }

        public static string Mac
        {
            get
            {
                if (string.IsNullOrEmpty(mac))
                    mac = NetWork.GetMacAddress();
                return mac;
            }
        }


        public static string WarehouseRegion
        {
            get
            {
                return wareHouseRegion;
            }
            set
            {
                wareHouseRegion = value;
            }
        }
        /// <param name="priv"></param>
        public static bool IsInMyPriv(string priv)
        {
            // BinarySearch needs privList sorted with the default string comparer, or a held
            // privilege can be reported as missing; a null list means no privileges.
            if (privList == null) return false;
            return privList.BinarySearch(priv) >= 0;
        }
    }
}
