using System.Linq;
using System.Windows;
using PC8824.Model;
using PC8824.Utils;

namespace PC8824.Views.Page
{
    /// <summary>
    /// Lists the contacts that AddressBookUtils loaded, and adds, edits, removes and saves them.
    /// </summary>
    public partial class AddressBookWindow : Window
    {
        public AddressBookWindow()
        {
            InitializeComponent();
            // LoadDataFromJson may replace the collection, so the grid takes it after the load.
            dataGrid.ItemsSource = AddressBookUtils.addressBookModels;
        }

        private void Btn_Add_Click(object sender, RoutedEventArgs e)
        {
            var contacts = AddressBookUtils.addressBookModels;
            var contact = new AddressBookModel { ID = contacts.Count == 0 ? 1 : contacts.Max(c => c.ID) + 1, Name = "", CID = "" };
            contacts.Add(contact);
            dataGrid.SelectedItem = contact;
            dataGrid.ScrollIntoView(contact);
        }

        private void Btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedItem is AddressBookModel contact)
            {
                AddressBookUtils.addressBookModels.Remove(contact);
            }
        }

        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // Commit a cell still being edited before saving.
            dataGrid.CommitEdit();
            AddressBookUtils.Instance.SaveDataToFile();
        }
    }
}
