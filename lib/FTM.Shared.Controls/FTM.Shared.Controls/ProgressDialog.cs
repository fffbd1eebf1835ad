using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// Modal progress window around a worker (a thread or a task, started when the window is
	/// shown): text lines, a bar, optional elapsed and estimated times, and an optional Cancel
	/// button. The worker reports through the IProgressCallback members, from any thread, and ends
	/// the window by setting DialogResult or calling Close.
	/// </summary>
	public class ProgressDialog : Form, IProgressCallback
	{
		private const int FormPad = 13;
		private const int ClientWidth = 350;
		private const int EstimateClientWidth = 450;
		private const int LabelWidth = 70;
		private const int LabelHeight = 15;
		private const int LabelGap = 7;
		private const int ProgressHeight = 23;
		private const int ElapsedHeight = 15;
		private const string ElapsedTimeText = "Elapsed time: ";
		private const string EstimatedTimeText = "Estimated time: ";
		private const string CancelText = "Cancel";

		private readonly Thread _thread;
		private readonly Task _task;
		private readonly bool _estimateTime;
		private readonly RollingProgressBar _progressBar;
		private readonly Label[] _textLabels = new Label[0];
		private readonly Label _lblElapsed;
		private readonly Label _lblRemaining;
		private readonly Button _btnCancel;
		private readonly System.Windows.Forms.Timer _elapsedTimer;
		private readonly ManualResetEvent _cancelEvent = new ManualResetEvent(false);
		private readonly ManualResetEvent _initEvent = new ManualResetEvent(false);
		private readonly DateTime _startTime = DateTime.Now;

		private Label _updateLabel;
		private string _updateText;
		private bool _canCancel;
		private bool _cancellable = true;
		private bool _isCancelling;
		private int _position;
		private int _rangeFrom;
		private int _rangeTo;

		public ProgressDialog(string titleText, bool estimateTime, int maximum, Thread thread, params string[] labelStrings)
			: this(titleText, estimateTime, maximum, labelStrings)
		{
			_thread = thread;
		}

		public ProgressDialog(string titleText, bool estimateTime, int maximum, Task task, params string[] labelStrings)
			: this(titleText, estimateTime, maximum, labelStrings)
		{
			_task = task;
		}

		/// <summary>
		/// Each label spec is "name|flags|caption|text"; missing fields are empty. Flags: '%' makes
		/// the label the percent line (its text is the format, {0} the percent), 'p' shortens paths
		/// in the middle, '+' adds half a gap above the label, 'y' half a gap below the labels,
		/// 'l', 'c', 'r' align it. With no '%' label a title holding "{0}" is the percent format.
		/// </summary>
		private ProgressDialog(string titleText, bool estimateTime, int maximum, string[] labelStrings)
		{
			_estimateTime = estimateTime;
			int clientWidth = estimateTime ? EstimateClientWidth : ClientWidth;
			int top = FormPad;
			int extraTop = 0;

			SuspendLayout();
			Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "ProgressDialog";

			if (labelStrings != null && labelStrings.Length > 0)
			{
				var captions = new List<Label>();
				_textLabels = new Label[labelStrings.Length];
				for (int index = 0; index < labelStrings.Length; ++index)
				{
					string[] info = labelStrings[index].Split('|');
					string flags = info.Length >= 2 ? info[1] : "";
					string caption = info.Length >= 3 ? info[2] : "";

					Label label = flags.IndexOf('p') < 0 ? new Label() : new PathLabel();
					label.AutoSize = false;
					label.Name = info[0].Length > 0 ? info[0] : "textLabel" + index;
					label.Text = info.Length >= 4 ? info[3] : "";
					label.TextAlign = ContentAlignment.TopLeft;
					foreach (char c in flags)
					{
						switch (c)
						{
							case '%':
								_updateLabel = label;
								break;
							case '+':
								top += LabelGap / 2;
								break;
							case 'y':
								extraTop += LabelGap / 2;
								break;
							case 'l':
								label.TextAlign = ContentAlignment.TopLeft;
								break;
							case 'c':
								label.TextAlign = ContentAlignment.TopCenter;
								break;
							case 'r':
								label.TextAlign = ContentAlignment.TopRight;
								break;
						}
					}

					int left = FormPad;
					if (caption.Length > 0)
					{
						var captionLabel = new Label
						{
							AutoSize = false,
							Name = label.Name + "Label",
							Text = caption,
							Location = new Point(FormPad, top),
							Size = new Size(LabelWidth, LabelHeight)
						};
						captions.Add(captionLabel);
						Controls.Add(captionLabel);
						left += LabelWidth + LabelGap;
					}

					label.Location = new Point(left, top);
					label.Size = new Size(clientWidth - left - FormPad, LabelHeight);
					_textLabels[index] = label;
					Controls.Add(label);
					top += LabelHeight + LabelGap;
				}
				top += extraTop;
			}

			_progressBar = new RollingProgressBar
			{
				Name = "progressBar",
				Location = new Point(FormPad, top),
				Size = new Size(clientWidth - 2 * FormPad, ProgressHeight),
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
			};
			// A non-positive maximum leaves the bar's own range.
			if (maximum > 0)
			{
				_progressBar.Maximum = maximum;
			}
			_rangeTo = maximum;
			Controls.Add(_progressBar);
			top += ProgressHeight + FormPad;

			if (estimateTime)
			{
				_lblElapsed = new Label
				{
					Name = "Elapsed",
					Text = ElapsedTimeText,
					Location = new Point(FormPad, top),
					Size = new Size(clientWidth / 2 - FormPad, ElapsedHeight)
				};
				_lblRemaining = new Label
				{
					Name = "Remaining",
					TextAlign = ContentAlignment.MiddleRight,
					Location = new Point(clientWidth / 2, top),
					Size = new Size(clientWidth / 2 - FormPad, ElapsedHeight)
				};
				Controls.Add(_lblElapsed);
				Controls.Add(_lblRemaining);
				top += ElapsedHeight + LabelGap;

				_elapsedTimer = new System.Windows.Forms.Timer { Interval = 1000 };
				_elapsedTimer.Tick += (sender, e) => ShowElapsedTime();
			}

			_btnCancel = new Button
			{
				Name = "btnCancel",
				Text = CancelText,
				Size = new Size(75, 23),
				Location = new Point(clientWidth - FormPad - 75, top),
				Visible = false
			};
			_btnCancel.Click += (sender, e) => Cancel();
			Controls.Add(_btnCancel);
			top += _btnCancel.Height + FormPad;

			ClientSize = new Size(clientWidth, top);
			ControlBox = false;

			if (_updateLabel == null && titleText != null && titleText.Contains("{0}"))
			{
				_updateText = titleText;
			}
			else
			{
				Text = titleText;
			}

			if (_updateLabel != null)
			{
				_updateText = _updateLabel.Text;
			}

			ResumeLayout(false);
			DoUpdate();
		}

		public event EventHandler Canceled;

		/// <summary>
		/// Shows the Cancel button and the close box.
		/// </summary>
		public bool CanCancel
		{
			get { return _canCancel; }
			set
			{
				_canCancel = value;
				UpdateCancelControls();
			}
		}

		/// <summary>
		/// When the window is closed while the task still runs, it cancels and stays up until the
		/// task has ended.
		/// </summary>
		public bool WaitForTaskOnClosing { get; set; }

		public int Position => _position;

		public int RangeFrom => _rangeFrom;

		public int RangeTo => _rangeTo;

		public ManualResetEvent CancelEvent => _cancelEvent;

		public ManualResetEvent InitEvent => _initEvent;

		/// <summary>
		/// Setting true raises Canceled.
		/// </summary>
		public bool IsCancelling
		{
			get
			{
				if (!_isCancelling && _cancelEvent.WaitOne(0, false))
				{
					_isCancelling = true;
				}

				return _isCancelling;
			}
			set
			{
				_isCancelling = value;
				if (value)
				{
					Canceled?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Enables or disables cancelling: the Cancel button and the close box.
		/// </summary>
		public void SetCancellable(bool cancellable)
		{
			OnUiThread(() =>
			{
				_cancellable = cancellable;
				UpdateCancelControls();
			});
		}

		public void SetRange(int minimum, int maximum)
		{
			OnUiThread(() =>
			{
				if (minimum < 0)
				{
					if (maximum > _progressBar.Minimum)
					{
						_progressBar.Maximum = maximum;
					}
				}
				else if (maximum < 0)
				{
					if (minimum < _progressBar.Maximum)
					{
						_progressBar.Minimum = minimum;
					}
				}
				else if (minimum < maximum)
				{
					_progressBar.Minimum = minimum;
					_progressBar.Maximum = maximum;
				}

				_progressBar.Value = _progressBar.Minimum;
				DoUpdate();
			});
			_rangeFrom = minimum;
			_rangeTo = maximum;
		}

		/// <summary>
		/// Sets the text of the label at the index; a negative index, or the percent label, sets
		/// the percent format.
		/// </summary>
		public void SetText(int textLabel, string text)
		{
			if (text == null)
			{
				return;
			}

			OnUiThread(() =>
			{
				if (textLabel < 0 || (textLabel < _textLabels.Length && ReferenceEquals(_textLabels[textLabel], _updateLabel)))
				{
					_updateText = text;
					DoUpdate();
				}
				else if (textLabel < _textLabels.Length)
				{
					_textLabels[textLabel].Text = text.Replace("&", "&&");
				}
			});
		}

		/// <summary>
		/// Sets the text of the label with the name; a null name sets the percent format.
		/// </summary>
		public void SetText(string name, string text)
		{
			if (text == null)
			{
				return;
			}

			OnUiThread(() =>
			{
				if (name == null)
				{
					_updateText = text;
					DoUpdate();
					return;
				}

				foreach (Label label in _textLabels)
				{
					if (label.Name == name)
					{
						if (ReferenceEquals(label, _updateLabel))
						{
							_updateText = text;
							DoUpdate();
						}
						else
						{
							label.Text = text;
						}
						break;
					}
				}
			});
		}

		public void SetPosition(int val)
		{
			_position = val;
			OnUiThread(() => MoveBarTo(val));
		}

		public void StepTo(int val)
		{
			SetPosition(val);
		}

		public void PerformStep()
		{
			_position += 1;
			OnUiThread(() =>
			{
				_progressBar.PerformStep();
				DoUpdate();
			});
		}

		public void Increment(int val)
		{
			_position += val;
			OnUiThread(() =>
			{
				_progressBar.Increment(val);
				DoUpdate();
			});
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			_elapsedTimer?.Start();

			if (_thread != null && !_thread.IsAlive && _thread.ThreadState.HasFlag(ThreadState.Unstarted))
			{
				_thread.Start();
			}

			if (_task != null && _task.Status == TaskStatus.Created)
			{
				_task.Start();
			}

			_initEvent.Set();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (WaitForTaskOnClosing && _task != null && !_task.IsCompleted)
			{
				// Cancels, and comes back to close once the task has ended.
				e.Cancel = true;
				if (_canCancel && _cancellable && !_isCancelling)
				{
					Cancel();
				}
				_task.ContinueWith(t => OnUiThread(Close));
			}

			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_elapsedTimer?.Stop();
			base.OnFormClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_elapsedTimer?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void Cancel()
		{
			_btnCancel.Enabled = false;
			_cancelEvent.Set();
			IsCancelling = true;
		}

		private void UpdateCancelControls()
		{
			_btnCancel.Visible = _canCancel;
			_btnCancel.Enabled = _canCancel && _cancellable && !_isCancelling;
			ControlBox = _canCancel && _cancellable;
		}

		private void MoveBarTo(int val)
		{
			_progressBar.Value = Math.Max(_progressBar.Minimum, Math.Min(_progressBar.Maximum, val));
			DoUpdate();
		}

		/// <summary>
		/// Writes the percent into the percent label, or into the title when the title is the
		/// format. Value 37 on 0..200 gives 18.
		/// </summary>
		private void DoUpdate()
		{
			if (_estimateTime || _updateText == null)
			{
				return;
			}

			long range = _progressBar.Maximum - _progressBar.Minimum;
			long percent = range > 0 ? (_progressBar.Value - _progressBar.Minimum) * 100L / range : 0;
			string text = string.Format(_updateText, percent);
			if (_updateLabel != null)
			{
				_updateLabel.Text = text;
			}
			else
			{
				Text = text;
			}
		}

		/// <summary>
		/// Elapsed time, and once more than 10% is done the projected total time.
		/// </summary>
		private void ShowElapsedTime()
		{
			TimeSpan elapsed = DateTime.Now - _startTime;
			_lblElapsed.Text = ElapsedTimeText + FormatTime(elapsed);

			int range = _progressBar.Maximum - _progressBar.Minimum;
			int percent = range > 0 ? (int)((_position - _progressBar.Minimum) * 100L / range) : 0;
			if (percent > 10)
			{
				_lblRemaining.Text = EstimatedTimeText + FormatTime(TimeSpan.FromSeconds((int)(elapsed.TotalSeconds / percent * 100)));
			}
		}

		private static string FormatTime(TimeSpan span)
		{
			return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
		}

		/// <summary>
		/// Runs the action on the window's thread, waiting for it; does nothing once the window is
		/// gone.
		/// </summary>
		private void OnUiThread(Action action)
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}

				if (InvokeRequired)
				{
					Invoke(action);
				}
				else
				{
					action();
				}
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
		}
	}
}
