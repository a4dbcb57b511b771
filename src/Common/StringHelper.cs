/*
 * Turns full-width characters into ASCII: U+3000 becomes a space, and U+FF01 to U+FF5E move down
 * by 0xFEE0, so full-width A at U+FF21 becomes A at 0x41; null returns null.
 */
using System.Text;

namespace Selnotec.ERP.Common
{
    public class StringHelper
    {
        /// <summary>
        /// 全角转半角
        /// </summary>
        public static string ToDBC(string input)
        {
            if (input == null) return null;
            StringBuilder sb = new StringBuilder(input);
            for (int i = 0; i < sb.Length; i++)
            {
                if (sb[i] == '\u3000')
                    sb[i] = ' ';
                else if (sb[i] >= '\uFF01' && sb[i] <= '\uFF5E')
                    sb[i] = (char)(sb[i] - 0xFEE0);
            }
            return sb.ToString();
        }
    }
}
