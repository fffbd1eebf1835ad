/*
 * Builds a read-only row of three labels for a fact: its type followed by a colon, its date and
 * its place. A null fact shows the shared unknown text as the type; a missing date or place leaves
 * that label empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;
using FTM.Shared;


namespace FTM.UI.Common {
#pragma warning disable DesignerCategory
	[ToolboxItem(false)]
	public partial class StaticFactDatePlace : System.Windows.Forms.UserControl {
		public StaticFactDatePlace(IFact fact) {
			InitializeComponent();
			if (fact != null) {
				lblFactType.Text = String.Format("{0}:", fact.Type.ToString());
				if (fact.Date != null) {
					lblFactDate.Text = fact.Date.ToString();
				} else {
					lblFactDate.Text = "";
				}

				if (fact.Place != null) {
					lblFactPlace.Text = fact.Place.ToString();
				} else {
					lblFactPlace.Text = "";
				}
			} else {
				lblFactType.Text = GlobalStrings.UnknownColon;
				lblFactDate.Text = "";
				lblFactPlace.Text = "";
			}
		}
	}
}
