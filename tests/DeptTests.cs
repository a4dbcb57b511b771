using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Selnotec.Validate;
using Xunit;

namespace Security.Tests
{
    public class DeptTests
    {
        /// <summary>Job 24: add, edit and view a department.</summary>
        [Fact]
        public void AddEditAndView()
        {
            Dept top = new Dept { DeptName = "Top" };
            top.Add();
            Assert.Matches("^[0-9]{2}$", top.DeptNo);
            Dept sub = new Dept { DeptName = "Sub", ParentNo = top.DeptNo };
            sub.Add();
            Assert.Equal(top.DeptNo + "01", sub.DeptNo);
            Dept sub2 = new Dept { DeptName = "Sub2", ParentNo = top.DeptNo };
            sub2.Add();
            Assert.Equal(top.DeptNo + "02", sub2.DeptNo);

            sub.DeptName = "Renamed";
            sub.Locked = true;
            sub.Edit();
            Dept read = new Dept { DeptNo = sub.DeptNo };
            read.View();
            Assert.Equal("Renamed", read.DeptName);
            Assert.True(read.Locked);
        }
    }
}
