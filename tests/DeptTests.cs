/*
 * Exercises Dept against the shared test database. It covers how new departments and
 * sub-departments are numbered, editing and reading back, the list queries with locked departments
 * kept or left out, a department's valid staff and merging. Each test builds its own departments,
 * so numbers are checked relative to the parent's number rather than as fixed values.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selnotec.Validate;
using Xunit;
using static Security.Tests.Helpers;

namespace Security.Tests
{
    public class DeptTests
    {
        /// <summary>
        /// Sorts the DeptNo column so the assertions do not depend on the order in which a query
        /// returns its rows.
        /// </summary>
        static string[] Numbers(DataTable table)
        {
            return Column(table, "DeptNo").OrderBy(n => n).ToArray();
        }

        /// <summary>Add, edit and view a department; a sub-department takes its parent's number.</summary>
        [Fact]
        public void AddEditAndView()
        {
            Dept top = NewDept("Top");
            // A top-level department gets two digits, and each child appends a two-digit counter.
            // For example, if top is 05, its children are 0501 and 0502, and the first child of
            // 0502 is 050201.
            Assert.Matches("^[0-9]{2}$", top.DeptNo);
            Assert.Equal(top.DeptNo + "01", NewDept("Sub", top.DeptNo).DeptNo);
            Dept sub = NewDept("Sub2", top.DeptNo);
            Assert.Equal(top.DeptNo + "02", sub.DeptNo);
            Assert.Equal(top.DeptNo + "0201", NewDept("SubSub", sub.DeptNo).DeptNo);

            sub.DeptName = "Renamed";
            sub.Locked = true;
            sub.Edit();
            // A fresh Dept with only DeptNo set proves that View reloads the row from the database
            // instead of reusing the edited object.
            Dept read = new Dept { DeptNo = sub.DeptNo };
            read.View();
            Assert.Equal("Renamed", read.DeptName);
            Assert.True(read.Locked);
        }

        /// <summary>The department lists, locked ones left out where asked.</summary>
        [Fact]
        public void Lists()
        {
            Dept top = NewDept("ListTop");
            Dept open = NewDept("Open", top.DeptNo);
            Dept locked = NewDept("Locked", top.DeptNo);
            locked.Locked = true;
            locked.Edit();
            Dept other = NewDept("Other");
            Dept dept = new Dept();

            // ListAll keeps the locked child and ListValid drops it. ListBigDept holds top-level
            // departments only, so the child open is absent.
            Assert.Contains(locked.DeptNo, Numbers(dept.ListAll()));
            Assert.DoesNotContain(locked.DeptNo, Numbers(dept.ListValid()));
            Assert.Contains(open.DeptNo, Numbers(dept.ListValid()));
            Assert.Contains(top.DeptNo, Numbers(dept.ListBigDept()));
            Assert.DoesNotContain(open.DeptNo, Numbers(dept.ListBigDept()));
            // ListSubDept returns only unlocked direct children: locked shares the parent yet is
            // left out.
            Assert.Equal(new[] { open.DeptNo }, Numbers(dept.ListSubDept(top.DeptNo)));
            Assert.Equal("Open", dept.SearchDept(open.DeptNo).Rows[0]["DeptName"]);

            // With false, each listed department comes with its unlocked children: top brings
            // open, other brings none, and locked is excluded. With true, only the locked
            // department under top is returned.
            Assert.Equal(new[] { top.DeptNo, open.DeptNo, other.DeptNo },
                Numbers(dept.GetDepartmentList(new List<string> { top.DeptNo, other.DeptNo }, false)));
            Assert.Equal(new[] { locked.DeptNo }, Numbers(dept.GetDepartmentList(new List<string> { top.DeptNo }, true)));
            // A null list with false gives the same set as ListValid.
            Assert.Equal(Numbers(dept.ListValid()), Numbers(dept.GetDepartmentList(null, false)));
        }

        /// <summary>A department's valid staff, and merging one department into another.</summary>
        [Fact]
        public void ValidStaffAndMerge()
        {
            Dept source = NewDept("Source");
            Dept target = NewDept("Target");
            Staff a = NewStaff("A", source.DeptNo);
            Staff b = NewStaff("B", NewDept("SourceSub", source.DeptNo).DeptNo);
            Staff locked = NewStaff("Locked", source.DeptNo);
            // Locking the third member keeps the row but should take it out of GetValidStaff.
            new Staff().Lock(locked.EmployeeNo);

            // GetValidStaff takes in sub-departments as well, so b in SourceSub is listed.
            List<Staff> valid = source.GetValidStaff();
            Assert.Equal("A", valid.Single(s => s.EmployeeNo == a.EmployeeNo).EmployeeName);
            Assert.Contains(valid, s => s.EmployeeNo == b.EmployeeNo);
            Assert.DoesNotContain(valid, s => s.EmployeeNo == locked.EmployeeNo);
            // A Dept with no DeptNo gives null rather than an empty list.
            Assert.Null(new Dept().GetValidStaff());

            // Merge moves only staff who sit directly in the source, not those in its
            // sub-department, and leaves the source department locked.
            source.Merge(source.DeptNo, target.DeptNo);
            Assert.Contains(target.GetValidStaff(), s => s.EmployeeNo == a.EmployeeNo);
            Assert.DoesNotContain(target.GetValidStaff(), s => s.EmployeeNo == b.EmployeeNo);
            Dept merged = new Dept { DeptNo = source.DeptNo };
            merged.View();
            Assert.True(merged.Locked);
        }
    }
}
