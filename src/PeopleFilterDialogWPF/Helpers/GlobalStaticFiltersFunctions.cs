/*
 * Shared helpers for the people filter: a starting dynamic object carrying schema version and
 * platform, an enum flag test, and display labels for filter criteria parts.
 */
using System;
using System.Dynamic;
using FTM.Data.DB.SQLite;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public static class GlobalStaticFiltersFunctions
    {
        public static dynamic PrepareJson()
        {
            dynamic o = new ExpandoObject();
            o.SchemaVersion = "1.0";
            o.Platform = "Win";
            return o;

        }

        private static void CheckIsEnum<T>(bool withFlags)
        {
            if (!typeof(T).IsEnum)
                throw new ArgumentException(String.Format("Type '{0}' is not an enum", typeof(T).FullName));
            if (withFlags && !Attribute.IsDefined(typeof(T), typeof(FlagsAttribute)))
                throw new ArgumentException(String.Format("Type '{0}' doesn't have the 'Flags' attribute", typeof(T).FullName));
        }

        /// <summary>
        /// Throws ArgumentException unless T is an enum marked Flags; returns true when any bit of
        /// flag is set in value, not all bits, so value 0b101 with flag 0b011 gives true, and flag
        /// 0 always gives false.
        /// </summary>
        public static bool IsFlagSet<T>(this T value, T flag) where T : struct
        {
            CheckIsEnum<T>(true);
            long lValue = Convert.ToInt64(value);
            long lFlag = Convert.ToInt64(flag);
            return (lValue & lFlag) != 0;
        }

        public static string FilterPartToString(this FilterFactTypeInfo criteria)
        {
            switch (criteria)
            {
                case FilterFactTypeInfo.Date:
                    return "Date";
                case FilterFactTypeInfo.Place:
                    return "Place";
                case FilterFactTypeInfo.Description:
                    return "Description";
                case FilterFactTypeInfo.AnyData:
                    return "Any Data";
                // Any value other than these four throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(criteria));
            }
        }
    }
}
