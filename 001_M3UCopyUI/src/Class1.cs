/*
 * Holds a single write-only integer property whose setter does nothing.
 */
namespace M3U_Copy.UI
{
    public class Class1
    {
        public int Hello
        {
            set { }
        }
    }
}
