// What a desktop program does with the library: log in, show the session, add a department and a staff
// member in it, list that department's staff, log out.
using System;
using Selnotec.Validate;

Staff admin = new Staff();
Console.WriteLine("Log-in of 0001 with a wrong password: " + admin.Validate("0001", "wrong", "Example"));
Console.WriteLine("Log-in of 0001 with the default password: " + admin.Validate("0001", Staff.DEFAULT_PASSWORD, "Example"));
Console.WriteLine($"Session: {ClientInfo.StaffNameAndNo}, dept '{ClientInfo.DeptNO}', role {ClientInfo.RoleID}, system admin {ClientInfo.IsSystemAdmin}");
Console.WriteLine($"Host: {ClientInfo.HostName}, IP {ClientInfo.IP}, MAC {ClientInfo.Mac}");

Dept dept = new Dept { DeptName = "Warehouse" };
dept.Add();
Console.WriteLine($"New department {dept.DeptNo} {dept.DeptName}");

Staff staff = new Staff { EmployeeName = "Li Lei", DeptNo = dept.DeptNo, Pwd = Staff.DEFAULT_PASSWORD };
staff.Add();
Console.WriteLine($"New staff member {staff.EmployeeNo} {staff.EmployeeName}");

Console.WriteLine($"Staff of department {dept.DeptNo}:");
foreach (Staff member in dept.GetValidStaff())
    Console.WriteLine($"  {member.EmployeeNo} {member.EmployeeName}");

admin.Logout();
Console.WriteLine("Logged out " + ClientInfo.StaffNameAndNo);
