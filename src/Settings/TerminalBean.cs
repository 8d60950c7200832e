/*
 * Holds one terminal unit for the list. Only Terminal_IsCalling raises PropertyChanged, and it
 * does so on every set even when unchanged. Bound views therefore update for that flag but not for
 * later changes to id or name.
 */
using System.ComponentModel;

namespace EvsaNia.Settings
{
	public class TerminalBean : INotifyPropertyChanged
	{
		public string Terminal_number_id { get; set; }

		public string Terminal_Display_Name { get; set; }

		private bool _Terminal_IsCalling;

		public bool Terminal_IsCalling
		{
			get
			{
				return this._Terminal_IsCalling;
			}
			set
			{
				this._Terminal_IsCalling = value;
				this.NotifyPropertyChange("Terminal_IsCalling");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChange(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
