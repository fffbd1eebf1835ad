using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FTM.Shared
{
	/// <summary>Records what the user did (an event name and its values) to the program's trace.</summary>
	public class InstrumentationTracer
	{
		private readonly TraceSource _source = new TraceSource("FTM.Instrumentation", SourceLevels.All);

		public void TraceEvent(TraceEventType type, int id, string name, IDictionary<string, object> values = null)
		{
			string text = values == null ? name : name + " " + string.Join(", ", values.Select(v => v.Key + "=" + v.Value));
			_source.TraceEvent(type, id, text);
		}
	}
}
