/*
 * Applies a room's object list to the seat map and pathfinder that parseHeightmap already created
 * for roomID.
 */
using System;
using ParticleFramework;

namespace Mobiles.Rooms
{
    class ObjectManager
    {

        public static void parseObjects(string objects, int roomID, Mobiles.Pathfinding.PathFinder tPathfinder) {
            // Seat[x,y] = [height];
            if (objects != "") { // has objects...
                string[] strArr = objects.Split('\n');
                for (int i = 0; i < strArr.Length; i++)
                {
                    // Type is field 1 and the cell is fields 2 and 3. A chair stays walkable and
                    // stores the first character of field 5 as an integer. Any other type sets its
                    // cell to 0, the value parseHeightmap gives x cells.
                    string[] parms = strArr[i].Split(' ');
                    string type = parms[1];
                    int x = Convert.ToInt32(parms[2]);
                    int y = Convert.ToInt32(parms[3]);
                    if (type == "chair")
                    {
                        RoomManager.seatMaps[roomID][x, y] = Convert.ToInt32(parms[5].Substring(0, 1));
                    }
                    else {
                        tPathfinder.setCell(x, y, 0);
                    }
                    // A table at (2,3) also sets (3,3), (3,4) and (2,4), covering a 2x2 square.
                    if(type == "table"){
                        tPathfinder.setCell(x+1, y, 0);
                        tPathfinder.setCell(x+1, y+1, 0);
                        tPathfinder.setCell(x, y+1, 0);
                    }
                }
            }
        }
    }
}
