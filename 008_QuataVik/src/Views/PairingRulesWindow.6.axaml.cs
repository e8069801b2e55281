/*
 * Loads the pairing-rules JSON through PairingRulesStore, keeps the parsed root in _pairingRoot
 * and fills the left list with one RuleItem per entry of its "rules" array. Later lookups go back
 * to that stored root by rule name through FindRuleElement, so the name is the only link between a
 * list row and its JSON object. Changing the selection runs ShowSelected, which empties the right
 * pane when nothing is selected and otherwise runs RefreshFource to list the known tokens found in
 * the selected rule's pattern. Rules are only read here; nothing in this window writes them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Media;
using QuataVik.Services;

namespace QuataVik.Views
{
    /// <summary>
    /// Editor for the regex pairing rules in assets/pairing-rules.json.
    /// </summary>
    public partial class PairingRulesWindow : Window
    {
        /// <summary>One row per pairing rule, shown in the list on the left.</summary>
        public class RuleItem
        {
            public string Name { get; set; }
            /// <summary>
            /// Set once when the list is built; it does not follow later changes to the JSON.
            /// </summary>
            public IBrush Foreground { get; set; }
            public override string ToString() => Name;
        }

        /// <summary>One line of the "how the regex works" breakdown on the right.</summary>
        public class RegexTokenExplanation
        {
            public string TokenText { get; set; }
            public string MeaningText { get; set; }
        }

        /// <summary>
        /// A regex token with a plain-language meaning, shown in the
        /// "how the regex works" box on the right.
        /// </summary>
        public class RegexTokenMeaning
        {
            public string Token { get; set; }
            public string Meaning { get; set; }
        }

        /// <summary>
        /// Regex tokens and what each one does.
        /// </summary>
        private static readonly RegexTokenMeaning[] RegexInstructions =
        {
            new RegexTokenMeaning { Token = "{{PATIENT_LASTNAME}}", Meaning = "the patient's last name, taken from the file" },
            new RegexTokenMeaning { Token = "{{PATIENT_COUNTER}}", Meaning = "the record counter of the current row" },
            new RegexTokenMeaning { Token = "{{ID}}", Meaning = "the ID entered in the pairing dialog" },
            new RegexTokenMeaning { Token = ".*?", Meaning = "any text of any length, but as little as possible" },
            new RegexTokenMeaning { Token = ".*", Meaning = "any text of any length" },
            new RegexTokenMeaning { Token = ".+", Meaning = "any text, but one or more characters" },
            new RegexTokenMeaning { Token = "\\s+", Meaning = "one or more spaces, tabs or line breaks" },
            new RegexTokenMeaning { Token = "\\d+", Meaning = "one or more digits" },
            new RegexTokenMeaning { Token = "[^)]*", Meaning = "any number of characters, but not the closing round bracket" },
            new RegexTokenMeaning { Token = "\\b", Meaning = "the start or the end of a word" },
            new RegexTokenMeaning { Token = "(?i)", Meaning = "ignore any difference between uppercase and lowercase letters" },
            new RegexTokenMeaning { Token = "(?<name>", Meaning = "a group that can be addressed later as \"[name]\"" },
            new RegexTokenMeaning { Token = "(?:", Meaning = "a group without a name" },
            new RegexTokenMeaning { Token = "\\", Meaning = "makes the next letter or symbol plain instead of special" },
            new RegexTokenMeaning { Token = "[ABC]", Meaning = "any single character listed" },
            new RegexTokenMeaning { Token = "(", Meaning = "a group" },
            new RegexTokenMeaning { Token = ")", Meaning = "the end of a group" },
            new RegexTokenMeaning { Token = "*", Meaning = "repeat the text before zero or more times" },
            new RegexTokenMeaning { Token = "+", Meaning = "repeat the text before one or more times" },
            new RegexTokenMeaning { Token = "?", Meaning = "repeat the text before zero or one time (unknown part)" },
            new RegexTokenMeaning { Token = "|", Meaning = "or" },
            new RegexTokenMeaning { Token = "$", Meaning = "the end of the value" },
            new RegexTokenMeaning { Token = "^", Meaning = "the start of the value" },
        };

        /// <summary>
        /// Shared empty collections that Rules and RegexExplanation return before anything is
        /// loaded, so bindings never see null.
        /// </summary>
        private static readonly ObservableCollection<RuleItem> EmptyRules = new ObservableCollection<RuleItem>();
        private static readonly ObservableCollection<RegexTokenExplanation> EmptyExplanation = new ObservableCollection<RegexTokenExplanation>();

        private static readonly IBrush DisabledRuleBrush = new SolidColorBrush(Color.FromRgb(88, 88, 88));

        /// <summary>
        /// Null when the store returned nothing; FindRuleElement then finds no rule, and every row
        /// gets the normal colour.
        /// </summary>
        private JsonElement? _pairingRoot;
        private ObservableCollection<RuleItem> _rules;
        private ObservableCollection<RegexTokenExplanation> _explanation;
        /// <summary>
        /// Mirrors RulesList.SelectedItem and is refreshed on every selection change.
        /// </summary>
        private RuleItem _selected;

        public Action<string> LogAction { get; set; }

        /// <summary>The rules, shown in the list on the left.</summary>
        public ObservableCollection<RuleItem> Rules => _rules ?? EmptyRules;

        /// <summary>
        /// The regex tokens found in the selected rule's pattern, bound to the
        /// explanation pane. This does not change the regex pattern.
        /// </summary>
        public ObservableCollection<RegexTokenExplanation> RegexExplanation
            => _explanation ?? EmptyExplanation;

        /// <summary>
        /// Enabled rules use the normal text colour; disabled rules are shown
        /// dimmed so it's obvious they're switched off.
        /// </summary>
        public IBrush RuleForeground(RuleItem item)
        {
            // Only an explicit "enabled": false dims a rule; a missing flag, true, or any other
            // JSON kind keeps the white brush.
            if (item == null) return Brushes.White;
            // Lookup is by name, so a rule sharing its name with an earlier one takes that earlier
            // rule's enabled flag.
            var rule = FindRuleElement(item.Name);
            if (rule.HasValue && rule.Value.ValueKind == JsonValueKind.Object &&
                rule.Value.TryGetProperty("enabled", out var enabledEl) &&
                enabledEl.ValueKind == JsonValueKind.False)
            {
                return DisabledRuleBrush;
            }
            return Brushes.White;
        }

        public PairingRulesWindow()
        {
            InitializeComponent();
            LoadFromDisk();
        }

        /// <summary>
        /// Reads pairing-rules.json and rebuilds the rule list.
        /// </summary>
        private void LoadFromDisk()
        {
            var root = PairingRulesStore.Read();
            // Must be stored before the loop below, because RuleForeground reads it through
            // FindRuleElement.
            _pairingRoot = root;

            var items = new ObservableCollection<RuleItem>();
            if (root.HasValue && root.Value.TryGetProperty("rules", out var rulesEl) &&
                rulesEl.ValueKind == JsonValueKind.Array)
            {
                int i = 0;
                foreach (var rule in rulesEl.EnumerateArray())
                {
                    // Counts every array entry, including non-object ones, so it always ends equal
                    // to items.Count.
                    i++;
                    // Uses the same "unnamed" fallback as FindRuleElement, so rows without a name
                    // still resolve, but only to the first such rule.
                    string name = rule.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String
                        ? n.GetString()
                        : "unnamed";
                    var item = new RuleItem { Name = name };
                    item.Foreground = RuleForeground(item);
                    items.Add(item);
                }

                // Logged only when a "rules" array exists; a missing file or array produces an
                // empty list and no message.
                PairingRulesStore.Log(LogAction, $"Loaded {i} pairing rule(s) for the editor.");
            }

            _rules = items;
            RulesList.ItemsSource = _rules;

            // Picks the first rule so the right pane has content at once; with no rules nothing is
            // selected and the pane stays empty.
            if (_rules.Count > 0) RulesList.SelectedIndex = 0;
            ShowSelected();
        }

        private void ShowSelected()
        {
            _selected = RulesList.SelectedItem as RuleItem;

            if (_selected == null)
            {
                // Swaps in the shared empty collection rather than clearing the previous one.
                _explanation = EmptyExplanation;
                ResFourceList.ItemsSource = _explanation;
                return;
            }

            RefreshFource();
        }

        private void RefreshFource()
        {
            FactsHeaderText.Text = _selected is null ? "Ordinary C# regex facts/commands" : $"Ordinary C# regex facts/commands for \"{_selected.Name}\"";

            // Starts from a copy of the full token table, kept in table order rather than in the
            // order the tokens appear in the pattern.
            IEnumerable<RegexTokenMeaning> tokens = RegexInstructions.ToList();
            if (_selected is not null)
            {
                var rule = FindRuleElement(_selected.Name);
                var pattern = rule.HasValue && rule.Value.ValueKind == JsonValueKind.Object && rule.Value.TryGetProperty("pattern", out var patternEl) && patternEl.ValueKind == JsonValueKind.String
                    ? patternEl.GetString()
                    : null;
                // Plain substring matching, so overlapping tokens all show. For the pattern
                // "(?i)\d+", this lists "\d+", "(?i)", "\", "(", ")", "+" and "?". A missing or
                // non-string pattern gives an empty list.
                tokens = tokens.Where(line => pattern is not null && pattern.Contains(line.Token)).ToList();
            }

            // A new collection is built on each call and reassigned to the list, so the view gets
            // a fresh ItemsSource.
            _explanation = new ObservableCollection<RegexTokenExplanation>(tokens.Select(line => new RegexTokenExplanation
            {
                TokenText = line.Token,
                MeaningText = line.Meaning,
            }));
            ResFourceList.ItemsSource = _explanation;
        }

        /// <summary>
        /// Finds the raw JSON element for a rule (by name).
        /// </summary>
        private JsonElement? FindRuleElement(string name)
        {
            // Returns null when nothing is loaded or "rules" is not an array, so callers must
            // check HasValue.
            if (_pairingRoot == null || !_pairingRoot.Value.TryGetProperty("rules", out var rulesEl) ||
                rulesEl.ValueKind != JsonValueKind.Array)
            {
                return null;
            }

            foreach (var rule in rulesEl.EnumerateArray())
            {
                string ruleName = rule.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String
                    ? n.GetString()
                    : "unnamed";
                // The first rule whose name matches wins; any later rule with the same name is
                // never reached.
                if (ruleName == name) return rule;
            }

            return null;
        }

        // ------------------------------------------------------------------
        // Event handlers
        // ------------------------------------------------------------------

        private void OnRuleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs for every selection change, including the one LoadFromDisk triggers by setting
            // SelectedIndex.
            ShowSelected();
        }

        private void OnCloseClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            Close();
        }
    }
}
