/*
 * Shows one terminal unit's name, id, extension and last call time, and places a call to it. Data
 * loads when the window is shown, not in the constructor. After a successful call, the call button
 * tells TerminalWindow so the unit moves to the top of the shared list, then the window closes.
 */
using EvsaNia.Call;
using EvsaNia.Contacts;
using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;
using EvsaNia.Widgets;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia.Settings
{
	public partial class TerminalInfoWindow : Window
	{
		private string mUserId;

		private string mTerminal_number_id;

		/// <summary>
		/// TerminalWindow uses this id to find an open detail window and to remove it from its list
		/// on close.
		/// </summary>
		public string getTerminalNumberId()
		{
			return this.mTerminal_number_id;
		}

		public TerminalInfoWindow(string userid, string teminal_number_id)
		{
			this.InitializeComponent();
			this.mUserId = userid;
			this.mTerminal_number_id = teminal_number_id;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.initView();
		}

		private void initView()
		{
			CompanyUser companyUserByUserId = ContactsDAO.getCompanyUserByUserId(this.mUserId, this.mTerminal_number_id);
			// An unknown unit leaves every field blank and skips the last-call lookup.
			if (companyUserByUserId == null)
			{
				return;
			}
			this.TerminalNameTextBlock.Text = companyUserByUserId.display_name;
			this.TerminalIdText.Text = companyUserByUserId.contact_user_id;
			this.TerminalExtText.Text = companyUserByUserId.ext;
			DataTable callMessageContentDataTableByOppositeUserId = MessageDAO.getCallMessageContentDataTableByOppositeUserId(this.mUserId, this.mTerminal_number_id);
			if (callMessageContentDataTableByOppositeUserId != null && callMessageContentDataTableByOppositeUserId.Rows.Count > 0)
			{
				// Reads the create time of the first row returned as a whole number and converts
				// it with MessageUtils. The default DateTime format is used for display.
				long timeTamp = long.Parse(callMessageContentDataTableByOppositeUserId.Rows[0][SQLiteHelperUtils.MessageTable.CREATE_TIME].ToString());
				DateTime dateTimeByTimeSpan = MessageUtils.getDateTimeByTimeSpan(timeTamp);
				this.TerminalLastCallingText.Text = dateTimeByTimeSpan.ToString();
			}
		}

		private void TerminalCall_Click(object sender, RoutedEventArgs e)
		{
			// When CylanexConfig reports a matching call for this unit, the click does nothing.
			bool flag = CylanexConfig.hasSameCallInfo(this.mTerminal_number_id);
			if (flag)
			{
				return;
			}
			string text = string.Empty;
			CallUtils.makecall(1, true, this.mTerminal_number_id, false, null, ref text);
			// makecall reports failure through text; on failure the message is shown and the
			// window stays open.
			if (!string.IsNullOrEmpty(text))
			{
				MessageBoxUI.Show(text);
				return;
			}
			TerminalWindow.TerminalMakeCall(this.mTerminal_number_id);
			base.Close();
		}
	}
}
