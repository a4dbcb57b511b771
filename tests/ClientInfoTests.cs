/*
 * Checks that a successful Staff.Validate fills the static ClientInfo. The administrator account
 * 0001 with the default password reports as system admin. A later log-in by a new staff member
 * holding W1 to W3 then shows warehouse staff with those privileges.
 */
using System.Collections.Generic;
using Selnotec.Validate;
using Xunit;
using static Security.Tests.Helpers;

namespace Security.Tests
{
    public class ClientInfoTests
    {
        /// <summary>The session after a real log-in.</summary>
        [Fact]
        public void SessionAfterLogin()
        {
            Assert.Equal(LoginResult.success, new Staff().Validate("0001", Staff.DEFAULT_PASSWORD, "test"));
            Assert.Equal("Administrator(0001)", ClientInfo.StaffNameAndNo);
            Assert.True(ClientInfo.IsSystemAdmin);
            Assert.False(ClientInfo.IsWarehouseStaff);

            Staff keeper = NewStaff("Keeper", "0402", password: "pw");
            keeper.AddPrivilege(new List<string> { "W2", "W1", "W3" });
            Assert.Equal(LoginResult.success, new Staff().Validate(keeper.EmployeeNo, "pw", "test"));
            // IsSystemAdmin turning false shows that the second log-in replaced the first session
            // rather than adding to it.
            Assert.False(ClientInfo.IsSystemAdmin);
            Assert.True(ClientInfo.IsWarehouseStaff);
            Assert.True(ClientInfo.IsInMyPriv("W1"));
            Assert.True(ClientInfo.IsInMyPriv("W3"));
            Assert.False(ClientInfo.IsInMyPriv("W4"));
        }
    }
}
