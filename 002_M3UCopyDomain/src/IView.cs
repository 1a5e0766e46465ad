/*
 * Lets domain code select, scroll to and read grid entries.
 */
namespace M3U_Copy.Domain
{
    public interface IView
    {
        void SelectGridIndex(int index);
        void SelectGridEntry(M3U entry);
        void ScrollGridIntoView(M3U m3U);
        M3U SelectedGridEntry();
    }
}
