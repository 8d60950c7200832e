/*
 * Looks up a caller's stored picture, display name and sort key in the company user table for one
 * user. The result is a three-element array in that order, or null when no row matches.
 */
using EvsaNia.SqliteHelpers;
using System;
using System.Data;

namespace EvsaNia.Settings
{
	internal class SettingsDAO
	{
		public static string[] getVoiceUserInfo(string Userid, string caller)
		{
			// Both ids are escaped and placed in quoted literals. Only the first matching row is
			// read.
			DataTable dataTable = SQLiteHelperUtils.getDataTable("SELECT " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_HEAD_IMAGE + "," + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_DISPLAY_NAME + "," + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_SORT_KEY + " FROM " + SQLiteHelperUtils.CompanyUserTable.TABLE_NAME + " WHERE " + SQLiteHelperUtils.USER_ID + " = '" + SettingsDAO.escapeSqlValue(Userid) + "' AND " + SQLiteHelperUtils.CompanyUserTable.COMPANY_CONTACT_USER_ID + " = '" + SettingsDAO.escapeSqlValue(caller) + "'");
			string[] array = new string[3];
			if (dataTable != null && dataTable.Rows.Count > 0)
			{
				array[0] = dataTable.Rows[0][0].ToString();
				array[1] = dataTable.Rows[0][1].ToString();
				array[2] = dataTable.Rows[0][2].ToString();
				return array;
			}
			// No match gives null, not an empty array, so callers must check for null.
			return null;
		}

		/// <summary>
		/// Doubles every single quote, so O'Neil becomes O''Neil and stays inside the quoted
		/// literal. Null passes through unchanged.
		/// </summary>
		private static string escapeSqlValue(string value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Replace("'", "''");
		}
	}
}
