/*
 * Moves postings from one chosen balance sheet account onto a new control account, with one
 * sub-account for each division used on those postings. The GET form lists every
 * BalanceSheetAccount by NameWithCode, and the POST builds a ControlAccountForSpecialAccounts from
 * the chosen account. It then scans journal entries, payments and receipts. Each line posted to
 * the source account with a division is repointed to the control account and given that division's
 * SpecialAccount. Special accounts are created the first time a division is seen and reused
 * through a shared map, and everything new or changed is saved in one Process call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Internal
{
    internal sealed class CreateSpecialAccounts : BusinessTemplate
    {
        internal override string GetTitle()
        {
            return "CreateSpecialAccounts";
        }

        protected override void InnerGet2()
        {
            using (Form())
            {
                using (Select(name: "Key"))
                {
                    // A blank first option so that no account is preselected.
                    Option();
                    // Only balance sheet accounts are offered, sorted by name with code. Each
                    // option value is the account key that InnerPost parses back.
                    foreach (var x in ApplicationData.Get(FileID).OfType<BalanceSheetAccount>().OrderBy(x => x.NameWithCode))
                    {
                        Option(value: x.Key.ToString(), innerText: x.NameWithCode);
                    }
                }

                Br();
                InputSubmit();
            }
        }

        protected override Task InnerPost()
        {
            // A journal entry, payment or receipt is added once for each matching line, so the
            // list can repeat an entry until Distinct runs before saving.
            List<Manager.Model.Object> results = new List<Manager.Model.Object>();

            // new Guid throws FormatException when the posted text is not a GUID.
            Guid fromAccountKey = new Guid(Request.Form["Key"]);
            var fromAccount = ApplicationData.Get(FileID).SingleOrDefault<BalanceSheetAccount>(fromAccountKey);

            // The control account takes Group and Position from the source account so it sits in
            // the same group and slot. Its name is the source name plus " (Code)".
            var toAccount = new ControlAccountForSpecialAccounts
            {
                Key = Guid.NewGuid(),
                Group = fromAccount.Group,
                Name = fromAccount.Name + " (Code)",
                Position = fromAccount.Position,
            };

            results.Add(toAccount);

            // Maps a division key to a SpecialAccount key. The map lasts across all three scans,
            // so a division first met on a journal entry reuses the same SpecialAccount for later
            // payments and receipts. For example, divisions A, B, A across lines give two special
            // accounts.
            Dictionary<Guid, Guid> codeToKeyMap = new Dictionary<Guid, Guid>();

            foreach (var x in ApplicationData.Get(FileID).OfType<JournalEntry>())
            {
                if (x.Lines != null)
                {
                    foreach (var y in x.Lines)
                    {
                        // Lines with no division stay on the source account unchanged.
                        if (y.Account == fromAccountKey && y.Division != null)
                        {
                            if (codeToKeyMap.ContainsKey(y.Division.Value) == false)
                            {
                                // Name and Inactive are read from the Division record that has
                                // this key.
                                var specialAccount = new SpecialAccount
                                {
                                    Key = Guid.NewGuid(),
                                    Name = ApplicationData.Get(FileID).SingleOrDefault<Division>(y.Division.Value).Name,
                                    ControlAccount = toAccount.Key,
                                    Inactive = ApplicationData.Get(FileID).SingleOrDefault<Division>(y.Division.Value).Inactive,
                                };

                                results.Add(specialAccount);

                                codeToKeyMap.Add(y.Division.Value, specialAccount.Key);
                            }

                            // The line is changed in place, so its owning entry is what gets
                            // queued for saving.
                            y.Account = toAccount.Key;
                            y.SpecialAccount = codeToKeyMap[y.Division.Value];

                            results.Add(x);
                        }
                    }
                }
            }

            // The same repointing is applied to payment lines, using the same division map.
            foreach (var x in ApplicationData.Get(FileID).OfType<Payment>())
            {
                if (x.Lines != null)
                {
                    foreach (var y in x.Lines)
                    {
                        if (y.Account == fromAccountKey && y.Division != null)
                        {
                            if (codeToKeyMap.ContainsKey(y.Division.Value) == false)
                            {
                                var specialAccount = new SpecialAccount
                                {
                                    Key = Guid.NewGuid(),
                                    Name = ApplicationData.Get(FileID).SingleOrDefault<Division>(y.Division.Value).Name,
                                    ControlAccount = toAccount.Key,
                                    Inactive = ApplicationData.Get(FileID).SingleOrDefault<Division>(y.Division.Value).Inactive,
                                };

                                results.Add(specialAccount);

                                codeToKeyMap.Add(y.Division.Value, specialAccount.Key);
                            }

                            y.Account = toAccount.Key;
                            y.SpecialAccount = codeToKeyMap[y.Division.Value];

                            results.Add(x);
                        }
                    }
                }
            }

            // The same again for receipt lines.
            foreach (var x in ApplicationData.Get(FileID).OfType<Receipt>())
            {
                if (x.Lines != null)
                {
                    foreach (var y in x.Lines)
                    {
                        if (y.Account == fromAccountKey && y.Division != null)
                        {
                            if (codeToKeyMap.ContainsKey(y.Division.Value) == false)
                            {
                                var specialAccount = new SpecialAccount
                                {
                                    Key = Guid.NewGuid(),
                                    Name = ApplicationData.Get(FileID).SingleOrDefault<Division>(y.Division.Value).Name,
                                    ControlAccount = toAccount.Key,
                                    Inactive = ApplicationData.Get(FileID).SingleOrDefault<Division>(y.Division.Value).Inactive,
                                };

                                results.Add(specialAccount);

                                codeToKeyMap.Add(y.Division.Value, specialAccount.Key);
                            }

                            y.Account = toAccount.Key;
                            y.SpecialAccount = codeToKeyMap[y.Division.Value];

                            results.Add(x);
                        }
                    }
                }
            }

            // A single Process call saves the control account, the special accounts and every
            // changed transaction. Distinct removes the repeated adds.
            ApplicationData.Process(FileID, results.Distinct().ToArray(), userName: "Jordan Sample", "Internal");

            return Task.CompletedTask;
        }
    }
}
