using System.Windows;

namespace EvsaNia.Call
{
    /// <summary>
    /// Shows the CRM contact of a caller and its tickets, as CallAPI.getContactAndTickets returned them.
    /// </summary>
    public partial class HubSpotTicketScreen : Window
    {
        private const string TAG = "[CYLANEX]HubSpotTicketScreen:";

        public HubSpotTicketScreen(hscontact contact, string userId)
        {
            InitializeComponent();
            CylanexConstants.showLog(TAG, "show contact " + contact.phone);
            NameTextBlock.Text = (contact.firstname + " " + contact.lastname).Trim();
            EmailTextBlock.Text = contact.email;
            PhoneTextBlock.Text = contact.phone;
            TicketListBox.ItemsSource = contact.tickets;
        }
    }
}
