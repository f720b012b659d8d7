using System.Collections.Generic;

/// <summary>
/// Java-style indexed access for lists and arrays.
/// </summary>
public static class ListExtensionMethods
{
    public static T Get<T>(this IList<T> list, int index)
    {
        return list[index];
    }
}
