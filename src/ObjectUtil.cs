using UnityEngine;

public static class ObjectUtil
{
    /// <summary>
    /// Determines whether the specified object is null.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns>
    ///   <c>true</c> if the specified object is null; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNull(this object obj)
    {
        // Unity objects that have been destroyed compare equal to null only through Unity's
        // overloaded ==, so the cast is needed. A plain object comparison would report them as not
        // null.
        if (obj is Component)
        {
            return ((Component)obj) == null;
        }
        else if (obj is GameObject)
        {
            return ((GameObject)obj) == null;
        }
        else if (obj is Material)
        {
            return ((Material)obj) == null;
        }
        else if (obj is UnityEngine.Object)
        {
            return ((UnityEngine.Object)obj) == null;
        }
        // Only objects that are not Unity objects reach this plain comparison.
        return obj == null;
    }

    /// <summary>
    /// Determines whether the specified object is not null.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns>
    ///   <c>true</c> if the specified object is not null; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNotNull(this object obj)
    {
        // A null receiver is valid, since extension methods do not dereference it.
        return !obj.IsNull();
    }
}
