using System.Text;

namespace EvsaNia.Utils
{
    /// <summary>
    /// Sort key of a name: each Chinese character becomes the first letter of its pinyin (by its
    /// GB2312 code), Latin letters become upper case, everything else stays. "张三a" gives "ZSA".
    /// </summary>
    class EcanConvertToCh
    {
        private static readonly int[] STARTS = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324,
            49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string LETTERS = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public static string convertToSortkey(string name)
        {
            StringBuilder key = new StringBuilder();
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            foreach (char c in name)
            {
                byte[] bytes = gb2312.GetBytes(c.ToString());
                int code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                char letter = char.ToUpperInvariant(c);
                for (int i = 0; i < LETTERS.Length; i++)
                {
                    if (code >= STARTS[i] && code < STARTS[i + 1])
                    {
                        letter = LETTERS[i];
                        break;
                    }
                }
                key.Append(letter);
            }
            return key.ToString();
        }
    }
}
