/*
 * Pairs a zero-based grid row position with its checkbox state.
 */
namespace RepositoryMG
{
    public sealed class SelectedEntry
    {
        public int  archNum;
        public bool selected;
        public SelectedEntry(int an, bool s)
        {
            archNum  = an;
            selected = s;
        }
    }
}
