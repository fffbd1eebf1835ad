/*
 * An abstract base that pairs a background worker with a ProgressControl. Init creates a
 * background thread that runs ThreadMain and hands it to a new ProgressControl, which starts it
 * when the control loads. Every progress member forwards to that control, and Update decodes a
 * typed message into those calls.
 */
using System.Threading;

namespace FTM.UI.Common
{
	public abstract class ProgressThreadControl :
			FTM.Shared.Controls.IProgressCallback
	{
		public delegate void UpdateHandler(FTM.Shared.Controls.ProgressUpdateType type, int val,
																			string str1, string str2);

		private ProgressControl progressCtrl;

		/// <summary>
		/// Runs on the worker thread and reports progress through this object's members.
		/// </summary>
		protected abstract void ThreadMain();

		/// <summary>
		/// Leaves the control unset, so a subclass using this constructor must call Init before
		/// reporting progress.
		/// </summary>
		public ProgressThreadControl()
		{}

		public ProgressThreadControl(string titleText, params string[] labelStrings)
		{
			Init(titleText, false, 100, labelStrings);
		}

		public ProgressThreadControl(string titleText, bool useRollingProgress,
															params string[] labelStrings)
		{
			Init(titleText, useRollingProgress, 100, labelStrings);
		}

		public ProgressThreadControl(string titleText, bool useRollingProgress,
												 int maximum, params string[] labelStrings)
		{
			Init(titleText, useRollingProgress, maximum, labelStrings);
		}

		protected void Init(string titleText, bool useRollingProgress,
												 int maximum, params string[] labelStrings)
		{
			Thread thread = new Thread(new ThreadStart(ThreadProc));
			// Background, so an unfinished worker does not keep the process alive.
			thread.IsBackground = true;

			progressCtrl = new ProgressControl(titleText, useRollingProgress, maximum,
				  		                         thread, labelStrings);
		}

		private void ThreadProc()
		{
			ThreadMain();
		}

		public void SetRange(int minimum, int maximum)
		{
			progressCtrl.SetRange(minimum, maximum);
		}

    public void SetText(int textLabel, string text)
		{
			progressCtrl.SetText(textLabel, text);
		}

    public void SetText(string name, string text)
		{
			progressCtrl.SetText(name, text);
		}

		public void SetPosition(int val)
		{
			progressCtrl.SetPosition(val);
		}

		public void PerformStep()
		{
			progressCtrl.PerformStep();
		}

		public void StepTo(int val)
		{
			progressCtrl.StepTo(val);
		}

		public void Increment(int val)
		{
			progressCtrl.Increment(val);
		}

		public bool IsCancelling
		{
			get
			{
				return progressCtrl.IsCancelling;
			}

			set
			{
				progressCtrl.IsCancelling = value;
			}
		}

		public ManualResetEvent CancelEvent
		{
			get
			{
				return progressCtrl.CancelEvent;
			}
		}

		public ManualResetEvent InitEvent
		{
			get
			{
				return progressCtrl.InitEvent;
			}
		}

		public void Update(FTM.Shared.Controls.ProgressUpdateType type, int val,
											 string str1, string str2)
		{
			try
			{
				switch (type)
				{
					case FTM.Shared.Controls.ProgressUpdateType.Min:
						// Min and Max pass -1 in the other slot so DoSetRange changes only one
						// bound.
						SetRange(val, -1);
					  break;

					case FTM.Shared.Controls.ProgressUpdateType.Max:
						SetRange(-1, val);
					  break;

					case FTM.Shared.Controls.ProgressUpdateType.Text:
						// With both strings, str1 is a label name and str2 the text. Otherwise val
						// is the label index, a negative one meaning the percentage format, and
						// whichever string is non-null is the text.
						if ((str1 != null) && (str2 != null))
						{
							SetText(str1, str2);
						}
						else
						{
							SetText(val, (str1 != null) ? str1 : str2);
						}
					  break;

					case FTM.Shared.Controls.ProgressUpdateType.Position:
						SetPosition(val);
					  break;

					case FTM.Shared.Controls.ProgressUpdateType.PerformStep:
            PerformStep();
					  break;

					case FTM.Shared.Controls.ProgressUpdateType.StepTo:
						StepTo(val);
					  break;

					case FTM.Shared.Controls.ProgressUpdateType.Increment:
						Increment(val);
					  break;
				}
			}
			catch (System.Exception)
			{
				// Rethrows unchanged, so callers see any exception the forwarded calls let
				// through.
				throw;
			}
		}
	}
}
