namespace MyFamily.Shared
{
	/// <summary>The condition of a people-filter criterion; stored as an int in the item's JSON (Conditions).</summary>
	public enum FilterCriteria
	{
		Filter_Equal = 0,
		Filter_NotEqual = 1,
		Filter_Contains = 2,
		Filter_NotContains = 3,
		Filter_Exists = 4,
		Filter_NotExists = 5,
		Filter_Blank = 6,
		Filter_NotBlank = 7,
		Filter_Before = 8,
		Filter_After = 9,
		Filter_Less_Than = 10,
		Filter_Greater_Than = 11
	}
}
