/*
 * Exercises Staff against the shared test database, each test making its own staff through
 * Helpers. It covers adding and numbering, editing, reading back, the log-in forms that fill the
 * static ClientInfo, log-out, paging and the many staff lists. It also covers locking, warehouses,
 * privileges granted one by one, in bulk or through a role, team leaders, managed suppliers and
 * bulk password resets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selnotec.ERP.Common.Security;
using Selnotec.Validate;
using Xunit;
using static Security.Tests.Helpers;

namespace Security.Tests
{
    public class StaffTests
    {
        /// <summary>
        /// Returns the EmployeeNo column in the order the query returned its rows.
        /// </summary>
        static string[] Ids(DataTable table)
        {
            return Column(table, "EmployeeNo");
        }

        /// <summary>
        /// Counts the database server's open connections. The count is compared before and after
        /// MultiAddPrivilegeWithPerson to check that no connection is left open.
        /// </summary>
        const string Connections = "select count(*) from information_schema.processlist";

        /// <summary>
        /// Adds a role whose RoleName equals its id and grants it the given privileges.
        /// </summary>
        static Role NewRole(string id, params string[] privileges)
        {
            Role role = new Role { RoleID = id, RoleName = id };
            role.Add();
            role.AddPriv(privileges.ToList());
            return role;
        }

        /// <summary>A new staff member gets a new number and the privileges of the role.</summary>
        [Fact]
        public void Add()
        {
            NewRole("addRole", "A101", "A102");
            Staff first = NewStaff("First", "01", "addRole");
            Staff second = NewStaff("Second", "01");
            // New numbers are consecutive. For example, 0123 is followed by 0124, and int.Parse
            // drops the leading zeros so the two compare as 123 and 124.
            Assert.Equal(int.Parse(first.EmployeeNo) + 1, int.Parse(second.EmployeeNo));
            // Add copies the role's privileges to the new staff member; with no role, none are
            // granted.
            Assert.Equal(new[] { "A101", "A102" }, first.GetOwnPriv().OrderBy(p => p).ToArray());
            Assert.Empty(second.GetOwnPriv());
        }

        /// <summary>A domain account already used is not free.</summary>
        [Fact]
        public void CheckDomainAccount()
        {
            Staff used = new Staff { EmployeeName = "Domain", DeptNo = "01", DomainAccount = @"corp\used", Pwd = "x" };
            // An account not yet used is free even before the staff member is saved.
            Assert.True(used.CheckDomainAccount());
            used.Add();
            Assert.False(new Staff { DomainAccount = @"corp\used" }.CheckDomainAccount());
            Assert.True(new Staff { DomainAccount = @"corp\free" }.CheckDomainAccount());
        }

        /// <summary>A password changes with the right old one only.</summary>
        [Fact]
        public void EditPwd()
        {
            Staff staff = NewStaff("Pwd", "01", password: "old");
            // A wrong old password returns false and leaves the stored password unchanged, as the
            // IsExist check that follows shows.
            Assert.False(staff.EditPwd("wrong", "new"));
            // IsExist compares against the value MD5.Encrypt gives for the plain password.
            Assert.True(Staff.IsExist(staff.EmployeeNo, MD5.Encrypt("old")));
            Assert.True(staff.EditPwd("old", "new"));
            Assert.True(Staff.IsExist(staff.EmployeeNo, MD5.Encrypt("new")));
        }

        /// <summary>A staff member of that name in that department.</summary>
        [Fact]
        public void Exists()
        {
            NewStaff("Existing", "0301");
            // A match needs both the name and the department.
            Assert.True(new Staff().Exists("Existing", "0301"));
            Assert.False(new Staff().Exists("Existing", "0302"));
            Assert.False(new Staff().Exists("Nobody", "0301"));
        }

        /// <summary>Editing writes every field; a new role swaps the old role's privileges for the new one's.</summary>
        [Fact]
        public void Edit()
        {
            NewRole("editOld", "E1", "E2");
            NewRole("editNew", "E3");
            Staff staff = NewStaff("Before", "01", "editOld");
            staff.AddPrivilege(new List<string> { "E9" });

            staff.EmployeeName = "After";
            staff.DeptNo = "02";
            staff.IsMaster = true;
            staff.RoleID = "editNew";
            // Changing the role removes the old role's privileges E1 and E2 and adds E3. E9,
            // granted directly, survives.
            staff.Edit();

            Staff read = Read(staff.EmployeeNo);
            // Read goes through View, so these values come from the saved row.
            Assert.Equal(("After", "02", true, "editNew"), (read.EmployeeName, read.DeptNo, read.IsMaster, read.RoleID));
            Assert.Equal(new[] { "E3", "E9" }, staff.GetOwnPriv().OrderBy(p => p).ToArray());
        }

        /// <summary>Editing a delivery man.</summary>
        [Fact]
        public void EditDeliverMan()
        {
            Staff staff = NewStaff("Deliver", "06", Staff.DeliveryRole);
            staff.EmployeeName = "Deliverer";
            staff.Mobile = "13800000000";
            staff.PosNum = "P7";
            staff.Locked = true;
            // EditDeliverMan writes the name, mobile, PosNum and Locked.
            staff.EditDeliverMan();
            Staff read = Read(staff.EmployeeNo);
            Assert.Equal(("Deliverer", "13800000000", "P7", true), (read.EmployeeName, read.Mobile, read.PosNum, read.Locked));
        }

        /// <summary>View fills the properties from the row.</summary>
        [Fact]
        public void View()
        {
            Staff staff = new Staff { EmployeeName = "Viewed", DeptNo = "0401", Email = "v@example.com", Duty = "clerk",
                Housecode = "H1", IsMaster = true, RoleID = "sysAdmin", PosNum = "9", Pwd = "x" };
            staff.Add();
            Staff read = Read(staff.EmployeeNo);
            // A new staff member reads back unlocked.
            Assert.Equal(("Viewed", "0401", "v@example.com", "clerk", "H1", true, "sysAdmin", "9", false),
                (read.EmployeeName, read.DeptNo, read.Email, read.Duty, read.Housecode, read.IsMaster, read.RoleID, read.PosNum, read.Locked));
            // ExpireTime is not set before Add, yet it reads back as this fixed value.
            Assert.Equal(new DateTime(2099, 1, 1), read.ExpireTime);
        }

        /// <summary>Log-in fills ClientInfo; unknown or locked is invalidID, a wrong password invalidPassword.</summary>
        [Fact]
        public void Validate()
        {
            NewRole("loginRole", "L2", "L1");
            Staff staff = new Staff { EmployeeName = "Login", DeptNo = "0401", Housecode = "H9", IsMaster = true, RoleID = "loginRole", Pwd = "pw" };
            staff.Add();
            // Adding 0xFEE0 turns each ASCII digit into its full-width form; for example, '0'
            // (U+0030) becomes U+FF10. Validate must accept these as the same number.
            string fullWidth = new string(staff.EmployeeNo.Select(c => (char)(c + 0xFEE0)).ToArray());

            // A known number with the wrong password gives invalidPassword, while an unknown
            // number gives invalidID.
            Assert.Equal(LoginResult.invalidPassword, new Staff().Validate(staff.EmployeeNo, "bad", "test"));
            Assert.Equal(LoginResult.invalidID, new Staff().Validate("no-such", "pw", "test"));
            Assert.Equal(LoginResult.success, new Staff().Validate(fullWidth, "pw", "test"));
            // On success ClientInfo holds the staff member's fields and the password as typed, not
            // as stored.
            Assert.Equal((staff.EmployeeNo, "Login", "0401", "loginRole", "H9", true, "pw"),
                (ClientInfo.StaffNO, ClientInfo.StaffName, ClientInfo.DeptNO, ClientInfo.RoleID, ClientInfo.WarehouseRegion, ClientInfo.IsMaster, ClientInfo.PassWord));
            // PrivList comes back in id order, although the role was given L2 before L1.
            Assert.Equal(new[] { "L1", "L2" }, ClientInfo.PrivList.ToArray());

            new Staff().Lock(staff.EmployeeNo);
            // A locked account reports invalidID, not invalidPassword.
            Assert.Equal(LoginResult.invalidID, new Staff().Validate(staff.EmployeeNo, "pw", "test"));
        }

        /// <summary>The older log-in with EmployeeNo and Pwd set, answering through out parameters.</summary>
        [Fact]
        public void ValidateOlderForm()
        {
            Staff added = NewStaff("Older", "0402", password: "pw");
            added.AddPrivilege(new List<string> { "O1" });
            Staff staff = new Staff { EmployeeNo = added.EmployeeNo, Pwd = "pw" };
            // This form reads EmployeeNo and Pwd from the instance and returns the staff data
            // through out parameters.
            LoginResult result = staff.Validate("test", "host", "10.0.0.1", "AA", out string msg, out string house,
                out string name, out string dept, out bool isMaster, out List<string> privileges);
            Assert.Equal((LoginResult.success, "Older", "0402", false), (result, name, dept, isMaster));
            Assert.Equal(new[] { "O1" }, privileges.ToArray());

            staff.Pwd = "bad";
            Assert.Equal(LoginResult.invalidPassword, staff.Validate("test", "host", "10.0.0.1", "AA",
                out msg, out house, out name, out dept, out isMaster, out privileges));
            // On a wrong password the privilege list comes back null.
            Assert.Null(privileges);
        }

        /// <summary>Log-in by domain account; none found is exception, two found throws.</summary>
        [Fact]
        public void ValidateWithDomainAccount()
        {
            Staff staff = new Staff { EmployeeName = "Dom", DeptNo = "0403", DomainAccount = @"corp\dom", Pwd = "pw" };
            staff.Add();
            Assert.Equal(LoginResult.success, new Staff { DomainAccount = @"corp\dom" }.ViewWithDomainId());
            Assert.Equal(staff.EmployeeNo, ClientInfo.StaffNO);
            // No match is reported as LoginResult.exception rather than thrown.
            Assert.Equal(LoginResult.exception, new Staff { DomainAccount = @"corp\none" }.ViewWithDomainId());

            new Staff { EmployeeName = "Dom2", DeptNo = "0403", DomainAccount = @"corp\dom", Pwd = "pw" }.Add();
            // Two staff with the same domain account make the look-up throw Exception.
            Assert.Throws<Exception>(() => new Staff { DomainAccount = @"corp\dom" }.ViewWithDomainId());
        }

        /// <summary>The log-in checks of account, password and a privilege.</summary>
        [Fact]
        public void LoginChecks()
        {
            Staff staff = NewStaff("Check", "01", password: "pw");
            staff.AddPrivilege(new List<string> { "C1" });
            Assert.True(Staff.IsExist(staff.EmployeeNo, MD5.Encrypt("pw")));
            Assert.False(Staff.IsExist(staff.EmployeeNo, MD5.Encrypt("other")));
            // IsContainEmployeePrivileges checks a single privilege id against the staff member's
            // grants.
            Assert.True(Staff.IsContainEmployeePrivileges(staff.EmployeeNo, "C1"));
            Assert.False(Staff.IsContainEmployeePrivileges(staff.EmployeeNo, "C2"));
            new Staff().Lock(staff.EmployeeNo);
            // Locking makes IsExist false even with the right password.
            Assert.False(Staff.IsExist(staff.EmployeeNo, MD5.Encrypt("pw")));
        }

        /// <summary>Log-out closes the log-in that Validate recorded.</summary>
        [Fact]
        public void Logout()
        {
            Staff staff = NewStaff("Logout", "01", password: "pw");
            string open = $"select count(*) from EmployeeLogin where EmployeeNo='{staff.EmployeeNo}' and LogoutTime is null";
            Assert.Equal(LoginResult.success, staff.Validate(staff.EmployeeNo, "pw", "test"));
            // Validate records one open log-in row, and count(*) comes back as a long.
            Assert.Equal(1L, Scalar(open));
            // The row carries the MAC that ClientInfo holds.
            Assert.Equal(ClientInfo.Mac, Scalar($"select Mac from EmployeeLogin where EmployeeNo='{staff.EmployeeNo}'"));
            // Logout is called on the instance that logged in, and it sets LogoutTime so that no
            // open row remains.
            staff.Logout();
            Assert.Equal(0L, Scalar(open));
        }

        /// <summary>Paging through all staff and through a department's.</summary>
        [Fact]
        public void Paging()
        {
            string[] ids = Enumerable.Range(0, 3).Select(i => NewStaff("Page" + i, "0901").EmployeeNo).ToArray();
            // The first argument is the page size and the second is the page number. Three staff
            // in pages of 2 give 2 pages, and page 2 holds only the third, so rows run in number
            // order.
            DataSet page = new Staff { DeptNo = "0901" }.PagingByDeptNo(2, 2, out int records, out int pages);
            Assert.Equal((3, 2), (records, pages));
            Assert.Equal(new[] { ids[2] }, Ids(page.Tables[0]));

            int total = Convert.ToInt32(Scalar("select count(*) from Employee"));
            page = new Staff().PagingAll(2, 1, out records, out pages);
            // The page count rounds up. For example, 5 employees in pages of 2 give (5+1)/2 = 3
            // pages.
            Assert.Equal((total, (total + 1) / 2), (records, pages));
            Assert.Equal(2, page.Tables[0].Rows.Count);
        }

        /// <summary>The department of a staff member.</summary>
        [Fact]
        public void GetOurDept()
        {
            Dept dept = NewDept("Ours");
            Staff staff = NewStaff("Our", dept.DeptNo);
            Assert.Equal("Ours", staff.GetOurDept().Rows[0]["DeptName"]);
        }

        /// <summary>Finding and listing staff.</summary>
        [Fact]
        public void FindAndList()
        {
            Staff leader = NewStaff("CsLeader", "0501", "csTeamLeader");
            Staff cs = NewStaff("CsFindMe", "0501", "ccSales");
            Staff afterSales = NewStaff("Cs2", "0502");
            Staff out1 = NewStaff("Out1", "1401");
            Staff out2 = NewStaff("Out2", "1402");
            Staff locked = NewStaff("CsLocked", "0501");
            new Staff().Lock(locked.EmployeeNo);
            cs.ChangeGroup(leader.EmployeeNo);
            cs.AddPrivilege(new List<string> { "F1" });
            Staff s = new Staff();

            // Query matches part of a name or a staff number.
            Assert.Equal(new[] { cs.EmployeeNo }, Ids(s.Query("FindMe")));
            Assert.Equal(new[] { cs.EmployeeNo }, Ids(s.Query(cs.EmployeeNo)));
            // ListByDeptNo takes a department prefix, so 05 covers 0501 and 0502, but locked staff
            // are left out.
            Assert.Subset(Ids(s.ListByDeptNo("05")).ToHashSet(), new[] { leader.EmployeeNo, cs.EmployeeNo, afterSales.EmployeeNo }.ToHashSet());
            Assert.DoesNotContain(locked.EmployeeNo, Ids(s.ListByDeptNo("05")));
            // Intersect keeps the first sequence's order, so these checks also fix the listing
            // order. Without an argument ListCSSales covers 0501 but not 0502.
            Assert.Equal(new[] { leader.EmployeeNo, cs.EmployeeNo }, Ids(s.ListCSSales()).Intersect(Ids(s.ListByDeptNo("05"))));
            Assert.Contains(afterSales.EmployeeNo, Ids(s.ListCSSales("0502")));
            // Only out1 in 1401 is listed; out2 in 1402 is not.
            Assert.Equal(new[] { out1.EmployeeNo }, Ids(s.ListCSSalesOut()));
            Assert.Equal(new[] { afterSales.EmployeeNo, out1.EmployeeNo }, Ids(s.ListCSAndSalesOut()).Intersect(new[] { afterSales.EmployeeNo, out1.EmployeeNo, out2.EmployeeNo }));
            Assert.Contains(cs.EmployeeNo, Ids(s.ListCS()));
            Assert.DoesNotContain(out1.EmployeeNo, Ids(s.ListCS()));
            // ListCS leaves out 14xx by default, but given 14 it lists both out1 and out2.
            Assert.Equal(new[] { out1.EmployeeNo, out2.EmployeeNo }, Ids(s.ListCS("14")));
            // ListByCS includes locked staff, and without an argument it gives the same list as
            // for 05.
            Assert.Contains(locked.EmployeeNo, Ids(s.ListByCS()));
            Assert.Equal(Ids(s.ListByCS()), Ids(s.ListByCS("05")));
            Assert.Equal(new[] { out1.EmployeeNo, out2.EmployeeNo }, Ids(s.ListByCS("14")));
            Assert.Equal(new[] { cs.EmployeeNo }, Ids(s.ListByRuleID("ccSales")));
            Assert.Equal(new[] { cs.EmployeeNo }, Ids(s.ListByHigherNo(leader.EmployeeNo)));
            Assert.Equal(new[] { cs.EmployeeNo }, Ids(s.GetEmployeesByTeamLeaderId(leader.EmployeeNo, false)));
            // The same leader gives no staff when the second argument is true.
            Assert.Empty(Ids(s.GetEmployeesByTeamLeaderId(leader.EmployeeNo, true)));
            Assert.Equal(new[] { leader.EmployeeNo }, Ids(s.GetTeamLeaderEmployeesByDepartmentId("05", false)));
            // With true, only the locked member of 0501 is listed.
            Assert.Equal(new[] { locked.EmployeeNo }, Ids(s.GetUserListByDepartmentId("0501", true)));
            Assert.Equal(new[] { cs.EmployeeNo }, Ids(s.GetByPriv("F1")));
            // A department filter narrows GetByPriv, so 0502 gives nobody and 0501 gives cs.
            Assert.Empty(Ids(s.GetByPriv("F1", "0502")));
            Assert.Equal(new[] { cs.EmployeeNo }, Ids(s.GetByPriv("F1", "0501")));

            Dept dept = NewDept("Named");
            Staff named = NewStaff("Named", dept.DeptNo);
            DataTable withName = new Staff { DeptNo = dept.DeptNo }.GetByDeptNoWithDeptName();
            Assert.Equal(new[] { named.EmployeeNo }, Ids(withName));
            Assert.Equal("Named", withName.Rows[0]["DeptName"]);
            s.Lock(out1.EmployeeNo);
            // Locking out1 takes it out of ListCSAndSalesOut.
            Assert.DoesNotContain(out1.EmployeeNo, Ids(s.ListCSAndSalesOut()));
        }

        /// <summary>The delivery men.</summary>
        [Fact]
        public void DeliverMen()
        {
            Dept dept = NewDept("Delivery");
            Staff deliverer = NewStaff("Deliverer", dept.DeptNo, Staff.DeliveryRole);
            Staff other = NewStaff("NotDeliverer", dept.DeptNo);
            Assert.Contains(deliverer.EmployeeNo, Ids(new Staff().GetAllDeliverMan()));
            // Only staff with the delivery role are listed, even within the same department.
            Assert.DoesNotContain(other.EmployeeNo, Ids(new Staff().GetAllDeliverMan()));
            DataRow row = new Staff().GetAllDeliverManWithDeptName().Rows.Cast<DataRow>().Single(r => r["EmployeeNo"].Equals(deliverer.EmployeeNo));
            Assert.Equal("Delivery", row["DeptName"]);
        }

        /// <summary>Locking staff also frees their team members.</summary>
        [Fact]
        public void LockAndMultiLock()
        {
            Staff leader = NewStaff("Leader", "01");
            Staff member = NewStaff("Member", "01");
            member.ChangeGroup(leader.EmployeeNo);
            new Staff().Lock(leader.EmployeeNo);
            Assert.True(Read(leader.EmployeeNo).Locked);
            // Locking a leader also detaches the leader's group members.
            Assert.Empty(Ids(new Staff().ListByHigherNo(leader.EmployeeNo)));

            Staff a = NewStaff("A", "01", "sysAdmin");
            Staff b = NewStaff("B", "01");
            Staff aMember = NewStaff("AMember", "01");
            aMember.ChangeGroup(a.EmployeeNo);
            new Staff().MultiLock(new[] { a.EmployeeNo, b.EmployeeNo });
            // MultiLock locks each given staff member and clears their RoleID, as a's sysAdmin
            // role reads back empty.
            Assert.Equal((true, "", true), (Read(a.EmployeeNo).Locked, Read(a.EmployeeNo).RoleID, Read(b.EmployeeNo).Locked));
            Assert.Empty(Ids(new Staff().ListByHigherNo(a.EmployeeNo)));
            // Members are detached from the leader, not locked with it.
            Assert.False(Read(aMember.EmployeeNo).Locked);
        }

        /// <summary>The warehouses of a staff member.</summary>
        [Fact]
        public void Warehouses()
        {
            Execute("insert into StoreHouse(HouseCode,HouseName,HouseType,ProductType,IsCancelled) values"
                + "('0901','Main',1,'A',0),('0902','Samples',2,'B',0),('0903','Closed',1,'A',1)");
            Staff staff = NewStaff("Keeper", "04");
            foreach (string house in new[] { "0903", "0902", "0901" })
                staff.AddHouseRel(house);
            // Adding 0901 a second time must not make a duplicate link.
            staff.AddHouseRel("0901");

            Assert.Equal(new[] { "0901", "0902", "0903" }, staff.GetHouseRel().Cast<string>().OrderBy(h => h).ToArray());
            // The cancelled 0903 stays linked but is left out of GetOwnHouses, which lists houses
            // in code order.
            Assert.Equal(new[] { "0901", "0902" }, Column(staff.GetOwnHouses(), "HouseCode"));
            Assert.Equal(new[] { "0901" }, Column(staff.GetOwnHousesSample(), "HouseCode"));
            Assert.Equal("0902", staff.GetOwnTypedHouse(2));
            // With no linked house of type 3 the answer is an empty string.
            Assert.Equal(string.Empty, staff.GetOwnTypedHouse(3));
            staff.ClearHouseRel();
            Assert.Empty(staff.GetHouseRel());
        }

        /// <summary>A staff member's own privileges.</summary>
        [Fact]
        public void OwnPrivileges()
        {
            Staff staff = NewStaff("Priv", "01");
            staff.AddPrivilege(new List<string> { "P2", "P1" });
            Assert.Equal(new[] { "P1", "P2" }, staff.GetOwnPriv().OrderBy(p => p).ToArray());
            staff.ClearPrivilege();
            Assert.Empty(staff.GetOwnPriv());
        }

        /// <summary>One privilege for many staff, and copying one person's privileges.</summary>
        [Fact]
        public void MultiPrivileges()
        {
            Staff a = NewStaff("MA", "01");
            Staff b = NewStaff("MB", "01");
            Staff person = NewStaff("Person", "01");
            person.AddPrivilege(new List<string> { "Q1", "Q2" });
            string[] both = { a.EmployeeNo, b.EmployeeNo };

            new Staff().MultiAddPrivilege("M1", both);
            new Staff().MultiAddPrivilege("M1", both);
            // Granting M1 twice leaves it held once.
            Assert.Equal(new[] { "M1" }, a.GetOwnPriv());
            new Staff().MultiDelPrivilege("M1", new[] { a.EmployeeNo });
            Assert.Empty(a.GetOwnPriv());
            Assert.Equal(new[] { "M1" }, b.GetOwnPriv());
            // An empty staff list throws ArgumentNullException for both the bulk delete and the
            // bulk add.
            Assert.Throws<ArgumentNullException>(() => new Staff().MultiDelPrivilege("M1", new string[0]));
            Assert.Throws<ArgumentNullException>(() => new Staff().MultiAddPrivilege("M1", new string[0]));

            object open = Scalar(Connections);
            new Staff().MultiAddPrivilegeWithPerson(person.EmployeeNo, both);
            new Staff().MultiAddPrivilegeWithPerson(person.EmployeeNo, both);
            // An unchanged connection count shows that the copying closed every connection it
            // opened.
            Assert.Equal(open, Scalar(Connections));
            // Copying twice still gives each target Q1 and Q2 once.
            Assert.Equal(new[] { "Q1", "Q2" }, a.GetOwnPriv().OrderBy(p => p).ToArray());
            Assert.Equal(new[] { "Q1", "Q2" }, b.GetOwnPriv().OrderBy(p => p).ToArray());
        }

        /// <summary>Team leaders and their groups.</summary>
        [Fact]
        public void TeamLeaders()
        {
            Staff leader = NewStaff("TL", "0601");
            Staff member = NewStaff("TM", "0601");
            leader.SetTeamLeader();
            member.ChangeGroup(leader.EmployeeNo);
            // SetTeamLeader puts the staff member on the department's team-leader list.
            Assert.Equal(new[] { leader.EmployeeNo }, Ids(new Staff().GetTeamLeaders("0601")));
            Assert.Equal(new[] { member.EmployeeNo }, Ids(new Staff().ListByHigherNo(leader.EmployeeNo)));
            leader.CancelTeamLeader();
            Assert.Empty(Ids(new Staff().GetTeamLeaders("0601")));
            // CancelTeamLeader takes the staff member off the list and frees the group members.
            Assert.Empty(Ids(new Staff().ListByHigherNo(leader.EmployeeNo)));
        }

        /// <summary>The suppliers a staff member manages.</summary>
        [Fact]
        public void ManageSuppliers()
        {
            Staff staff = NewStaff("Buyer", "01");
            staff.ManageSuppliers.AddRange(new[] { 7, 3 });
            staff.SaveManageSuppliers();
            // SaveManageSuppliers stores the ids in the ManageSuppliers list, in any order.
            Assert.Equal(new[] { 3, 7 }, staff.GetManageSuppliers().OrderBy(i => i).ToArray());
            staff.ManageSuppliers.Clear();
            staff.ManageSuppliers.Add(5);
            staff.SaveManageSuppliers();
            // Saving again replaces the earlier set, and a fresh object with only EmployeeNo reads
            // back just 5.
            Assert.Equal(new[] { 5 }, new Staff { EmployeeNo = staff.EmployeeNo }.GetManageSuppliers().ToArray());
        }

        /// <summary>Resetting passwords in bulk.</summary>
        [Fact]
        public void MultiUpdatePassword()
        {
            Staff a = NewStaff("PA", "01");
            Staff b = NewStaff("PB", "01");
            new Staff().MultiUpdatePassword("reset", new[] { a.EmployeeNo, b.EmployeeNo });
            Assert.Equal(LoginResult.success, new Staff().Validate(a.EmployeeNo, "reset", "test"));
            Assert.Equal(LoginResult.success, new Staff().Validate(b.EmployeeNo, "reset", "test"));
            // An empty list throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new Staff().MultiUpdatePassword("reset", new List<string>()));
        }
    }
}
