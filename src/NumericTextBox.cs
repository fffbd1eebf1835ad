using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;

namespace FTM.UI.Common
{
	//Restricts user input to valid numbers
	[ToolboxItem(false)]
	public class NumericTextBox : TextBox
	{
		private Boolean allowSpace; //Allow spaces?
		private Boolean allowNegativeSign; //Allow negative numbers?

		//Ascii
		// 48 - 57
		//  0 -  9
		//45 negative
		//44 ,
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Base handlers run first, and then the key is filtered.
			base.OnKeyPress(e);

			NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
			String decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
			String groupSeparator = numberFormatInfo.NumberGroupSeparator;
			String negativeSign = numberFormatInfo.NegativeSign;

			// Separators are compared as whole strings, so a separator longer than one character
			// never matches a single key.
			String keyInput = e.KeyChar.ToString();

			if (Char.IsDigit(e.KeyChar))
			{
				//Digits are OK
			}
			else if (keyInput.Equals(decimalSeparator) || keyInput.Equals(groupSeparator))
			{
				//Decimal separator is OK
			}
			else if (this.allowNegativeSign && keyInput.Equals(negativeSign))
			{
				//Negative sign is OK
			}
			else if (e.KeyChar == '\b')
			{
				//Backspace key is OK
			}
			else if (this.allowSpace && e.KeyChar == ' ')
			{
				//Space key is OK
			}
			else
			{
				//Swallow this invalid key
				e.Handled = true;
			}
		}

		//Returns the text as an Int
		public Int32 IntValue
		{
			get
			{
				// Parses with the current culture and throws on empty or non-numeric text.
				return Int32.Parse(this.Text);
			}
		}

		// Returns the text as a Decimal
		public Decimal DecimalValue
		{
			get
			{
				// Parses with the current culture and throws on empty or non-numeric text.
				return Decimal.Parse(this.Text);
			}
		}


		public Boolean AllowSpace
		{
			set
			{
				allowSpace = value;
			}
			get
			{
				return allowSpace;
			}
		}

		public Boolean AllowNegativeSign
		{
			set
			{
				allowNegativeSign = value;
			}
			get
			{
				return allowNegativeSign;
			}
		}
	}
}
