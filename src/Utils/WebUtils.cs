/*
 * Joins a sorted dictionary into a key=value string separated by "&", in the dictionary's key
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


using System.Web;


namespace RalroTor.Utils
{
    public class WebUtils
    {
        public static string CreateLinkString(SortedDictionary<string, string> dicArray)
        {
            StringBuilder prestr = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in dicArray)
            {
                prestr.Append(temp.Key + "=" + temp.Value + "&");
            }

            int nLen = prestr.Length;
            if (nLen > 0)
            {
                // Drops the trailing "&", so {a:1, b:2} yields "a=1&b=2" and an empty dictionary
                // yields an empty string.
                prestr.Remove(nLen - 1, 1);
            }

            return prestr.ToString();
        }
    }
}
