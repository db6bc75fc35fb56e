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
            // LoadDataFromJson refills this same collection, so the grid follows each load.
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
