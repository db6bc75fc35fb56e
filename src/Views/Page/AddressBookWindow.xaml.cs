using System.Windows;
using PC8824.Utils;

namespace PC8824.Views.Page
{
    /// <summary>
    /// Lists the contacts that AddressBookUtils loaded; the grid adds, edits and removes them (the
    /// Delete key removes the selected row), and Save saves them.
    /// </summary>
    public partial class AddressBookWindow : Window
    {
        public AddressBookWindow()
        {
            InitializeComponent();
            // LoadDataFromJson may replace the collection, so the grid takes it after the load.
            dataGrid.ItemsSource = AddressBookUtils.addressBookModels;
        }

        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // Commit a cell still being edited before saving.
            dataGrid.CommitEdit();
            AddressBookUtils.Instance.SaveDataToFile();
        }
    }
}
