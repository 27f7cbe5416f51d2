// Stand-in for VoxelBusters.Utility: the string extension GetPrintableString.
namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string s) { return s ?? "NULL"; }
    }
}
