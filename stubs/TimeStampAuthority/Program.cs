// Runs the loopback time stamp authority of TimeStampAuthority.cs until Enter is pressed.
using System;

namespace Mivoza.Pdf.Stubs
{
    internal static class Program
    {
        private static void Main()
        {
            using (TimeStampAuthority authority = new TimeStampAuthority())
            {
                Console.WriteLine(authority.Url);
                Console.ReadLine();
            }
        }
    }
}
