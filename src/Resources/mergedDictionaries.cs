using System.Windows;

namespace Resources
{
    /// <summary>
    /// Referenced so the build picks up the merged dictionaries and avoids name clashes with
    /// same-named files in this namespace.
    /// </summary>
    class MergedDictionaries
    {
        //This class is added to reference the merged dictionaries when building and to avoid any conflict
        //with files that have the same name and are located in the same namespace
    }
}
