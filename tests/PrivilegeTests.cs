/*
 * Exercises Privilege against the test database: adding, editing, locking and deleting one
 * privilege, and the effect on a staff member who holds it. It also covers lists that carry the
 * program name looked up from StatusCodeInfo rows of type App, the next serial number for a
 * prefix, and data privileges (Type 4) whose choices come from the SQL kept in Remark.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selnotec.Validate;
using Xunit;
using static Security.Tests.Helpers;

namespace Security.Tests
{
    public class PrivilegeTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. Programs 1 and 2 get names; the Other row
        /// shares code 1 but must not be taken as a program.
        /// </summary>
        static PrivilegeTests()
        {
            Execute("insert into StatusCodeInfo(CodeType,CodeNo,CodeDesc) values ('App',1,'Orders'),('App',2,'Stock'),('Other',1,'Not a program')");
        }

        static Privilege NewPrivilege(string id, short appId, string intro = "intro")
        {
            Privilege privilege = new Privilege { PrivID = id, PrivIntro = intro, AppId = appId, Remark = "r" };
            privilege.Add();
            return privilege;
        }

        /// <summary>
        /// Keeps only ids starting with T so that privileges made by other tests in the shared
        /// database do not affect the Lists assertions.
        /// </summary>
        static string[] PrivIds(DataTable table)
        {
            return Column(table, "PrivID").Where(id => id.StartsWith("T")).ToArray();
        }

        /// <summary>Add, edit, read, lock and delete a privilege.</summary>
        [Fact]
        public void AddEditReadLockAndDelete()
        {
            Privilege privilege = NewPrivilege("K001", 1);
            Assert.True(privilege.Exists("K001"));
            privilege.PrivIntro = "It's new";
            privilege.Remark = "o'k";
            privilege.AppId = 2;
            privilege.Edit();
            Privilege read = privilege.GetModel("K001");
            // Apostrophes in PrivIntro and Remark are expected to come back removed, so "It's new"
            // reads as "Its new".
            Assert.Equal(("Its new", (short)2, "ok"), (read.PrivIntro, read.AppId, read.Remark));
            Assert.Null(privilege.GetModel("K999"));

            Staff holder = NewStaff("KHolder", "01");
            holder.AddPrivilege(new List<string> { "K001" });
            // Locking with a true second argument also takes the privilege away from staff who
            // hold it.
            privilege.SetLock(true, true);
            Assert.True(privilege.GetModel("K001").IsLock);
            Assert.Empty(holder.GetOwnPriv());
            holder.AddPrivilege(new List<string> { "K001" });
            // Unlocking with true leaves the re-added grant in place.
            privilege.SetLock(false, true);
            Assert.False(privilege.GetModel("K001").IsLock);
            Assert.Equal(new[] { "K001" }, holder.GetOwnPriv());

            // Delete removes the privilege and every staff grant of it.
            privilege.Delete();
            Assert.False(privilege.Exists("K001"));
            Assert.Empty(holder.GetOwnPriv());
        }

        /// <summary>Privileges listed with their program's name.</summary>
        [Fact]
        public void Lists()
        {
            NewPrivilege("T002", 2);
            // T001 is locked without touching holders. It still shows in ListAll and ListByAppId,
            // but not in ListPub.
            NewPrivilege("T001", 2).SetLock(true, false);
            NewPrivilege("T003", 1);
            NewPrivilege("T004", 3);
            // T004 names program 3, which has no App row, and T005 is a data privilege. Neither
            // appears in the lists below.
            Execute("insert into Privilege(PrivID,PrivIntro,AppId,Remark,Type) values ('T005','data',1,'',4)");
            Privilege p = new Privilege();

            DataTable all = p.ListAll();
            // Rows come by program first (1 before 2), then by id, hence T003, T001, T002.
            Assert.Equal(new[] { "T003", "T001", "T002" }, PrivIds(all));
            Assert.Equal("Orders", all.Rows.Cast<DataRow>().Single(r => r["PrivID"].Equals("T003"))["AppName"]);
            Assert.Equal(new[] { "T001", "T002" }, PrivIds(p.ListByAppId("2")));
            Assert.Equal(new[] { "T003", "T002" }, PrivIds(p.ListPub()));
        }

        /// <summary>The next privilege number for a one-letter prefix.</summary>
        [Fact]
        public void GetCurrentSerialNo()
        {
            Privilege p = new Privilege();
            // The next number is the highest existing number plus one, padded to three digits.
            // With no S privileges the answer is S001; after S009 and S010 it is S011.
            Assert.Equal("S001", p.GetCurrentSerialNo("S"));
            NewPrivilege("S009", 1);
            NewPrivilege("S010", 1);
            Assert.Equal("S011", p.GetCurrentSerialNo("S"));
            // A blank prefix counts as missing and throws ArgumentNullException. A prefix longer
            // than one letter throws ArgumentException.
            Assert.Throws<ArgumentNullException>(() => p.GetCurrentSerialNo(" "));
            Assert.Throws<ArgumentException>(() => p.GetCurrentSerialNo("SS"));
        }

        /// <summary>Data privileges, their choices from the query in Remark, and what a staff member holds.</summary>
        [Fact]
        public void DataPrivileges()
        {
            Execute("insert into Privilege(PrivID,PrivIntro,AppId,Remark,Type,IsLock) values "
                + "('D001','Programs',1,'select CodeNo as Code, CodeDesc as Name from StatusCodeInfo where CodeType=''App'' order by CodeNo',4,0),"
                + "('D002','Locked',1,'',4,1),('D003','Function',1,'',1,0)");
            Privilege p = new Privilege();
            // Only unlocked privileges of Type 4 are listed, under the column Code, so D002
            // (locked) and D003 (Type 1) are left out.
            Assert.Equal(new[] { "D001" }, Column(p.GetDataPrivilege(), "Code"));
            Assert.Equal(new[] { "Orders", "Stock" }, Column(p.GetDataPrivilegeData("D001"), "Name"));
            // D003 is not a data privilege, so there is no query to run and the answer is null.
            Assert.Null(p.GetDataPrivilegeData("D003"));

            p.SaveEmployeeDataPrivilege("0001", "D001", new List<string> { "1", "2" });
            // Saving replaces the earlier choices, so after saving {1, 2} and then {2} only 2 is
            // left.
            p.SaveEmployeeDataPrivilege("0001", "D001", new List<string> { "2" });
            Assert.Equal(new[] { "2" }, Column(p.GetEmployeeDataPrivilege("0001", "D001"), "Data"));
            // A privilege with nothing saved gives an empty table, not null.
            Assert.Empty(p.GetEmployeeDataPrivilege("0001", "D003").Rows);
        }
    }
}
