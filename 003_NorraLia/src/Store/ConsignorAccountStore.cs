/*
 * Stores the list of consignor accounts as JSON in the user's application-data folder. Load always
 * returns a store: an empty one when the file is missing, holds JSON null, or cannot be read. Save
 * overwrites the whole file and only logs failures.
 */
using NorraLia.Domain;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System;

namespace NorraLia.Store
{
    public class ConsignorAccountStore
    {
        private static readonly string configRoot = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        private static string SettingsFile => Path.Combine(configRoot, "account-store.json");

        /// <summary>
        /// Public field, so Json.NET reads and writes it along with the store.
        /// </summary>
        public List<ConsignorAccount> ConsignorAccounts = new List<ConsignorAccount>();

        public static ConsignorAccountStore Load()
        {
            try
            {
                // A file holding JSON null deserializes to null, so an empty store is created
                // instead.
                if (File.Exists(SettingsFile))
                    return JsonConvert.DeserializeObject<ConsignorAccountStore>(File.ReadAllText(SettingsFile)) ?? new ConsignorAccountStore();
            }
            catch (Exception)
            {
                Console.WriteLine("Failed to read the consignor account store");
            }
            return new ConsignorAccountStore();
        }

        public void Save()
        {
            try
            {
                var text = JsonConvert.SerializeObject(this);
                File.WriteAllText(SettingsFile, text);
            }
            catch (Exception)
            {
                Console.WriteLine("Failed to save consignor account store");
            }
        }
    }
}
