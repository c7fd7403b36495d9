using System.Text;

namespace Mobiles.Security
{
    class Cleaner
    {
        /// <summary>
        /// drops what would break the packet framing: '#' and control characters
        /// </summary>
        public static string cleanString(string text)
        {
            StringBuilder clean = new StringBuilder();
            foreach (char c in text)
            {
                if (c != '#' && !char.IsControl(c))
                    clean.Append(c);
            }
            return clean.ToString();
        }
    }
}
