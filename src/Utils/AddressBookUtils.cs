/*
 * Keeps the address book as one process-wide ObservableCollection, saved as a JSON array in
 * AddressBook.json under App.DirectPath. The first read of Instance creates the collection and
 * then the singleton, whose constructor creates an empty file if none exists. LoadDataFromJson
 * refills the collection from the file, and SaveDataToFile writes the whole collection back. Every
 * method catches its own exceptions and only logs them, so callers get no error signal.
 */
using PC8824.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PC8824.Utils
{
    public class AddressBookUtils
    {
        private static AddressBookUtils? instance;
        /// <summary>
        /// Fixed when the class is first used, from the value of App.DirectPath at that moment.
        /// </summary>
        private static string path = Path.Combine(App.DirectPath, "AddressBook.json");
        /// <summary>
        /// Public and static, so views can bind to it directly. It stays null until Instance is
        /// first read, which is why the methods here guard it.
        /// </summary>
        public static ObservableCollection<AddressBookModel>? addressBookModels;
        private static readonly object lockObject = new object();
        /// <summary>
        /// Private, so only Instance builds it. Creating the file here means that once Instance
        /// exists there is a file to read, possibly an empty one.
        /// </summary>
        private AddressBookUtils() {
            CreateFile();
        }

        public static AddressBookUtils Instance
        {
            get
            {
                // Double-checked lock, so only one instance is built even when first accessed from
                // several threads. The collection is created before the instance is published, so
                // a thread that sees the instance also sees the collection.
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            addressBookModels = new ObservableCollection<AddressBookModel>();
                            instance = new AddressBookUtils();
                        }
                    }
                }
                return instance;
            }
        }

        //创建JSON文件，用来保存通讯录信息
        public void CreateFile()
        {
            try
            {
                // Only a missing file is created, as a zero-length file; an existing one is left
                // untouched. The using block disposes the stream, so the handle is released before
                // SaveDataToFile writes to the same path.
                if (!File.Exists(path))
                {
                    // 创建 文本文件
                    using (FileStream? fs = File.Create(path))
                    {
                        LogUtils.LogInfo("AddressBook File created successfully.");
                    }
                }
                else
                {
                    LogUtils.LogInfo("AddressBook File already exists. No action taken.");
                }
            }
            catch (Exception ex)
            {
                LogUtils.LogInfo("AddressBook An error occurred: " + ex.Message);
            }
        }

        //添加示例数据到集合（随机数据）
        public void AddDataToDataSource()
        {
            // Appends ten sample contacts with IDs 0 to 9 and a CID from Random.Next(1000, 9999),
            // which gives 1000 to 9998. Nothing is cleared first, so a second call adds ten more
            // with the same IDs. If the collection is still null, nothing is added.
            Random random = new Random();
            for (int n = 0; n < 10; n++)
            {
                AddressBookModel ab = new AddressBookModel();
                ab.ID = n;
                ab.Name = ("Calnomex" + n.ToString());
                ab.CID = random.Next(1000, 9999).ToString();
                addressBookModels?.Add(ab);
            }
        }

        //保存数据到文件中（JSON）
        public void SaveDataToFile()
        {
            try
            {
                // An empty list is written too, so contacts deleted down to none stay deleted.
                if (addressBookModels !=null)
                {
                    // The whole collection is serialized and File.WriteAllText replaces the file,
                    // so the file holds the last saved list rather than a merge.
                    string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(addressBookModels);
                    File.WriteAllText(path, jsonData);
                    LogUtils.LogInfo("AddressBook saved to file successfully.");
                    LogUtils.LogInfo("AddressBook data length is:" + addressBookModels.Count.ToString());
                }
                else
                {
                    LogUtils.LogInfo("AddressBook addressBookModels is null");
                }
             
            }
            catch (Exception ex)
            {
                LogUtils.LogInfo("An error occurred: " + ex.Message);
            }
        }

        //从文件中加载数据-Json方法
        public void LoadDataFromJson()
        {
            try
            {
                if (File.Exists(path)) // 文件存在，进行加载操作
                {
                    // 从文件加载 JSON 数据
                    string jsonData = File.ReadAllText(path);
                    // A freshly created empty file has length 0 and is skipped here, which leaves
                    // the collection as it was.
                    if (jsonData.Length != 0 && addressBookModels != null)
                    {
                        // 解析 JSON 数据到 ObservableCollection
                        ObservableCollection<AddressBookModel>? loaded = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<AddressBookModel>>(jsonData);
                        // 清空 ObservableCollection，防止出现追加的情况导致数据重复问题
                        // The same collection is refilled, so views bound to it see the loaded
                        // contacts; a file that does not parse leaves it as it was.
                        addressBookModels.Clear();
                        // A file that contains the JSON literal null deserializes to null, and the
                        // collection is then left cleared and empty.
                        foreach (AddressBookModel model in loaded ?? Enumerable.Empty<AddressBookModel>())
                        {
                            addressBookModels.Add(model);
                        }
                        LogUtils.LogInfo("(LoadJson)Data loaded from file successfully.");
                    }
                    else
                    {
                        LogUtils.LogInfo("(LoadDataFromJson)jsonData is 0 or  addressBookModels is null ");
                    }
                }
                else // 文件不存在
                {
                    LogUtils.LogInfo("(LoadJson)File does not exist. No data loaded.");
                }             
            }
            catch (Exception ex)
            {
                LogUtils.LogInfo("(LoadJson)An error occurred: " + ex.Message);
            }
        }

    }
}
