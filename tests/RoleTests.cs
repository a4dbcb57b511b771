/*
 * Exercises Role against the test database. It covers adding, renaming and deleting a role, a
 * role's privileges reaching the staff who hold it, copying and clearing those privileges, and the
 * checks for call-centre and team-leader roles.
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
    public class RoleTests
    {
        static string[] RoleIds()
        {
            return Column(new Role().ListAll(), "RoleID");
        }

        /// <summary>Add, rename, list and delete a role; deleting detaches its staff and privileges.</summary>
        [Fact]
        public void AddRenameDeleteAndList()
        {
            // The apostrophe in the id is expected to be dropped on Add, so the role is stored as
            // one, and the holder is given that stored id.
            Role role = new Role { RoleID = "o'ne", RoleName = "First" };
            role.Add();
            role.AddPriv(new List<string> { "R1" });
            Staff holder = NewStaff("Holder", "01", "one");
            role.RoleName = "Renamed";
            role.Rename();
            Assert.Equal("Renamed", new Role().ListAll().Rows.Cast<DataRow>().Single(r => r["RoleID"].Equals("one"))["RoleName"]);

            // Delete removes the role and its privilege list, and clears RoleID on every staff
            // member who held it.
            role.Delete();
            Assert.DoesNotContain("one", RoleIds());
            Assert.Empty(role.GetPrivIDList());
            Assert.Equal("", Read(holder.EmployeeNo).RoleID);
        }

        /// <summary>A role's privileges reach every holder once, even when added twice; clear and copy.</summary>
        [Fact]
        public void Privileges()
        {
            Role role = new Role { RoleID = "privRole", RoleName = "Priv" };
            role.Add();
            Staff a = NewStaff("HolderA", "01", "privRole");
            Staff b = NewStaff("HolderB", "01", "privRole");
            role.AddPriv(new List<string> { "R3", "R2" });
            // Adding the same pair twice gives each holder R2 and R3 once.
            role.AddPriv(new List<string> { "R3", "R2" });
            Assert.Equal(new[] { "R2", "R3" }, a.GetOwnPriv().OrderBy(p => p).ToArray());
            Assert.Equal(new[] { "R2", "R3" }, b.GetOwnPriv().OrderBy(p => p).ToArray());
            // The role's own list keeps both copies of each id, in id order.
            Assert.Equal(new[] { "R2", "R2", "R3", "R3" }, role.GetPrivIDList());

            // copyRole is never added as a role; CopyPriv takes the target id first, then the
            // source, and copies the list with its duplicates.
            Role copy = new Role { RoleID = "copyRole" };
            copy.CopyPriv("copyRole", "privRole");
            Assert.Equal(new[] { "R2", "R2", "R3", "R3" }, copy.GetPrivIDList());
            // Clearing the source leaves the copy's four entries untouched.
            role.ClearPriv();
            Assert.Empty(role.GetPrivIDList());
            Assert.Equal(4, copy.GetPrivIDList().Count);
        }

        /// <summary>Call-centre roles, and the team-leader roles from the database function.</summary>
        [Fact]
        public void Checks()
        {
            // Call-centre membership holds for OUT_CS and for the literal cs but not for the admin
            // role. A null id throws NullReferenceException.
            Assert.True(Role.IsMemberOfCallCeneter(Role.OUT_CS));
            Assert.True(Role.IsMemberOfCallCeneter("cs"));
            Assert.False(Role.IsMemberOfCallCeneter(Role.SYSTEM_ADMIN));
            Assert.Throws<NullReferenceException>(() => Role.IsMemberOfCallCeneter(null));

            foreach (string id in new[] { Role.CSTeamLeader, Role.OUT_CSTeamLeader, Role.CS })
                new Role { RoleID = id, RoleName = id }.Add();
            // Only the two team-leader roles come back, joined by a comma, and CS itself is not
            // among them.
            Assert.Equal("ccOSalesTeamLeader,ccSalesTeamLeader", new Role().GetCSTeamLeaderRole());
        }
    }
}
