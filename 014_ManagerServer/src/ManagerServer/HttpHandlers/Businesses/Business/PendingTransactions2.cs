/*
 * Lists the recurring transactions of type T that are ready to be issued and, as a batch action,
 * turns the chosen ones into new transactions of the type they produce. For each chosen entry that
 * is due, OnBatchOperation copies it into a fresh object, moves its next issue date forward and
 * clears that date once it passes the expiry date. It then numbers the new objects that use
 * automatic references and fills in exchange rates for foreign-currency transactions. The new and
 * updated objects are then sent to ApplicationData.Process as one batch.
 */
using ManagerServer.Globalization;
using ManagerServer;
using System;
using Manager.Model;

using System.Linq;
using System.Collections.Generic;
using Manager;
using Manager.Model.Enums;
using Manager.Model.BaseClasses;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
	abstract class PendingTransactions2<T>:NakedTable26<T> 
		where T: Manager.Model.Object, IRecurringTransaction, new()
	{
		protected override void InnerGet3()
		{
			// The object whose key equals the type's GUID is left out of the rows here and of the
			// count in GetContextCount.
			var formDefaultKey=Model.Object.GetGuidByType(typeof(T));
			Rows=ApplicationData.Get(FileID).OfType<T>().Where(x=>x.Key!=formDefaultKey && x.CanBeIssued()).ToArray();
			Columns=GetColumns();

			// Configures the batch button; its selected row keys come back as the byte arrays
			// passed to OnBatchOperation.
			this.BatchOperation=new BatchOperationConfiguration() {Button=Strings.BatchCreate};
			
			base.InnerGet3();
		}

		public byte[][] GetKey(T[] rows)
		{
			return rows.Select(x=>x.Key.ToByteArray()).ToArray();
		}
			
		public override int GetContextCount ()
		{
			var formDefaultKey=Model.Object.GetGuidByType(typeof(T));
			return ApplicationData.Get(FileID).OfType<T>().Where(x => x.Key != formDefaultKey).Cast<IRecurringTransaction>().Count(x=>x.CanBeIssued());
		}

		internal override string GetTitle()
		{
			string className=typeof(T).Name;
			// Makes a plural from the type name, e.g. "Entry" becomes "Entries", which is then
			// looked up as a localized string.
			if(className.EndsWith("y"))
				className=className.Substring(0,className.Length-1)+"ies";
			else
				className+="s";
			
			return Strings.GetPropertyValue(className)+" &mdash; "+Strings.BatchCreate;
		}

		protected override BusinessTemplate OnBatchOperation (byte[][] keys)
		{
			// Finds the destination type from T's IRecurringTransactionFor<> interface; Single
			// throws if T implements it more than once or not at all.
			var outputType=typeof(T).GetInterfaces().Single(x=>x.IsGenericType && x.GetGenericTypeDefinition()==typeof(IRecurringTransactionFor<>)).GenericTypeArguments[0];
			
			var newObjects=new List<Model.Object>();
			
			long? nextReference=null;
			
			foreach (byte[] key in keys)
			{
				var aux=new Guid(key);
				
				var recurring=(IRecurringTransaction)ApplicationData.Get(FileID).SingleOrDefault<T>(aux);
				
				// Keys that resolve to nothing, or entries with no date or a future date, are
				// skipped without error.
				if(recurring!=null && recurring.NextIssueDate!=null && recurring.NextIssueDate.Value<=DateTime.Today)
				{
					var newObject=(IRecurringTransactionDestination)Activator.CreateInstance(outputType);

					Copy(recurring,newObject);
					
					newObject.Date=recurring.NextIssueDate.Value;
					newObject.Key=Guid.NewGuid();

					newObjects.Add((Model.Object)newObject);

					// A missing Interval counts as 1; weekly interval 2 adds 14 days, and
					// AddMonths clamps to month end, so Jan 31 plus 1 month gives Feb 28 or 29.
					if(recurring.PeriodType==Manager.Model.Enums.Period.Daily)
					{
						recurring.NextIssueDate=recurring.NextIssueDate.Value.AddDays(recurring.Interval ?? 1);
					}

					if(recurring.PeriodType==Period.Weekly)
					{
						recurring.NextIssueDate=recurring.NextIssueDate.Value.AddDays((recurring.Interval ?? 1)*7);
					}

					if(recurring.PeriodType==Period.Monthly)
					{
						recurring.NextIssueDate=recurring.NextIssueDate.Value.AddMonths(recurring.Interval ?? 1);
					}

					// A null NextIssueDate marks the entry as finished, so it no longer passes the
					// issue-date check.
					if(recurring.ExpirationType==ExpirationType.UntilDate && recurring.UntilDate!=null && recurring.NextIssueDate!=null && recurring.NextIssueDate.Value>recurring.UntilDate.Value)
					{
						recurring.NextIssueDate=null;
					}
					
					// The updated recurring entry goes into the same batch so its new date is
					// saved with the created objects.
					newObjects.Add(((Model.Object)recurring));
				}
			}
						
			foreach(IHasAutomaticReference item in newObjects.OfType<IHasAutomaticReference>())
			{
				// Recurring sources of type T are excluded; only newly created objects take
				// numbers.
				if(item as T==null && item.AutomaticReference)
				{
					// The starting number is worked out once from existing objects of the
					// destination type, then raised by one per object, e.g. 41, 42, 43.
					if(nextReference==null)
						nextReference=item.GetNextReference(ApplicationData.Get(FileID).OfType<Model.Object>().Where(x=>x.GetType()==outputType).Cast<IHasAutomaticReference>());

					item.AutomaticReference=false;
					item.Reference=nextReference.ToString();
					nextReference=nextReference!=null?nextReference+1:null;
				}
			}
			
			if(newObjects.OfType<Manager.Model.IForeignCurrencyTransaction>().Any())
			{
				var instance=ApplicationData.Get(FileID);
				
				var foreignCurrencies=instance.OfType<Manager.Model.ForeignCurrency>().ToDictionary(x=>x.Key);
				
				// Maps account, customer, supplier, employee and currency keys to their currency;
				// Add throws if a key appears twice.
				var dictionary=new Dictionary<Guid,Manager.Model.ForeignCurrency>();
				
				foreach (var item in instance.OfType<Manager.Model.BankOrCashAccount>().Where(x=>x.Currency!=null && foreignCurrencies.ContainsKey(x.Currency.Value)))
				{
					dictionary.Add(item.Key, foreignCurrencies[item.Currency.Value]);
				}

				foreach (var item in instance.OfType<Manager.Model.Customer>().Where(x=>x.Currency!=null && foreignCurrencies.ContainsKey(x.Currency.Value)))
				{
					dictionary.Add(item.Key, foreignCurrencies[item.Currency.Value]);
				}

				foreach (var item in instance.OfType<Manager.Model.Supplier>().Where(x=>x.Currency!=null && foreignCurrencies.ContainsKey(x.Currency.Value)))
				{
					dictionary.Add(item.Key, foreignCurrencies[item.Currency.Value]);
				}

				foreach (var item in instance.OfType<Manager.Model.Employee>().Where(x=>x.Currency!=null && foreignCurrencies.ContainsKey(x.Currency.Value)))
				{
					dictionary.Add(item.Key, foreignCurrencies[item.Currency.Value]);
				}
				
				foreach (var item in foreignCurrencies)
				{
					dictionary.Add(item.Key, item.Value);
				}
				
				foreach (var item in newObjects.OfType<Manager.Model.IForeignCurrencyTransaction>())
				{
					if(item.Currency!=null)
					{
						Manager.Model.ForeignCurrency foreignCurrency;

						if(dictionary.TryGetValue(item.Currency.Value,out foreignCurrency))
						{
							// Uses the latest rate dated on or before the transaction date.
							var convenientExchangeRate=instance.OfType<ExchangeRate>().Where(x=>x.Currency==foreignCurrency.Key && x.Date<=item.Date).OrderByDescending(x=>x.Date).FirstOrDefault();
							
							if(convenientExchangeRate!=null)
							{
								item.ExchangeRate=convenientExchangeRate.ExchangeRateValue;
								item.ExchangeRateIsInverse=convenientExchangeRate.ExchangeRateIsInverse;
							}
							else
							{
								// Without any such rate, falls back to the currency's starting
								// rate, marked inverse.
								item.ExchangeRate=foreignCurrency.StartingExchangeRate;
								item.ExchangeRateIsInverse=true;
							}
						}
					}				
				}
			}
			
			ApplicationData.Process(FileID,newObjects.ToArray(),GetUserName(),Strings.BatchCreate+" â€” "+Strings.GetPropertyValue(typeof(T).Name));
			
			return this;
		}
	}
}
