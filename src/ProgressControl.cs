/*
 * A WinForms user control that shows a progress bar, optional caption and value label rows and,
 * when time estimation is on, elapsed and estimated time labels, for work running on another
 * thread. The constructor builds the layout from pipe-separated label specs, and OnLoad aligns the
 * value labels, starts the supplied worker thread and then signals InitEvent. Each public setter
 * checks InvokeRequired and marshals to a private Do method on the UI thread, and most of them
 * swallow any exception. They also record the reported position or range in fields that the
 * once-a-second elapsed-time loop and the throttling checks read. The Do methods update the bar,
 * refresh the time labels and reformat the percentage text through DoUpdate.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using FTM.Shared;

namespace FTM.UI.Common
{
	/// <summary>
	/// Summary description for ProgressControl.
	/// </summary>
	public class ProgressControl : UserControl, FTM.Shared.Controls.IProgressCallback
	{
		/// <summary>
		/// Time from startTime to the latest RestartEstimatedTime call; ShowElapsedTime adds it
		/// back so the estimate still covers the time spent before the restart.
		/// </summary>
		private TimeSpan restartTimeSpan = new TimeSpan(0);

		/// <summary>
		/// Caption labels, parallel to textLabels by index; an entry stays null for a spec without
		/// a caption, and the whole array stays null when no spec has one.
		/// </summary>
		private Label[] labels;
		/// <summary>
		/// One value label per spec, in spec order; SetText with an index addresses this array.
		/// </summary>
		private Label[] textLabels;
		private ProgressBar progressBar;
		private Label lblElapsed;
		private Label lblRemaining;
		private DateTime startTime = new DateTime();
		/// <summary>
		/// Start of the current estimate segment, moved by RestartEstimatedTime together with
		/// estStartPoint.
		/// </summary>
		private DateTime estimateStartTime = new DateTime();
		private int estStartPoint = 0;
		private Thread thread;
		/// <summary>
		/// Label flagged with '%'; its text is produced from updateText and the percentage rather
		/// than set directly.
		/// </summary>
		private Label updateLabel;
		/// <summary>
		/// Format string whose {0} receives the integer percentage; null means no percentage text
		/// is shown.
		/// </summary>
		private string updateText = null;
		private int step = 1;
		private int rangeTo = 100;
		private bool estimateTime;
		private bool isCancelling;
		/// <summary>
		/// Position as the caller reported it; it can differ from the bar's Value, which is clamped
		/// and throttled.
		/// </summary>
		private int position = 0;
		protected ManualResetEvent cancelEvent = new ManualResetEvent(false);
		private ManualResetEvent initEvent = new ManualResetEvent(false);
    private int rangeFrom = 0;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Delegate types used to marshal each setter onto the UI thread through Control.Invoke.
		/// </summary>
		private delegate void IncrementInvoker(int val);

		private delegate void NoArgsDelegate();

		private delegate void PerformStepInvoker();

		private delegate void SetCancellableInvoker(bool val);

		private delegate void SetProgressBarStyleInvoker(ProgressBarStyle style);

		private delegate void SetRangeInvoker(int minimum, int maximum);

		private delegate void SetStepInvoker(int val);

		private delegate void SetTextByNameInvoker(string name, string text);

		private delegate void SetTextInvoker(int num, string text);

		private delegate void ShowTimeInvoker();

		private delegate void StepToInvoker(int val);

		private const int ELAPSED_HEIGHT = 15;
		private const int PROGRESS_HEIGHT = 23;
		private const int FORM_PAD = 13;

    /// <summary>
    /// Widths are fields rather than constants because estimation mode widens them in the
    /// constructor.
    /// </summary>
    private int CLIENT_WIDTH = 350;
    private int LABEL_WIDTH = 70;
    private int LABEL_HEIGHT = 15;
    private int LABEL_GAP = 7;

		/// <summary>
		/// Applies only designer settings; the bar and labels are created by the other constructor.
		/// </summary>
		public ProgressControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each labelStrings entry is "name|flags|caption|text"; missing fields fall back to a
		/// generated name, no flags, no caption and empty text.
		/// </summary>
		public ProgressControl(string titleText, bool estimateTime, int maximum,
													 Thread thread, params string[] labelStrings)
		{
			this.thread = thread;
			this.estimateTime = estimateTime;

			this.SuspendLayout();

			int id = 0;
			int top = FORM_PAD;
			int extraTop = 0;
			estStartPoint = 0;
			startTime = estimateStartTime = DateTime.Now;

			if (estimateTime)
			{
        CLIENT_WIDTH = 450;
        // With estimation the control is 450 pixels wide and captions get 450 / 5 = 90 pixels.
        LABEL_WIDTH = CLIENT_WIDTH / 5;
			}

			if (labelStrings != null && labelStrings.Length > 0)
			{
				textLabels = new Label[labelStrings.Length];
				for (int labelIndex = 0; labelIndex < labelStrings.Length; ++labelIndex)
				{
					string[] info = labelStrings[labelIndex].Split('|');
					string caps = info.Length >= 2 ? info[1] : "";

					// The 'p' flag picks a PathLabel instead of a plain Label.
					textLabels[labelIndex] = caps.IndexOf('p') < 0 ? new Label() : new FTM.Shared.Controls.PathLabel();
					textLabels[labelIndex].AutoSize = false;
					textLabels[labelIndex].CausesValidation = false;
					textLabels[labelIndex].TabIndex = id++;
					textLabels[labelIndex].Name = info.Length >= 1 ? info[0] : "textLabel" + labelIndex.ToString();
					textLabels[labelIndex].TextAlign = ContentAlignment.TopLeft;
					textLabels[labelIndex].Text = info.Length >= 4 ? info[3] : "";
					this.Controls.Add(textLabels[labelIndex]);

					// '%' marks the percentage label, '+' moves this row and all later rows down 3
					// pixels (7 / 2), 'y' adds 3 pixels below the whole block, and 'l', 'c' and
					// 'r' set alignment. '+' acts here, before Location is assigned, so it affects
					// this row.
					foreach (char c in caps)
					{
						switch (c)
						{
							case '%':
								updateLabel = textLabels[labelIndex];
								break;

							case '+':
								top += (LABEL_GAP / 2);
								break;

							case 'l':
								textLabels[labelIndex].TextAlign = ContentAlignment.TopLeft;
								break;

							case 'c':
								textLabels[labelIndex].TextAlign = ContentAlignment.TopCenter;
								break;

							case 'r':
								textLabels[labelIndex].TextAlign = ContentAlignment.TopRight;
								break;

							case 'y':
								extraTop += (LABEL_GAP / 2);
								break;
						}
					}

					string label = info.Length >= 3 ? info[2] : "";
					if (label.Length == 0)
					{
						// With no caption the value spans the full inner width, for example 350 -
						// 26 = 324 pixels.
						textLabels[labelIndex].Location = new Point(FORM_PAD, top);
						textLabels[labelIndex].Size = new
						   Size(CLIENT_WIDTH - 2 * FORM_PAD, LABEL_HEIGHT);
					}
					else
					{
						// With a caption the value starts at 13 + 70 + 7 = 90 and is 350 - 33 - 70
						// = 247 wide; OnLoad later realigns it to the caption's actual width.
						textLabels[labelIndex].Location = new Point(FORM_PAD + LABEL_WIDTH + LABEL_GAP, top);
						textLabels[labelIndex].Size = new Size(CLIENT_WIDTH - (2 * FORM_PAD + LABEL_GAP) - LABEL_WIDTH, LABEL_HEIGHT);

						if (labels == null)
						{
							labels = new Label[labelStrings.Length];
						}
						labels[labelIndex] = new Label();
						labels[labelIndex].AutoSize = true;
						labels[labelIndex].CausesValidation = false;
						labels[labelIndex].TabIndex = id++;
						labels[labelIndex].Name = textLabels[labelIndex].Name	+ "Label";
						labels[labelIndex].TextAlign = ContentAlignment.TopLeft;
						labels[labelIndex].Location = new Point(FORM_PAD, top);
						labels[labelIndex].Size = new Size(LABEL_WIDTH, LABEL_HEIGHT);
						labels[labelIndex].Text = label;
						this.Controls.Add(labels[labelIndex]);
					}

					// Rows are 22 pixels apart (15 high plus a 7 pixel gap).
					top += (LABEL_HEIGHT + LABEL_GAP);
				}
				top += extraTop;
			}

			// Main progressbar.
			progressBar = new FTM.Shared.Controls.RollingProgressBar();
			progressBar.Location = new Point(FORM_PAD, top);
			progressBar.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left)
					| 
				     AnchorStyles.Right)));
			progressBar.Size = new System.Drawing.Size(CLIENT_WIDTH - 2 * FORM_PAD, PROGRESS_HEIGHT);
			// A maximum of zero or less leaves the bar's default Maximum, but rangeTo still takes
			// the raw value.
			if (maximum > 0)
			{
				progressBar.Maximum = maximum;
			}
      rangeTo = maximum;
			progressBar.Name = "progressBar";
			progressBar.TabIndex = id++;

			if (estimateTime)
			{
				// Elapsed time
				lblElapsed = new Label();
				// The time labels sit 28 pixels below the bar's top, on one row split in two
				// halves.
				lblElapsed.Location = new System.Drawing.Point(FORM_PAD, top + FORM_PAD + ELAPSED_HEIGHT);
				lblElapsed.Size = new System.Drawing.Size(CLIENT_WIDTH / 2 - 2 * FORM_PAD, ELAPSED_HEIGHT);
				lblElapsed.Name = "Elapsed";
				lblElapsed.TabIndex = id++;
				lblElapsed.Text = GlobalStrings.ProgressBarElapsedTime;

				// Estimated time
				lblRemaining = new Label();
				lblRemaining.Location = new System.Drawing.Point(CLIENT_WIDTH / 2 + FORM_PAD, top + FORM_PAD + ELAPSED_HEIGHT);
				lblRemaining.Size = new System.Drawing.Size(CLIENT_WIDTH / 2 - 2 * FORM_PAD, ELAPSED_HEIGHT);
				lblRemaining.Name = "Elapsed";
				lblRemaining.TabIndex = id++;
				lblRemaining.TextAlign = ContentAlignment.MiddleRight;
			}

			this.Controls.Add(progressBar);

			if (lblElapsed != null)
			{
				this.Controls.Add(lblElapsed);
			}

			if (lblRemaining != null)
			{
				this.Controls.Add(lblRemaining);
			}

			this.Cursor = Cursors.WaitCursor;

			this.Name = "ProgressDialog";
			
      this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));

			// A title holding {0} becomes the format for the control's own Text when no '%' label
			// exists; otherwise it is used as plain text.
			if ((updateLabel == null) && titleText.Contains("{0}"))
			{
				updateText = titleText;
			}
			else
			{
				this.Text = titleText;
			}

			if (updateLabel != null)
			{
				// The '%' label's initial text becomes the format, and DoUpdate replaces it with
				// the formatted percentage.
				updateText = updateLabel.Text;
				DoUpdate();
			}

			this.ResumeLayout(false);
			if (estimateTime)
			{
				// Background thread so it does not keep the process alive; it drives the time
				// labels once a second.
				_updateElapsedTimeThread = new Thread(new ThreadStart(UpdateElapsedTimeThread));
				_updateElapsedTimeThread.IsBackground = true;
				_updateElapsedTimeThread.Start();
			}
		}

		/// <summary>
		/// Rebases the estimate on the current position. Example: restart at position 40 after 60
		/// s, then the percentage counts from 40 and the 60 s are added back on display.
		/// </summary>
		public void RestartEstimatedTime()
		{
			estStartPoint = position;
			estimateStartTime = DateTime.Now;
			restartTimeSpan = new TimeSpan(estimateStartTime.Ticks - startTime.Ticks);
		}

		public void UpdateElapsedTime()
		{
			if (!InvokeRequired)
			{
				ShowElapsedTime();
			}
			else
			{
				Invoke(new ShowTimeInvoker(ShowElapsedTime));
			}
		}

    /// <summary>
    /// Runs until the tracked position reaches rangeTo, refreshing the time labels about once a
    /// second through the UI thread.
    /// </summary>
    protected void UpdateElapsedTimeThread()
		{
			while (position < rangeTo)
      {
        Thread.Sleep(1000);
        UpdateElapsedTime();
      }
		}

		private Thread _updateElapsedTimeThread;
		/// <summary>
		/// Last value SetPosition pushed to the bar, used to throttle further pushes.
		/// </summary>
		private int lastPosition = 0;

		/// <summary>
		/// Does nothing unless estimation created the time labels; the rest runs only when the
		/// seconds text changes, so repeated calls within a second are cheap.
		/// </summary>
		private void ShowElapsedTime()
		{
			if (lblElapsed != null ) 
			{
				TimeSpan span;

				span = new TimeSpan(DateTime.Now.Ticks - startTime.Ticks);
				string str = GlobalStrings.ElapsedTime + 
						string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
				if (!str.Equals(lblElapsed.Text))
				{
					lblElapsed.Text = str;

					int overallDivisor = (progressBar.Maximum - estStartPoint);
					// Example: Maximum 200, estStartPoint 0, position 50 gives 50 / 200 * 100 = 25
					// percent.
					int progressPercentage = (int)((Double)(position - progressBar.Minimum - estStartPoint)
									/((Double)(overallDivisor))*100d);
					// No estimate is shown until more than 10 percent is done. Example: 30 s at 25
					// percent projects 30 / 25 * 100 = 120 s for the segment, plus
					// restartTimeSpan.
					if (progressPercentage > 10)
					{
						span = new TimeSpan(DateTime.Now.Ticks - estimateStartTime.Ticks);
						span = new TimeSpan(0, 0, (int)((span.TotalSeconds/progressPercentage)*100));
						span = span.Add(restartTimeSpan);
						lblRemaining.Text = GlobalStrings.ProgressBarEstimatedTime +
								string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
					}
					// Pumps pending messages so the label repaints while the caller is busy.
					Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// Raised by the IsCancelling setter when it is set to true.
		/// </summary>
		public event EventHandler Canceled;

		public int Position
		{
			get
			{
				return position;
			}
		}

		public int RangeFrom
		{
			get
			{
				return rangeFrom;
			}
		}

		public int RangeTo
		{
			get
			{
				return rangeTo;
			}
		}

		/// <summary>
		/// Hides the control from any thread and ignores any failure.
		/// </summary>
		public void HideOnError()
		{
			try
			{
			if (InvokeRequired)
			{
				Invoke(new NoArgsDelegate(InnerHideOnError));
			}
			else
			{
				InnerHideOnError();
			}
			}
			catch (Exception)
			{}
		}

		private void InnerHideOnError()
		{
			Hide();
		}

		/// <summary>
		/// The getter polls cancelEvent without blocking and latches true once it is signaled. The
		/// setter only raises Canceled and does not signal cancelEvent.
		/// </summary>
		public bool IsCancelling
		{
			get
			{
				if (!isCancelling && cancelEvent.WaitOne(0, false))
				{
					isCancelling = true;
				}

				return isCancelling;
			}

			set
			{
				isCancelling = value;

				if (value && Canceled != null)
				{
					Canceled(this, EventArgs.Empty);
				}
			}
		}

		public void SetProgressBarStyle(ProgressBarStyle style)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new SetProgressBarStyleInvoker(DoSetProgressBarStyle), new object[] {style});
				}
				else
				{
					DoSetProgressBarStyle(style);
				}
			}
			catch
			{}
		}

		/// <summary>
		/// rangeFrom and rangeTo take the raw arguments after the bar update, including a -1
		/// placeholder that DoSetRange treats as "leave this bound".
		/// </summary>
		public void SetRange(int minimum, int maximum)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new SetRangeInvoker(DoSetRange), new object[] {minimum, maximum});
				}
				else
				{
					DoSetRange(minimum, maximum);
				}

				rangeFrom = minimum;
				rangeTo = maximum;
			}
			catch(Exception)
			{}
		}

		/// <summary>
		/// A negative labelNum replaces the percentage format instead of a label's text.
		/// </summary>
		public void SetText(int labelNum, string text)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new SetTextInvoker(DoSetText), new object[] {labelNum, text});
				}
				else
				{
					DoSetText(labelNum, text);
				}
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// A null labelName replaces the percentage format.
		/// </summary>
		public void SetText(string labelName, string text)
		{
			try
			{
				if (InvokeRequired)
				{
					Invoke(new SetTextByNameInvoker(DoSetText), new object[] {labelName, text});
				}
				else
				{
					DoSetText(labelName, text);
				}
			}
			catch (Exception)
			{}
		}

		public void SetPosition(int val)
		{
			try
			{
				// The bar is updated only when moving backwards, on first reaching rangeTo, or
				// after advancing more than 1 percent of the range. Example: range 0..1000 gives a
				// step of 10, so from 0 a value of 5 is skipped and 11 is pushed.
				if ((lastPosition > val || val == rangeTo && val != lastPosition) || (val - lastPosition > (rangeTo - rangeFrom) / 100))
				{
					lastPosition = val;
					
					if (!InvokeRequired)
					{
						DoSetPosition(val);
					}
					else
					{
						Invoke(new SetStepInvoker(DoSetPosition), new object[] {val});
					}
				}

				// The tracked position is recorded even when the bar update was skipped.
				position = val;
			}
			catch (Exception)
			{}
		}

		public void PerformStep()
		{
			try
			{
				if (!InvokeRequired)
				{
					DoPerformStep();
				}
				else
				{
					Invoke(new PerformStepInvoker(DoPerformStep));
				}
				// The tracked position advances by step, which is 1, whatever step the bar itself
				// uses.
				position += step;
			}
			catch (Exception)
			{}
		}

    /// <summary>
    /// Starting at -100 makes the first StepTo call push to the bar for any non-negative value.
    /// </summary>
    private int lastUpdateValue = -100;

    public void StepTo(int val)
    {
      try
      {
        // Pushes at 0 or once the value has advanced more than 2 percent of rangeTo since the last
        // push. Example: rangeTo 500 gives 10, so after 0 the values 1 to 10 are skipped and 11 is
        // pushed. A smaller nonzero value is not pushed.
        if ((val == 0) || ((val - lastUpdateValue) > (rangeTo / 50)))
        {
          lastUpdateValue = val;
          if (!InvokeRequired)
          {
            DoStepTo(val);
          }
          else
          {
            Invoke(new StepToInvoker(DoStepTo), new object[] {val});
          }
          position = val;
        }
        else
        {
          position = val;
        }
      }
      catch (Exception)
      {
      }
    }

		public void Increment(int val)
		{
			try
			{
				if (!InvokeRequired)
				{
					DoIncrement(val);
				}
				else
				{
					Invoke(new IncrementInvoker(DoIncrement), new object[] {val});
				}
				position += val;
			}
			catch (Exception)
			{}
		}

		private void DoSetProgressBarStyle(ProgressBarStyle style)
		{
			progressBar.Style = style;
			progressBar.Refresh();
		}

		/// <summary>
		/// Only this overload doubles '&amp;' so the Label shows it literally rather than as a
		/// mnemonic marker.
		/// </summary>
		private void DoSetText(int textLabel, string text)
		{
			if (text != null)
			{
				if (textLabel < 0)
				{
					updateText = text;
					DoUpdate();
				}
				else if ((textLabel >= 0) && (textLabel < textLabels.Length))
				{
					if (ReferenceEquals(updateLabel, textLabels[textLabel]))
					{
						updateText = text;
						DoUpdate();
					}
					else
					{
						textLabels[textLabel].Text = text.Replace("&","&&");
					}
				}
			}
		}

		private void DoSetText(string name, string text)
		{
			if (text != null)
			{
				if (name == null)
				{
					updateText = text;
					DoUpdate();
				}
				else
				{
					foreach (Label label in textLabels)
					{
						if (label.Name == name)
						{
							if (ReferenceEquals(label, updateLabel))
							{
								updateText = text;
								DoUpdate();
							}
							else
							{
								label.Text = text;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// A negative minimum means set only Maximum, and a negative maximum means set only
		/// Minimum, each only while it stays on the right side of the other bound. Both
		/// non-negative are applied only if minimum &lt; maximum. Example: (-1, 500) with Minimum 0
		/// sets Maximum to 500.
		/// </summary>
		private void DoSetRange(int minimum, int maximum)
		{
			if (minimum < 0)
			{
				if (maximum > progressBar.Minimum)
				{
					progressBar.Maximum = maximum;
				}
			}
			else if (maximum < 0)
			{
				if (minimum < progressBar.Maximum)
				{
					progressBar.Minimum = minimum;
				}
			}
			else if (minimum < maximum)
			{
				progressBar.Minimum = minimum;
				progressBar.Maximum = maximum;
			}

			// The bar always restarts at its minimum after a range change.
			progressBar.Value = progressBar.Minimum;
			DoUpdate();
		}

		private void DoIncrement(int val)
		{
			progressBar.Increment(val);
			ShowElapsedTime();
			DoUpdate();
		}

		private void DoPerformStep()
		{
			// The bar is always a RollingProgressBar here, so with estimation its own PerformStep
			// is called through a cast.
			if (estimateTime)
      {
        ((FTM.Shared.Controls.RollingProgressBar)progressBar).PerformStep();
      }
      else
      {
      progressBar.PerformStep();
      }
			ShowElapsedTime();
			DoUpdate();
		}

		private void DoSetPosition(int val)
		{
			// Clamped because ProgressBar.Value throws when set outside Minimum..Maximum.
			if (val > progressBar.Maximum)
			{
				val = progressBar.Maximum;
			}
			else if (val < progressBar.Minimum)
			{
				val = progressBar.Minimum;
			}

			progressBar.Value = val;
			ShowElapsedTime();
			DoUpdate();
		}

		private void DoStepTo(int val)
		{
			if (val > progressBar.Maximum)
			{
				val = progressBar.Maximum;
			}
			else if (val < progressBar.Minimum)
			{
				val = progressBar.Minimum;
			}

				progressBar.Value = val;

			ShowElapsedTime();
			DoUpdate();
		}

		public string PercentCompleteText
		{
			get
			{
				return updateText;
			}

			set
			{
				updateText = value;
			}
		}

		private void DoUpdate()
		{
			// Nothing is formatted in estimation mode. The product uses long to avoid overflow.
			// Example: Value 37, range 0..200 gives 3700 / 200 = 18 percent.
			if (!estimateTime && (updateText != null))
			{
				if (updateLabel == null)
				{
					this.Text = string.Format(updateText,
																		progressBar.Value * 100L /
																		(progressBar.Maximum - progressBar.Minimum));
				}
				else
				{
					updateLabel.Text = string.Format(updateText,
					                                 progressBar.Value * 100L / 
					                                 (progressBar.Maximum - progressBar.Minimum));
				}
			}
			Application.DoEvents();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (labels != null)
			{
				// Finds the rightmost caption edge, since AutoSize captions take their real text
				// width.
				int labelRight = 0;
				for (int index = 0; index < labels.Length; ++index)
				{
					if ((labels[index] != null) && (labels[index].Right > labelRight))
					{
						labelRight = labels[index].Right;
					}
				}
				labelRight += LABEL_GAP /2;

				// Adjust any text labels to match the label size
				for (int index = 0; index < labels.Length; ++index)
				{
					if (labels[index] != null)
					{
						// Each value label moves left to the caption edge and grows by the same
						// amount, keeping its right edge. Example: caption right 60 plus 3 gives
						// 63, so a label at 90 shifts 27 pixels left and widens by 27.
						int shift = textLabels[index].Left - labelRight;
						textLabels[index].Left = labelRight;
						textLabels[index].Width += shift;
					}
				}
			}

			// Adjust the width for the contained progress bar
			if (this.Parent != null)
			{
				// When hosted, the bar is sized to the control width minus 30 pixels.
				progressBar.Width = this.Width - 30;
			}

			// The worker starts only once the control is loaded, so its first updates find the
			// controls created.
			if ((thread != null) && !thread.IsAlive)
			{
				thread.Start();
			}

			// Signaled after the worker starts, so code waiting on InitEvent knows loading has
			// finished.
			initEvent.Set();
		}

		public ManualResetEvent CancelEvent
		{
			get
			{
				return cancelEvent;
			}
		}

		public ManualResetEvent InitEvent
		{
			get
			{
				return initEvent;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ProgressControl";
			this.Size = new System.Drawing.Size(439, 397);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressControl));
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
	}
}
