/*
 * Does date arithmetic in three modes picked by radio buttons. From a known event date and an age
 * in years, months and days it derives a birth date by subtraction. From a known birth date and an
 * age it derives an event date by addition. From two dates it derives the age between them. The
 * top and bottom date boxes change roles as the mode changes, so the CheckedChanged handlers move
 * text between them and keep earlier values in the previous* fields for later restoration.
 * calculateBtn_Click parses both boxes through one DateAuthority, accepts only SDNDate results,
 * and writes the derived value and weekday labels back into the boxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Security.Permissions;
using FTM.Shared;
using FTM.UI.Common;

namespace FTM.UI.Common
{
	[ToolboxItem(false)]
	public class DateCalculatorDlg : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBoxTop;
		private System.Windows.Forms.Button copyAgeBtn;
		private FTM.Shared.Controls.TextBoxEx days;
		private FTM.Shared.Controls.TextBoxEx months;
		private FTM.Shared.Controls.TextBoxEx years;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button copyEventDateBtn;
		private FTM.Shared.Controls.TextBoxEx topDate;
		private System.Windows.Forms.Button clearBtn;
		private System.Windows.Forms.Button calculateBtn;
		private System.Windows.Forms.Button copyBirthDateBtn;
		private FTM.Shared.Controls.TextBoxEx bottomDate;
		private System.Windows.Forms.Button helpBtn;
		private System.Windows.Forms.Button closeBtn;
		private System.Windows.Forms.Label topDateError;
		private System.Windows.Forms.Label bottomDayOfWeek;
		private System.Windows.Forms.Label topDayOfWeek;
		private System.Windows.Forms.Label bottomDateError;
		private System.Windows.Forms.Label ageError;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton ageRadioBtn;
		private System.Windows.Forms.RadioButton otherEventRadioBtn;
		private System.Windows.Forms.RadioButton birthRadioBtn;
		private System.Windows.Forms.GroupBox groupBoxAge;
		private System.Windows.Forms.GroupBox groupBoxBottom;
		private System.Windows.Forms.HelpProvider helpProvider;
		
		/// <summary>
		/// Unknown holds only until the first mode handler runs. Each handler compares against
		/// calculatorMode so that it acts once per real change and knows which mode it is leaving.
		/// </summary>
		private enum CalculatorMode{ Unknown, Birth, Event, Age };
		private CalculatorMode calculatorMode;
		
		private MyFamily.Shared.Interfaces.IDate birthDate;
		/// <summary>
		/// Set alongside birthDate by the BirthDate setter. The Event and Age handlers use it to
		/// refill an empty top box.
		/// </summary>
		private MyFamily.Shared.Interfaces.IDate initialBirthDate;
		private MyFamily.Shared.DateAuthority dateAuthority = new MyFamily.Shared.DateAuthority();
		
		/// <summary>
		/// Holds the event date from when Birth mode was left or from when EventDate was set. Birth
		/// and Age modes use it to refill an empty date box.
		/// </summary>
		private string previousKnownEventDate = string.Empty;
		private string copiedText = string.Empty;
		/// <summary>
		/// These three hold the age entered before Age mode cleared and locked the age boxes. Birth
		/// and Event modes restore them.
		/// </summary>
		private string previousMonths = string.Empty;
		private string previousDays = string.Empty;
		private string previousYears = string.Empty;

		public DateCalculatorDlg()
		{
			// Makes the Birth handler call at 75 count as a real change, so it runs its full
			// setup.
			calculatorMode = CalculatorMode.Unknown;

			InitializeComponent();

			topDayOfWeek.Text = string.Empty;
			topDateError.Text = string.Empty;
			bottomDayOfWeek.Text = string.Empty;
			bottomDateError.Text = string.Empty;
			ageError.Text = string.Empty;

			birthDate = null;

			birthRadioBtn.Select();
			// Runs the Birth setup directly instead of relying on Select to raise CheckedChanged.
			// Because of the mode guard, a second run does nothing but refresh the Calculate
			// button.
			birthRadioBtn_CheckedChanged(null, null);

			helpProvider.HelpNamespace = FTM.Shared.Utils.GetHelpFilePath();
		}

		/// <summary>
		/// The base class runs first, so normal shortcuts still work. F1 then opens help and is
		/// reported as handled whatever the base returned.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool retVal = base.ProcessCmdKey(ref msg, keyData);

			if (keyData == Keys.F1)
			{
				helpBtn_Click(null, null);
				retVal = true;
			}
			return retVal;
		}

		public IDate BirthDate
		{
			get { return birthDate; }
			set 
			{ 
				birthDate = value; 
				initialBirthDate = birthDate; 
				if ((birthDate != null) && (topDate.Text != birthDate.ToString()))
				{
					clearBtn_Click(null, null);
					// Checked, not Select(): focusing a radio button checks it on Windows but not on Mono.
					otherEventRadioBtn.Checked = true;
					otherEventRadioBtn_CheckedChanged(null, null);
					topDate.Text = birthDate.ToString();
				}
			}
		}
		
		public IDate EventDate
		{
			set 
			{ 
				// With a birth date set, the form goes to Age mode and calculates at once. In
				// Event mode, as the BirthDate setter leaves it, the Age handler does not swap the
				// boxes, so this date stays at the bottom. Without a birth date, the value goes in
				// the top box for Birth mode.
				if (birthDate != null)
				{
					bottomDate.Text = value.ToString();
					previousKnownEventDate = value.ToString();
					ageRadioBtn.Checked = true;
					ageRadioBtn_CheckedChanged(null, null);
					calculateBtn_Click(null, null);
				}
				else
				{
					topDate.Text = value.ToString();
					birthRadioBtn.Checked = true;
					// If the form is already in Birth mode, as it is after construction, this call
					// only refreshes the Calculate button.
					birthRadioBtn_CheckedChanged(null, null);
				}
			}
		}

		/// <summary>
		/// Holds the text last placed on the clipboard by any of the three copy buttons. It is
		/// empty until one of them is used.
		/// </summary>
		public string CopiedText
		{
			get {return copiedText;}
		}

		/// <summary>
		/// Clears every label, then checks the top date, the bottom date and the age numbers in
		/// turn. Each failure only sets invalidDate and its own error label. That way one message
		/// box at the end covers every error found.
		/// </summary>
		private void calculateBtn_Click(object sender, System.EventArgs e)
		{
			topDayOfWeek.Text = string.Empty;
			topDateError.Text = string.Empty;
			bottomDayOfWeek.Text = string.Empty;
			bottomDateError.Text = string.Empty;
			ageError.Text = string.Empty;

			MyFamily.Shared.Interfaces.IDate topAsDate = null;
			MyFamily.Shared.Interfaces.IDate bottomAsDate = null;

			string bottom = bottomDate.Text;
			// An empty age box counts as zero. For example, years "5" with months and days empty
			// gives 5, 0, 0.
			string calcTopYear = years.Text.Length == 0 ? "0" : years.Text;
			string calcTopMonth = months.Text.Length == 0 ? "0" : months.Text;
			string calcTopDay = days.Text.Length == 0 ? "0" : days.Text;

			int calcTopYearInt = 0;
			int calcTopMonthInt = 0;
			int calcTopDayInt = 0;

			bool invalidDate = false;

			try
			{
				// An empty top box leaves topAsDate null and is not reported as an error here.
				if (topDate.Text.Length > 0)
				{
					topAsDate = dateAuthority.ParseDate(topDate.Text);
					// The box is rewritten in its parsed form, so the user sees how the text was
					// read.
					topDate.Text = topAsDate.ToString();
					// Only SDNDate values go on to the arithmetic below, because every mode casts
					// the dates to SDNDate.
					if (!(topAsDate is MyFamily.Shared.SDNDate))
					{
						invalidDate = true;
						topDateError.Text = GlobalStrings.DateCalcInvalidDate;
					}
				}
			}
			catch (DateParseException dpe)
			{
				// An exception can also return a date. Only catch real date parse errors.
				MyFamily.Shared.Interfaces.IDate result = MyFamily.Shared.Date.CreateInstance(dpe.FirstDate, dpe.SecondDate);

				// A severity of Error marks the date invalid. A lower severity keeps the date
				// rebuilt from the exception's two parts, if CreateInstance returned one.
				if (dpe.Error.Severity == DateParseError.SeverityLevel.Error)
				{
					invalidDate = true;
					topDateError.Text = GlobalStrings.DateCalcInvalidDate;
				}
				else if (result != null)
				{
					topAsDate = result;
					topDate.Text = topAsDate.ToString();
				}
			}

			try
			{
				// An empty bottom box leaves bottomAsDate null. Only Age mode reads the parsed
				// bottom date; the other modes overwrite the box.
				if (bottom.Length > 0)
				{
					bottomAsDate = dateAuthority.ParseDate(bottom);
					bottomDate.Text = bottomAsDate.ToString();
					if (!(bottomAsDate is MyFamily.Shared.SDNDate))
					{
						invalidDate = true;
						bottomDateError.Text = GlobalStrings.DateCalcInvalidDate;
					}
				}
			}
			catch (DateParseException dpe)
			{
				// Follows the same severity rule as the top date.
				MyFamily.Shared.Interfaces.IDate result = MyFamily.Shared.Date.CreateInstance(dpe.FirstDate, dpe.SecondDate);

				if (dpe.Error.Severity == DateParseError.SeverityLevel.Error)
				{
					invalidDate = true;
					bottomDateError.Text = GlobalStrings.DateCalcInvalidDate;
				}
				else if (result != null)
				{
					bottomAsDate = result;
					bottomDate.Text = bottomAsDate.ToString();
				}
			}

			try
			{
				// Convert.ToInt32 throws on text that is not a number or is too large, such as
				// "99999999999". This can happen with pasted text, because ymd_KeyPress filters
				// only typed keys.
				calcTopYearInt = Convert.ToInt32(calcTopYear);
				calcTopMonthInt = Convert.ToInt32(calcTopMonth);
				calcTopDayInt = Convert.ToInt32(calcTopDay);
			}
			catch (Exception)
			{
				invalidDate = true;
				ageError.Text = GlobalStrings.DateCalcInvalidValues;
			}

			if (!invalidDate)
			{
				MyFamily.Shared.Age age = null;

				switch (calculatorMode)
				{
					// Needs both dates. Any exception is swallowed, so an incomplete date leaves
					// the age boxes and weekday labels as they were.
					case CalculatorMode.Age:
						try
						{
							if ((topAsDate != null) && (bottomAsDate != null))
							{
								age = new MyFamily.Shared.Age((MyFamily.Shared.SDNDate)topAsDate, (MyFamily.Shared.SDNDate)bottomAsDate);
								years.Text = age.Years.ToString();
								months.Text = age.Months.ToString();
								days.Text = age.Days.ToString();
								bottomDayOfWeek.Text = SerialDayNumber.WeekDays[SerialDayNumber.DayOfWeek(age.EndDateAsSDN)];
								topDayOfWeek.Text = SerialDayNumber.WeekDays[SerialDayNumber.DayOfWeek(age.StartDateAsSDN)];
							}
						}
						catch
						{
							// Failured allowed if the dates are incomplete.
						}
						break;
					// Subtracts the age from the known event date. The result is read from the
					// start date, so the top weekday label uses the end date.
					case CalculatorMode.Birth:
						try
						{
							age = new MyFamily.Shared.Age((MyFamily.Shared.SDNDate)topAsDate);
							// A top date with the Before modifier skips the calculation and leaves
							// the bottom box untouched. A null topAsDate always throws by this
							// line, and the catch clears the result.
							if ((topAsDate.Modifier & DateModifier.Before) != DateModifier.Before)
							{
								if ((topAsDate != null) && ((calcTopYearInt != 0) || (calcTopMonthInt != 0) || (calcTopDayInt != 0)))
								{
									age.Subtract(calcTopYearInt, calcTopMonthInt, calcTopDayInt);
									bottomDate.Text = age.StartDateAsString;
									topDayOfWeek.Text = SerialDayNumber.WeekDays[SerialDayNumber.DayOfWeek(age.EndDateAsSDN)];
									bottomDayOfWeek.Text = SerialDayNumber.WeekDays[SerialDayNumber.DayOfWeek(age.StartDateAsSDN)];
								}
								else
								{
									// An age of all zeros gives no result, so the bottom box is
									// cleared rather than shown as the same date.
									bottomDate.Text = string.Empty;
									bottomDayOfWeek.Text = string.Empty;
								}
							}
						}
						catch
						{
							bottomDate.Text = string.Empty;
							bottomDayOfWeek.Text = string.Empty;
						}
						break;
					// Adds the age to the known birth date and reads the result from the end date.
					// An age of all zeros clears the bottom box.
					case CalculatorMode.Event:
						try
						{
							age = new MyFamily.Shared.Age((MyFamily.Shared.SDNDate)topAsDate);
							if ((topAsDate != null) && ((calcTopYearInt != 0) || (calcTopMonthInt != 0) || (calcTopDayInt != 0)))
							{
								age.Add(calcTopYearInt, calcTopMonthInt, calcTopDayInt);

								bottomDate.Text = age.EndDateAsString;
								bottomDayOfWeek.Text = SerialDayNumber.WeekDays[SerialDayNumber.DayOfWeek(age.EndDateAsSDN)];
								topDayOfWeek.Text = SerialDayNumber.WeekDays[SerialDayNumber.DayOfWeek(age.StartDateAsSDN)];
							}
							else
							{
								bottomDate.Text = string.Empty;
							}
						}
						catch
						{
							bottomDate.Text = string.Empty;
							bottomDayOfWeek.Text = string.Empty;
						}
						break;
				}
			}
			else
			{
				// Shown once, after every error label has been filled.
				MessageBox.Show(this,GlobalStrings.DateCalcInvalidDateMsg,
					GlobalStrings.DateCalcInvalidDate,MessageBoxButtons.OK,MessageBoxIcon.Hand);	
			}
		}

		/// <summary>
		/// Leaves the mode and the previous* fields alone, so a later mode switch can still restore
		/// saved values. SetCalcBtnState then disables Calculate, because the top box is now empty.
		/// </summary>
		private void clearBtn_Click(object sender, System.EventArgs e)
		{
			topDayOfWeek.Text = string.Empty;
			topDateError.Text = string.Empty;
			bottomDayOfWeek.Text = string.Empty;
			bottomDateError.Text = string.Empty;
			ageError.Text = string.Empty;
			bottomDate.Text = string.Empty;
			topDate.Text = string.Empty;
			years.Text = string.Empty;
			months.Text = string.Empty;
			days.Text = string.Empty;
			SetCalcBtnState();
		}
	
		private void closeBtn_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	
		/// <summary>
		/// The copy buttons are disabled while their source box is empty, which keeps
		/// Clipboard.SetText from getting an empty string, which it rejects.
		/// </summary>
		private void copyEventDateBtn_Click(object sender, System.EventArgs e)
		{
			Clipboard.Clear();
			// Copy to clipboard
			Clipboard.SetText(topDate.Text);
			copiedText = topDate.Text;
		}

		private void copyAgeBtn_Click(object sender, System.EventArgs e)
		{
			Clipboard.Clear();
			// The format string gets years, months and days in that order.
			string text = string.Format(GlobalStrings.YearsMonthsDays, years.Text, months.Text, days.Text); 
			Clipboard.SetText(text);
			copiedText = text;
		}
	
		private void copyBirthDateBtn_Click(object sender, System.EventArgs e)
		{
			Clipboard.Clear();
			Clipboard.SetText(bottomDate.Text);
			copiedText = bottomDate.Text;
		}

		/// <summary>
		/// CheckedChanged fires on both check and uncheck. The guard acts only when this button
		/// becomes checked in a different mode. The old bottom date becomes the known event date,
		/// with the saved event date as a fallback.
		/// </summary>
		private void birthRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if ((birthRadioBtn.Checked) && (calculatorMode != CalculatorMode.Birth))
			{
				groupBoxBottom.Text = GlobalStrings.DateCalcCalculatedBirthDate;
				groupBoxTop.Text = GlobalStrings.DateCalcKnownEventDate;

				topDate.Text = bottomDate.Text;
				if ((topDate.Text.Length == 0) && (previousKnownEventDate.Length > 0))
				{
					topDate.Text = previousKnownEventDate;
				}

				topDayOfWeek.Text = bottomDayOfWeek.Text;
				bottomDate.Text = string.Empty;
				bottomDayOfWeek.Text = string.Empty;

				bottomDate.ReadOnly = true;
				topDate.ReadOnly = false;
				years.ReadOnly = false;
				months.ReadOnly = false;
				days.ReadOnly = false;

				calculatorMode = CalculatorMode.Birth;

				// Restores the saved age only when all three boxes are empty, so values typed
				// since then are kept.
				if ((days.Text.Length == 0) && (months.Text.Length == 0) && (years.Text.Length == 0))
				{
					years.Text = previousYears;
					months.Text = previousMonths;
					days.Text = previousDays;
				}
			}

			// Runs even when the guard fails, so the button state follows every radio change.
			SetCalcBtnState();
		}

		private void otherEventRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if ((otherEventRadioBtn.Checked) && (calculatorMode != CalculatorMode.Event))
			{
				groupBoxBottom.Text = GlobalStrings.DateCalcCalculatedEventDate;
				groupBoxTop.Text = GlobalStrings.DateCalcKnownBirthDate;

				// Coming from Birth or Unknown, the top box holds the event date, which is saved.
				// The bottom box, the calculated birth date, moves to the top. Coming from Age,
				// the top box already holds the birth date and stays.
				if (calculatorMode != CalculatorMode.Age)
				{
					previousKnownEventDate = topDate.Text;
					topDate.Text = bottomDate.Text;
					topDayOfWeek.Text = bottomDayOfWeek.Text;
					if ((topDate.Text.Length == 0) && (initialBirthDate != null))
					{
						topDate.Text = initialBirthDate.ToString();
					}
				}

				bottomDate.Text = string.Empty;
				bottomDayOfWeek.Text = string.Empty;

				bottomDate.ReadOnly = true;
				topDate.ReadOnly = false;
				years.ReadOnly = false;
				months.ReadOnly = false;
				days.ReadOnly = false;

				calculatorMode = CalculatorMode.Event;

				if ((days.Text.Length == 0) && (months.Text.Length == 0) && (years.Text.Length == 0))
				{
					years.Text = previousYears;
					months.Text = previousMonths;
					days.Text = previousDays;
				}
			}

			SetCalcBtnState();
		}

		private void ageRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if ((ageRadioBtn.Checked) && (calculatorMode != CalculatorMode.Age))
			{
				groupBoxTop.Text = GlobalStrings.DateCalcKnownBirthDate;
				groupBoxBottom.Text = GlobalStrings.DateCalcKnownEventDate;

				// Coming from Birth, the boxes and weekday labels are swapped, so the calculated
				// birth date goes to the top and the event date to the bottom. Coming from Event,
				// the top already holds the birth date.
				if (calculatorMode == CalculatorMode.Birth)
				{
					previousKnownEventDate = topDate.Text;
					string tempDate = topDate.Text;
					topDate.Text = bottomDate.Text;
					bottomDate.Text = tempDate;
					if ((topDate.Text.Length == 0) && (initialBirthDate != null))
					{
						topDate.Text = initialBirthDate.ToString();
					}

					string tempDay = topDayOfWeek.Text;
					topDayOfWeek.Text = bottomDayOfWeek.Text;
					bottomDayOfWeek.Text = tempDay;

				}

				bottomDate.ReadOnly = false;
				topDate.ReadOnly = false;
				// In Age mode the age boxes become read-only output. Their current values are
				// stashed and cleared, ready for the Birth and Event handlers to restore.
				years.ReadOnly = true;
				months.ReadOnly = true;
				days.ReadOnly = true;

				previousYears = years.Text;
				years.Text = string.Empty;
				previousMonths = months.Text;
				months.Text = string.Empty;
				previousDays = days.Text;
				days.Text = string.Empty;
	
				if ((bottomDate.Text.Length == 0) && (previousKnownEventDate.Length > 0))
				{
					bottomDate.Text = previousKnownEventDate;
				}

				calculatorMode = CalculatorMode.Age;
			}

			SetCalcBtnState();
		}

		/// <summary>
		/// This and the next two handlers enable each copy button only while the text it copies is
		/// non-empty.
		/// </summary>
		private void topDate_TextChanged(object sender, System.EventArgs e)
		{
			copyEventDateBtn.Enabled = topDate.Text.Length != 0;
		}

		private void ymd_TextChanged(object sender, System.EventArgs e)
		{
			copyAgeBtn.Enabled = years.Text.Length != 0
				|| months.Text.Length != 0
				|| days.Text.Length != 0;
		}

		private void bottomDate_TextChanged(object sender, System.EventArgs e)
		{
			copyBirthDateBtn.Enabled = bottomDate.Text.Length != 0;
		}

		private void helpBtn_Click(object sender, System.EventArgs e)
		{
			FTM.Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, 
				helpProvider.GetHelpNavigator(this), 
				helpProvider.GetHelpKeyword(this));
		}

		/// <summary>
		/// KeyPreview is set in InitializeComponent, so keys typed in any child control reach this
		/// handler. Text changed from code raises no KeyUp, which is why the other handlers call
		/// SetCalcBtnState themselves.
		/// </summary>
		private void DateCalculatorDlg_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			SetCalcBtnState();
		}

		/// <summary>
		/// Age mode needs both dates. The other modes need a top date and at least one age part.
		/// The check reads the radio button, not calculatorMode.
		/// </summary>
		private void SetCalcBtnState()
		{
			if (ageRadioBtn.Checked)
			{
				calculateBtn.Enabled = 0 < topDate.Text.Length && 0 < bottomDate.Text.Length;
			}
			else
			{
				calculateBtn.Enabled = 0 < topDate.Text.Length && (0 < years.Text.Length || 0 < months.Text.Length || 0 < days.Text.Length);
			}
		}

		/// <summary>
		/// Lets through digits and backspace (character 8) and marks every other key as handled,
		/// which drops it. Typed values therefore have no sign or separators.
		/// </summary>
		private void ymd_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if( e.KeyChar>='0' && e.KeyChar<='9' )
				return;
			if( e.KeyChar==8 ) // back space
				return;
			e.Handled = true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the controls, applies layout and text from resources, and wires every handler
		/// used above. It must run before the constructor touches any control. closeBtn is the
		/// CancelButton, so Escape closes the form.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateCalculatorDlg));
			this.groupBoxTop = new System.Windows.Forms.GroupBox();
			this.topDateError = new System.Windows.Forms.Label();
			this.copyEventDateBtn = new System.Windows.Forms.Button();
			this.topDate = new FTM.Shared.Controls.TextBoxEx();
			this.topDayOfWeek = new System.Windows.Forms.Label();
			this.bottomDayOfWeek = new System.Windows.Forms.Label();
			this.bottomDateError = new System.Windows.Forms.Label();
			this.ageError = new System.Windows.Forms.Label();
			this.clearBtn = new System.Windows.Forms.Button();
			this.calculateBtn = new System.Windows.Forms.Button();
			this.copyBirthDateBtn = new System.Windows.Forms.Button();
			this.bottomDate = new FTM.Shared.Controls.TextBoxEx();
			this.copyAgeBtn = new System.Windows.Forms.Button();
			this.days = new FTM.Shared.Controls.TextBoxEx();
			this.months = new FTM.Shared.Controls.TextBoxEx();
			this.years = new FTM.Shared.Controls.TextBoxEx();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.helpBtn = new System.Windows.Forms.Button();
			this.closeBtn = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.ageRadioBtn = new System.Windows.Forms.RadioButton();
			this.otherEventRadioBtn = new System.Windows.Forms.RadioButton();
			this.birthRadioBtn = new System.Windows.Forms.RadioButton();
			this.groupBoxAge = new System.Windows.Forms.GroupBox();
			this.groupBoxBottom = new System.Windows.Forms.GroupBox();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.groupBoxTop.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBoxAge.SuspendLayout();
			this.groupBoxBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxTop
			// 
			this.groupBoxTop.Controls.Add(this.topDateError);
			this.groupBoxTop.Controls.Add(this.copyEventDateBtn);
			this.groupBoxTop.Controls.Add(this.topDate);
			this.groupBoxTop.Controls.Add(this.topDayOfWeek);
			resources.ApplyResources(this.groupBoxTop, "groupBoxTop");
			this.groupBoxTop.Name = "groupBoxTop";
			this.helpProvider.SetShowHelp(this.groupBoxTop, ((bool)(resources.GetObject("groupBoxTop.ShowHelp"))));
			this.groupBoxTop.TabStop = false;
			// 
			// topDateError
			// 
			resources.ApplyResources(this.topDateError, "topDateError");
			this.topDateError.ForeColor = System.Drawing.Color.Red;
			this.topDateError.Name = "topDateError";
			this.helpProvider.SetShowHelp(this.topDateError, ((bool)(resources.GetObject("topDateError.ShowHelp"))));
			// 
			// copyEventDateBtn
			// 
			resources.ApplyResources(this.copyEventDateBtn, "copyEventDateBtn");
			this.copyEventDateBtn.Name = "copyEventDateBtn";
			this.helpProvider.SetShowHelp(this.copyEventDateBtn, ((bool)(resources.GetObject("copyEventDateBtn.ShowHelp"))));
			this.copyEventDateBtn.UseVisualStyleBackColor = true;
			this.copyEventDateBtn.Click += new System.EventHandler(this.copyEventDateBtn_Click);
			// 
			// topDate
			// 
			resources.ApplyResources(this.topDate, "topDate");
			this.topDate.Name = "topDate";
			this.topDate.ReplaceNewLineWithSpaceOnPaste = true;
			this.helpProvider.SetShowHelp(this.topDate, ((bool)(resources.GetObject("topDate.ShowHelp"))));
			this.topDate.TextChanged += new System.EventHandler(this.topDate_TextChanged);
			// 
			// topDayOfWeek
			// 
			this.topDayOfWeek.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.topDayOfWeek, "topDayOfWeek");
			this.topDayOfWeek.Name = "topDayOfWeek";
			this.helpProvider.SetShowHelp(this.topDayOfWeek, ((bool)(resources.GetObject("topDayOfWeek.ShowHelp"))));
			// 
			// bottomDayOfWeek
			// 
			this.bottomDayOfWeek.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.bottomDayOfWeek, "bottomDayOfWeek");
			this.bottomDayOfWeek.Name = "bottomDayOfWeek";
			this.helpProvider.SetShowHelp(this.bottomDayOfWeek, ((bool)(resources.GetObject("bottomDayOfWeek.ShowHelp"))));
			// 
			// bottomDateError
			// 
			resources.ApplyResources(this.bottomDateError, "bottomDateError");
			this.bottomDateError.ForeColor = System.Drawing.Color.Red;
			this.bottomDateError.Name = "bottomDateError";
			this.helpProvider.SetShowHelp(this.bottomDateError, ((bool)(resources.GetObject("bottomDateError.ShowHelp"))));
			// 
			// ageError
			// 
			resources.ApplyResources(this.ageError, "ageError");
			this.ageError.ForeColor = System.Drawing.Color.Red;
			this.ageError.Name = "ageError";
			this.helpProvider.SetShowHelp(this.ageError, ((bool)(resources.GetObject("ageError.ShowHelp"))));
			// 
			// clearBtn
			// 
			resources.ApplyResources(this.clearBtn, "clearBtn");
			this.clearBtn.Name = "clearBtn";
			this.helpProvider.SetShowHelp(this.clearBtn, ((bool)(resources.GetObject("clearBtn.ShowHelp"))));
			this.clearBtn.UseVisualStyleBackColor = true;
			this.clearBtn.Click += new System.EventHandler(this.clearBtn_Click);
			// 
			// calculateBtn
			// 
			resources.ApplyResources(this.calculateBtn, "calculateBtn");
			this.calculateBtn.Name = "calculateBtn";
			this.helpProvider.SetShowHelp(this.calculateBtn, ((bool)(resources.GetObject("calculateBtn.ShowHelp"))));
			this.calculateBtn.UseVisualStyleBackColor = true;
			this.calculateBtn.Click += new System.EventHandler(this.calculateBtn_Click);
			// 
			// copyBirthDateBtn
			// 
			resources.ApplyResources(this.copyBirthDateBtn, "copyBirthDateBtn");
			this.copyBirthDateBtn.Name = "copyBirthDateBtn";
			this.helpProvider.SetShowHelp(this.copyBirthDateBtn, ((bool)(resources.GetObject("copyBirthDateBtn.ShowHelp"))));
			this.copyBirthDateBtn.UseVisualStyleBackColor = true;
			this.copyBirthDateBtn.Click += new System.EventHandler(this.copyBirthDateBtn_Click);
			// 
			// bottomDate
			// 
			resources.ApplyResources(this.bottomDate, "bottomDate");
			this.bottomDate.Name = "bottomDate";
			this.bottomDate.ReplaceNewLineWithSpaceOnPaste = true;
			this.helpProvider.SetShowHelp(this.bottomDate, ((bool)(resources.GetObject("bottomDate.ShowHelp"))));
			this.bottomDate.TextChanged += new System.EventHandler(this.bottomDate_TextChanged);
			// 
			// copyAgeBtn
			// 
			resources.ApplyResources(this.copyAgeBtn, "copyAgeBtn");
			this.copyAgeBtn.Name = "copyAgeBtn";
			this.helpProvider.SetShowHelp(this.copyAgeBtn, ((bool)(resources.GetObject("copyAgeBtn.ShowHelp"))));
			this.copyAgeBtn.UseVisualStyleBackColor = true;
			this.copyAgeBtn.Click += new System.EventHandler(this.copyAgeBtn_Click);
			// 
			// days
			// 
			resources.ApplyResources(this.days, "days");
			this.days.Name = "days";
			this.helpProvider.SetShowHelp(this.days, ((bool)(resources.GetObject("days.ShowHelp"))));
			this.days.ReplaceNewLineWithSpaceOnPaste = true;
			this.days.TextChanged += new System.EventHandler(this.ymd_TextChanged);
			this.days.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ymd_KeyPress);
			// 
			// months
			// 
			resources.ApplyResources(this.months, "months");
			this.months.Name = "months";
			this.helpProvider.SetShowHelp(this.months, ((bool)(resources.GetObject("months.ShowHelp"))));
			this.months.ReplaceNewLineWithSpaceOnPaste = true;
			this.months.TextChanged += new System.EventHandler(this.ymd_TextChanged);
			this.months.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ymd_KeyPress);
			// 
			// years
			// 
			resources.ApplyResources(this.years, "years");
			this.years.Name = "years";
			this.helpProvider.SetShowHelp(this.years, ((bool)(resources.GetObject("years.ShowHelp"))));
			this.years.ReplaceNewLineWithSpaceOnPaste = true;
			this.years.TextChanged += new System.EventHandler(this.ymd_TextChanged);
			this.years.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ymd_KeyPress);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			this.helpProvider.SetShowHelp(this.label7, ((bool)(resources.GetObject("label7.ShowHelp"))));
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			this.helpProvider.SetShowHelp(this.label6, ((bool)(resources.GetObject("label6.ShowHelp"))));
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			this.helpProvider.SetShowHelp(this.label5, ((bool)(resources.GetObject("label5.ShowHelp"))));
			// 
			// helpBtn
			// 
			resources.ApplyResources(this.helpBtn, "helpBtn");
			this.helpBtn.Name = "helpBtn";
			this.helpProvider.SetShowHelp(this.helpBtn, ((bool)(resources.GetObject("helpBtn.ShowHelp"))));
			this.helpBtn.UseVisualStyleBackColor = true;
			this.helpBtn.Click += new System.EventHandler(this.helpBtn_Click);
			// 
			// closeBtn
			// 
			this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.closeBtn, "closeBtn");
			this.closeBtn.Name = "closeBtn";
			this.helpProvider.SetShowHelp(this.closeBtn, ((bool)(resources.GetObject("closeBtn.ShowHelp"))));
			this.closeBtn.UseVisualStyleBackColor = true;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.ageRadioBtn);
			this.groupBox2.Controls.Add(this.otherEventRadioBtn);
			this.groupBox2.Controls.Add(this.birthRadioBtn);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.helpProvider.SetShowHelp(this.groupBox2, ((bool)(resources.GetObject("groupBox2.ShowHelp"))));
			this.groupBox2.TabStop = false;
			// 
			// ageRadioBtn
			// 
			resources.ApplyResources(this.ageRadioBtn, "ageRadioBtn");
			this.ageRadioBtn.Name = "ageRadioBtn";
			this.helpProvider.SetShowHelp(this.ageRadioBtn, ((bool)(resources.GetObject("ageRadioBtn.ShowHelp"))));
			this.ageRadioBtn.TabStop = true;
			this.ageRadioBtn.UseVisualStyleBackColor = true;
			this.ageRadioBtn.CheckedChanged += new System.EventHandler(this.ageRadioBtn_CheckedChanged);
			// 
			// otherEventRadioBtn
			// 
			resources.ApplyResources(this.otherEventRadioBtn, "otherEventRadioBtn");
			this.otherEventRadioBtn.Name = "otherEventRadioBtn";
			this.helpProvider.SetShowHelp(this.otherEventRadioBtn, ((bool)(resources.GetObject("otherEventRadioBtn.ShowHelp"))));
			this.otherEventRadioBtn.TabStop = true;
			this.otherEventRadioBtn.UseVisualStyleBackColor = true;
			this.otherEventRadioBtn.CheckedChanged += new System.EventHandler(this.otherEventRadioBtn_CheckedChanged);
			// 
			// birthRadioBtn
			// 
			resources.ApplyResources(this.birthRadioBtn, "birthRadioBtn");
			this.birthRadioBtn.Name = "birthRadioBtn";
			this.helpProvider.SetShowHelp(this.birthRadioBtn, ((bool)(resources.GetObject("birthRadioBtn.ShowHelp"))));
			this.birthRadioBtn.TabStop = true;
			this.birthRadioBtn.UseVisualStyleBackColor = true;
			this.birthRadioBtn.CheckedChanged += new System.EventHandler(this.birthRadioBtn_CheckedChanged);
			// 
			// groupBoxAge
			// 
			this.groupBoxAge.Controls.Add(this.copyAgeBtn);
			this.groupBoxAge.Controls.Add(this.months);
			this.groupBoxAge.Controls.Add(this.years);
			this.groupBoxAge.Controls.Add(this.days);
			this.groupBoxAge.Controls.Add(this.ageError);
			this.groupBoxAge.Controls.Add(this.label7);
			this.groupBoxAge.Controls.Add(this.label6);
			this.groupBoxAge.Controls.Add(this.label5);
			resources.ApplyResources(this.groupBoxAge, "groupBoxAge");
			this.groupBoxAge.Name = "groupBoxAge";
			this.helpProvider.SetShowHelp(this.groupBoxAge, ((bool)(resources.GetObject("groupBoxAge.ShowHelp"))));
			this.groupBoxAge.TabStop = false;
			// 
			// groupBoxBottom
			// 
			this.groupBoxBottom.Controls.Add(this.copyBirthDateBtn);
			this.groupBoxBottom.Controls.Add(this.bottomDate);
			this.groupBoxBottom.Controls.Add(this.bottomDateError);
			this.groupBoxBottom.Controls.Add(this.bottomDayOfWeek);
			resources.ApplyResources(this.groupBoxBottom, "groupBoxBottom");
			this.groupBoxBottom.Name = "groupBoxBottom";
			this.helpProvider.SetShowHelp(this.groupBoxBottom, ((bool)(resources.GetObject("groupBoxBottom.ShowHelp"))));
			this.groupBoxBottom.TabStop = false;
			// 
			// DateCalculatorDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.closeBtn;
			this.Controls.Add(this.groupBoxBottom);
			this.Controls.Add(this.groupBoxAge);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.closeBtn);
			this.Controls.Add(this.helpBtn);
			this.Controls.Add(this.clearBtn);
			this.Controls.Add(this.groupBoxTop);
			this.Controls.Add(this.calculateBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DateCalculatorDlg";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DateCalculatorDlg_KeyUp);
			this.groupBoxTop.ResumeLayout(false);
			this.groupBoxTop.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBoxAge.ResumeLayout(false);
			this.groupBoxAge.PerformLayout();
			this.groupBoxBottom.ResumeLayout(false);
			this.groupBoxBottom.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
