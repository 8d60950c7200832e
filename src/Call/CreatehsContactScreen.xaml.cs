/*
 * Collects a name, email, company and phone for a new contact, with the phone box prefilled from
 * the constructor argument. On OK it checks the four boxes in order and stops at the first empty
 * one; when all are filled it builds an hscontact, sends it with the current user id through
 * CallAPI.createContact, then closes. Cancel closes without sending anything.
 */
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using EvsaNia.Widgets;

namespace EvsaNia.Call
{
    /// <summary>
    /// Interaction logic for CreatehsContactScreen.xaml
    /// </summary>
    public partial class CreatehsContactScreen : Window
    {
        string phone;
        public CreatehsContactScreen(string phone)
        {
            InitializeComponent();
            this.phone = phone;
            // OK reads this box rather than the constructor argument, so any edit the user makes
            // to the number is what gets sent.
            PhoneTextBox.Text = phone;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {

            string name = this.nameTextBox.Text.ToString();
            string email = this.EmailTextBox.Text.ToString();
            string company = this.CompanyTextBox.Text.ToString();
            // This local hides the phone field for the rest of the method.
            string phone = this.PhoneTextBox.Text.ToString();
          
            // Every empty field shows the same text and leaves the window open, so the user is not
            // told which box is missing.
            if (string.IsNullOrEmpty(name))
            {
                MessageBoxUI.Show("* Required ");

            }
            else if (string.IsNullOrEmpty(email))
            {
                MessageBoxUI.Show("* Required ");
            }
            else if (string.IsNullOrEmpty(company))
            {
                MessageBoxUI.Show("* Required ");
            }
            else if (string.IsNullOrEmpty(phone))
            {
                MessageBoxUI.Show("* Required ");
            }
            else
            {
                hscontact hscontact = new hscontact();
                hscontact.firstname =name;
                hscontact.email = email;
                hscontact.company = company;
                hscontact.phone = phone;
               
                // Close runs only after createContact returns; if the call throws, the window
                // stays open with the entered values.
                CallAPI.createContact(CylanexConfig.getCurrentUserId(), hscontact);
                this.Close();
            }
        }

        private void cancleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
    }
}
