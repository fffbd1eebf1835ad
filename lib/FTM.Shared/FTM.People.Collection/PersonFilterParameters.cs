using System.Dynamic;

namespace FTM.People.Collection
{
	/// <summary>One criterion of the filter-in/out picker: the filter item's JSON that selects its people.</summary>
	public class PersonFilterParameters
	{
		public PersonFilterParameters(ExpandoObject json)
		{
			Json = json;
		}

		public ExpandoObject Json { get; }
	}
}
