/*
 * Keeps per-organisation counts of successful automatic operations: bump one by org id, reset them
 * all, or read them by Inn.
 */
using System;
using System.Collections.Generic;
using TA.OS.Abstractions.Enums;
using TA.OS.Abstractions.Models;

namespace TA.OS.Abstractions.Interfaces.Services
{
	public interface IOrgStatDbAdapter
	{
		void IncrementSuccessOperationsCount(Guid orgId);
		void ResetAllSuccessOperations();
		/// <summary>
		/// ImportHistory equals Import, and ConfirmationSign and SignSending equal Sign, so each
		/// alias returns the same usages as its base value.
		/// </summary>
		IReadOnlyCollection<AutoOperationUsageDto> GetOperationUsagesByInn(AutoOperation operation);
	}
}
