/*
 * Turns the signs of the x and y differences between two points into a code from 0 to 7, which
 * UserObject stores as Rotation.
 */
namespace App.Analysis
{
    class IntervalComparer
    {
        /// <summary>
        /// returns the octant code (0-7) of the first point relative to the second
        /// </summary>
        public static int CompareIntervals(int maxX, int maxY, int x, int y)
        {
            int direction = 0;
            // Both-axis cases are tested before single-axis ones, so (5,5) against (3,7) gives 5.
            // Equal points fall through to 0, the same code as equal x with a larger y.
            if (maxX > x && maxY > y)
                direction = 7;
            else if (maxX < x && maxY < y)
                direction = 3;
            else if (maxX > x && maxY < y)
                direction = 5;
            else if (maxX < x && maxY > y)
                direction = 1;
            else if (maxX > x)
                direction = 6;
            else if (maxX < x)
                direction = 2;
            else if (maxY < y)
                direction = 4;
            else
                direction = 0;
            return direction;
        }
    }
}
