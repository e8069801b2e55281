/*
 * String key-value entry with no Id; ITempDataStorageRepository looks it up by Key.
 */
using System;

namespace TA.DB.Abstractions.Models
{
    public class TempDataStorage
    {
        public string Key { get; set; } 

        public string Value { get; set; }

        public bool OneTimeAction { get; set; }

        public DateTime DateOfAdd { get; set; }
    }
}
