/*
 * Shows the company's terminal units in a list and keeps one shared static collection of them that
 * other code updates. getTerminalunits fills the collection from the contacts group named
 * "Terminal units". It must run before the window loads, because initView only binds what is
 * already there. Static methods move a unit to the top when it is called or calls in, and set or
 * clear its calling flag on connect and hangup. The list box shows these changes because it is
 * bound to the same collection. Double-clicking a unit opens one detail window per unit, tracked
 * until it closes.
 */
using EvsaNia.Contacts;
using EvsaNia.SqliteHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Settings
{
	public partial class TerminalWindow : Window
	{
		private static readonly string TAG = "[TerminalWindow]";

		private string mUserid;

		/// <summary>
		/// Static so it outlives any window, can be filled before the window opens, and can be
		/// updated by the call handlers below. It is null until first filled and again after
		/// removeTerminalunits.
		/// </summary>
		private static ObservableCollection<TerminalBean> terminalsList;

		/// <summary>
		/// Open detail windows, at most one per terminal id; the list is created on the first
		/// double-click.
		/// </summary>
		private List<TerminalInfoWindow> TerminalInfoWindowList;

		public TerminalWindow(string userid)
		{
			this.InitializeComponent();
			this.mUserid = userid;
		}

		/// <summary>
		/// Empties the collection before dropping it, so a list box still bound to it sees it
		/// become empty.
		/// </summary>
		public static void removeTerminalunits()
		{
			if (TerminalWindow.terminalsList != null)
			{
				TerminalWindow.terminalsList.Clear();
				TerminalWindow.terminalsList = null;
			}
		}

		/// <summary>
		/// Adds to the existing collection without clearing it, and creates the collection on first
		/// use.
		/// </summary>
		public static void getTerminalunits(string userid)
		{
			if (TerminalWindow.terminalsList == null)
			{
				TerminalWindow.terminalsList = new ObservableCollection<TerminalBean>();
			}
			System.Data.DataTable contactsDataTable = ContactsDAO.getContactsDataTable(userid, ContactsDAO.COLLECTION_TYPE_GROUP, ContactsDAO.COLLECTION_STATUS_ALL);
			List<companygroup> list = ContactsDAO.dataTableTolist(contactsDataTable);
			if (list != null && list.Count > 0)
			{
				for (int i = 0; i < list.Count; i++)
				{
					// Only a group whose display name matches exactly counts. A matching group
					// with no members returns at once, so any later matching group is not read.
					if (list[i].display_name.Equals("Terminal units"))
					{
						ObservableCollection<companyContactslist> contactslistDataTable = ContactsDAO.getContactslistDataTable(CylanexConfig.getCurrentUserId(), ContactsDAO.COLLECTION_TYPE_USER, ContactsDAO.COLLECTION_STATUS_ALL, list[i].contact_id);
						if (contactslistDataTable == null || contactslistDataTable.Count <= 0)
						{
							return;
						}
						for (int j = 0; j < contactslistDataTable.Count; j++)
						{
							TerminalBean terminalBean = new TerminalBean();
							terminalBean.Terminal_number_id = contactslistDataTable[j].Company_Contact_User_ID;
							terminalBean.Terminal_Display_Name = contactslistDataTable[j].Company_Contact_Display_Name;
							// New units start as not in a call; TerminalConnected sets the flag.
							terminalBean.Terminal_IsCalling = false;
							TerminalWindow.terminalsList.Add(terminalBean);
						}
					}
				}
			}
		}

		private void TerminalUnitsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			object selectedItem = this.TerminalUnitsListBox.SelectedItem;
			if (selectedItem == null)
			{
				return;
			}
			TerminalBean terminalBean = selectedItem as TerminalBean;
			if (this.TerminalInfoWindowList == null)
			{
				this.TerminalInfoWindowList = new List<TerminalInfoWindow>();
			}
			if (this.TerminalInfoWindowList.Count > 0)
			{
				// If this unit already has a detail window, that window is restored and focused
				// instead of opening a second one.
				TerminalInfoWindow terminalInfoWindow = this.TerminalInfoWindowList.Find((TerminalInfoWindow t) => t.getTerminalNumberId() == terminalBean.Terminal_number_id);
				if (terminalInfoWindow != null)
				{
					terminalInfoWindow.WindowState = WindowState.Normal;
					terminalInfoWindow.Focus();
					return;
				}
			}
			TerminalInfoWindow terminalInfoWindow2 = new TerminalInfoWindow(this.mUserid, terminalBean.Terminal_number_id);
			// The Closed handler removes the window from the list so a later double-click can open
			// a fresh one.
			terminalInfoWindow2.Closed += new EventHandler(this.TerminalInfoWindowClosed);
			terminalInfoWindow2.Owner = this;
			terminalInfoWindow2.Show();
			this.TerminalInfoWindowList.Add(terminalInfoWindow2);
		}

		private void TerminalInfoWindowClosed(object sender, EventArgs e)
		{
			TerminalInfoWindow terminalInfoWindow = sender as TerminalInfoWindow;
			string terminalNumberId = terminalInfoWindow.getTerminalNumberId();
			// Removes only the first entry with this id; the double-click check keeps ids unique
			// in the list.
			for (int i = 0; i < this.TerminalInfoWindowList.Count; i++)
			{
				if (terminalNumberId == this.TerminalInfoWindowList[i].getTerminalNumberId())
				{
					this.TerminalInfoWindowList.RemoveAt(i);
					break;
				}
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.initView();
		}

		private void initView()
		{
			// Binds the shared collection itself, not a copy, so later Move calls and flag changes
			// show in the list.
			if (TerminalWindow.terminalsList != null && TerminalWindow.terminalsList.Count > 0)
			{
				this.TerminalUnitsListBox.ItemsSource = TerminalWindow.terminalsList;
				this.LoadingView.Visibility = Visibility.Collapsed;
				this.TerminalUnitsEmptyView.Visibility = Visibility.Collapsed;
				return;
			}
			// An empty or unfilled collection shows the empty message. The list stays unbound, so
			// units added later do not appear in this window.
			this.LoadingView.Visibility = Visibility.Collapsed;
			this.TerminalUnitsEmptyView.Visibility = Visibility.Visible;
		}

		public static bool IsTerminalNumber(string terminal_number_id)
		{
			// Returns true when any unit has this id, and false when the collection is null or
			// empty.
			if (TerminalWindow.terminalsList == null || TerminalWindow.terminalsList.Count <= 0)
			{
				return false;
			}
			TerminalBean terminalBean = TerminalWindow.terminalsList.FirstOrDefault((TerminalBean b) => b.Terminal_number_id == terminal_number_id);
			bool result = false;
			if (terminalBean != null)
			{
				result = TerminalWindow.terminalsList.Contains(terminalBean);
			}
			return result;
		}

		/// <summary>
		/// Moves the called unit to index 0. For example, a unit at index 3 becomes the first row
		/// and rows 0 to 2 shift down one. An unknown id leaves the order unchanged.
		/// </summary>
		public static void TerminalMakeCall(string terminal_number_id)
		{
			if (TerminalWindow.terminalsList.Count <= 0)
			{
				return;
			}
			TerminalBean terminalBean = TerminalWindow.terminalsList.FirstOrDefault((TerminalBean b) => b.Terminal_number_id == terminal_number_id);
			if (terminalBean != null)
			{
				int oldIndex = TerminalWindow.terminalsList.IndexOf(terminalBean);
				TerminalWindow.terminalsList.Move(oldIndex, 0);
			}
		}

		/// <summary>
		/// Reorders in the same way as TerminalMakeCall, for a unit that calls in.
		/// </summary>
		public static void TerminalInComingCall(string terminal_number_id)
		{
			if (TerminalWindow.terminalsList.Count <= 0)
			{
				return;
			}
			TerminalBean terminalBean = TerminalWindow.terminalsList.FirstOrDefault((TerminalBean b) => b.Terminal_number_id == terminal_number_id);
			if (terminalBean != null)
			{
				int oldIndex = TerminalWindow.terminalsList.IndexOf(terminalBean);
				TerminalWindow.terminalsList.Move(oldIndex, 0);
			}
		}

		public static void TerminalConnected(string terminal_number_id)
		{
			if (TerminalWindow.terminalsList.Count <= 0)
			{
				return;
			}
			// The flag is set inside the search predicate. FirstOrDefault stops at the first
			// match, so only that unit is marked as calling.
			TerminalBean terminalBean = TerminalWindow.terminalsList.FirstOrDefault(delegate(TerminalBean b)
			{
				bool result;
				if (b.Terminal_number_id == terminal_number_id)
				{
					b.Terminal_IsCalling = true;
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			});
		}

		public static void TerminalHangupCall(string terminal_number_id)
		{
			CylanexConstants.showLog(TerminalWindow.TAG, "Terminal Hangup Call");
			if (TerminalWindow.terminalsList.Count <= 0)
			{
				return;
			}
			// Clears the flag the same way, on the first unit with this id only.
			TerminalBean terminalBean = TerminalWindow.terminalsList.FirstOrDefault(delegate(TerminalBean b)
			{
				bool result;
				if (b.Terminal_number_id == terminal_number_id)
				{
					b.Terminal_IsCalling = false;
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			});
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			// Detaches the list box from the shared static collection, which lives on after this
			// window, and clears SettingsUI's reference to this window.
			this.TerminalUnitsListBox.ItemsSource = null;
			SettingsUI.mTerminalWindow = null;
		}
	}
}
