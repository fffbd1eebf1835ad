/*
 * A fixed-size dialog that edits a latitude and a longitude as degrees, minutes, seconds and a
 * choice between two directions. Every change to a box or direction rebuilds the display string in
 * the result label from the Latitude and Longitude properties, which turn the boxes into signed
 * decimal degrees. InitDialogWithCoordinates goes the other way, splitting signed degrees into the
 * boxes. ValidString is set when coordinates are loaded and again when the form closes, whichever
 * button closed it.
 */
namespace FTM.UI.Common
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using FTM.Shared;
    using FTM.Shared.Utilities;

    /// <summary>
    /// Location calculator: latitude and longitude in degrees, minutes, seconds and direction.
    /// Shows the text that could not be read; OK gives ValidString, the display form of the
    /// coordinates, which GPSTextInputControl reads back. With DefaultCoordinates, a button puts
    /// the place's own coordinates in.
    /// </summary>
    public class GPSCalculatorDialog : Form
    {
        private readonly Label lblInvalid = new Label { Name = "lblInvalid", AutoSize = false, Location = new Point(10, 10), Size = new Size(360, 20) };
        /// <summary>
        /// Degrees cap at 90 for latitude and 180 for longitude, minutes at 59, and seconds at
        /// 59.99 with two decimals.
        /// </summary>
        private readonly NumericUpDown latDeg = Number("latDeg", 90, 0);
        private readonly NumericUpDown latMin = Number("latMin", 59, 0);
        private readonly NumericUpDown latSec = Number("latSec", 59.99m, 2);
        /// <summary>
        /// Latitude offers the first two direction letters and longitude the last two; index 1 in
        /// either box means a negative value.
        /// </summary>
        private readonly ComboBox latDir = Direction("latDir", 0);
        private readonly NumericUpDown lonDeg = Number("lonDeg", 180, 0);
        private readonly NumericUpDown lonMin = Number("lonMin", 59, 0);
        private readonly NumericUpDown lonSec = Number("lonSec", 59.99m, 2);
        private readonly ComboBox lonDir = Direction("lonDir", 2);
        private readonly Label lblResult = new Label { Name = "lblResult", AutoSize = false, Location = new Point(10, 100), Size = new Size(360, 20) };
        private readonly Button btnDefault = new Button { Name = "btnDefault", Location = new Point(10, 130), Size = new Size(150, 25), Visible = false };
        /// <summary>
        /// Latitude at index 0 and longitude at index 1; the button is shown only when both are
        /// there.
        /// </summary>
        private float[] _defaultCoordinates;

        public GPSCalculatorDialog()
        {
            this.Text = GlobalStrings.LocationCalculator;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(380, 200);
            this.Controls.Add(this.lblInvalid);
            this.AddRow(40, "Lat", this.latDeg, this.latMin, this.latSec, this.latDir);
            this.AddRow(70, "Lon", this.lonDeg, this.lonMin, this.lonSec, this.lonDir);
            this.Controls.Add(this.lblResult);
            this.btnDefault.Text = GlobalStrings.Place;
            // Reads the stored pair at click time, so the button uses the most recent
            // DefaultCoordinates.
            this.btnDefault.Click += (s, e) => this.InitDialogWithCoordinates(this._defaultCoordinates[0], this._defaultCoordinates[1]);
            this.Controls.Add(this.btnDefault);
            Button ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(210, 165), Size = new Size(75, 25) };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(295, 165), Size = new Size(75, 25) };
            this.Controls.Add(ok);
            this.Controls.Add(cancel);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            foreach (NumericUpDown n in new[] { this.latDeg, this.latMin, this.latSec, this.lonDeg, this.lonMin, this.lonSec })
            {
                // Each edit refreshes only the label; ValidString is not touched until coordinates
                // are loaded or the form closes.
                n.ValueChanged += (s, e) => this.lblResult.Text = this.BuildString();
            }

            this.latDir.SelectedIndexChanged += (s, e) => this.lblResult.Text = this.BuildString();
            this.lonDir.SelectedIndexChanged += (s, e) => this.lblResult.Text = this.BuildString();

            // Runs for OK, Cancel and the close box alike, so ValidString holds the boxes as they
            // were at closing.
            this.FormClosing += (s, e) => this.ValidString = this.BuildString();
        }

        /// <summary>Gets or sets the text that could not be read as coordinates.</summary>
        public string InvalidString
        {
            get { return this.lblInvalid.Text; }
            set { this.lblInvalid.Text = value; }
        }

        /// <summary>Gets or sets the place's own coordinates (latitude, longitude) offered by a button.</summary>
        public float[] DefaultCoordinates
        {
            get
            {
                return this._defaultCoordinates;
            }

            set
            {
                this._defaultCoordinates = value;
                // Shown only for exactly two values, the shape the click handler indexes.
                this.btnDefault.Visible = value != null && value.Length == 2;
            }
        }

        /// <summary>Gets the coordinates in their display form, as the dialog holds them.</summary>
        public string ValidString { get; private set; }

        public float Latitude
        {
            get { return Value(this.latDeg, this.latMin, this.latSec, this.latDir); }
        }

        public float Longitude
        {
            get { return Value(this.lonDeg, this.lonMin, this.lonSec, this.lonDir); }
        }

        public void InitDialogWithCoordinates(float latitude, float longitude)
        {
            Set(latitude, this.latDeg, this.latMin, this.latSec, this.latDir);
            Set(longitude, this.lonDeg, this.lonMin, this.lonSec, this.lonDir);
            // Built from the boxes rather than the input, so it shows the values after rounding
            // and capping.
            this.ValidString = this.BuildString();
            this.lblResult.Text = this.ValidString;
        }

        private string BuildString()
        {
            return LocationUtils.BuildLocationDisplayString(this.Latitude, this.Longitude);
        }

        private void AddRow(int y, string caption, NumericUpDown deg, NumericUpDown min, NumericUpDown sec, ComboBox dir)
        {
            this.Controls.Add(new Label { Text = caption, Location = new Point(10, y + 3), Size = new Size(40, 20) });
            deg.Location = new Point(55, y);
            min.Location = new Point(130, y);
            sec.Location = new Point(205, y);
            dir.Location = new Point(295, y);
            this.Controls.AddRange(new Control[] { deg, min, sec, dir });
        }

        private static NumericUpDown Number(string name, decimal max, int decimals)
        {
            // Minimum stays at the NumericUpDown default of zero, so the sign is carried only by
            // the direction box; boxes with decimals are wider.
            return new NumericUpDown { Name = name, Maximum = max, DecimalPlaces = decimals, Width = decimals == 0 ? 65 : 80 };
        }

        private static ComboBox Direction(string name, int first)
        {
            // The direction letters in their order N, S, E, W.
            string nsew = GlobalStrings.DirectionDesignations;
            ComboBox box = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Width = 50 };
            box.Items.Add(nsew[first].ToString());
            box.Items.Add(nsew[first + 1].ToString());
            box.SelectedIndex = 0;
            return box;
        }

        private static float Value(NumericUpDown deg, NumericUpDown min, NumericUpDown sec, ComboBox dir)
        {
            // For example, 33°, 52' and 7.68" give 33 + 52/60 + 7.68/3600 = 33.8688; the sum is
            // worked in decimal and only then becomes float.
            float value = (float)(deg.Value + (min.Value / 60) + (sec.Value / 3600));
            return dir.SelectedIndex == 1 ? -value : value;
        }

        private static void Set(float value, NumericUpDown deg, NumericUpDown min, NumericUpDown sec, ComboBox dir)
        {
            // Works in hundredths of a second: for -33.8688, seconds = 121927.68, degrees = 33,
            // leaving 3127.68 s, then minutes = 52 and seconds = 7.68, and the direction becomes
            // index 1.
            decimal seconds = Math.Round(Math.Abs((decimal)value) * 3600, 2);
            // Each part is capped at its box's Maximum, since NumericUpDown throws when Value is
            // set above it.
            decimal degrees = Math.Min(deg.Maximum, Math.Floor(seconds / 3600));
            seconds -= degrees * 3600;
            decimal minutes = Math.Min(min.Maximum, Math.Floor(seconds / 60));
            deg.Value = degrees;
            min.Value = minutes;
            sec.Value = Math.Min(sec.Maximum, seconds - (minutes * 60));
            // Zero and positive values pick index 0.
            dir.SelectedIndex = value < 0 ? 1 : 0;
        }
    }
}
