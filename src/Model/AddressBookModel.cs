namespace PC8824.Model
{
    /// <summary>
    /// One contact of AddressBook.json.
    /// </summary>
    public class AddressBookModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string CID { get; set; }
    }
}
