/*
 * Maps a few built-in types to localized descriptions from the resource strings, and falls back to
 * the type's bare name for any other type.
 */
using System;
using VelleLia.AdsDiagnostics.Language.Properties;

namespace VelleLia.Common.VisualComponents.ViewModels.Errors
{
    public class TypeToStringConverter
    {
        public static string GetUserFriendlyTypeString(Type t)
        {
            if (t == typeof(int)) return Resources.SignedIntDescription;
            else if (t == typeof(uint)) return Resources.UnsignedIntDescription;
            else if (t == typeof(double)) return Resources.DoubleDescription;
            else if (t == typeof(string)) return Resources.StringDescription;
            else if (t == typeof(ulong)) return Resources.Uint64Description;
            else return t.Name;
        }
    }
}
