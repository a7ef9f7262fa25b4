/*
 * Sorts integers in descending order, treating 0 as 10. For example, Compare(0, 15) computes 15 -
 * 10 = 5, so 15 sorts first.
 */
using System.Collections.Generic;

namespace ralsaLio.Utils
{
    public class VatComparer : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            if (x == 0)
                x = 10;
            if (y == 0)
                y = 10;
            return y - x;
        }
    }
}
