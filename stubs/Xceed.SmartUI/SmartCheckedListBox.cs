// Stand-in for the commercial Xceed.SmartUI library, which no registry serves. It holds only the
// members FindFeedsForm calls: SmartCheckedListBox hands on to WinForms' own ListView with check
// boxes, whose items show their ToolTipText, and Licenser only holds the key the code assigns.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.SmartUI
{
	public sealed class Licenser
	{
		public static string LicenseKey;
	}
}

namespace Xceed.SmartUI.Controls.CheckedListBox
{
	public class CheckedListBoxItem : ListViewItem
	{
	}

	public class SmartCheckedListBox : ListView, ISupportInitialize
	{
		public SmartCheckedListBox(IContainer container)
		{
			container.Add(this);
			CheckBoxes = true;
			View = View.List;
			ShowItemToolTips = true;
		}

		public CheckedListBoxItem SelectedItem
		{
			get { return SelectedItems.Count > 0 ? SelectedItems[0] as CheckedListBoxItem : null; }
			set
			{
				SelectedItems.Clear();
				if (value != null)
					value.Selected = true;
			}
		}

		public ListViewItem GetItemAtPoint(Point point)
		{
			return GetItemAt(point.X, point.Y);
		}

		public void SuspendUpdate()
		{
			BeginUpdate();
		}

		public void ResumeUpdate()
		{
			EndUpdate();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
