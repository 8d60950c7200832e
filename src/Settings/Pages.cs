/*
 * Paging constants and helpers that derive page count and current page from an offset, page size
 * and total.
 */
using System;

namespace EvsaNia.Settings
{
    public class Pages
    {
        public const Int32 PAGESIZE = 10;
        public const Int32 STARTOFFSET = 0;
        public const Int32 NONEVOICE = 0;

        public Int32 count { get; set; }
		public Int64 offset { get; set; }
		public Int32 pagesize { get; set; }
		public Int64 total { get; set; }
		

		public Int64 currentpage { get; set; }
		public Int64 pagescount { get; set; }

		/// <summary>
		/// Rounds up, and a zero total still gives one page: pagesCount(25, 10) = 3, pagesCount(20,
		/// 10) = 2, pagesCount(0, 10) = 1; pagesize must be nonzero.
		/// </summary>
		public static Int64 pagesCount(Int64 total, int pagesize)
		{
			return total > 0 && total % pagesize == 0 ? total / pagesize : total / pagesize + 1;
		}

		/// <summary>
		/// The page is 1-based: offset 30 with pagesize 10 gives 30 / 10 + 1 = 4.
		/// </summary>
		public static Int64 currentPage(Int64 offset, Int32 pagesize, Int64 total)
		{
			if (offset == 0)
			{
				return 1;
			}
			else
			{
				return offset / pagesize + 1;
			}
		}
    }
}
