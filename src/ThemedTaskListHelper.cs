/*
 * Win32 list-view interop for drawing group headers: message and flag constants, structures laid
 * out like the native ones, and two SendMessage overloads. TryGetGroupHeaderBounds asks a
 * list-view window for a group's header rectangle, and TryGetGroupHeaderText asks it for the
 * header text. Each returns false when the control reports failure.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace FTM.UI.Common
{
	internal static class ThemedTaskListHelper
	{
		#region constants

		public const int NM_CUSTOMDRAW = -12;

		public const int LVM_GETGROUPRECT = 0x1000 + 98;

		public const int LVGGR_HEADER = 1;

		public const int LVGF_STATE = 0x00000004;
		public const int LVGF_GROUPID = 16;
		public const int LVGF_HEADER = 0x00000001;

		public const int LVM_GETGROUPINFO = 0x1000 + 149;
		public const int LVM_GETGROUPMETRICS = 0x1000 + 156;

		public const int LVGMF_TEXTCOLOR = 0x00000004;

		public const int CDDS_PREPAINT = 0x00000001;

		public const int LVCDI_GROUP = 0x00000001;

		public const int CDRF_SKIPDEFAULT = 0x00000004;
		public const int CDRF_NEWFONT = 0x00000002;

		public const int WM_USER = 0x0400;
		public const int WM_NOTIFY = 0x004E;
		/// <summary>
		/// 0x0400 + 0x1C00 is 0x2000, the offset Windows Forms adds when it reflects a notification
		/// such as WM_NOTIFY back to the control that sent it.
		/// </summary>
		public const int WM_REFLECT = WM_USER + 0x1C00;

		#endregion

		#region structs, classes

		public struct LVGROUPMETRICS
		{
			public int cbSize;
			public int mask;
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
			public int crLeft;
			public int crTop;
			public int crBottom;
			public int crHeader;
			public int crFooter;
		}

		/// <summary>
		/// Being a class, this is passed to SendMessage as a pointer without ref. cbSize must equal
		/// the marshalled size so the control knows how much it may fill.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class LVGROUP
		{
			public uint cbSize = (uint)Marshal.SizeOf(typeof(LVGROUP));
			public uint mask;

			public IntPtr pszHeader;
			public int cchHeader;

			public IntPtr pszFooter = IntPtr.Zero;
			public int cchFooter;

			public int iGroupId;

			public uint stateMask;
			public uint state;
			public uint uAlign;
		}

		/// <summary>
		/// Field order and types must match the native layout, because these structures are read
		/// from raw message memory.
		/// </summary>
		public struct NMHDR
		{
			public IntPtr hwndFrom;
			public IntPtr idFrom;
			public int code;
		}

		public struct NMCUSTOMDRAW
		{
			public NMHDR nmcd;

			public int dwDrawStage;
			public IntPtr hdc;
			public RECT rc;
			public IntPtr dwItemSpec;
			public int uItemState;
			public IntPtr lItemlParam;
		}

		public struct NMLVCUSTOMDRAW
		{
			public NMCUSTOMDRAW nmcd;

			public int clrText;
			public int clrTextBk;

			public int iSubItem;

			public int dwItemType;

			public int clrFace;
			public int iIconEffect;
			public int iIconPhase;
			public int iPartId;
			public int iStateId;

			public RECT rcText;

			public uint uAlign;
		}

		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		#endregion

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private extern static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref RECT lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private extern static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, LVGROUP lParam);

		public static bool TryGetGroupHeaderBounds(IntPtr hWnd, IntPtr groupId, out RectangleF bounds)
		{
			var rect = new RECT();

			// LVM_GETGROUPRECT reads the kind of rectangle, here the header, from top on input and
			// overwrites the whole RECT with the bounds. A zero return means failure.
			rect.top = LVGGR_HEADER;

			if (SendMessage(hWnd, LVM_GETGROUPRECT, groupId, ref rect) == IntPtr.Zero)
			{
				bounds = RectangleF.Empty;
				return false;
			}

			bounds = RectangleF.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
			return true;
		}

		public static bool TryGetGroupHeaderText(IntPtr hWnd, IntPtr groupId, out string groupHeaderText)
		{
			var newInfo = new LVGROUP();
			newInfo.cbSize = (uint)Marshal.SizeOf(newInfo);
			newInfo.mask = LVGF_GROUPID | LVGF_HEADER | LVGF_STATE;

			// A negative return means the control could not supply the group's information.
			if (SendMessage(hWnd, LVM_GETGROUPINFO, groupId, newInfo).ToInt64() < 0)
			{
				groupHeaderText = null;
				return false;
			}

			// The header pointer the control filled in is read as a Unicode string.
			groupHeaderText = Marshal.PtrToStringUni(newInfo.pszHeader);
			return true;
		}
	}
}
