/*
 * Holds one room cell position as a pair of integer coordinates.
 */
namespace Mobiles.Rooms
{
    class Tile
    {
        public int x, y;

        public Tile(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
