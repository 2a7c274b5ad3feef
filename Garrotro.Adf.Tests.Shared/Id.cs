/*
 * Hands out increasing ints from one shared static counter, starting at 101.
 */
namespace Garrotro.Adf.Tests.Shared
{
    public class Id
    {
        private static int id = 100;
        public static int Next { get { id++; return id; } }
    }
}
