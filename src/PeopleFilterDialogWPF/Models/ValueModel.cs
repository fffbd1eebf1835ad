/*
 * Validates the text typed as a filter value, as a date or a whole number, stores the parsed value
 * and reports the outcome through ErrorsChanged for the "Value" property, with an empty message
 * when the text is acceptable. Date parsing runs on a worker thread against one shared
 * DateAuthority, so a lock and a request counter keep overlapping validations from mixing failure
 * events or leaving an older date in DateValue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    public class ValueModel : IValueModel
    {
        /// <summary>
        /// Starts with an empty handler so OnErrorsChanged can raise it with no subscriber.
        /// </summary>
        public event EventHandler<ValidateDataErrorsChangedEventArgs> ErrorsChanged = delegate { };

        private DateAuthority _authority;

        private readonly object _parseLock = new object();

        private int _latestRequest;

        public ValueModel()
        {
            _authority = new DateAuthority();
        }

        public IDate DateValue
        {
            get;
            private set;
        }

        public int NumberValue
        {
            get;
            private set;
        }

        public async void ValidateDateValue(string val)
        {
            // Each call takes a new number; only the call still holding the latest number may
            // write DateValue, so a slow earlier parse cannot replace a newer one.
            var request = Interlocked.Increment(ref _latestRequest);
            if (string.IsNullOrEmpty(val))
            {
                // Empty text clears the error without parsing and leaves DateValue as it was.
                OnErrorsChanged(val, string.Empty);
                return;
            }

            var result = await Task.Run(() =>
            {
                var r = new Result(val);

                // The handler attached to the shared authority belongs to this request only, so
                // parsing and subscription stay under the lock until finally removes the handler.
                Monitor.Enter(_parseLock);
                _authority.ParseFailure += r.OnParseFailure;
                try
                {
                    var date = _authority.ParseDate(val);
                    if (request == Volatile.Read(ref _latestRequest))
                    {
                        DateValue = date;
                    }

                    var range = date as IRange<IDate>;
                    // A parsed range is still stored in DateValue but reported as an error naming
                    // its end.
                    if (range != null)
                    {
                        r.ErrorMessage = string.Format(GlobalStrings.PeopleFilter_DoubleDate, range.End);
                    }
                }
                catch (DateParseException)
                {
                    r.ErrorMessage = string.Format(GlobalStrings.PeopleFilter_InvalidDate, val);
                }
                finally
                {
                    _authority.ParseFailure -= r.OnParseFailure;
                    Monitor.Exit(_parseLock);
                }

                return r;
            });

            // Runs after the await, on the caller's synchronization context if one was captured;
            // stale requests still report their own message.
            OnErrorsChanged(val, result.ErrorMessage);
        }

        public void ValidateNumberValue(string val)
        {
            var errorMessage = string.Empty;
            int result = 0;

            // Empty text is accepted as 0; text that fails int.TryParse, including values beyond
            // int range, also leaves 0 but reports an error.
            if (!string.IsNullOrEmpty(val)
                && !int.TryParse(val, out result))
            {
                errorMessage = string.Format(GlobalStrings.PeopleFilter_InvalidNumber, val);
            }

            NumberValue = result;
            OnErrorsChanged(val, errorMessage);
        }

        private void OnErrorsChanged(string val, string errorMessage)
        {
            ErrorsChanged(this, new ValidateDataErrorsChangedEventArgs("Value", val, errorMessage));
        }

        private class Result
        {
            string _errorMessage;
            public string ErrorMessage
            {
                get
                {
                    return _errorMessage;
                }
                set
                {
                    _errorMessage = value;
                    // Keeps HasError in step with the message: null or empty means no error.
                    HasError = !string.IsNullOrEmpty(value);
                }
            }

            public string Value
            {
                get;
                private set;
            }

            public bool HasError
            {
                get; private set;
            }

            public Result(string value)
                : this(value, null)
            { }

            public Result(string value, string error)
            {
                this.Value = value;
                _errorMessage = error ?? string.Empty;
                HasError = !string.IsNullOrEmpty(error);
            }

            public void OnParseFailure(object sender, DateParseEventArgs args)
            {
               
                if (args.Error.Severity == DateParseError.SeverityLevel.Error)
                {
                    ErrorMessage = string.Format(GlobalStrings.PeopleFilter_InvalidDate, Value);
                }
            }
        }
    }
}
