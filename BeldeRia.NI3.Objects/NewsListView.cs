/*
 * Two news list choices, numbered from 1 so neither matches the default value 0.
 */
namespace BeldeRia.NI3.Objects
{
    //
    // NewsListView enumerator
    //
    public enum NewsListView
    {
        Latest = 1,
        Favorite = 2
    }
}
