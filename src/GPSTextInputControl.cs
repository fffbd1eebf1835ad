/*
 * A WinForms text box with a calculator button that turns typed GPS text into latitude and
 * longitude values and then shows them again in a standard display format. Text is parsed when the
 * box loses focus or when Text is assigned. DecodeStringToDD splits the text into 2, 4, 6 or 8
 * tokens, and a failed parse opens GPSCalculatorDialog with the bad text in it. Latitude,
 * Longitude and _origValue are shared state: _origValue holds the last accepted display string, so
 * a box that has not changed is not parsed again. PlaceNameHasChanged rebuilds the text from the
 * stored coordinates and raises PlaceNameChanged.
 */
namespace FTM.UI.Common
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using FTM.Shared;
    using FTM.Shared.Utilities;
    using MyFamily.Shared;

    /// <summary>
    /// Textbox for gps entry and display.
    /// </summary>
    public class GPSTextInputControl : FTM.Shared.Controls.TextBoxWithIconControl
    {
        /// <summary>
        /// Created inside the components container by InitializeComponent, and also disposed
        /// directly from the Disposed handler.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Container that owns toolTip1; it is created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Original unchanged value
        /// </summary>
        private string _origValue = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GPSTextInputControl" /> class.
        /// </summary>
        public GPSTextInputControl()
        {
            this.InitializeComponent();
            this.btnIcon.Image = GlobalResources.EditFactCalculator;
            this.AlwaysShowIcon = false;
            // Hooks disposal so the tooltip is released when the control is disposed.
            this.Disposed += this.GPSTextInputControl_Disposed;
        }

        /// <summary>
        /// Event signals that the place name text has changed.
        /// </summary>
        public event EventHandler PlaceNameChanged;

        private void GPSTextInputControl_Disposed(object sender, EventArgs e)
        {
            this.toolTip1.Dispose();
        }

        /// <summary>
        /// Gets or sets the gps coordinate string in format of lat and lon in dd mm ss notation.
        /// </summary>
        /// <value>The gps coordinate string.</value>
        public string GPSString
        {
            get
            {
                return this.textBox.Text;
            }

            // Assigning here does not parse the text or change Latitude, Longitude or Code. It
            // only records the value as _origValue, so leaving the box unedited later does not
            // start a parse.
            set
            {
                this.textBox.Text = value;
                this._origValue = value;
                // An empty value shows the hint text instead of a blank box.
                if (string.IsNullOrEmpty(this.textBox.Text))
                {
                    this.textBox.DisplayHint();
                }
            }
        }

        /// <summary>
        /// Gets the latitude.
        /// </summary>
        /// <value>The latitude.</value>
        public float? Latitude { get; private set; }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        /// <value>The longitude.</value>
        public float? Longitude { get; private set; }

        /// <summary>
        /// Gets the gazetteer place code.
        /// </summary>
        /// <value>The code.</value>
        public int? Code { get; private set; }

        /// <summary>
        /// Sets the control to the supplied coordinates
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="GPID">The global place id code.</param>
        public void SetCoordinates(float? latitude, float? longitude, int? GPID)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Code = GPID;
            // The display text is built only when both coordinates are present; otherwise the box
            // is cleared and the hint shown. No PlaceNameChanged event is raised from here.
            this._origValue = latitude != null && longitude != null ? GetDisplayName(latitude, longitude) : string.Empty;
            this.textBox.Text = this._origValue;
            if (string.IsNullOrEmpty(this._origValue))
            {
                this.textBox.DisplayHint();
            }
        }

        /// <summary>
        /// Converts coordinates to place name.
        /// </summary>
        private void PlaceNameHasChanged()
        {
            // Acts only when the box differs from the last accepted string. The typed text is then
            // replaced by the formatted form of the stored coordinates, so text such as "51.5
            // -0.12" is rewritten in display format.
            if (this._origValue != this.textBox.Text)
            {
                this.textBox.Text = this.Latitude == null || this.Longitude == null ? string.Empty : GetDisplayName(this.Latitude, this.Longitude);
                this._origValue = this.textBox.Text;
                if (this.PlaceNameChanged != null)
                {
                    // Raised with null event args, only after both the text and _origValue have
                    // been updated.
                    this.PlaceNameChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <param name="lat">The lat.</param>
        /// <param name="lon">The lon.</param>
        /// <returns>The display string for the coordinates, or blank if either is missing.</returns>
        private static string GetDisplayName(float? lat, float? lon)
        {
            // Both values must be present; a single missing coordinate gives an empty string.
            if (lat != null && lon != null)
            {
                return LocationUtils.BuildLocationDisplayString((float)lat, (float)lon);
            }

            return string.Empty;
        }

        /// <summary>
        /// Alias for the gps string value
        /// </summary>
        public new string Text
        {
            get
            {
                return this.textBox.Text;
            }

            set
            {
                // Assigning the current text again is a no-op. Otherwise parsing is forced even if
                // the value equals _origValue, and an unparsable value opens the modal dialog.
                if (this.textBox.Text != value)
                {
                    this.textBox.Text = value;
                    this.TextChangedHandler(true);
                }
            }
        }

        /// <summary>
        /// Handles all text change events, and validates input
        /// </summary>
        /// <param name="force">if set to <c>true</c> [force].</param>
        private void TextChangedHandler(bool force)
        {
            // An unforced call, such as the one from focus leave, skips parsing when the text
            // still equals the last accepted string.
            if (!force && this.textBox.Text == this._origValue)
            {
                return;
            }

            // Clearing the box clears both coordinates but not Code. PlaceNameHasChanged then
            // fires only if a non-empty value was shown before.
            if (string.IsNullOrEmpty(this.textBox.Text))
            {
                this.Longitude = null;
                this.Latitude = null;
                this.PlaceNameHasChanged();
                return;
            }

            float gpsLat = 0;
            float gpsLon = 0;
            // gpsLat and gpsLon still carry whatever DecodeStringToDD set before it failed, which
            // is 0 when the token count was wrong. Those values seed the dialog.
            if (!this.DecodeStringToDD(this.textBox.Text, out gpsLat, out gpsLon))
            {
                GPSCalculatorDialog dlg = new GPSCalculatorDialog();
                dlg.InvalidString = this.textBox.Text;
                dlg.InitDialogWithCoordinates(gpsLat, gpsLon);
                float? defaultLat = null;
                float? defaultLon = null;
                this.GetDefaultLatLon(ref defaultLat, ref defaultLon);
                // The place's coordinates are offered as defaults only when they differ from the
                // current values after rounding to 5 decimals. For example, 51.500001 and 51.5
                // both round to 51.5, so no default is offered.
                if (defaultLat != null && defaultLon != null && ((Math.Round(gpsLat, 5) != Math.Round((float)defaultLat, 5)) || (Math.Round(gpsLon, 5) != Math.Round((float)defaultLon, 5))))
                {
                    dlg.DefaultCoordinates = new float[] { ((float)defaultLat).ConvertDegToCart(), ((float)defaultLon).ConvertDegToCart() };
                }

                if (dlg.ShowDialog(this.ParentForm) == DialogResult.OK)
                {
                    // The dialog's string is parsed again to fill the coordinates; the decode
                    // result is not checked here.
                    this.textBox.Text = dlg.ValidString;
                    this.DecodeStringToDD(this.textBox.Text, out gpsLat, out gpsLon);
                    this.Latitude = gpsLat.ConvertCartToDeg();
                    this.Longitude = gpsLon.ConvertCartToDeg();
                    this.PlaceNameHasChanged();
                }
                else
                {
                    // On cancel, the last accepted text comes back while the coordinates stay as
                    // they were, and no event is raised.
                    this.textBox.Text = this._origValue;
                    return;
                }
            }
            else
            {
                this.Latitude = gpsLat.ConvertCartToDeg();
                this.Longitude = gpsLon.ConvertCartToDeg();
                this.PlaceNameHasChanged();
            }
        }

        /// <summary>
        /// Looks up coordinates only for a positive Code. When there is no code or the lookup
        /// fails, the ref arguments are left unchanged, so callers see null.
        /// </summary>
        private void GetDefaultLatLon(ref float? defaultLat, ref float? defaultLon)
        {
            if (this.Code != null && this.Code > 0)
            {
                PlaceAuthority pa = new PlaceAuthority();
                float? lat, lon;
                if (pa.GetCoordinates((int)this.Code, out lat, out lon))
                {
                    defaultLat = lat;
                    defaultLon = lon;
                }
            }
        }

        /// <summary>
        /// Match evaulator for letters
        /// </summary>
        /// <param name="m">value to replace</param>
        /// <returns>String with space after letter</returns>
        private string neswReplacer(Match m)
        {
            // Putting a space before each direction letter makes a letter attached to a number its
            // own token, so "51N" becomes "51 N".
            return " " + m.Value;
        }

        /// <summary>
        /// Takes a gps coordinate string and converts it into a double
        /// </summary>
        /// <param name="gpsString">The gps string with any designation incarnation.</param>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <returns>Returns valid true or false</returns>
        private bool DecodeStringToDD(String gpsString, out float latitude, out float longitude)
        {
            // any non present digit, -, therefore whitespace, directly next to another valid character
            bool valid = false;

            // The out values start at 0, so a token count that matches no case leaves both
            // coordinates at 0.
            latitude = 0;
            longitude = 0;

            // Negated character class: every character except digits, whitespace, hyphen, the
            // current culture's decimal separator and the direction letters becomes a space.
            // Degree and minute marks therefore act as separators. Where the decimal separator is
            // a comma, commas survive, which is why the parses below trim a trailing comma.
            string regExString = @"[^\d\s-" + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + GlobalStrings.DirectionDesignations + "]";
            string stripped = Regex.Replace(gpsString, regExString, " ");

            // now for the letter part of each designation
            regExString = "[" + GlobalStrings.DirectionDesignations + "]";  // letters
            MatchEvaluator me = new MatchEvaluator(this.neswReplacer);
            // Splitting on spaces with empty entries removed means any run of separators counts as
            // one. For example, 51°30'N 0°7'W yields the tokens 51, 30, N, 0, 7, W, which matches
            // the 6-token case.
            string[] inserted = Regex.Replace(stripped, regExString, me).Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);  // tokens
            double dlat, mlat, slat, dlon, mlon, slon;
            dlat = mlat = slat = dlon = mlon = slon = 0;

            try
            {
                switch (inserted.Length)
                {
                    // Degrees, minutes and seconds with a direction token after each coordinate,
                    // at indexes 3 and 7. For example, 10 30 36 gives 10 + 30/60 + 36/3600 =
                    // 10.51.
                    case 8:
                        dlat = double.Parse(inserted[0].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        mlat = double.Parse(inserted[1].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        slat = double.Parse(inserted[2].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        dlon = double.Parse(inserted[4].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        mlon = double.Parse(inserted[5].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        slon = double.Parse(inserted[6].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        latitude = (float)(dlat + (mlat / 60) + (slat / 3600));
                        longitude = (float)(dlon + (mlon / 60) + (slon / 3600));
                        // The sign comes from the direction token containing GlobalStrings.S or
                        // GlobalStrings.W after upper-casing, so lower-case letters are accepted
                        // too.
                        if (inserted[3].ToUpper().Contains(GlobalStrings.S))
                        {
                            latitude *= -1.0f;
                        }

                        if (inserted[7].ToUpper().Contains(GlobalStrings.W))
                        {
                            longitude *= -1.0f;
                        }

                        valid = true;
                        break;
                    // Degrees and decimal minutes, with direction tokens at indexes 2 and 5. For
                    // example, 51 30 gives 51 + 30/60 = 51.5, and 0 7 followed by a W token gives
                    // -(7/60), about -0.1167.
                    case 6:
                        dlat = double.Parse(inserted[0].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        mlat = double.Parse(inserted[1].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        dlon = double.Parse(inserted[3].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        mlon = double.Parse(inserted[4].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        latitude = (float)(dlat + (mlat / 60));
                        longitude = (float)(dlon + (mlon / 60));
                        if (inserted[2].ToUpper().Contains(GlobalStrings.S))
                        {
                            latitude *= -1.0f;
                        }

                        if (inserted[5].ToUpper().Contains(GlobalStrings.W))
                        {
                            longitude *= -1.0f;
                        }

                        valid = true;
                        break;
                    // Decimal degrees, each followed by a direction token. No trailing comma is
                    // trimmed in this case.
                    case 4:
                        latitude = float.Parse(inserted[0], NumberFormatInfo.CurrentInfo);
                        longitude = float.Parse(inserted[2], NumberFormatInfo.CurrentInfo);
                        if (inserted[1].ToUpper().Contains(GlobalStrings.S))
                        {
                            latitude *= -1.0f;
                        }

                        if (inserted[3].ToUpper().Contains(GlobalStrings.W))
                        {
                            longitude *= -1.0f;
                        }

                        valid = true;
                        break;
                    // Two bare decimals, latitude first. Their sign comes only from a leading
                    // minus.
                    case 2:
                        latitude = float.Parse(inserted[0].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        longitude = float.Parse(inserted[1].TrimEnd(','), NumberFormatInfo.CurrentInfo);
                        valid = true;
                        break;
                    default:
                        valid = false;
                        break;
                }
            }
            catch
            {
                // Any failed number parse marks the text invalid. Coordinates already assigned
                // before the exception are kept, and the caller passes them on to the dialog.
                valid = false;
            }

            // -90 to + 90 for latitude, -180 to + 180 for longitude
            if (latitude > 89.9999)
            {
                // Clamping runs even when parsing failed, so the values always stay just inside
                // ±90 and ±180. For example, an input latitude of 95 is stored as 89.9999.
                latitude = 89.9999f;
            }

            if (latitude < -89.9999)
            {
                latitude = -89.9999f;
            }

            if (longitude > 179.9999)
            {
                longitude = 179.9999f;
            }

            if (longitude < -179.9999)
            {
                longitude = -179.9999f;
            }

            return valid;
        }

        /// <summary>
        /// Leave event handler
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void textBox_Leave(object sender, EventArgs e)
        {
            // The text is parsed before the base leave handling runs, and only if it changed since
            // it was last accepted.
            this.TextChangedHandler(false);
            base.textBox_Leave(sender, e);
        }

        /// <summary>
        /// Handles the Click event of the buttonLaunchCalculator control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonLaunchCalculator_Click(object sender, EventArgs e)
        {
            // Unlike the leave path, the button opens the dialog every time, seeded with the
            // stored coordinates (0 when unset) and the current box text.
            GPSCalculatorDialog dlg = new GPSCalculatorDialog();
            float latSave = this.Latitude == null ? 0 : (float)this.Latitude;
            float lonSave = this.Longitude == null ? 0 : (float)this.Longitude;
            dlg.InitDialogWithCoordinates(latSave.ConvertDegToCart(), lonSave.ConvertDegToCart());
            dlg.InvalidString = this.textBox.Text;
            float? defaultLat = null;
            float? defaultLon = null;
            this.GetDefaultLatLon(ref defaultLat, ref defaultLon);
            // The same 5-decimal check as on the parse path decides whether the place's own
            // coordinates are offered, this time compared with the stored values.
            if (defaultLat != null && defaultLon != null && ((Math.Round(latSave, 5) != Math.Round((float)defaultLat, 5)) || (Math.Round(lonSave, 5) != Math.Round((float)defaultLon, 5))))
            {
                dlg.DefaultCoordinates = new float[] { ((float)defaultLat).ConvertDegToCart(), ((float)defaultLon).ConvertDegToCart() };
            }

            // A cancelled dialog leaves the text, the coordinates and _origValue untouched.
            if (dlg.ShowDialog(this.ParentForm) == DialogResult.OK)
            {
                this.textBox.Text = dlg.ValidString;
                // The dialog's string is decoded and passed through ConvertCartToDeg before being
                // stored. PlaceNameHasChanged then reformats it and raises the change event.
                this.DecodeStringToDD(this.textBox.Text, out latSave, out lonSave);
                this.Latitude = latSave.ConvertCartToDeg();
                this.Longitude = lonSave.ConvertCartToDeg();
                this.PlaceNameHasChanged();
            }
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)this.textBox).BeginInit();
            this.SuspendLayout();

            // textBox
            this.textBox.ForeColor = SystemColors.GrayText;
            this.textBox.HintText = GlobalStrings.GPSLatLon;
            this.toolTip1.SetToolTip(this.btnIcon, GlobalStrings.LocationCalculator);
            this.btnIcon.Click += new System.EventHandler(this.buttonLaunchCalculator_Click);

            // toolTip1
            this.toolTip1.ShowAlways = true;

            // GPSTextInputControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "GPSTextInputControl";
            ((System.ComponentModel.ISupportInitialize)this.textBox).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
