/*
 * Exposes the ERP data layer's connection string to this namespace's classes.
 */
namespace Selnotec.Validate
{
    public class DBConn
    {
        public static string ConnString
        {
            get
            {
                return Selnotec.ERP.DAL.DBConn.ConnString;
            }
        }
    }
}
