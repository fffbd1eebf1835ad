/*
 * Turns a FilterCriteria value into display text for the people filter by reading the matching
 * GlobalStrings property. It is an extension method, so callers can write criteria.ToLocString()
 * for any value, and it keeps no state.
 */
using System;
using MyFamily.Shared;
using FTM.Shared;

namespace FTM.People.Collection
{
    /// <summary>
    /// Preserves the beauty of organized Resx files while providing a useful extension method.
    /// </summary>
	public static class FilterCriteriaToStringConverterExtensions
    {
        /// <summary>
        /// Each of the twelve handled criteria returns its own string, so adding a new enum member
        /// needs a new case here or the method throws.
        /// </summary>
        public static string ToLocString(this FilterCriteria criteria)
        {
            // Every case returns directly, so no break or default is needed; control leaves the
            // switch only for an unmatched value.
            switch (criteria)
            {
                case FilterCriteria.Filter_Equal:
                    return GlobalStrings.PeopleFilter_Criteria_Equal;
                case FilterCriteria.Filter_NotEqual:
                    return GlobalStrings.PeopleFilter_Criteria_NotEqual;
                case FilterCriteria.Filter_Before:
                    return GlobalStrings.PeopleFilter_Criteria_Before;
                case FilterCriteria.Filter_After:
                    return GlobalStrings.PeopleFilter_Criteria_After;
                case FilterCriteria.Filter_Contains:
                    return GlobalStrings.PeopleFilter_Criteria_Contains;
                case FilterCriteria.Filter_NotContains:
                    return GlobalStrings.PeopleFilter_Criteria_DoesNotContain;
                case FilterCriteria.Filter_Blank:
                    return GlobalStrings.PeopleFilter_Criteria_Blank;
                case FilterCriteria.Filter_NotBlank:
                    return GlobalStrings.PeopleFilter_Criteria_NotBlank;
                case FilterCriteria.Filter_Exists:
                    return GlobalStrings.PeopleFilter_Criteria_Exists;
                case FilterCriteria.Filter_NotExists:
                    return GlobalStrings.PeopleFilter_Criteria_DoesNotExists;
                case FilterCriteria.Filter_Greater_Than:
                    return GlobalStrings.PeopleFilter_Criteria_GreaterThan;
                case FilterCriteria.Filter_Less_Than:
                    return GlobalStrings.PeopleFilter_Criteria_LessThan;
            }
            // Reached for any value without a case, such as an integer cast to FilterCriteria.
            throw new ArgumentOutOfRangeException("criteria");
        }
    }
}
