// Stand-in for the string table that hides some strings of UserObject: the real one is not part
// of this project. Decode hands its argument back unchanged; nothing is decoded.
namespace App.Analysis
{
    class StringTable
    {
        public static string Decode(string text)
        {
            return text;
        }
    }
}
