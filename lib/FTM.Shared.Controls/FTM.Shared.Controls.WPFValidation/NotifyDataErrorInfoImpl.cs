using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FTM.Shared.Controls.WPFValidation
{
	/// <summary>
	/// Errors by property name for a view model's INotifyDataErrorInfo. The null (or empty)
	/// property name holds the errors of the whole object. Each change calls the errorsChanged
	/// callback with the property's name.
	/// </summary>
	public class NotifyDataErrorInfoImpl
	{
		private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
		private readonly Action<object, DataErrorsChangedEventArgs> _errorsChanged;

		public NotifyDataErrorInfoImpl(Action<object, DataErrorsChangedEventArgs> errorsChanged)
		{
			_errorsChanged = errorsChanged;
		}

		public bool HasErrors => _errors.Values.Any(l => l.Count > 0);

		public IEnumerable GetErrors(string propertyName)
		{
			List<string> list;
			return _errors.TryGetValue(propertyName ?? string.Empty, out list) ? list.ToList() : new List<string>();
		}

		public void AddError(string propertyName, string error)
		{
			var key = propertyName ?? string.Empty;
			List<string> list;
			if (!_errors.TryGetValue(key, out list))
			{
				_errors[key] = list = new List<string>();
			}
			if (!list.Contains(error))
			{
				list.Add(error);
				Raise(propertyName);
			}
		}

		public void ClearError(string propertyName)
		{
			if (_errors.Remove(propertyName ?? string.Empty))
			{
				Raise(propertyName);
			}
		}

		public void ClearAllErrors()
		{
			var keys = _errors.Keys.ToList();
			_errors.Clear();
			foreach (var key in keys)
			{
				Raise(key.Length == 0 ? null : key);
			}
		}

		private void Raise(string propertyName)
		{
			_errorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
		}
	}
}
