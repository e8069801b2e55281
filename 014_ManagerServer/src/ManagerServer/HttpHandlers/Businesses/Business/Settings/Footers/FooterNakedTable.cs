/*
 * Empty abstract NakedTable base for footer tables. T must be a Model.Object with a parameterless
 * constructor.
 */
using System;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Footers {
   internal abstract class FooterNakedTable<T> : NakedTable<T> where T : Manager.Model.Object, new() {
   }
}
